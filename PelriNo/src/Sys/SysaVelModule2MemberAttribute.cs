using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Licensed module of the ModuleValue2 set that offers the marked member.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelModule2MemberAttribute : Attribute
    {
        public ModuleValue2 Module { get; private set; }

        public SysaVelModule2MemberAttribute(ModuleValue2 module)
        {
            Module = module;
        }
    }
}
