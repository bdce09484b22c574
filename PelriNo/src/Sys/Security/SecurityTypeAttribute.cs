using System;

namespace PelriNo.Sys.Security
{
    /// <summary>
    /// The class whose permissions also govern the marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SecurityTypeAttribute : Attribute
    {
        public Type SecurityType { get; private set; }

        public SecurityTypeAttribute(Type securityType)
        {
            SecurityType = securityType;
        }
    }
}
