using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// A member offered by a module of the first set together with one of the second set.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelMultipleModuleMemberAttribute : Attribute
    {
        public ModuleValue Module { get; private set; }

        public ModuleValue2 Module2 { get; private set; }

        public SysaVelMultipleModuleMemberAttribute(ModuleValue module, ModuleValue2 module2)
        {
            Module = module;
            Module2 = module2;
        }
    }
}
