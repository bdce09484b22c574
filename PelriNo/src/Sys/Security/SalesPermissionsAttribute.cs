using System;

namespace PelriNo.Sys.Security
{
    /// <summary>
    /// Operations (semicolon separated) the sales role is given on the marked class; none named
    /// gives the role's usual set.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SalesPermissionsAttribute : Attribute
    {
        public string Operations { get; private set; }

        public SalesPermissionsAttribute()
            : this(string.Empty)
        {
        }

        public SalesPermissionsAttribute(string operations)
        {
            Operations = operations;
        }
    }
}
