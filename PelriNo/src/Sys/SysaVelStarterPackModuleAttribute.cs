using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// The marked class or member belongs to the starter pack edition, for the countries listed
    /// (semicolon separated; empty for all).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelStarterPackModuleAttribute : Attribute
    {
        public string Countries { get; private set; }

        public SysaVelStarterPackModuleAttribute()
            : this(string.Empty)
        {
        }

        public SysaVelStarterPackModuleAttribute(string countries)
        {
            Countries = countries;
        }

        public SysaVelStarterPackModuleAttribute(StarterPackModules module)
        {
            Module = module;
        }

        public StarterPackModules Module { get; private set; }
    }
}
