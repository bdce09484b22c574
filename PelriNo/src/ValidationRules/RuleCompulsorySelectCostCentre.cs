/*
 * Defines DevExpress XAF validation rules that can require a reference property (cost centre,
 * agent, supplier or customer category, location, project, purchaser) to be filled, but only when
 * the current user's default-value setting asks for it. Each rule class derives from
 * RulePropertyValue<T> and overrides IsValueValid. That method first picks the error message, then
 * passes the value whenever the module is off or no setting exists. When the setting's matching
 * flag is on, it requires a non-null value. Each paired attribute class names its rule type and
 * RuleRequiredFieldProperties, so a property can be decorated to get that rule. Each rule's
 * constructor sets its contexts to Save and Delete.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using SYSAVEL.ERP.Sys.Plugin.Base;
using PelriNo.BO;
using PelriNo.BO.AR;
using PelriNo.BO.AP;
using PelriNo.BO.Others;
using PelriNo.Helper;
using PelriNo.Sys;

namespace PelriNo.ValidationRules {
    /// <summary>
    /// Requires a CostCentre value when the current user's setting has CompulsorySelectCostCentre
    /// on; otherwise any value, including null, passes.
    /// </summary>
    public class RuleCompulsorySelectCostCentre : RulePropertyValue<CostCentre> {

        /// <summary>
        /// Message used when the rule's properties carry no custom template; IsValueValid reads
        /// this constant directly.
        /// </summary>
        private const string defaultTemplate = "'Cost Centre' must not be empty.";
        /// <summary>
        /// Static, so one holder is shared by every instance of this rule class; it is created
        /// lazily by the property below.
        /// </summary>
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Lazily creates the value manager on first read and fills it with defaultTemplate
        /// whenever its value is null, so a read never returns null.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Returns true to pass and false to fail. errorMessageTemplate is assigned before any
        /// return because C# requires an out parameter to be set on every path, including the early
        /// passes.
        /// </summary>
        protected override bool IsValueValid(CostCentre value, out string errorMessageTemplate) {
            // A non-empty CustomMessageTemplate wins; a null or empty one falls back to the
            // default text.
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;
            
            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Example: with the flag on and no cost centre picked, value is null and the rule
            // fails with "'Cost Centre' must not be empty.". With the flag off or no setting
            // found, it falls through and passes.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectCostCentre) return value != null;
            // Reached when no setting was returned or the flag is off, so the field stays
            // optional.
            return true;
        }

        /// <summary>
        /// Receives the properties built for this rule and narrows them to
        /// IRuleRequiredFieldProperties through the Properties member below.
        /// </summary>
        public RuleCompulsorySelectCostCentre(IRuleRequiredFieldProperties properties) :
            base(properties) {
            // Overwrites whatever contexts the properties held, so the rule runs on both Save and
            // Delete, even when the attribute supplied only Save.
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Hides the base Properties with a typed view of the same object, so CustomMessageTemplate
        /// and TargetContextIDs can be read without casting at each use. The cast throws if the
        /// properties object does not implement the interface.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Reports RuleRequiredFieldProperties as this rule's properties class, matching what the
        /// attributes in this file declare.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Allows one use per property and attaches RuleCompulsorySelectAgent to the decorated
    /// SalesPersons property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectAgentAttribute : RuleBaseAttribute {
        /// <summary>
        /// Tells the validation system which rule class to build for the decorated property.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectAgent); }
        }
        /// <summary>
        /// Must agree with the rule's PropertiesType, since the rule's constructor casts its
        /// properties to IRuleRequiredFieldProperties.
        /// </summary>
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        /// <summary>
        /// Starts with the Save context only; the rule's constructor later replaces it with Save
        /// and Delete.
        /// </summary>
        public RuleCompulsorySelectAgentAttribute() : base(DefaultContexts.Save) { }
        /// <summary>
        /// Typed view of the attribute's own properties, for the same reason as the rule's
        /// Properties member.
        /// </summary>
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// Same pattern as the cost centre rule, applied to a SalesPersons value. It is gated by the
    /// CompulsorySelectSalesPerson flag, not a flag named after agents.
    /// </summary>
    public class RuleCompulsorySelectAgent : RulePropertyValue<SalesPersons> {

        /// <summary>
        /// Text shown when a required agent is missing and no custom template is set.
        /// </summary>
        private const string defaultTemplate = "'Agent' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Same lazy holder as in the cost centre rule, but a separate static field, so each rule
        /// class keeps its own stored message.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Sets the message first, then applies the same module gate and per-user check as the
        /// other rules.
        /// </summary>
        protected override bool IsValueValid(SalesPersons value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Example: a user whose setting has CompulsorySelectSalesPerson on fails validation on
            // a record with no agent; a user with no setting record passes.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectSalesPerson) return value != null;
            return true;
        }

        /// <summary>
        /// Forces the Save and Delete contexts, as in every rule class here.
        /// </summary>
        public RuleCompulsorySelectAgent(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Same typed Properties view as the other rules.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Properties class the framework uses for this rule.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Attaches RuleCompulsorySelectCreditorCategory to a single CreditorCategory property, with
    /// Save as the attribute's starting context.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectCreditorCategoryAttribute : RuleBaseAttribute {
        /// <summary>
        /// Maps the attribute to the creditor category rule.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectCreditorCategory); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        /// <summary>
        /// The Save context given here is overwritten by the rule's constructor.
        /// </summary>
        public RuleCompulsorySelectCreditorCategoryAttribute() : base(DefaultContexts.Save) { }
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// Requires a CreditorCategory when the user's CompulsorySelectCreditorCategory flag is on. Its
    /// message calls the field 'Supplier Category'.
    /// </summary>
    public class RuleCompulsorySelectCreditorCategory : RulePropertyValue<CreditorCategory> {

        /// <summary>
        /// The field is labelled 'Supplier Category' in the message, though the type is
        /// CreditorCategory.
        /// </summary>
        private const string defaultTemplate = "'Supplier Category' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Lazily initialised message holder for this rule class only.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Checks the same Sales module and user-default-value module type as the other rules
        /// before it looks at the creditor flag.
        /// </summary>
        protected override bool IsValueValid(CreditorCategory value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Only a null category fails; any non-null CreditorCategory passes, whatever its
            // contents.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectCreditorCategory) return value != null;
            return true;
        }

        /// <summary>
        /// Sets Save and Delete as the contexts after the base constructor stores the properties.
        /// </summary>
        public RuleCompulsorySelectCreditorCategory(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Typed view of the base properties.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Same properties class as the other rules.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Attaches RuleCompulsorySelectDebtorCategory to one DebtorCategory property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectDebtorCategoryAttribute : RuleBaseAttribute {
        /// <summary>
        /// Maps the attribute to the debtor category rule.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectDebtorCategory); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        public RuleCompulsorySelectDebtorCategoryAttribute() : base(DefaultContexts.Save) { }
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// Requires a DebtorCategory when CompulsorySelectDebtorCategory is on. Its message calls the
    /// field 'Customer Category'.
    /// </summary>
    public class RuleCompulsorySelectDebtorCategory : RulePropertyValue<DebtorCategory> {

        /// <summary>
        /// The field is labelled 'Customer Category' in the message, though the type is
        /// DebtorCategory.
        /// </summary>
        private const string defaultTemplate = "'Customer Category' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Same lazy default-message holder, kept separately for this class.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// The message is chosen before the gates, so a custom template still applies when the flag
        /// forces the check.
        /// </summary>
        protected override bool IsValueValid(DebtorCategory value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Example: flag on and value null returns false; flag on and any category set returns
            // true.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectDebtorCategory) return value != null;
            return true;
        }

        /// <summary>
        /// Contexts become Save and Delete.
        /// </summary>
        public RuleCompulsorySelectDebtorCategory(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Typed view of the base properties.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Properties class reported to the framework.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Attaches RuleCompulsorySelectDetailLocation to one StockLocations property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectDetailLocationAttribute : RuleBaseAttribute {
        /// <summary>
        /// Maps the attribute to the detail location rule.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectDetailLocation); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        public RuleCompulsorySelectDetailLocationAttribute() : base(DefaultContexts.Save) { }
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// Checks a StockLocations value, like RuleCompulsorySelectLocation below. The two differ only
    /// in the setting flag they read (CompulsorySelectDetailLocation here) and in their message
    /// text.
    /// </summary>
    public class RuleCompulsorySelectDetailLocation : RulePropertyValue<BO.Stock.StockLocations> {

        /// <summary>
        /// Message text that separates this rule's failures from the plain location rule's.
        /// </summary>
        private const string defaultTemplate = "'Detail Location' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Lazy holder that starts from the detail location message.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Same flow: choose the message, skip when the module is off, then consult the current
        /// user's setting.
        /// </summary>
        protected override bool IsValueValid(BO.Stock.StockLocations value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // The CompulsorySelectDetailLocation flag alone decides whether null is rejected.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectDetailLocation) return value != null;
            return true;
        }

        /// <summary>
        /// Contexts become Save and Delete.
        /// </summary>
        public RuleCompulsorySelectDetailLocation(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Typed view of the base properties.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Properties class reported to the framework.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Attaches RuleCompulsorySelectLocation to one StockLocations property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectLocationAttribute : RuleBaseAttribute {
        /// <summary>
        /// Maps the attribute to the location rule.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectLocation); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        public RuleCompulsorySelectLocationAttribute() : base(DefaultContexts.Save) { }
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// StockLocations rule gated by CompulsorySelectLocation. A user can require this one and leave
    /// the detail location rule optional, or the other way round.
    /// </summary>
    public class RuleCompulsorySelectLocation : RulePropertyValue<BO.Stock.StockLocations> {

        /// <summary>
        /// Message shown when a required location is missing.
        /// </summary>
        private const string defaultTemplate = "'Location' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Separate lazy message holder for this class.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Same gating order as the other rules: message, module check, then user setting.
        /// </summary>
        protected override bool IsValueValid(BO.Stock.StockLocations value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;

            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Fails only when the flag is on and no location is set.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectLocation) return value != null;
            return true;
        }

        /// <summary>
        /// Contexts become Save and Delete.
        /// </summary>
        public RuleCompulsorySelectLocation(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Typed view of the base properties.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Properties class reported to the framework.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Attaches RuleCompulsorySelectDetailProject to one Project property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectDetailProjectAttribute : RuleBaseAttribute {
        /// <summary>
        /// Maps the attribute to the detail project rule.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectDetailProject); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        public RuleCompulsorySelectDetailProjectAttribute() : base(DefaultContexts.Save) { }
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// Project rule gated by CompulsorySelectDetailProject. It checks the same type as
    /// RuleCompulsorySelectProject but reads a different flag.
    /// </summary>
    public class RuleCompulsorySelectDetailProject : RulePropertyValue<Project> {

        /// <summary>
        /// Message text that separates this rule from the plain project rule.
        /// </summary>
        private const string defaultTemplate = "'Detail Project' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Separate lazy message holder for this class.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Returns true early whenever the module is disabled, whatever the value.
        /// </summary>
        protected override bool IsValueValid(Project value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Example: CompulsorySelectDetailProject on and value null gives false with "'Detail
            // Project' must not be empty.".
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectDetailProject) return value != null;
            return true;
        }

        /// <summary>
        /// Contexts become Save and Delete.
        /// </summary>
        public RuleCompulsorySelectDetailProject(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Typed view of the base properties.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Properties class reported to the framework.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Attaches RuleCompulsorySelectPurchaser to one Purchasers property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectPurchaserAttribute : RuleBaseAttribute {
        /// <summary>
        /// Maps the attribute to the purchaser rule.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectPurchaser); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        public RuleCompulsorySelectPurchaserAttribute() : base(DefaultContexts.Save) { }
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// Requires a Purchasers value when CompulsorySelectPurchaser is on. It still uses the same
    /// Sales module gate as every other rule here.
    /// </summary>
    public class RuleCompulsorySelectPurchaser : RulePropertyValue<Purchasers> {

        /// <summary>
        /// Message shown when a required purchaser is missing.
        /// </summary>
        private const string defaultTemplate = "'Purchaser' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Separate lazy message holder for this class.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Chooses the message, applies the module gate, then reads the current user's setting
        /// through the rule's target object space.
        /// </summary>
        protected override bool IsValueValid(Purchasers value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Only a null purchaser fails, and only when the flag is on.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectPurchaser) return value != null;
            return true;
        }

        /// <summary>
        /// Contexts become Save and Delete.
        /// </summary>
        public RuleCompulsorySelectPurchaser(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Typed view of the base properties.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Properties class reported to the framework.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Attaches RuleCompulsorySelectProject to one Project property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectProjectAttribute : RuleBaseAttribute {
        /// <summary>
        /// Maps the attribute to the project rule.
        /// </summary>
        protected override Type RuleType {
            get { return typeof(RuleCompulsorySelectProject); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        public RuleCompulsorySelectProjectAttribute() : base(DefaultContexts.Save) { }
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }

    /// <summary>
    /// Project rule gated by CompulsorySelectProject, which is separate from the detail project
    /// flag.
    /// </summary>
    public class RuleCompulsorySelectProject : RulePropertyValue<Project> {

        /// <summary>
        /// Message shown when a required project is missing.
        /// </summary>
        private const string defaultTemplate = "'Project' must not be empty.";
        private static IValueManager<string> defaultMessageTemplateFailed;

        /// <summary>
        /// Separate lazy message holder for this class.
        /// </summary>
        public static string DefaultMessageTemplateStringLengthComparisonFailed {
            get {
                if ((defaultMessageTemplateFailed == null)) { defaultMessageTemplateFailed = new SimpleValueManager<string>(); }
                if ((defaultMessageTemplateFailed.Value == null)) { defaultMessageTemplateFailed.Value = defaultTemplate; }
                return (defaultMessageTemplateFailed.Value);
            }
            set { defaultMessageTemplateFailed.Value = value; }
        }

        /// <summary>
        /// Same flow as the other rules: message, module gate, then the per-user flag.
        /// </summary>
        protected override bool IsValueValid(Project value, out string errorMessageTemplate) {
            if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate)) errorMessageTemplate = Properties.CustomMessageTemplate;
            else errorMessageTemplate = defaultTemplate;

            // Skip if Module not Enabled
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Sales, ModuleType.PelriNo_UserDefaultValue)) return true;
            
            // Get User Default Value
            var userDefaultValueSetting = UserDefaultValueHelper.GetUserDefaultValueSetting(targetObjectSpace, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
            // Example: with a setting whose CompulsorySelectProject is false, a null project
            // passes.
            if (userDefaultValueSetting != null && userDefaultValueSetting.CompulsorySelectProject) return value != null;
            return true;
        }

        /// <summary>
        /// Contexts become Save and Delete.
        /// </summary>
        public RuleCompulsorySelectProject(IRuleRequiredFieldProperties properties) :
            base(properties) {
            Properties.TargetContextIDs = "Save;Delete";
        }

        /// <summary>
        /// Typed view of the base properties.
        /// </summary>
        public new IRuleRequiredFieldProperties Properties { get { return (IRuleRequiredFieldProperties)base.Properties; } }

        /// <summary>
        /// Properties class reported to the framework.
        /// </summary>
        public override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
    }

    /// <summary>
    /// Single-use property attribute that names RuleCompulsorySelectStockCategory as its rule and
    /// RuleRequiredFieldProperties as its properties class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectStockCategoryAttribute : RuleBaseAttribute {
        protected override Type RuleType {
            // The rule type the validation system builds for the decorated property.
            get { return typeof(RuleCompulsorySelectStockCategory); }
        }
        protected override Type PropertiesType {
            get { return typeof(RuleRequiredFieldProperties); }
        }
        /// <summary>
        /// Starts with the Save context, like the other attributes.
        /// </summary>
        public RuleCompulsorySelectStockCategoryAttribute() : base(DefaultContexts.Save) { }
        /// <summary>
        /// Typed view of the attribute's properties.
        /// </summary>
        protected IRuleRequiredFieldProperties Properties {
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }
}
