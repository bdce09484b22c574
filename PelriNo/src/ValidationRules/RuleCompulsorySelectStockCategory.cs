/*
 * Makes a stock category required for some users: the rule fails only when the Stocks module is
 * enabled, the current user's default-value settings exist with CompulsorySelectCategory set, and
 * no category is selected. The failure message is the rule's custom template when one is given,
 * otherwise a fixed default text. The rule is set to run on both save and delete.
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
    public class RuleCompulsorySelectStockCategory : RulePropertyValue<StockCategories>
    {
        private const string defaultTemplate = "'Stock Category' must not be empty.";
        /// <summary>
        /// Created on the first read of the static property below and filled with the default text.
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
        /// The out template is assigned before any return, so every exit carries a message. A
        /// disabled module and missing user settings both pass, so the category is required only
        /// when the user's settings ask for it.
        /// </summary>
        protected override bool IsValueValid(StockCategories value, out string errorMessageTemplate)
        {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate))
                errorMessageTemplate = Properties.CustomMessageTemplate;
            else
                errorMessageTemplate = defaultTemplate;

            if (!SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue2.Stocks))
                return true;

            UserDefaultValues uds = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            if (uds != null && uds.CompulsorySelectCategory)
                return value != null;

            return true;
        }

        public RuleCompulsorySelectStockCategory(IRuleRequiredFieldProperties properties)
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
