/*
 * Checks a date property against the cutoff date that AppData.GetCutoffDate reads from the
 * object's XPO session. Objects implementing IOpeningBalance must be dated before the cutoff; all
 * other objects must be dated on or after it. ComparisonModeString returns wording chosen by the
 * same IOpeningBalance test, and the failure message comes from MessageTemplateFailed in the
 * properties.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.Sys.Interfaces;
using System;

namespace PelriNo.ValidationRules
{
    public class RuleCutoffDate : RulePropertyValue<DateTime>
    {
        private const string defaultTemplate = "The \"{TargetPropertyName}\" must {ComparisonModeString} {RightOperand}.";
        /// <summary>
        /// Created on the first read of the static property and seeded with defaultTemplate.
        /// </summary>
        private static IValueManager<string> defaultMessageTemplateStringLengthComparisonFailed;
        public static string DefaultMessageTemplateStringLengthComparisonFailed
        {
            get
            {
                if (defaultMessageTemplateStringLengthComparisonFailed == null)
                {
                    defaultMessageTemplateStringLengthComparisonFailed = new SimpleValueManager<string>();
                }
                if (defaultMessageTemplateStringLengthComparisonFailed.Value == null)
                {
                    defaultMessageTemplateStringLengthComparisonFailed.Value = defaultTemplate;
                }
                return defaultMessageTemplateStringLengthComparisonFailed.Value;
            }
            set
            {
                defaultMessageTemplateStringLengthComparisonFailed.Value = value;
            }
        }

        /// <summary>
        /// The time of day is dropped before comparing, so any time on the cutoff day counts as
        /// that day. Example with cutoff day D: an opening balance dated the day before D passes
        /// and one dated D fails; any other object dated D passes and one dated the day before D
        /// fails.
        /// </summary>
        protected override bool IsValueValid(DateTime value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateFailed;
            Session session = ((XPObjectSpace)targetObjectSpace).Session;
            DateTime cutoffDate = AppData.GetCutoffDate(session);
            DateTime targetDate = new DateTime(value.Year, value.Month, value.Day);
            if (base.TargetObject is IOpeningBalance)
                return targetDate < cutoffDate;
            else
                return targetDate >= cutoffDate;
        }


        public RuleCutoffDate(IRuleCutoffDateProperties properties)
            : base(properties)
        {
        }

        public new IRuleCutoffDateProperties Properties
        {
            get { return (IRuleCutoffDateProperties)base.Properties; }
        }

        public override Type PropertiesType => typeof(CutoffDateProperties);

        public string ComparisonModeString
        {
            get
            {
                string comparisonModeString = string.Empty;

                if (base.TargetObject is IOpeningBalance)
                    comparisonModeString = "not be later than";
                else
                    comparisonModeString = "not be earlier than";

                return comparisonModeString;
            }
        }
    }
}
