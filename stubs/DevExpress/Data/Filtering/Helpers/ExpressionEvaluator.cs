// Stand-in for the vendor's object layer (DevExpress.Data.Filtering.Helpers): the one evaluator of
// the criteria language over objects, used by sessions, collections, aliases and the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    /// <summary>A function that a criteria string can call by name.</summary>
    public interface ICustomFunctionOperator
    {
        string Name { get; }
        object Evaluate(params object[] operands);
        Type ResultType(params Type[] operands);
    }

    public class CustomFunctionCollection : List<ICustomFunctionOperator> { }
}

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>Reads properties, collections and joined classes of the objects that criteria are evaluated on.</summary>
    public abstract class EvaluatorContextDescriptor
    {
        /// <summary>The value of one member (no dots) of the source.</summary>
        public abstract object GetPropertyValue(object source, string memberName);

        /// <summary>The objects of a collection member of the source.</summary>
        public virtual IEnumerable GetCollectionContexts(object source, string collectionName)
        {
            object value = GetPropertyValue(source, collectionName);
            return value as IEnumerable;
        }

        /// <summary>The objects of another class that a join operand aggregates over.</summary>
        public virtual IEnumerable GetQueryContexts(object source, string queryTypeName)
        {
            throw new InvalidOperationException("No objects of '" + queryTypeName + "' to join in this context.");
        }
    }

    /// <summary>Reads public and non-public properties and fields through reflection.</summary>
    public class EvaluatorContextDescriptorDefault : EvaluatorContextDescriptor
    {
        public static readonly EvaluatorContextDescriptorDefault Instance = new EvaluatorContextDescriptorDefault();

        public override object GetPropertyValue(object source, string memberName) => ReadMember(source, memberName);

        public static object ReadMember(object source, string memberName)
        {
            if (source == null) return null;
            if (string.Equals(memberName, "This", StringComparison.OrdinalIgnoreCase)) return source;
            if (source is IDictionary dict) return dict.Contains(memberName) ? dict[memberName] : null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
            for (Type t = source.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(memberName, flags | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(source, null);
                FieldInfo f = t.GetField(memberName, flags | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(source);
            }
            throw new InvalidPropertyPathException("Property '" + memberName + "' not found on " + source.GetType().Name + ".");
        }
    }

    public class InvalidPropertyPathException : Exception
    {
        public InvalidPropertyPathException(string message) : base(message) { }
    }

    public class ExpressionEvaluator
    {
        readonly EvaluatorContextDescriptor descriptor;
        readonly CriteriaOperator criteria;
        readonly bool caseSensitive;
        readonly ICollection<ICustomFunctionOperator> customFunctions;

        public ExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria)
            : this(descriptor, criteria, false, null) { }
        public ExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria, bool caseSensitive)
            : this(descriptor, criteria, caseSensitive, null) { }
        public ExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria, bool caseSensitive, ICollection<ICustomFunctionOperator> customFunctions)
        {
            this.descriptor = descriptor ?? EvaluatorContextDescriptorDefault.Instance;
            this.criteria = criteria;
            this.caseSensitive = caseSensitive;
            this.customFunctions = customFunctions;
        }

        public object Evaluate(object theObject) => Eval(criteria, new Context(theObject, null));

        public bool Fit(object theObject)
        {
            if (ReferenceEquals(criteria, null)) return true;
            return IsTrue(Evaluate(theObject));
        }

        public ICollection Filter(IEnumerable objects)
        {
            var result = new ArrayList();
            foreach (object o in objects) if (Fit(o)) result.Add(o);
            return result;
        }

        sealed class Context
        {
            public readonly object Source;
            public readonly Context Parent;
            public Context(object source, Context parent) { Source = source; Parent = parent; }
        }

        static bool IsTrue(object value) => value is bool b && b;

        object Eval(CriteriaOperator op, Context ctx)
        {
            switch (op)
            {
                case null: return null;
                case OperandParameter p: return p.Value;
                case OperandValue v: return v.Value;
                case OperandProperty p: return ReadPath(p.PropertyName, ctx);
                case GroupOperator g:
                    if (g.OperatorType == GroupOperatorType.And)
                    {
                        foreach (CriteriaOperator o in g.Operands) if (!IsTrue(Eval(o, ctx))) return false;
                        return true;
                    }
                    foreach (CriteriaOperator o in g.Operands) if (IsTrue(Eval(o, ctx))) return true;
                    return false;
                case UnaryOperator u: return EvalUnary(u, ctx);
                case BinaryOperator b: return EvalBinary(b.OperatorType, Eval(b.LeftOperand, ctx), Eval(b.RightOperand, ctx));
                case InOperator io:
                    {
                        object left = Eval(io.LeftOperand, ctx);
                        foreach (CriteriaOperator o in io.Operands) if (AreEqual(left, Eval(o, ctx))) return true;
                        return false;
                    }
                case BetweenOperator bo:
                    {
                        object test = Eval(bo.TestExpression, ctx);
                        if (test == null) return false;
                        object begin = Eval(bo.BeginExpression, ctx), end = Eval(bo.EndExpression, ctx);
                        if (begin == null || end == null) return false;
                        return Compare(test, begin) >= 0 && Compare(test, end) <= 0;
                    }
                case FunctionOperator f: return EvalFunction(f, ctx);
                case AggregateOperand a:
                    {
                        IEnumerable items = ReferenceEquals(a.CollectionProperty, null) ? null : ReadCollection(a.CollectionProperty.PropertyName, ctx);
                        if (items == null && ReferenceEquals(a.CollectionProperty, null))
                            return EvalAggregate(a.AggregateType, a.AggregatedExpression, a.Condition, new[] { ctx.Source }, ctx.Parent ?? ctx);
                        return EvalAggregate(a.AggregateType, a.AggregatedExpression, a.Condition, items, ctx);
                    }
                case JoinOperand j:
                    return EvalAggregate(j.AggregateType, j.AggregatedExpression, j.Condition, descriptor.GetQueryContexts(ctx.Source, j.JoinTypeName), ctx);
            }
            throw new NotSupportedException("Criteria operator " + op.GetType().Name + " is not supported.");
        }

        object ReadPath(string path, Context ctx)
        {
            while (path.StartsWith("^.", StringComparison.Ordinal))
            {
                ctx = ctx.Parent ?? throw new InvalidPropertyPathException("'^' has no parent context in '" + path + "'.");
                path = path.Substring(2);
            }
            if (path == "^") return ctx.Parent?.Source;
            object current = ctx.Source;
            foreach (string part in path.Split('.'))
            {
                if (current == null) return null;
                current = descriptor.GetPropertyValue(current, part);
            }
            return current;
        }

        IEnumerable ReadCollection(string path, Context ctx)
        {
            while (path.StartsWith("^.", StringComparison.Ordinal)) { ctx = ctx.Parent; path = path.Substring(2); }
            int dot = path.LastIndexOf('.');
            object owner = dot < 0 ? ctx.Source : ReadPath(path.Substring(0, dot), ctx);
            if (owner == null) return new object[0];
            return descriptor.GetCollectionContexts(owner, dot < 0 ? path : path.Substring(dot + 1)) ?? new object[0];
        }

        object EvalAggregate(Aggregate type, CriteriaOperator expression, CriteriaOperator condition, IEnumerable items, Context ctx)
        {
            var values = new List<object>();
            int count = 0;
            foreach (object item in items ?? new object[0])
            {
                var inner = new Context(item, ctx);
                if (!ReferenceEquals(condition, null) && !IsTrue(Eval(condition, inner))) continue;
                count++;
                if (type == Aggregate.Exists) return true;
                if (type != Aggregate.Count) values.Add(ReferenceEquals(expression, null) ? item : Eval(expression, inner));
            }
            switch (type)
            {
                case Aggregate.Exists: return false;
                case Aggregate.Count: return count;
                case Aggregate.Single: return values.Count == 0 ? null : values[0];
            }
            values.RemoveAll(v => v == null);
            if (values.Count == 0) return null;
            switch (type)
            {
                case Aggregate.Max: return values.Aggregate((a, b) => Compare(a, b) >= 0 ? a : b);
                case Aggregate.Min: return values.Aggregate((a, b) => Compare(a, b) <= 0 ? a : b);
                case Aggregate.Sum: return values.Aggregate((a, b) => Arith(BinaryOperatorType.Plus, a, b));
                default:
                    object sum = values.Aggregate((a, b) => Arith(BinaryOperatorType.Plus, a, b));
                    if (sum is decimal d) return d / values.Count;
                    return Convert.ToDouble(sum, CultureInfo.InvariantCulture) / values.Count;
            }
        }

        object EvalUnary(UnaryOperator u, Context ctx)
        {
            object value = Eval(u.Operand, ctx);
            switch (u.OperatorType)
            {
                case UnaryOperatorType.IsNull: return value == null || value is DBNull;
                case UnaryOperatorType.Not: return value == null ? (object)null : !IsTrue(value);
                case UnaryOperatorType.Plus: return value;
                case UnaryOperatorType.Minus:
                    if (value == null) return null;
                    return Arith(BinaryOperatorType.Minus, ZeroOf(value), value);
                default:
                    return value == null ? null : (object)~Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
        }

        static object ZeroOf(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Decimal: return 0m;
                case TypeCode.Double: case TypeCode.Single: return 0d;
                case TypeCode.Int64: return 0L;
                default: return 0;
            }
        }

        object EvalBinary(BinaryOperatorType type, object left, object right)
        {
            switch (type)
            {
                case BinaryOperatorType.Equal: return AreEqual(left, right);
                case BinaryOperatorType.NotEqual: return !AreEqual(left, right);
                case BinaryOperatorType.Greater:
                case BinaryOperatorType.Less:
                case BinaryOperatorType.GreaterOrEqual:
                case BinaryOperatorType.LessOrEqual:
                    {
                        if (left == null || right == null) return false;
                        int c = Compare(left, right);
                        return type == BinaryOperatorType.Greater ? c > 0 : type == BinaryOperatorType.Less ? c < 0
                            : type == BinaryOperatorType.GreaterOrEqual ? c >= 0 : c <= 0;
                    }
                case BinaryOperatorType.Like:
                    if (left == null || right == null) return false;
                    return LikeRegex(Convert.ToString(right, CultureInfo.InvariantCulture)).IsMatch(Convert.ToString(left, CultureInfo.InvariantCulture));
                default:
                    return Arith(type, left, right);
            }
        }

        internal Regex LikeRegex(string pattern)
        {
            var sb = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '%') sb.Append(".*");
                else if (c == '_') sb.Append('.');
                else if (c == '[')
                {
                    int close = pattern.IndexOf(']', i + 1);
                    if (close < 0) { sb.Append("\\["); continue; }
                    string cls = pattern.Substring(i + 1, close - i - 1);
                    if (cls.StartsWith("^", StringComparison.Ordinal)) sb.Append("[^").Append(cls.Substring(1).Replace("\\", "\\\\")).Append(']');
                    else sb.Append('[').Append(cls.Replace("\\", "\\\\")).Append(']');
                    i = close;
                }
                else sb.Append(Regex.Escape(c.ToString()));
            }
            sb.Append('$');
            return new Regex(sb.ToString(), RegexOptions.Singleline | (caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase));
        }

        /// <summary>Values of the criteria language compared as the store would: numbers by value,
        /// strings without case, enums by number, persistent objects by key.</summary>
        public bool AreEqual(object left, object right)
        {
            left = Normalize(left); right = Normalize(right);
            if (left == null || right == null) return left == null && right == null;
            if (ReferenceEquals(left, right)) return true;
            return Compare(left, right) == 0;
        }

        static object Normalize(object value) => value is DBNull ? null : value;

        internal int Compare(object left, object right)
        {
            left = Normalize(left); right = Normalize(right);
            if (left == null) return right == null ? 0 : -1;
            if (right == null) return 1;
            ValueRules.Unify(ref left, ref right);
            if (left is string ls && right is string rs)
                return string.Compare(ls.TrimEnd(), rs.TrimEnd(), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            if (ValueRules.IsNumeric(left) && ValueRules.IsNumeric(right))
            {
                if (left is double || left is float || right is double || right is float)
                    return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            }
            if (left.GetType() == right.GetType() && left is IComparable cmp) return cmp.CompareTo(right);
            if (left is IComparable c2)
            {
                try { return c2.CompareTo(Convert.ChangeType(right, left.GetType(), CultureInfo.InvariantCulture)); }
                catch (Exception) { }
            }
            return Equals(left, right) ? 0 : string.CompareOrdinal(left.ToString(), right.ToString());
        }

        internal object Arith(BinaryOperatorType type, object left, object right)
        {
            left = Normalize(left); right = Normalize(right);
            if (left == null || right == null) return null;
            if (type == BinaryOperatorType.Plus && (left is string || right is string))
                return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
            if (left is DateTime ld)
            {
                if (right is DateTime rd && type == BinaryOperatorType.Minus) return ld - rd;
                if (right is TimeSpan ts) return type == BinaryOperatorType.Minus ? ld - ts : ld + ts;
            }
            if (left is TimeSpan lt && right is TimeSpan rt) return type == BinaryOperatorType.Minus ? lt - rt : lt + rt;
            if (left is Enum) left = Convert.ToInt64(left, CultureInfo.InvariantCulture);
            if (right is Enum) right = Convert.ToInt64(right, CultureInfo.InvariantCulture);
            if (left is bool lb) left = lb ? 1 : 0;
            if (right is bool rb) right = rb ? 1 : 0;
            var inv = CultureInfo.InvariantCulture;
            if (left is decimal || right is decimal)
            {
                decimal a = Convert.ToDecimal(left, inv), b = Convert.ToDecimal(right, inv);
                switch (type)
                {
                    case BinaryOperatorType.Plus: return a + b;
                    case BinaryOperatorType.Minus: return a - b;
                    case BinaryOperatorType.Multiply: return a * b;
                    case BinaryOperatorType.Divide: return a / b;
                    case BinaryOperatorType.Modulo: return a % b;
                }
            }
            else if (left is double || right is double || left is float || right is float)
            {
                double a = Convert.ToDouble(left, inv), b = Convert.ToDouble(right, inv);
                switch (type)
                {
                    case BinaryOperatorType.Plus: return a + b;
                    case BinaryOperatorType.Minus: return a - b;
                    case BinaryOperatorType.Multiply: return a * b;
                    case BinaryOperatorType.Divide: return a / b;
                    case BinaryOperatorType.Modulo: return a % b;
                }
            }
            else
            {
                long a = Convert.ToInt64(left, inv), b = Convert.ToInt64(right, inv);
                bool wide = left is long || right is long;
                long r;
                switch (type)
                {
                    case BinaryOperatorType.Plus: r = a + b; break;
                    case BinaryOperatorType.Minus: r = a - b; break;
                    case BinaryOperatorType.Multiply: r = a * b; break;
                    case BinaryOperatorType.Divide: r = a / b; break;
                    case BinaryOperatorType.Modulo: r = a % b; break;
                    case BinaryOperatorType.BitwiseAnd: r = a & b; break;
                    case BinaryOperatorType.BitwiseOr: r = a | b; break;
                    default: r = a ^ b; break;
                }
                return wide ? (object)r : (int)r;
            }
            throw new NotSupportedException("Operator " + type + " on " + left.GetType().Name + ".");
        }

        object EvalFunction(FunctionOperator f, Context ctx)
        {
            var inv = CultureInfo.InvariantCulture;
            if (f.OperatorType == FunctionOperatorType.Iif)
            {
                int i = 0;
                for (; i + 1 < f.Operands.Count; i += 2)
                    if (IsTrue(Eval(f.Operands[i], ctx))) return Eval(f.Operands[i + 1], ctx);
                return i < f.Operands.Count ? Eval(f.Operands[i], ctx) : null;
            }
            if (f.OperatorType == FunctionOperatorType.IsNull)
            {
                object first = Normalize(Eval(f.Operands[0], ctx));
                if (f.Operands.Count == 1) return first == null;
                return first ?? Eval(f.Operands[1], ctx);
            }
            object[] a = f.Operands.Select(o => Normalize(Eval(o, ctx))).ToArray();
            string S(int i) => i < a.Length && a[i] != null ? Convert.ToString(a[i], inv) : null;
            DateTime D(int i) => Convert.ToDateTime(a[i], inv);
            int I(int i) => Convert.ToInt32(a[i], inv);
            double Dbl(int i) => Convert.ToDouble(a[i], inv);
            DateTime now = DateTime.Now, today = DateTime.Today;
            DateTime weekStart = today.AddDays(-(int)today.DayOfWeek);
            switch (f.OperatorType)
            {
                case FunctionOperatorType.Custom:
                    {
                        string name = S(0);
                        ICustomFunctionOperator custom = customFunctions?.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                        if (custom == null) throw new NotSupportedException("Function '" + name + "' is not known.");
                        return custom.Evaluate(a.Skip(1).ToArray());
                    }
                case FunctionOperatorType.IsNullOrEmpty: return a[0] == null || S(0).Length == 0;
                case FunctionOperatorType.Trim: return S(0)?.Trim();
                case FunctionOperatorType.Len: return a[0] == null ? null : (object)S(0).Length;
                case FunctionOperatorType.Substring:
                    if (a[0] == null) return null;
                    return a.Length > 2 ? S(0).Substring(I(1), Math.Min(I(2), S(0).Length - I(1))) : S(0).Substring(I(1));
                case FunctionOperatorType.Upper: return S(0)?.ToUpperInvariant();
                case FunctionOperatorType.Lower: return S(0)?.ToLowerInvariant();
                case FunctionOperatorType.Concat: return string.Concat(a.Select(v => v == null ? "" : Convert.ToString(v, inv)));
                case FunctionOperatorType.ToStr: return S(0);
                case FunctionOperatorType.Replace: return S(0)?.Replace(S(1), S(2) ?? "");
                case FunctionOperatorType.Reverse: return S(0) == null ? null : new string(S(0).Reverse().ToArray());
                case FunctionOperatorType.Insert: return S(0)?.Insert(I(1), S(2));
                case FunctionOperatorType.Remove: return a.Length > 2 ? S(0)?.Remove(I(1), I(2)) : S(0)?.Remove(I(1));
                case FunctionOperatorType.CharIndex:
                    if (a[0] == null || a[1] == null) return null;
                    return a.Length > 2 ? S(1).IndexOf(S(0), I(2), StringComparison.Ordinal) : S(1).IndexOf(S(0), StringComparison.Ordinal);
                case FunctionOperatorType.PadLeft: return a.Length > 2 ? S(0)?.PadLeft(I(1), S(2)[0]) : S(0)?.PadLeft(I(1));
                case FunctionOperatorType.PadRight: return a.Length > 2 ? S(0)?.PadRight(I(1), S(2)[0]) : S(0)?.PadRight(I(1));
                case FunctionOperatorType.StartsWith: return a[0] != null && a[1] != null && S(0).StartsWith(S(1), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                case FunctionOperatorType.EndsWith: return a[0] != null && a[1] != null && S(0).EndsWith(S(1), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                case FunctionOperatorType.Contains: return a[0] != null && a[1] != null && S(0).IndexOf(S(1), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
                case FunctionOperatorType.Abs:
                    if (a[0] == null) return null;
                    return a[0] is decimal dm ? Math.Abs(dm) : a[0] is double || a[0] is float ? (object)Math.Abs(Dbl(0)) : a[0] is long lg ? Math.Abs(lg) : (object)Math.Abs(I(0));
                case FunctionOperatorType.Round:
                    if (a[0] == null) return null;
                    if (a[0] is decimal rd) return Math.Round(rd, a.Length > 1 ? I(1) : 0, MidpointRounding.AwayFromZero);
                    return Math.Round(Dbl(0), a.Length > 1 ? I(1) : 0, MidpointRounding.AwayFromZero);
                case FunctionOperatorType.Ceiling: return a[0] == null ? null : a[0] is decimal cd ? Math.Ceiling(cd) : (object)Math.Ceiling(Dbl(0));
                case FunctionOperatorType.Floor: return a[0] == null ? null : a[0] is decimal fd ? Math.Floor(fd) : (object)Math.Floor(Dbl(0));
                case FunctionOperatorType.Sign: return a[0] == null ? null : (object)Math.Sign(Convert.ToDecimal(a[0], inv));
                case FunctionOperatorType.Max: return a[0] == null ? a[1] : a[1] == null ? a[0] : Compare(a[0], a[1]) >= 0 ? a[0] : a[1];
                case FunctionOperatorType.Min: return a[0] == null ? a[1] : a[1] == null ? a[0] : Compare(a[0], a[1]) <= 0 ? a[0] : a[1];
                case FunctionOperatorType.Power: return Math.Pow(Dbl(0), Dbl(1));
                case FunctionOperatorType.Sqr: return Math.Sqrt(Dbl(0));
                case FunctionOperatorType.Exp: return Math.Exp(Dbl(0));
                case FunctionOperatorType.Log: return a.Length > 1 ? Math.Log(Dbl(0), Dbl(1)) : Math.Log(Dbl(0));
                case FunctionOperatorType.Log10: return Math.Log10(Dbl(0));
                case FunctionOperatorType.ToInt: return a[0] == null ? null : (object)Convert.ToInt32(a[0], inv);
                case FunctionOperatorType.ToLong: return a[0] == null ? null : (object)Convert.ToInt64(a[0], inv);
                case FunctionOperatorType.ToFloat: return a[0] == null ? null : (object)Convert.ToSingle(a[0], inv);
                case FunctionOperatorType.ToDouble: return a[0] == null ? null : (object)Convert.ToDouble(a[0], inv);
                case FunctionOperatorType.ToDecimal: return a[0] == null ? null : (object)Convert.ToDecimal(a[0], inv);
                case FunctionOperatorType.Now: case FunctionOperatorType.LocalDateTimeNow: return now;
                case FunctionOperatorType.UtcNow: return DateTime.UtcNow;
                case FunctionOperatorType.Today: case FunctionOperatorType.LocalDateTimeToday: return today;
                case FunctionOperatorType.LocalDateTimeYesterday: return today.AddDays(-1);
                case FunctionOperatorType.LocalDateTimeTomorrow: return today.AddDays(1);
                case FunctionOperatorType.LocalDateTimeDayAfterTomorrow: return today.AddDays(2);
                case FunctionOperatorType.LocalDateTimeThisWeek: return weekStart;
                case FunctionOperatorType.LocalDateTimeLastWeek: return weekStart.AddDays(-7);
                case FunctionOperatorType.LocalDateTimeNextWeek: return weekStart.AddDays(7);
                case FunctionOperatorType.LocalDateTimeTwoWeeksAway: return weekStart.AddDays(14);
                case FunctionOperatorType.LocalDateTimeThisMonth: return new DateTime(today.Year, today.Month, 1);
                case FunctionOperatorType.LocalDateTimeNextMonth: return new DateTime(today.Year, today.Month, 1).AddMonths(1);
                case FunctionOperatorType.LocalDateTimeThisYear: return new DateTime(today.Year, 1, 1);
                case FunctionOperatorType.LocalDateTimeNextYear: return new DateTime(today.Year + 1, 1, 1);
                case FunctionOperatorType.IsThisMonth: return a[0] != null && D(0).Year == today.Year && D(0).Month == today.Month;
                case FunctionOperatorType.IsThisYear: return a[0] != null && D(0).Year == today.Year;
                case FunctionOperatorType.IsThisWeek: return a[0] != null && D(0) >= weekStart && D(0) < weekStart.AddDays(7);
                case FunctionOperatorType.IsOutlookIntervalToday: return a[0] != null && D(0).Date == today;
                case FunctionOperatorType.IsOutlookIntervalYesterday: return a[0] != null && D(0).Date == today.AddDays(-1);
                case FunctionOperatorType.IsOutlookIntervalTomorrow: return a[0] != null && D(0).Date == today.AddDays(1);
                case FunctionOperatorType.GetDate: return a[0] == null ? null : (object)D(0).Date;
                case FunctionOperatorType.GetYear: return a[0] == null ? null : (object)D(0).Year;
                case FunctionOperatorType.GetMonth: return a[0] == null ? null : (object)D(0).Month;
                case FunctionOperatorType.GetDay: return a[0] == null ? null : (object)D(0).Day;
                case FunctionOperatorType.GetHour: return a[0] == null ? null : (object)D(0).Hour;
                case FunctionOperatorType.GetMinute: return a[0] == null ? null : (object)D(0).Minute;
                case FunctionOperatorType.GetSecond: return a[0] == null ? null : (object)D(0).Second;
                case FunctionOperatorType.GetMilliSecond: return a[0] == null ? null : (object)D(0).Millisecond;
                case FunctionOperatorType.GetDayOfWeek: return a[0] == null ? null : (object)(int)D(0).DayOfWeek;
                case FunctionOperatorType.GetDayOfYear: return a[0] == null ? null : (object)D(0).DayOfYear;
                case FunctionOperatorType.GetTimeOfDay: return a[0] == null ? null : (object)D(0).TimeOfDay.Ticks;
                case FunctionOperatorType.AddDays: return a[0] == null ? null : (object)D(0).AddDays(Dbl(1));
                case FunctionOperatorType.AddMonths: return a[0] == null ? null : (object)D(0).AddMonths(I(1));
                case FunctionOperatorType.AddYears: return a[0] == null ? null : (object)D(0).AddYears(I(1));
                case FunctionOperatorType.AddHours: return a[0] == null ? null : (object)D(0).AddHours(Dbl(1));
                case FunctionOperatorType.AddMinutes: return a[0] == null ? null : (object)D(0).AddMinutes(Dbl(1));
                case FunctionOperatorType.AddSeconds: return a[0] == null ? null : (object)D(0).AddSeconds(Dbl(1));
                case FunctionOperatorType.AddMilliSeconds: return a[0] == null ? null : (object)D(0).AddMilliseconds(Dbl(1));
                case FunctionOperatorType.AddTicks: return a[0] == null ? null : (object)D(0).AddTicks(Convert.ToInt64(a[1], inv));
                case FunctionOperatorType.AddTimeSpan: return a[0] == null ? null : (object)(D(0) + (TimeSpan)a[1]);
                case FunctionOperatorType.DateDiffDay: return a[0] == null || a[1] == null ? null : (object)(int)(D(1).Date - D(0).Date).TotalDays;
                case FunctionOperatorType.DateDiffMonth: return a[0] == null || a[1] == null ? null : (object)((D(1).Year - D(0).Year) * 12 + D(1).Month - D(0).Month);
                case FunctionOperatorType.DateDiffYear: return a[0] == null || a[1] == null ? null : (object)(D(1).Year - D(0).Year);
                // The DevExpress DateDiffHour, DateDiffMinute and DateDiffSecond functions count
                // the hour, minute or second boundaries between the two dates. This stub truncates
                // the elapsed time instead. For example, 10:59 to 11:01 gives 0 hours here but 1
                // in DevExpress.
                case FunctionOperatorType.DateDiffHour: return a[0] == null || a[1] == null ? null : (object)(int)(D(1) - D(0)).TotalHours;
                case FunctionOperatorType.DateDiffMinute: return a[0] == null || a[1] == null ? null : (object)(int)(D(1) - D(0)).TotalMinutes;
                case FunctionOperatorType.DateDiffSecond: return a[0] == null || a[1] == null ? null : (object)(int)(D(1) - D(0)).TotalSeconds;
            }
            throw new NotSupportedException("Function " + f.OperatorType + " is not supported.");
        }
    }

    /// <summary>Brings two values of the criteria language to comparable forms.</summary>
    internal static class ValueRules
    {
        public static bool IsNumeric(object v)
        {
            switch (Type.GetTypeCode(v.GetType()))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Decimal: case TypeCode.Double:
                case TypeCode.Single:
                    return !(v is Enum);
                default: return false;
            }
        }

        /// <summary>Key providers turn objects into keys where compared with a plain value.</summary>
        public static Func<object, object> KeyOf = o => null;

        public static void Unify(ref object left, ref object right)
        {
            object lk = KeyOf(left), rk = KeyOf(right);
            if (lk != null && rk != null) { left = lk; right = rk; }
            else if (lk != null) left = lk;
            else if (rk != null) right = rk;
            if (left.GetType() == right.GetType()) return;
            if (left is Enum le) left = right is string ? (object)le.ToString() : Convert.ToInt64(le, CultureInfo.InvariantCulture);
            if (right is Enum re) right = left is string ? (object)re.ToString() : Convert.ToInt64(re, CultureInfo.InvariantCulture);
            if (left is Guid && right is string rs && Guid.TryParse(rs, out Guid rg)) right = rg;
            if (right is Guid && left is string ls && Guid.TryParse(ls, out Guid lg)) left = lg;
            if (left is bool && IsNumeric(right)) left = (bool)left ? 1 : 0;
            if (right is bool && IsNumeric(left)) right = (bool)right ? 1 : 0;
            if (left is char lc) left = lc.ToString();
            if (right is char rc) right = rc.ToString();
            if (left is DateTime && right is string rds && DateTime.TryParse(rds, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime rdt)) right = rdt;
            if (right is DateTime && left is string lds && DateTime.TryParse(lds, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime ldt)) left = ldt;
            if (left is string && IsNumeric(right)) { if (decimal.TryParse((string)left, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal d)) left = d; }
            else if (right is string && IsNumeric(left)) { if (decimal.TryParse((string)right, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal d)) right = d; }
        }
    }
}
