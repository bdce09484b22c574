using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Licensed modules of the ModuleValue3 set that offer the marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelModuleV3Attribute : Attribute
    {
        public ModuleValue3[] Modules { get; private set; }

        public SysaVelModuleV3Attribute(params ModuleValue3[] modules)
        {
            Modules = modules;
        }
    }
}
