// Stand-in for the vendor's object layer (DevExpress.Data.Filtering): the criteria language's
// operator classes, built in code or by CriteriaOperator.Parse, and their text form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// This stub neither overrides Equals nor defines the &amp;, | and ! operators or visitor
    /// Accept methods, unlike the library, where criteria trees compare by structure and combine
    /// with those operators; here two trees with the same text are equal only when they are the
    /// same object.
    /// </summary>
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return Helpers.CriteriaParser.Parse(criteria, parameters);
        }

        public static CriteriaOperator And(params CriteriaOperator[] operands) => GroupOperator.Combine(GroupOperatorType.And, operands);
        public static CriteriaOperator And(IEnumerable<CriteriaOperator> operands) => GroupOperator.Combine(GroupOperatorType.And, operands);
        public static CriteriaOperator Or(params CriteriaOperator[] operands) => GroupOperator.Combine(GroupOperatorType.Or, operands);
        public static CriteriaOperator Or(IEnumerable<CriteriaOperator> operands) => GroupOperator.Combine(GroupOperatorType.Or, operands);

        public static string ToString(CriteriaOperator criteria) => ReferenceEquals(criteria, null) ? string.Empty : criteria.ToString();

        public string LegacyToString() => ToString();

        public override string ToString() => Write(new StringBuilder()).ToString();

        internal abstract StringBuilder Write(StringBuilder sb);

        internal static StringBuilder WriteOperand(StringBuilder sb, CriteriaOperator op)
        {
            if (ReferenceEquals(op, null)) return sb.Append("null");
            bool wrap = op is GroupOperator || op is BinaryOperator || op is UnaryOperator || op is InOperator || op is BetweenOperator;
            if (wrap) sb.Append('(');
            op.Write(sb);
            if (wrap) sb.Append(')');
            return sb;
        }

    }

    public enum BinaryOperatorType
    {
        Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual,
        Like, BitwiseAnd, BitwiseOr, BitwiseXor, Divide, Modulo, Multiply, Plus, Minus
    }

    public enum GroupOperatorType { And, Or }

    public enum UnaryOperatorType { BitwiseNot, Plus, Minus, Not, IsNull }

    public enum Aggregate { Exists, Count, Max, Min, Avg, Sum, Single }

    public enum FunctionOperatorType
    {
        None, Custom, Iif, IsNull, IsNullOrEmpty, Trim, Len, Substring, Upper, Lower, Concat, Ascii, Char,
        ToStr, Replace, Reverse, Insert, CharIndex, Remove, Abs, Sqr, Cos, Sin, Atn, Exp, Log, Rnd, Tan,
        Power, Sign, Round, Ceiling, Floor, Max, Min, Acos, Asin, Atn2, BigMul, Cosh, Log10, Sinh, Tanh,
        PadLeft, PadRight, StartsWith, EndsWith, Contains, ToInt, ToLong, ToFloat, ToDouble, ToDecimal,
        LocalDateTimeThisYear, LocalDateTimeThisMonth, LocalDateTimeLastWeek, LocalDateTimeThisWeek,
        LocalDateTimeYesterday, LocalDateTimeToday, LocalDateTimeNow, LocalDateTimeTomorrow,
        LocalDateTimeDayAfterTomorrow, LocalDateTimeNextWeek, LocalDateTimeTwoWeeksAway,
        LocalDateTimeNextMonth, LocalDateTimeNextYear, IsOutlookIntervalBeyondThisYear,
        IsOutlookIntervalLaterThisYear, IsOutlookIntervalLaterThisMonth, IsOutlookIntervalNextWeek,
        IsOutlookIntervalLaterThisWeek, IsOutlookIntervalTomorrow, IsOutlookIntervalToday,
        IsOutlookIntervalYesterday, IsOutlookIntervalEarlierThisWeek, IsOutlookIntervalLastWeek,
        IsOutlookIntervalEarlierThisMonth, IsOutlookIntervalEarlierThisYear, IsOutlookIntervalPriorThisYear,
        IsThisMonth, IsThisYear, IsThisWeek,
        DateDiffTick, DateDiffSecond, DateDiffMilliSecond, DateDiffMinute, DateDiffHour, DateDiffDay,
        DateDiffMonth, DateDiffYear, GetDate, GetMilliSecond, GetSecond, GetMinute, GetHour, GetDay,
        GetMonth, GetYear, GetDayOfWeek, GetDayOfYear, GetTimeOfDay, Now, UtcNow, Today,
        AddTimeSpan, AddTicks, AddMilliSeconds, AddSeconds, AddMinutes, AddHours, AddDays, AddMonths, AddYears
    }

    /// <summary>A value: a constant or a parameter of the criteria.</summary>
    public class OperandValue : CriteriaOperator
    {
        public OperandValue() { }
        public OperandValue(object value) { Value = value; }
        public virtual object Value { get; set; }

        internal override StringBuilder Write(StringBuilder sb) => sb.Append(FormatValue(Value));

        internal static string FormatValue(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "True" : "False";
                case char c: return "'" + (c == '\'' ? "''" : c.ToString()) + "'c";
                case DateTime d: return "#" + d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "#";
                case Guid g: return "{" + g.ToString() + "}";
                case decimal m: return m.ToString(CultureInfo.InvariantCulture) + "m";
                case double db: return db.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture) + "f";
                case long l: return l.ToString(CultureInfo.InvariantCulture) + "L";
                case Enum e: return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case IConvertible cv when value.GetType().IsPrimitive: return cv.ToString(CultureInfo.InvariantCulture);
                default: return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }

    /// <summary>A named parameter, written as @Name.</summary>
    public class OperandParameter : OperandValue
    {
        public OperandParameter(string name) { ParameterName = name; }
        public OperandParameter(string name, object value) : base(value) { ParameterName = name; }
        public string ParameterName { get; set; }
        internal override StringBuilder Write(StringBuilder sb) => Value != null ? base.Write(sb) : sb.Append('@').Append(ParameterName);
    }

    /// <summary>A property path of the current object, e.g. [Creditor.CompanyCode] or ^.Id.</summary>
    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty() { }
        public OperandProperty(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; set; }
        internal override StringBuilder Write(StringBuilder sb) => sb.Append('[').Append(PropertyName).Append(']');
    }

    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator() { }
        public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType type)
        {
            LeftOperand = leftOperand; RightOperand = rightOperand; OperatorType = type;
        }
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
            : this(new OperandProperty(propertyName), value as CriteriaOperator ?? new OperandValue(value), type) { }
        public BinaryOperator(string propertyName, object value) : this(propertyName, value, BinaryOperatorType.Equal) { }

        public CriteriaOperator LeftOperand { get; set; }
        public CriteriaOperator RightOperand { get; set; }
        public BinaryOperatorType OperatorType { get; set; }

        internal static string Symbol(BinaryOperatorType type)
        {
            switch (type)
            {
                case BinaryOperatorType.Equal: return "=";
                case BinaryOperatorType.NotEqual: return "<>";
                case BinaryOperatorType.Greater: return ">";
                case BinaryOperatorType.Less: return "<";
                case BinaryOperatorType.LessOrEqual: return "<=";
                case BinaryOperatorType.GreaterOrEqual: return ">=";
                case BinaryOperatorType.Like: return "Like";
                case BinaryOperatorType.BitwiseAnd: return "&";
                case BinaryOperatorType.BitwiseOr: return "|";
                case BinaryOperatorType.BitwiseXor: return "^";
                case BinaryOperatorType.Divide: return "/";
                case BinaryOperatorType.Modulo: return "%";
                case BinaryOperatorType.Multiply: return "*";
                case BinaryOperatorType.Plus: return "+";
                default: return "-";
            }
        }

        internal override StringBuilder Write(StringBuilder sb)
        {
            WriteOperand(sb, LeftOperand).Append(' ').Append(Symbol(OperatorType)).Append(' ');
            return WriteOperand(sb, RightOperand);
        }
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator() { }
        public GroupOperator(params CriteriaOperator[] operands) : this(GroupOperatorType.And, operands) { }
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands) : this(type, (IEnumerable<CriteriaOperator>)operands) { }
        public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            OperatorType = type;
            if (operands != null) Operands.AddRange(operands.Where(o => !ReferenceEquals(o, null)));
        }

        public GroupOperatorType OperatorType { get; set; }
        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();

        public static CriteriaOperator Combine(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            var list = (operands ?? Enumerable.Empty<CriteriaOperator>()).Where(o => !ReferenceEquals(o, null)).ToList();
            if (list.Count == 0) return null;
            if (list.Count == 1) return list[0];
            return new GroupOperator(type, list);
        }

        public static CriteriaOperator Combine(GroupOperatorType type, CriteriaOperator left, CriteriaOperator right) => Combine(type, new[] { left, right });

        internal override StringBuilder Write(StringBuilder sb)
        {
            string sep = OperatorType == GroupOperatorType.And ? " And " : " Or ";
            for (int i = 0; i < Operands.Count; i++)
            {
                if (i > 0) sb.Append(sep);
                WriteOperand(sb, Operands[i]);
            }
            return sb;
        }
    }

    public class CriteriaOperatorCollection : List<CriteriaOperator>
    {
        public CriteriaOperatorCollection() { }
        public CriteriaOperatorCollection(IEnumerable<CriteriaOperator> items) : base(items) { }
    }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator() { }
        public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand) { OperatorType = operatorType; Operand = operand; }
        public UnaryOperator(UnaryOperatorType operatorType, string propertyName) : this(operatorType, new OperandProperty(propertyName)) { }
        public UnaryOperatorType OperatorType { get; set; }
        public CriteriaOperator Operand { get; set; }

        internal override StringBuilder Write(StringBuilder sb)
        {
            switch (OperatorType)
            {
                case UnaryOperatorType.IsNull: return WriteOperand(sb, Operand).Append(" Is Null");
                case UnaryOperatorType.Not: return WriteOperand(sb.Append("Not "), Operand);
                case UnaryOperatorType.Minus: return WriteOperand(sb.Append('-'), Operand);
                case UnaryOperatorType.Plus: return WriteOperand(sb.Append('+'), Operand);
                default: return WriteOperand(sb.Append('~'), Operand);
            }
        }
    }

    public class NotOperator : UnaryOperator
    {
        public NotOperator() : base(UnaryOperatorType.Not, (CriteriaOperator)null) { }
        public NotOperator(CriteriaOperator operand) : base(UnaryOperatorType.Not, operand) { }
    }

    public class NullOperator : UnaryOperator
    {
        public NullOperator() : base(UnaryOperatorType.IsNull, (CriteriaOperator)null) { }
        public NullOperator(string propertyName) : base(UnaryOperatorType.IsNull, propertyName) { }
        public NullOperator(CriteriaOperator operand) : base(UnaryOperatorType.IsNull, operand) { }
    }

    public class InOperator : CriteriaOperator
    {
        public InOperator() { }
        public InOperator(CriteriaOperator leftOperand, IEnumerable<CriteriaOperator> operands)
        {
            LeftOperand = leftOperand;
            if (operands != null) Operands.AddRange(operands);
        }
        public InOperator(string propertyName, IEnumerable values)
            : this(new OperandProperty(propertyName), values?.Cast<object>().Select(v => v as CriteriaOperator ?? new OperandValue(v))) { }
        public InOperator(CriteriaOperator leftOperand, params CriteriaOperator[] operands) : this(leftOperand, (IEnumerable<CriteriaOperator>)operands) { }

        public CriteriaOperator LeftOperand { get; set; }
        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();

        internal override StringBuilder Write(StringBuilder sb)
        {
            WriteOperand(sb, LeftOperand).Append(" In (");
            for (int i = 0; i < Operands.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                WriteOperand(sb, Operands[i]);
            }
            return sb.Append(')');
        }
    }

    public class BetweenOperator : CriteriaOperator
    {
        public BetweenOperator() { }
        public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression)
        {
            TestExpression = testExpression; BeginExpression = beginExpression; EndExpression = endExpression;
        }
        public BetweenOperator(string propertyName, object begin, object end)
            : this(new OperandProperty(propertyName), begin as CriteriaOperator ?? new OperandValue(begin), end as CriteriaOperator ?? new OperandValue(end)) { }
        public CriteriaOperator TestExpression { get; set; }
        public CriteriaOperator BeginExpression { get; set; }
        public CriteriaOperator EndExpression { get; set; }

        internal override StringBuilder Write(StringBuilder sb)
        {
            WriteOperand(sb, TestExpression).Append(" Between (");
            WriteOperand(sb, BeginExpression).Append(", ");
            return WriteOperand(sb, EndExpression).Append(')');
        }
    }

    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator() { }
        public FunctionOperator(FunctionOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            OperatorType = type;
            if (operands != null) Operands.AddRange(operands);
        }
        public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands) : this(type, (IEnumerable<CriteriaOperator>)operands) { }
        public FunctionOperator(string customFunctionName, params CriteriaOperator[] operands)
            : this(FunctionOperatorType.Custom, new CriteriaOperator[] { new OperandValue(customFunctionName) }.Concat(operands)) { }

        public FunctionOperatorType OperatorType { get; set; }
        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();

        internal override StringBuilder Write(StringBuilder sb)
        {
            IEnumerable<CriteriaOperator> args = Operands;
            if (OperatorType == FunctionOperatorType.Custom)
            {
                sb.Append((Operands[0] as OperandValue)?.Value);
                args = Operands.Skip(1);
            }
            else sb.Append(OperatorType);
            sb.Append('(');
            bool first = true;
            foreach (CriteriaOperator arg in args)
            {
                if (!first) sb.Append(", ");
                first = false;
                WriteOperand(sb, arg);
            }
            return sb.Append(')');
        }
    }

    /// <summary>An aggregate over a collection property: [Details][Qty &gt; 0].Sum(Amount).</summary>
    public class AggregateOperand : CriteriaOperator
    {
        public AggregateOperand() { }
        public AggregateOperand(OperandProperty collectionProperty, CriteriaOperator aggregatedExpression, Aggregate type, CriteriaOperator condition)
        {
            CollectionProperty = collectionProperty; AggregatedExpression = aggregatedExpression; AggregateType = type; Condition = condition;
        }
        public AggregateOperand(string collectionProperty, Aggregate type) : this(new OperandProperty(collectionProperty), null, type, null) { }
        public AggregateOperand(string collectionProperty, string aggregatedExpression, Aggregate type)
            : this(new OperandProperty(collectionProperty), new OperandProperty(aggregatedExpression), type, null) { }

        public OperandProperty CollectionProperty { get; set; }
        public CriteriaOperator AggregatedExpression { get; set; }
        public Aggregate AggregateType { get; set; }
        public CriteriaOperator Condition { get; set; }
        public bool IsTopLevel => ReferenceEquals(CollectionProperty, null);

        internal override StringBuilder Write(StringBuilder sb)
        {
            if (!IsTopLevel) CollectionProperty.Write(sb);
            if (!ReferenceEquals(Condition, null)) { sb.Append('['); Condition.Write(sb); sb.Append(']'); }
            if (!IsTopLevel) sb.Append('.');
            sb.Append(AggregateType).Append('(');
            if (!ReferenceEquals(AggregatedExpression, null)) AggregatedExpression.Write(sb);
            return sb.Append(')');
        }
    }

    /// <summary>An aggregate over the objects of another class: [&lt;Bills&gt;][Creditor = ^.Id].Count().</summary>
    public class JoinOperand : CriteriaOperator
    {
        public JoinOperand() { }
        public JoinOperand(string joinTypeName, CriteriaOperator condition, Aggregate type, CriteriaOperator aggregatedExpression)
        {
            JoinTypeName = joinTypeName; Condition = condition; AggregateType = type; AggregatedExpression = aggregatedExpression;
        }
        public JoinOperand(string joinTypeName, CriteriaOperator condition) : this(joinTypeName, condition, Aggregate.Exists, null) { }
        public string JoinTypeName { get; set; }
        public CriteriaOperator Condition { get; set; }
        public Aggregate AggregateType { get; set; }
        public CriteriaOperator AggregatedExpression { get; set; }

        internal override StringBuilder Write(StringBuilder sb)
        {
            sb.Append("[<").Append(JoinTypeName).Append(">]");
            if (!ReferenceEquals(Condition, null)) { sb.Append('['); Condition.Write(sb); sb.Append(']'); }
            sb.Append('.').Append(AggregateType).Append('(');
            if (!ReferenceEquals(AggregatedExpression, null)) AggregatedExpression.Write(sb);
            return sb.Append(')');
        }
    }
}
