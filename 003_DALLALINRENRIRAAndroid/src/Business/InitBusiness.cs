using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using SQLite;
using System;
using System.Reflection;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class InitBusiness : BaseBusiness
    {
        
        /// <summary>
        /// Only types marked with SQLite-net's TableAttribute count; unmarked model classes return
        /// false.
        /// </summary>
        private bool IsTableEntity(Type type)
        {
            // Inherited attributes also count, since GetCustomAttribute searches base classes by
            // default.
            return type.GetCustomAttribute(typeof(TableAttribute)) is not null;
        }


    }
}
