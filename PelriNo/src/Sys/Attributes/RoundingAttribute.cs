using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Rounding (an IRounding type) applied to the marked member's value.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RoundingAttribute : Attribute
    {
        public Type RoundingType { get; private set; }

        public RoundingAttribute(Type roundingType)
        {
            RoundingType = roundingType;
        }
    }
}
