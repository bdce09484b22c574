// Stand-in for the vendor's validation (DevExpress.Persistent.Validation): the rule attributes.
// Each attribute holds a properties object of its rule kind and builds its rule for the class or
// member that it decorates.
using System;
using System.Reflection;

namespace DevExpress.Persistent.Validation
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class RuleBaseAttribute : Attribute
    {
        private readonly IRuleBaseProperties properties;

        protected RuleBaseAttribute(string id, string targetContextIDs)
        {
            properties = (IRuleBaseProperties)Activator.CreateInstance(PropertiesType);
            properties.Id = id;
            properties.TargetContextIDs = targetContextIDs;
        }
        protected RuleBaseAttribute(string targetContextIDs) : this(null, targetContextIDs) { }
        protected RuleBaseAttribute() : this(null, null) { }

        protected abstract Type RuleType { get; }
        protected abstract Type PropertiesType { get; }
        public IRuleBaseProperties Properties => properties;
        /// <summary>The rule being declared, as derived attributes reach its properties.</summary>
        protected RuleBaseAttribute Rule => this;

        public string CustomMessageTemplate { get => properties.CustomMessageTemplate; set => properties.CustomMessageTemplate = value; }
        public string TargetCriteria { get => properties.TargetCriteria; set => properties.TargetCriteria = value; }
        public string TargetContextIDs { get => properties.TargetContextIDs; set => properties.TargetContextIDs = value; }
        /// <summary>
        /// The stub's ValidationResultType has only Error and Warning, unlike XAF, whose enum also
        /// has Information.
        /// </summary>
        public ValidationResultType ResultType { get => properties.ResultType; set => properties.ResultType = value; }
        public bool SkipNullOrEmptyValues { get => properties.SkipNullOrEmptyValues; set => properties.SkipNullOrEmptyValues = value; }
        public bool InvertResult { get => properties.InvertResult; set => properties.InvertResult = value; }

        /// <summary>Called with the class that declares the rule (for a member rule, the member's class).</summary>
        protected virtual void OnSetDeclaringClass(Type classType)
        {
            if (properties.TargetType == null) properties.TargetType = classType;
        }

        protected virtual void EnsurePropertiesAreCorrectlyAssignedCore() { }

        /// <summary>Builds the rule for a class (member null) or for a member of it.</summary>
        internal RuleBase CreateRule(Type declaringClass, MemberInfo member)
        {
            if (member != null && properties is IRulePropertyValueProperties propertyValue && string.IsNullOrEmpty(propertyValue.TargetPropertyName))
                propertyValue.TargetPropertyName = member.Name;
            OnSetDeclaringClass(declaringClass);
            EnsurePropertiesAreCorrectlyAssignedCore();
            if (string.IsNullOrEmpty(properties.Id))
                properties.Id = declaringClass.Name + "_" + (member != null ? member.Name + "_" : "") + GetType().Name.Replace("Attribute", "");
            var rule = (RuleBase)Activator.CreateInstance(RuleType, properties);
            return rule;
        }
    }

    public class RuleRequiredFieldAttribute : RuleBaseAttribute
    {
        /// <summary>
        /// DefaultContexts.Save is a string constant in this stub, so it is passed as the context
        /// list itself. In XAF, DefaultContexts is an enum, and the rule attributes have separate
        /// overloads that take it.
        /// </summary>
        public RuleRequiredFieldAttribute() : this(null, DefaultContexts.Save) { }
        public RuleRequiredFieldAttribute(string targetContextIDs) : this(null, targetContextIDs) { }
        public RuleRequiredFieldAttribute(string id, string targetContextIDs) : base(id, targetContextIDs) { }
        public RuleRequiredFieldAttribute(string id, string targetContextIDs, string messageTemplate) : base(id, targetContextIDs) { CustomMessageTemplate = messageTemplate; }
        protected override Type RuleType => typeof(RuleRequiredField);
        protected override Type PropertiesType => typeof(RuleRequiredFieldProperties);
    }

    public class RuleCriteriaAttribute : RuleBaseAttribute
    {
        public RuleCriteriaAttribute(string criteria) : this(null, DefaultContexts.Save, criteria) { }
        public RuleCriteriaAttribute(string targetContextIDs, string criteria) : this(null, targetContextIDs, criteria) { }
        public RuleCriteriaAttribute(string id, string targetContextIDs, string criteria) : base(id, targetContextIDs) { Properties.Criteria = criteria; }
        public RuleCriteriaAttribute(string id, string targetContextIDs, string criteria, string messageTemplate) : this(id, targetContextIDs, criteria) { CustomMessageTemplate = messageTemplate; }
        protected override Type RuleType => typeof(RuleCriteria);
        protected override Type PropertiesType => typeof(RuleCriteriaProperties);
        public new IRuleCriteriaProperties Properties => (IRuleCriteriaProperties)base.Properties;
    }

    public class RuleUniqueValueAttribute : RuleBaseAttribute
    {
        public RuleUniqueValueAttribute() : this(null, DefaultContexts.Save) { }
        public RuleUniqueValueAttribute(string targetContextIDs) : this(null, targetContextIDs) { }
        public RuleUniqueValueAttribute(string id, string targetContextIDs) : base(id, targetContextIDs) { }
        protected override Type RuleType => typeof(RuleUniqueValue);
        protected override Type PropertiesType => typeof(RuleUniqueValueProperties);
    }

    public class RuleCombinationOfPropertiesIsUniqueAttribute : RuleBaseAttribute
    {
        public RuleCombinationOfPropertiesIsUniqueAttribute(string targetProperties) : this(null, DefaultContexts.Save, targetProperties) { }
        public RuleCombinationOfPropertiesIsUniqueAttribute(string id, string targetContextIDs, string targetProperties) : base(id, targetContextIDs) { Properties.TargetProperties = targetProperties; }
        public RuleCombinationOfPropertiesIsUniqueAttribute(string id, string targetContextIDs, string targetProperties, string messageTemplate) : this(id, targetContextIDs, targetProperties) { CustomMessageTemplate = messageTemplate; }
        protected override Type RuleType => typeof(RuleCombinationOfPropertiesIsUnique);
        protected override Type PropertiesType => typeof(RuleCombinationOfPropertiesIsUniqueProperties);
        public new IRuleCombinationOfPropertiesIsUniqueProperties Properties => (IRuleCombinationOfPropertiesIsUniqueProperties)base.Properties;
    }

    public class RuleFromBoolPropertyAttribute : RuleBaseAttribute
    {
        public RuleFromBoolPropertyAttribute() : this(null, DefaultContexts.Save) { }
        public RuleFromBoolPropertyAttribute(string targetContextIDs) : this(null, targetContextIDs) { }
        public RuleFromBoolPropertyAttribute(string id, string targetContextIDs) : base(id, targetContextIDs) { }
        public RuleFromBoolPropertyAttribute(string id, string targetContextIDs, string messageTemplate) : base(id, targetContextIDs) { CustomMessageTemplate = messageTemplate; }
        protected override Type RuleType => typeof(RuleFromBoolProperty);
        protected override Type PropertiesType => typeof(RuleFromBoolPropertyProperties);
    }

    public class RuleRangeAttribute : RuleBaseAttribute
    {
        public RuleRangeAttribute(object minimumValue, object maximumValue) : this(null, DefaultContexts.Save, minimumValue, maximumValue) { }
        public RuleRangeAttribute(string targetContextIDs, object minimumValue, object maximumValue) : this(null, targetContextIDs, minimumValue, maximumValue) { }
        public RuleRangeAttribute(string id, string targetContextIDs, object minimumValue, object maximumValue) : base(id, targetContextIDs)
        {
            Properties.MinimumValue = minimumValue;
            Properties.MaximumValue = maximumValue;
        }
        protected override Type RuleType => typeof(RuleRange);
        protected override Type PropertiesType => typeof(RuleRangeProperties);
        public new IRuleRangeProperties Properties => (IRuleRangeProperties)base.Properties;
    }

    public class RuleValueComparisonAttribute : RuleBaseAttribute
    {
        /// <summary>
        /// The stub's ValueComparisonType offers only NotEquals, GreaterThan and
        /// GreaterThanOrEqual, unlike XAF, which also has Equals, LessThan and LessThanOrEqual.
        /// </summary>
        public RuleValueComparisonAttribute(ValueComparisonType operatorType, object rightOperand) : this(null, DefaultContexts.Save, operatorType, rightOperand) { }
        public RuleValueComparisonAttribute(string targetContextIDs, ValueComparisonType operatorType, object rightOperand) : this(null, targetContextIDs, operatorType, rightOperand) { }
        public RuleValueComparisonAttribute(string id, string targetContextIDs, ValueComparisonType operatorType, object rightOperand) : base(id, targetContextIDs)
        {
            Properties.OperatorType = operatorType;
            Properties.RightOperand = rightOperand;
        }
        protected override Type RuleType => typeof(RuleValueComparison);
        protected override Type PropertiesType => typeof(RuleValueComparisonProperties);
        public new IRuleValueComparisonProperties Properties => (IRuleValueComparisonProperties)base.Properties;
    }

    public class RuleRegularExpressionAttribute : RuleBaseAttribute
    {
        public RuleRegularExpressionAttribute(string targetContextIDs, string pattern) : this(null, targetContextIDs, pattern) { }
        public RuleRegularExpressionAttribute(string id, string targetContextIDs, string pattern) : base(id, targetContextIDs) { Properties.Pattern = pattern; }
        protected override Type RuleType => typeof(RuleRegularExpression);
        protected override Type PropertiesType => typeof(RuleRegularExpressionProperties);
        public new IRuleRegularExpressionProperties Properties => (IRuleRegularExpressionProperties)base.Properties;
    }

    public class RuleObjectExistsAttribute : RuleBaseAttribute
    {
        public RuleObjectExistsAttribute(string criteria) : this(null, DefaultContexts.Save, criteria) { }
        public RuleObjectExistsAttribute(string id, string targetContextIDs, string criteria) : base(id, targetContextIDs) { Properties.Criteria = criteria; }
        public Type LooksFor { get => Properties.LooksFor; set => Properties.LooksFor = value; }
        protected override Type RuleType => typeof(RuleObjectExists);
        protected override Type PropertiesType => typeof(RuleObjectExistsProperties);
        public new IRuleObjectExistsProperties Properties => (IRuleObjectExistsProperties)base.Properties;
    }
}
