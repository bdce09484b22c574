using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Lowest and highest value the marked member takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ValueRangeAttribute : Attribute
    {
        public int Minimum { get; private set; }

        public int Maximum { get; private set; }

        public ValueRangeAttribute(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
    }
}
