using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// The marked class belongs to the free edition.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelFreeModuleAttribute : Attribute
    {
    }
}
