/*
 * Declares a RuleCriteriaBySystemOption on a class for the Save context, storing the option name,
 * its default and the criteria in the rule properties.
 */
using DevExpress.Persistent.Validation;
using System;

namespace PelriNo.ValidationRules
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RuleCriteriaBySystemOptionAttribute : RuleCriteriaAttribute
    {
        public RuleCriteriaBySystemOptionAttribute(String systemOption, String criteria, Boolean defaultOption)
            : base(DefaultContexts.Save, criteria)
        {
            Properties.SystemOption = systemOption;
            Properties.DefaultOption = defaultOption;
            Properties.Criteria = criteria;
            // Turned off so that objects whose values are null or empty still have the criteria
            // evaluated.
            Properties.SkipNullOrEmptyValues = false;
        }

        /// <summary>
        /// When no default is given, false is passed to GetSystemData.
        /// </summary>
        public RuleCriteriaBySystemOptionAttribute(string systemOption, string criteria)
            : this(systemOption, criteria, false)
        {
        }

        protected new IRuleCriteriaBySystemOptionProperties Properties => (IRuleCriteriaBySystemOptionProperties)base.Properties;

        protected override Type PropertiesType => typeof(RuleCriteriaBySystemOptionProperties);

        protected override Type RuleType => typeof(RuleCriteriaBySystemOption);
    }
}
