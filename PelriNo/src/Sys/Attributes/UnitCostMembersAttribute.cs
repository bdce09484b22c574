using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Members of the marked class (semicolon separated) that show a unit cost.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class UnitCostMembersAttribute : Attribute
    {
        public string Members { get; private set; }

        public UnitCostMembersAttribute(string members)
        {
            Members = members;
        }
    }
}
