/*
 * Exception type for this payment client; it adds nothing beyond a message.
 */
using System;

namespace VelviNix
{
    public class VelviNixException : Exception
    {
        public VelviNixException() : base() { }

        public VelviNixException(string message) : base(message) { }
    }
}
