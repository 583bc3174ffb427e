/*
 * Abstract base for the printers: subclasses implement the two Print overloads that take a close
 * flag, and the one-argument overloads forward to them with close set to false. Reading PortType
 * or Name throws unless a subclass overrides it. CanPrint defaults to true and Close defaults to
 * doing nothing.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    public abstract class Printer
    {
        public virtual PrintPortType PortType => throw new NotImplementedException("PortType");
        public virtual string Name => throw new NotImplementedException("Name");

        public abstract Task Print(List<string> msgs, bool close);
        public abstract Task Print(List<byte[]> msgs, bool close);
        public virtual bool CanPrint => true;


        public virtual Task Print(List<string> msgs)
        {
            return Print(msgs, false);
        }

        public virtual Task Print(List<byte[]> msgs)
        {
            return Print(msgs, false);
        }
        public virtual void Close()
        {

        }
    }
}
