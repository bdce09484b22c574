/*
 * Makes a stock class required when the Stocks module is on and the current user's default-value
 * settings have CompulsorySelectClass set; otherwise any value, including null, passes. The
 * attribute placed on a property tells the validation system to build a
 * RuleCompulsorySelectStockClass with RuleRequiredFieldProperties, so a custom message template
 * set there reaches IsValueValid. The attribute registers only the Save context, but the rule's
 * constructor then sets the contexts to Save and Delete.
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
    /// At most one per property. The validation system creates the rule instance and its properties
    /// object from RuleType and PropertiesType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectStockClassAttribute : RuleBaseAttribute
    {
        protected override Type RuleType
        { //specify the type of the rule that is being created when the value of this attribute is used.
            get { return typeof(RuleCompulsorySelectStockClass); }
        }

        protected override Type PropertiesType => typeof(RuleRequiredFieldProperties);

        public RuleCompulsorySelectStockClassAttribute()
            : base(DefaultContexts.Save)
        {
        }

        protected IRuleRequiredFieldProperties Properties => (IRuleRequiredFieldProperties)base.Properties;
    }

    public class RuleCompulsorySelectStockClass : RulePropertyValue<StockClasses>
    {
        private const string defaultTemplate = "'Stock Classes' must not be empty.";
        /// <summary>
        /// Shared by all instances. The static property's getter creates it lazily and seeds it
        /// with the default text.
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
        /// The message is picked first so the out parameter is set on every path: a non-empty
        /// custom template wins, otherwise the fixed default is used. A null settings record, a
        /// cleared flag or a disabled module all pass.
        /// </summary>
        protected override bool IsValueValid(StockClasses value, out string errorMessageTemplate)
        {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate))
                errorMessageTemplate = Properties.CustomMessageTemplate;
            else
                errorMessageTemplate = defaultTemplate;

            if (!SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue2.Stocks))
                return true;

            UserDefaultValues uds = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            if (uds != null && uds.CompulsorySelectClass)
                return value != null;

            return true;
        }

        public RuleCompulsorySelectStockClass(IRuleRequiredFieldProperties properties)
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
