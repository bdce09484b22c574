/*
 * TaxDateProperties carries the failure template that RuleTaxableDate reads and the period bounds
 * that the rule writes when it finds a matching return. The attribute, one per property, has the
 * validation system build RuleTaxableDate with these properties for the save and delete contexts.
 */
using DevExpress.Persistent.Validation;
using System;

namespace PelriNo.ValidationRules
{
    public class TaxDateProperties : RulePropertyValueProperties, IRuleTaxableDateProperties
    {
        public string MessageTemplateFailed { get; set; }
        public DateTime TaxablePeriodFrom { get; set; }
        public DateTime TaxablePeriodTo { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleTaxableDateAttribute : RuleBaseAttribute
    {
        protected override Type RuleType => typeof(RuleTaxableDate);

        protected override Type PropertiesType => typeof(TaxDateProperties);

        public RuleTaxableDateAttribute()
        {
            TargetContextIDs = "Save;Delete"; // IRuleProperties.TargetContextIDs setting must be set.
        }

        protected IRuleTaxableDateProperties Properties => (IRuleTaxableDateProperties)base.Properties;
    }
}
