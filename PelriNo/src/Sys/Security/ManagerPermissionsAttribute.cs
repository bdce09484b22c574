using System;

namespace PelriNo.Sys.Security
{
    /// <summary>
    /// Operations (semicolon separated) the manager role is given on the marked class; none named
    /// gives the role's usual set.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ManagerPermissionsAttribute : Attribute
    {
        public string Operations { get; private set; }

        public ManagerPermissionsAttribute()
            : this(string.Empty)
        {
        }

        public ManagerPermissionsAttribute(string operations)
        {
            Operations = operations;
        }
    }
}
