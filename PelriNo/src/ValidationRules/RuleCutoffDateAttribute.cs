/*
 * Properties and attribute for RuleCutoffDate. CutoffDateProperties adds MessageTemplateFailed,
 * which the rule returns as its error template. The attribute, one per property, makes the
 * validation system create RuleCutoffDate with these properties in the Save context.
 */
using DevExpress.Persistent.Validation;
using System;

namespace PelriNo.ValidationRules
{
    public class CutoffDateProperties : RulePropertyValueProperties, IRuleCutoffDateProperties
    {
        private string messageTemplateFailed;
        public string MessageTemplateFailed
        {
            get { return this.messageTemplateFailed; }
            set { this.messageTemplateFailed = value; }
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCutoffDateAttribute : RuleBaseAttribute
    {
        protected override Type RuleType => typeof(RuleCutoffDate);

        protected override Type PropertiesType => typeof(CutoffDateProperties);

        public RuleCutoffDateAttribute()
            : base(DefaultContexts.Save)
        {
        }

        protected IRuleCutoffDateProperties Properties => (IRuleCutoffDateProperties)base.Properties;
    }
}
