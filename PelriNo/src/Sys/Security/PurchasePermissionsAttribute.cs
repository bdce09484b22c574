using System;

namespace PelriNo.Sys.Security
{
    /// <summary>
    /// Operations (semicolon separated) the purchase role is given on the marked class; none named
    /// gives the role's usual set.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PurchasePermissionsAttribute : Attribute
    {
        public string Operations { get; private set; }

        public PurchasePermissionsAttribute()
            : this(string.Empty)
        {
        }

        public PurchasePermissionsAttribute(string operations)
        {
            Operations = operations;
        }
    }
}
