using System;

namespace PelriNo.Sys
{
    /// <summary>
    /// Names a member of the marked class whose value a calculator works out from an expression.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class CalculatedMemberAttribute : Attribute
    {
        public string MemberName { get; private set; }

        public Type CalculatorType { get; private set; }

        public string Expression { get; private set; }

        public CalculatedMemberAttribute(string memberName, Type calculatorType)
            : this(memberName, calculatorType, null)
        {
        }

        public CalculatedMemberAttribute(string memberName, Type calculatorType, string expression)
        {
            MemberName = memberName;
            CalculatorType = calculatorType;
            Expression = expression;
        }
    }
}
