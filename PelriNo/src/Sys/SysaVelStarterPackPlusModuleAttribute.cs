using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// The marked class or member belongs to the starter pack plus edition, for the countries listed
    /// (semicolon separated; empty for all).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SysaVelStarterPackPlusModuleAttribute : Attribute
    {
        public string Countries { get; private set; }

        public SysaVelStarterPackPlusModuleAttribute()
            : this(string.Empty)
        {
        }

        public SysaVelStarterPackPlusModuleAttribute(string countries)
        {
            Countries = countries;
        }
    }
}
