// Stand-in for the vendor's validation (DevExpress.Persistent.Validation): the rules. A rule is
// checked against one target object in one object space and gives a result with its message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace DevExpress.Persistent.Validation
{
    public interface IRule
    {
        string Id { get; }
        IRuleBaseProperties Properties { get; }
        ReadOnlyCollection<string> UsedProperties { get; }
    }

    public abstract class RuleBase : IRule
    {
        private readonly IRuleBaseProperties properties;

        protected RuleBase(IRuleBaseProperties properties) { this.properties = properties; }

        public IRuleBaseProperties Properties => properties;
        public virtual Type PropertiesType => typeof(RuleBaseProperties);
        public string Id => properties.Id;
        /// <summary>The object being checked (set while the rule runs).</summary>
        public object TargetObject { get; private set; }
        /// <summary>The object space that the checked object belongs to.</summary>
        protected IObjectSpace targetObjectSpace;

        public virtual ReadOnlyCollection<string> UsedProperties =>
            new ReadOnlyCollection<string>(properties is IRulePropertyValueProperties p && !string.IsNullOrEmpty(p.TargetPropertyName)
                ? new List<string> { p.TargetPropertyName } : new List<string>());

        protected abstract bool IsValidInternal(object target, out string errorMessageTemplate);

        /// <summary>Whether the rule applies to the target in this context (its type, contexts and TargetCriteria).</summary>
        internal bool IsTargetOf(object target, ContextIdentifier context)
        {
            if (properties.TargetType != null && !properties.TargetType.IsInstanceOfType(target)) return false;
            if (!ContextIdentifier.Split(properties.TargetContextIDs).Contains(context)) return false;
            return string.IsNullOrEmpty(properties.TargetCriteria) || RuleCriteriaHelper.Fit(target, properties.TargetCriteria);
        }

        /// <summary>Checks the target; the result holds the message with its placeholders filled.</summary>
        public RuleValidationResult Validate(object target, IObjectSpace objectSpace)
        {
            TargetObject = target;
            targetObjectSpace = objectSpace;
            bool valid = IsValidInternal(target, out string template);
            string message = valid ? string.Empty : FormatMessage(string.IsNullOrEmpty(properties.CustomMessageTemplate) ? template : properties.CustomMessageTemplate, target);
            return new RuleValidationResult(this, target, valid ? ValidationState.Valid : ValidationState.Invalid, message);
        }

        /// <summary>Fills "{Name}" (or "{Name:format}") from the rule, then its properties, then the target's members.</summary>
        internal string FormatMessage(string template, object target)
        {
            if (template == null) return Id;
            return Regex.Replace(template, @"\{([^{}:]+)(:[^{}]*)?\}", match =>
            {
                string name = match.Groups[1].Value.Trim(), format = "{0" + match.Groups[2].Value + "}";
                if (name == "TargetObject") return DisplayText(target);
                foreach (object source in new object[] { this, properties })
                    if (RuleCriteriaHelper.TryGetMemberValue(source, name, out object ruleValue)) return string.Format(format, ruleValue);
                return RuleCriteriaHelper.TryGetMemberValue(target, name, out object value) ? string.Format(format, value) : match.Value;
            });
        }

        /// <summary>An object as a user knows it: its default property's value (XafDefaultProperty, DefaultProperty, FriendlyKeyProperty), else its text.</summary>
        private static string DisplayText(object target)
        {
            if (target == null) return string.Empty;
            Type type = target.GetType();
            string member = type.GetCustomAttributes<XafDefaultPropertyAttribute>(true).FirstOrDefault()?.Name
                ?? type.GetCustomAttributes<DefaultPropertyAttribute>(true).FirstOrDefault()?.Name
                ?? type.GetCustomAttributes<FriendlyKeyPropertyAttribute>(true).FirstOrDefault(a => a.GetType() == typeof(FriendlyKeyPropertyAttribute))?.MemberName;
            return member != null && RuleCriteriaHelper.TryGetMemberValue(target, member, out object value) ? Convert.ToString(value) : target.ToString();
        }

        internal static bool IsNullOrEmpty(object value) =>
            value == null || value is DBNull || (value is string s && s.Length == 0) || (value is DateTime d && d == DateTime.MinValue) || (value is ICollection c && c.Count == 0);
    }

    /// <summary>A rule on the value of one member of the target.</summary>
    public abstract class RulePropertyValue<T> : RuleBase
    {
        protected RulePropertyValue(IRulePropertyValueProperties properties) : base(properties) { }

        public new IRulePropertyValueProperties Properties => (IRulePropertyValueProperties)base.Properties;
        public override Type PropertiesType => typeof(RulePropertyValueProperties);

        /// <summary>The checked member (of the checked object's class, else of the rule's target class).</summary>
        public IMemberInfo TargetMember =>
            XafTypesInfo.Instance.FindTypeInfo(TargetObject?.GetType() ?? Properties.TargetType)?.FindMember(Properties.TargetPropertyName);

        protected abstract bool IsValueValid(T value, out string errorMessageTemplate);

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            RuleCriteriaHelper.TryGetMemberValue(target, Properties.TargetPropertyName, out object value);
            if (Properties.SkipNullOrEmptyValues && IsNullOrEmpty(value))
            {
                errorMessageTemplate = string.Empty;
                return true;
            }
            return IsValueValid(value is T typed ? typed : value == null || value is DBNull ? default(T) : (T)Convert.ChangeType(value, typeof(T)), out errorMessageTemplate);
        }
    }

    public class RuleRequiredField : RulePropertyValue<object>
    {
        public RuleRequiredField(IRuleRequiredFieldProperties properties) : base(properties) { }
        public new IRuleRequiredFieldProperties Properties => (IRuleRequiredFieldProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleRequiredFieldProperties);

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustNotBeEmpty;
            if (value is string s) return s.Trim().Length > 0;
            if (value is DateTime d) return d != DateTime.MinValue;
            return !IsNullOrEmpty(value);
        }
    }

    public class RuleCriteria : RuleBase
    {
        public RuleCriteria(IRuleCriteriaProperties properties) : base(properties) { }
        public new IRuleCriteriaProperties Properties => (IRuleCriteriaProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleCriteriaProperties);

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustSatisfyCriteria;
            return RuleCriteriaHelper.Fit(target, Properties.Criteria);
        }
    }

    public class RuleFromBoolProperty : RulePropertyValue<bool>
    {
        public RuleFromBoolProperty(IRuleFromBoolPropertyProperties properties) : base(properties) { }
        public new IRuleFromBoolPropertyProperties Properties => (IRuleFromBoolPropertyProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleFromBoolPropertyProperties);

        protected override bool IsValueValid(bool value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustBeTrue;
            return value != Properties.InvertResult;
        }
    }

    public class RuleRange : RulePropertyValue<object>
    {
        public RuleRange(IRuleRangeProperties properties) : base(properties) { }
        public new IRuleRangeProperties Properties => (IRuleRangeProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleRangeProperties);

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustBeInRange;
            return RuleCriteriaHelper.Compare(value, Properties.MinimumValue) >= 0 && RuleCriteriaHelper.Compare(value, Properties.MaximumValue) <= 0;
        }
    }

    public class RuleValueComparison : RulePropertyValue<object>
    {
        public RuleValueComparison(IRuleValueComparisonProperties properties) : base(properties) { }
        public new IRuleValueComparisonProperties Properties => (IRuleValueComparisonProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleValueComparisonProperties);

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustBeCompared;
            int c = RuleCriteriaHelper.Compare(value, Properties.RightOperand);
            switch (Properties.OperatorType)
            {
                case ValueComparisonType.NotEquals: return c != 0;
                case ValueComparisonType.GreaterThan: return c > 0;
                // In this stub, every operator other than NotEquals and GreaterThan is checked as
                // "greater than or equal", unlike XAF's RuleValueComparison, which checks Equals,
                // GreaterThanOrEqual, LessThan and LessThanOrEqual each as written. For example, a
                // LessThan rule with RightOperand 10 accepts a value of 15 here.
                default: return c >= 0;
            }
        }
    }

    public class RuleRegularExpression : RulePropertyValue<object>
    {
        public RuleRegularExpression(IRuleRegularExpressionProperties properties) : base(properties) { }
        public new IRuleRegularExpressionProperties Properties => (IRuleRegularExpressionProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleRegularExpressionProperties);

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustMatchPattern;
            return Regex.IsMatch(Convert.ToString(value) ?? string.Empty, Properties.Pattern);
        }
    }

    /// <summary>No other object of the target's class (within TargetCriteria) holds the same value.</summary>
    public class RuleUniqueValue : RulePropertyValue<object>
    {
        public RuleUniqueValue(IRuleUniqueValueProperties properties) : base(properties) { }
        public new IRuleUniqueValueProperties Properties => (IRuleUniqueValueProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleUniqueValueProperties);

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustBeUnique;
            return !RuleCriteriaHelper.OtherObjectsWithSameValues(targetObjectSpace, TargetObject, Properties.TargetCriteria, new[] { Properties.TargetPropertyName }).Any();
        }
    }

    public class RuleCombinationOfPropertiesIsUnique : RuleBase
    {
        public RuleCombinationOfPropertiesIsUnique(IRuleCombinationOfPropertiesIsUniqueProperties properties) : base(properties) { }
        public new IRuleCombinationOfPropertiesIsUniqueProperties Properties => (IRuleCombinationOfPropertiesIsUniqueProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleCombinationOfPropertiesIsUniqueProperties);

        private string[] SplitTargetProperties() => (Properties.TargetProperties ?? string.Empty)
            .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();

        public override ReadOnlyCollection<string> UsedProperties => new ReadOnlyCollection<string>(SplitTargetProperties());

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateCombinationOfPropertiesMustBeUnique;
            return !RuleCriteriaHelper.OtherObjectsWithSameValues(targetObjectSpace, target, Properties.TargetCriteria, SplitTargetProperties()).Any();
        }
    }

    /// <summary>An object of LooksFor that fits Criteria ('@This.Member' standing for the target's values) exists; InvertResult: none exists.</summary>
    public class RuleObjectExists : RuleBase
    {
        public RuleObjectExists(IRuleObjectExistsProperties properties) : base(properties) { }
        public new IRuleObjectExistsProperties Properties => (IRuleObjectExistsProperties)base.Properties;
        public override Type PropertiesType => typeof(RuleObjectExistsProperties);

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustExist;
            var values = new List<object>();
            bool anyEmpty = false;
            string criteria = Regex.Replace(Properties.Criteria ?? string.Empty, @"'@This\.([^']+)'", match =>
            {
                RuleCriteriaHelper.TryGetMemberValue(target, match.Groups[1].Value, out object value);
                anyEmpty |= IsNullOrEmpty(value);
                values.Add(value);
                return "?";
            });
            if (anyEmpty && Properties.SkipNullOrEmptyValues) return true;
            bool exists = RuleCriteriaHelper.FindObjects(targetObjectSpace, Properties.LooksFor ?? target.GetType(), criteria, values.ToArray()).Any(o => !ReferenceEquals(o, target));
            return exists != Properties.InvertResult;
        }
    }
}
