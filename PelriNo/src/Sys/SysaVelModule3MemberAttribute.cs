using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Licensed module of the ModuleValue3 set that offers the marked member.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelModule3MemberAttribute : Attribute
    {
        public ModuleValue3 Module { get; private set; }

        public SysaVelModule3MemberAttribute(ModuleValue3 module)
        {
            Module = module;
        }
    }
}
