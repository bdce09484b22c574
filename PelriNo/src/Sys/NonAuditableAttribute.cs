using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Changes to the marked class or member are not written to the audit trail.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class NonAuditableAttribute : Attribute
    {
    }
}
