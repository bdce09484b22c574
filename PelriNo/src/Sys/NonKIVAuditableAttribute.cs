using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// The marked class or member is left out of the key-in-value audit.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class NonKIVAuditableAttribute : Attribute
    {
    }
}
