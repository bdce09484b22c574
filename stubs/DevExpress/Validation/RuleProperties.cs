// Stand-in for the vendor's validation (DevExpress.Persistent.Validation): the properties that
// configure a rule, one interface and class per rule kind. A properties object starts with the
// [DefaultValue] that its interfaces give each member.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DevExpress.Persistent.Validation
{
    public interface IRuleBaseProperties
    {
        string Id { get; set; }
        string TargetContextIDs { get; set; }
        string TargetCriteria { get; set; }
        string CustomMessageTemplate { get; set; }
        ValidationResultType ResultType { get; set; }
        bool SkipNullOrEmptyValues { get; set; }
        bool InvertResult { get; set; }
        Type TargetType { get; set; }
    }

    public class RuleBaseProperties : IRuleBaseProperties
    {
        public RuleBaseProperties()
        {
            // Members start with the [DefaultValue] declared on them or on the interfaces they implement.
            foreach (Type type in new[] { GetType() }.Concat(GetType().GetInterfaces()))
                foreach (PropertyInfo property in type.GetProperties())
                {
                    var defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                    if (defaultValue == null) continue;
                    PropertyInfo target = GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (target != null && target.CanWrite && target.GetIndexParameters().Length == 0)
                        target.SetValue(this, defaultValue.Value);
                    else if (type.IsInterface && property.CanWrite)
                        property.SetValue(this, defaultValue.Value);
                }
        }

        public string Id { get; set; }
        public string TargetContextIDs { get; set; }
        public string TargetCriteria { get; set; }
        public string CustomMessageTemplate { get; set; }
        public ValidationResultType ResultType { get; set; } = ValidationResultType.Error;
        public bool SkipNullOrEmptyValues { get; set; }
        public bool InvertResult { get; set; }
        public Type TargetType { get; set; }
    }

    public interface IRulePropertyValueProperties : IRuleBaseProperties
    {
        string TargetPropertyName { get; set; }
    }

    public class RulePropertyValueProperties : RuleBaseProperties, IRulePropertyValueProperties
    {
        public RulePropertyValueProperties() { SkipNullOrEmptyValues = true; }
        public string TargetPropertyName { get; set; }
    }

    public interface IRuleRequiredFieldProperties : IRulePropertyValueProperties
    {
        [DefaultValue("\"{TargetPropertyName}\" must not be empty.")]
        string MessageTemplateMustNotBeEmpty { get; set; }
    }

    public class RuleRequiredFieldProperties : RulePropertyValueProperties, IRuleRequiredFieldProperties
    {
        public RuleRequiredFieldProperties() { SkipNullOrEmptyValues = false; }
        public string MessageTemplateMustNotBeEmpty { get; set; }
    }

    public interface IRuleCriteriaProperties : IRuleBaseProperties
    {
        string Criteria { get; set; }
        [DefaultValue("\"{TargetObject}\" must satisfy the criteria \"{Criteria}\".")]
        string MessageTemplateMustSatisfyCriteria { get; set; }
    }

    public class RuleCriteriaProperties : RuleBaseProperties, IRuleCriteriaProperties
    {
        public string Criteria { get; set; }
        public string MessageTemplateMustSatisfyCriteria { get; set; }
    }

    public interface IRuleUniqueValueProperties : IRulePropertyValueProperties
    {
        [DefaultValue("\"{TargetPropertyName}\" must be unique.")]
        string MessageTemplateMustBeUnique { get; set; }
    }

    public class RuleUniqueValueProperties : RulePropertyValueProperties, IRuleUniqueValueProperties
    {
        public string MessageTemplateMustBeUnique { get; set; }
    }

    public interface IRuleCombinationOfPropertiesIsUniqueProperties : IRuleBaseProperties
    {
        string TargetProperties { get; set; }
        [DefaultValue("The combination of \"{TargetProperties}\" must be unique.")]
        string MessageTemplateCombinationOfPropertiesMustBeUnique { get; set; }
    }

    public class RuleCombinationOfPropertiesIsUniqueProperties : RuleBaseProperties, IRuleCombinationOfPropertiesIsUniqueProperties
    {
        public string TargetProperties { get; set; }
        public string MessageTemplateCombinationOfPropertiesMustBeUnique { get; set; }
    }

    public interface IRuleFromBoolPropertyProperties : IRulePropertyValueProperties
    {
        [DefaultValue("\"{TargetPropertyName}\" must be true.")]
        string MessageTemplateMustBeTrue { get; set; }
    }

    public class RuleFromBoolPropertyProperties : RulePropertyValueProperties, IRuleFromBoolPropertyProperties
    {
        public RuleFromBoolPropertyProperties() { SkipNullOrEmptyValues = false; }
        public string MessageTemplateMustBeTrue { get; set; }
    }

    public interface IRuleRangeProperties : IRulePropertyValueProperties
    {
        object MinimumValue { get; set; }
        object MaximumValue { get; set; }
        [DefaultValue("\"{TargetPropertyName}\" must be from {MinimumValue} to {MaximumValue}.")]
        string MessageTemplateMustBeInRange { get; set; }
    }

    public class RuleRangeProperties : RulePropertyValueProperties, IRuleRangeProperties
    {
        public object MinimumValue { get; set; }
        public object MaximumValue { get; set; }
        public string MessageTemplateMustBeInRange { get; set; }
    }

    public interface IRuleValueComparisonProperties : IRulePropertyValueProperties
    {
        ValueComparisonType OperatorType { get; set; }
        object RightOperand { get; set; }
        [DefaultValue("\"{TargetPropertyName}\" must be {OperatorType} {RightOperand}.")]
        string MessageTemplateMustBeCompared { get; set; }
    }

    public class RuleValueComparisonProperties : RulePropertyValueProperties, IRuleValueComparisonProperties
    {
        public ValueComparisonType OperatorType { get; set; }
        public object RightOperand { get; set; }
        public string MessageTemplateMustBeCompared { get; set; }
    }

    public interface IRuleRegularExpressionProperties : IRulePropertyValueProperties
    {
        string Pattern { get; set; }
        [DefaultValue("\"{TargetPropertyName}\" must match \"{Pattern}\".")]
        string MessageTemplateMustMatchPattern { get; set; }
    }

    public class RuleRegularExpressionProperties : RulePropertyValueProperties, IRuleRegularExpressionProperties
    {
        public string Pattern { get; set; }
        public string MessageTemplateMustMatchPattern { get; set; }
    }

    public interface IRuleObjectExistsProperties : IRuleBaseProperties
    {
        string Criteria { get; set; }
        Type LooksFor { get; set; }
        [DefaultValue("An object of \"{LooksFor}\" that satisfies \"{Criteria}\" must exist.")]
        string MessageTemplateMustExist { get; set; }
    }

    public class RuleObjectExistsProperties : RuleBaseProperties, IRuleObjectExistsProperties
    {
        public string Criteria { get; set; }
        public Type LooksFor { get; set; }
        public string MessageTemplateMustExist { get; set; }
    }
}
