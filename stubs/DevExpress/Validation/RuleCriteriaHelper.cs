// Stand-in for the vendor's validation (DevExpress.Persistent.Validation): how rules read members,
// evaluate criteria (with the object layer's one evaluator) and look for other objects in the
// object space.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.Xpo;

namespace DevExpress.Persistent.Validation
{
    internal static class RuleCriteriaHelper
    {
        /// <summary>Reads a property or field, or a dotted path of them ("Stock.StockCode"); false when a member is missing.</summary>
        public static bool TryGetMemberValue(object target, string path, out object value)
        {
            value = target;
            if (string.IsNullOrEmpty(path)) return false;
            foreach (string name in path.Split('.'))
            {
                if (value == null) return true;
                if (!TryReadMember(value, name.Trim('[', ']', ' '), out value)) return false;
            }
            return true;
        }

        private static bool TryReadMember(object source, string name, out object value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = source.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.GetIndexParameters().Length == 0) { value = property.GetValue(source); return true; }
                FieldInfo field = t.GetField(name, flags);
                if (field != null) { value = field.GetValue(source); return true; }
            }
            value = null;
            return false;
        }

        public static bool Fit(object target, string criteria, params object[] parameters)
        {
            CriteriaOperator parsed = CriteriaOperator.Parse(criteria, parameters);
            if (ReferenceEquals(parsed, null)) return true;
            if (target is IXPSimpleObject persistent && persistent.Session != null)
                return new ExpressionEvaluator(persistent.ClassInfo.GetEvaluatorContextDescriptor(), parsed, persistent.Session.CaseSensitive,
                    persistent.Session.Dictionary.CustomFunctionOperators).Fit(target);
            return new ExpressionEvaluator(EvaluatorContextDescriptorDefault.Instance, parsed).Fit(target);
        }

        /// <summary>Orders two values: numbers as decimals, else by IComparable.</summary>
        public static int Compare(object left, object right)
        {
            if (left == null || right == null) return left == null ? (right == null ? 0 : -1) : 1;
            if (IsNumber(left) && IsNumber(right)) return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
            if (left is IComparable comparable)
                return comparable.CompareTo(left.GetType().IsInstanceOfType(right) ? right : Convert.ChangeType(right, left.GetType()));
            return Equals(left, right) ? 0 : 1;
        }

        private static bool IsNumber(object value) => value is byte || value is short || value is int || value is long
            || value is sbyte || value is ushort || value is uint || value is ulong || value is float || value is double || value is decimal;

        public static IEnumerable<object> FindObjects(IObjectSpace objectSpace, Type type, string criteria, params object[] parameters)
        {
            if (objectSpace == null) return Enumerable.Empty<object>();
            return objectSpace.GetObjects(type, CriteriaOperator.Parse(criteria, parameters)).Cast<object>()
                .Where(o => !objectSpace.IsDeletedObject(o));
        }

        /// <summary>
        /// Other objects of the target's class (stored or changed in the object space, not deleted,
        /// within TargetCriteria) whose members hold the same values as the target's.
        /// </summary>
        public static IEnumerable<object> OtherObjectsWithSameValues(IObjectSpace objectSpace, object target, string targetCriteria, string[] members)
        {
            if (objectSpace == null) return Enumerable.Empty<object>();
            Type type = target.GetType();
            var values = members.Select(m => { TryGetMemberValue(target, m, out object v); return v; }).ToArray();
            string criteria = string.Join(" And ", members.Select((m, i) => values[i] == null ? $"IsNull([{m}])" : $"[{m}] = ?"));
            var candidates = FindObjects(objectSpace, type, criteria, values.Where(v => v != null).ToArray())
                .Concat(objectSpace.ModifiedObjects.Cast<object>().Where(type.IsInstanceOfType))
                .Distinct();
            return candidates.Where(o => !ReferenceEquals(o, target) && !objectSpace.IsDeletedObject(o)
                && members.Select((m, i) => { TryGetMemberValue(o, m, out object v); return Equals(v, values[i]); }).All(same => same)
                && (string.IsNullOrEmpty(targetCriteria) || Fit(o, targetCriteria)));
        }
    }
}
