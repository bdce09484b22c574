using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// A member offered by a licensed module of one set together with (based on) a module of
    /// another set.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelMultipleModuleMemberAttribute : Attribute
    {
        public Enum Module { get; private set; }

        public Enum BasedOn { get; private set; }

        public SysaVelMultipleModuleMemberAttribute(ModuleValue module, ModuleValue2 basedOn)
        {
            Module = module;
            BasedOn = basedOn;
        }

        public SysaVelMultipleModuleMemberAttribute(ModuleValue2 module, ModuleValue2 basedOn)
        {
            Module = module;
            BasedOn = basedOn;
        }

        public SysaVelMultipleModuleMemberAttribute(ModuleValue module, ModuleValue3 basedOn)
        {
            Module = module;
            BasedOn = basedOn;
        }
    }
}
