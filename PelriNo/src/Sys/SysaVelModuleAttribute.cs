using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Licensed modules that offer the marked class; it is shown when any of them is enabled.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelModuleAttribute : Attribute
    {
        public ModuleValue[] Modules { get; private set; }

        public SysaVelFuncModule[] FuncModules { get; private set; }

        public SysaVelModuleAttribute(params ModuleValue[] modules)
        {
            Modules = modules;
        }

        public SysaVelModuleAttribute(params SysaVelFuncModule[] funcModules)
        {
            FuncModules = funcModules;
        }
    }
}
