using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// The marked member's value is worked out by a calculator (an IValueCalculator) from an
    /// expression; Dependencies lists further members whose change recalculates it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CalculatedValueAttribute : Attribute
    {
        public Type CalculatorType { get; private set; }

        public string Expression { get; private set; }

        public string Dependencies { get; set; }

        public CalculatedValueAttribute(Type calculatorType, string expression = null)
        {
            CalculatorType = calculatorType;
            Expression = expression;
        }
    }
}
