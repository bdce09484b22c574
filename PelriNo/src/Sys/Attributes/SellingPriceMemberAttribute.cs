using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// The marked member shows a selling price, which only users allowed to see selling prices are shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SellingPriceMemberAttribute : Attribute
    {
    }
}
