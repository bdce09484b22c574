/*
 * Enforces a stock group selection for the current user. The rule fails only if the Stocks module
 * is enabled, UserDefaultValueHelper returns settings for the current user with
 * CompulsorySelectGroup set, and the validated value is null.
 * RuleCompulsorySelectStockGroupAttribute marks a property and names this rule and
 * RuleRequiredFieldProperties as the types the validation system creates. The attribute starts
 * with the Save context, and the rule's constructor replaces it with Save and Delete.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.BO.Stock;
using PelriNo.Helper;
using PelriNo.Sys;
using System;

namespace PelriNo.ValidationRules
{
    /// <summary>
    /// Limited to properties, at most one per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectStockGroupAttribute : RuleBaseAttribute
    {
        protected override Type RuleType
        { //specify the type of the rule that is being created when the value of this attribute is used.
            get { return typeof(RuleCompulsorySelectStockGroup); }
        }

        protected override Type PropertiesType => typeof(RuleRequiredFieldProperties);

        public RuleCompulsorySelectStockGroupAttribute()
            : base(DefaultContexts.Save)
        {
        }

        protected IRuleRequiredFieldProperties Properties => (IRuleRequiredFieldProperties)base.Properties;
    }

    public class RuleCompulsorySelectStockGroup : RulePropertyValue<StockGroups>
    {
        private const string defaultTemplate = "'Stock Group' must not be empty.";
        /// <summary>
        /// Shared by every instance. The static getter creates it and fills in the default text
        /// whenever its value is null.
        /// </summary>
        private static IValueManager<string> defaultMessageTemplateFailed;
        public static string DefaultMessageTemplateStringLengthComparisonFailed
        {
            get
            {
                if (defaultMessageTemplateFailed == null)
                {
                    defaultMessageTemplateFailed = new SimpleValueManager<string>();
                }
                if (defaultMessageTemplateFailed.Value == null)
                {
                    defaultMessageTemplateFailed.Value = defaultTemplate;
                }
                return defaultMessageTemplateFailed.Value;
            }
            set
            {
                defaultMessageTemplateFailed.Value = value;
            }
        }
        /// <summary>
        /// Example: with the module enabled, settings found with the group flag set, and a null
        /// value, the result is false with the default text; the same value with the flag cleared
        /// gives true. SecuritySystem.CurrentUser is cast with "as", so a user object that does not
        /// implement ISecurityUserWithRoles is passed on as null.
        /// </summary>
        protected override bool IsValueValid(StockGroups value, out string errorMessageTemplate)
        {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate))
                errorMessageTemplate = Properties.CustomMessageTemplate;
            else
                errorMessageTemplate = defaultTemplate;

            if (!SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue2.Stocks))
                return true;

            UserDefaultValues uds = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            if (uds != null && uds.CompulsorySelectGroup)
                return value != null;

            return true;
        }

        public RuleCompulsorySelectStockGroup(IRuleRequiredFieldProperties properties)
            : base(properties)
        {
            Properties.TargetContextIDs = "Save;Delete"; // IRuleProperties.TargetContextIDs setting must be set.
        }

        public IRuleRequiredFieldProperties Properties
        {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }

        public override Type PropertiesType => typeof(RuleRequiredFieldProperties);
    }
}
