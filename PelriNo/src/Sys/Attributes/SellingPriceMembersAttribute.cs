using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Members of the marked class (semicolon separated) that show a selling price.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SellingPriceMembersAttribute : Attribute
    {
        public string Members { get; private set; }

        public SellingPriceMembersAttribute(string members)
        {
            Members = members;
        }
    }
}
