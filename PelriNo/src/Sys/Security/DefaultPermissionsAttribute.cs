using System;

namespace PelriNo.Sys.Security
{
    /// <summary>
    /// Operations every role is given on the marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DefaultPermissionsAttribute : Attribute
    {
        public string Operations { get; private set; }

        public DefaultPermissionsAttribute(string operations)
        {
            Operations = operations;
        }

        public DefaultPermissionsAttribute(SecurityDefaultPermissions permissions)
            : this(permissions.ToString().Replace(", ", ";"))
        {
        }
    }
}
