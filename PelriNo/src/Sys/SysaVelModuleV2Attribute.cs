using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Licensed modules of the ModuleValue2 set that offer the marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelModuleV2Attribute : Attribute
    {
        public ModuleValue2[] Modules { get; private set; }

        public SysaVelModuleV2Attribute(params ModuleValue2[] modules)
        {
            Modules = modules;
        }
    }
}
