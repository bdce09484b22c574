using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Licensed module of the ModuleValue set that offers the marked member.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelModule1MemberAttribute : Attribute
    {
        public ModuleValue Module { get; private set; }

        public SysaVelModule1MemberAttribute(ModuleValue module)
        {
            Module = module;
        }
    }
}
