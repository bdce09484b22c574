using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// The marked member shows a unit cost, which only users allowed to see unit costs are shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class UnitCostMemberAttribute : Attribute
    {
    }
}
