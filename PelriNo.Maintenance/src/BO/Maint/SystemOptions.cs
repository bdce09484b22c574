/*
 * Gathers the application's system-wide settings into one XPO object marked NonPersistent and
 * listed under the System navigation group. It combines scalar switches, read and written by name
 * through the base class's GetPropertyValue and SetPropertyValue, with option sub-objects that are
 * shown inline as nested detail editors. The constructor builds most sub-objects against the same
 * Session it receives, so they share that session with this object. RoundingOptions is the
 * exception: it is looked up, or created, in LoadDataCore, just before the base class loads the
 * supplied SystemData array. A class-level appearance rule hides the record-creation, deletion and
 * navigation actions, so the view offers no way to add, remove or step between records.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Enums;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// The Appearance rule sets no Criteria, so it hides every action named in TargetItems whenever
    /// this object's view is shown. NonPersistent is XPO's class-level marker that keeps the type
    /// from being mapped to a table of its own.
    /// </summary>
    [NavigationItem("System")]
    [ImageName("BO_SystemOptions")]
    [Appearance("HidePersistentTypeActions",
        AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide,
        TargetItems = "New;SaveAndNew;Delete;PreviousObject;NextObject;Refresh;KIV")]
    [NonPersistent]
    public class SystemOptions : BaseSystemOptions, IDefaultEditMode
    {
        /// <summary>
        /// Each sub-object receives the same session passed to this constructor. These get-only
        /// properties are assigned only here, so they keep the same instances for the object's
        /// lifetime. RoundingOptions is not set here and stays null until LoadDataCore runs.
        /// </summary>
        public SystemOptions(Session session) : base(session)
        {
            GeneralOptions = new GeneralOptions(session);
            CustomerOptions = new CustomerOptions(session);
            SupplierOptions = new SupplierOptions(session);
            PurchaseOptions = new PurchaseOptions(session);
            StockOptions = new StockOptions(session);
            NegativeStockControlOptions = new NegativeStockControlOptions(session);
            StockReorderLevelControlOptions = new StockReorderLevelControlOptions(session);
            PackingUOMOptions = new PackingUOMOptions(session);
            DebtorPricingRuleOptions = new DebtorPricingRuleOptions(session);
            SalesTransferredDocumentOptions = new SalesTransferredDocumentOptions(session);
            PurchaseTransferredDocumentOptions = new PurchaseTransferredDocumentOptions(session);
            StockTransferredDocumentOptions = new StockTransferredDocumentOptions(session);
            SalesOptions = new SalesOptions(session);
            ReportOptions = new ReportOptions(session);
            AdjustmentOptions = new AdjustmentOptions(session);
            StockHsnControlOptions = new StockHsnControlOptions(session);
            FinanceChargeOptions = new FinanceChargeOptions(session);
            VATOptions = new VATOptions(session);
        }

        /// <summary>
        /// The tooltip gives the behaviour of the Warning and Error members. The default is None.
        /// </summary>
        [Category("System")]
        [DisplayName("Database Compatibility Check")]
        [Browsable(true)]
        [DefaultValue(DatabaseCompatibilityStrategy.None)]
        [ToolTip(
            "Warning: Show warning message if the application version is different from the database version.\r\nError: Show error message and block the connection if the application version is different from the database version.")]
        public DatabaseCompatibilityStrategy DatabaseCompatibilityCheck
        {
            // The value is keyed by nameof(DatabaseCompatibilityCheck). Renaming the property
            // therefore changes the key handed to the base class, and the same holds for every
            // property below that uses this pattern.
            get { return GetPropertyValue<DatabaseCompatibilityStrategy>(nameof(DatabaseCompatibilityCheck)); }
            set { SetPropertyValue(nameof(DatabaseCompatibilityCheck), value); }
        }

        /// <summary>
        /// ValueConverter makes XPO pass the value through QlsIdleTimeConverter when converting
        /// between QlsIdleTime and its stored form. The property shares its name with its enum
        /// type, so the nameof key is "QlsIdleTime".
        /// </summary>
        [Category("System")]
        [Browsable(true)]
        [DefaultValue(QlsIdleTime.Never)]
        [DisplayName("Disconnect QLS when")]
        [ToolTip("Automatically disconnect from QLS server when idle.")]
        [ValueConverter(typeof(QlsIdleTimeConverter))]
        public QlsIdleTime QlsIdleTime
        {
            get { return GetPropertyValue<QlsIdleTime>(nameof(QlsIdleTime)); }
            set { SetPropertyValue(nameof(QlsIdleTime), value); }
        }

        /// <summary>
        /// ImmediatePostData makes the XAF editor post each change to the object right away rather
        /// than when the editor loses focus. Appearance criteria and other view items that read
        /// this value then refresh at once.
        /// </summary>
        [Category("System")]
        [DisplayName("Restrict Users for Multiple Terminal Logins")]
        [ToolTip("Enable to restrict the same users to logging into the same databases from different terminals.")]
        [DefaultValue(false)]
        [ImmediatePostData]
        public bool RestrictMultiLogin
        {
            get { return GetPropertyValue<bool> (nameof(RestrictMultiLogin)); }
            set { SetPropertyValue (nameof(RestrictMultiLogin), value); }
        }

        /// <summary>
        /// VisibleInDetailView(false) keeps this switch out of the detail view, so this form cannot
        /// change it. Its declared default is true, unlike the other boolean switches here, which
        /// default to false or declare no default.
        /// </summary>
        [Category("System")]
        [DefaultValue(true)]
        [XafDisplayName("API DbCode Access")]
        [ToolTip("Disable this option to restrict the access of the database through API, a valid user authentication is required.")]
        [VisibleInDetailView(false)]
        [ImmediatePostData]
        public bool ApiDbCodeAccess
        {
            get { return GetPropertyValue<bool>(nameof(ApiDbCodeAccess)); }
            set { SetPropertyValue(nameof(ApiDbCodeAccess), value); }
        }

        [Category("System")]
        [DisplayName("Prompt reminder message if overwriting document number")]
        [DefaultValue(false)]
        [ImmediatePostData]
        public bool PromptDocumentCodeModificationReminder
        {
            get { return GetPropertyValue<bool>(nameof(PromptDocumentCodeModificationReminder)); }
            set { SetPropertyValue(nameof(PromptDocumentCodeModificationReminder), value); }
        }

        [Category("System")]
        [DisplayName("Activate Seasonal Themes")]
        [DefaultValue(false)]
        [ImmediatePostData]
        public bool ActivateAdditionalThemes
        {
            get { return GetPropertyValue<bool>(nameof(ActivateAdditionalThemes)); }
            set { SetPropertyValue(nameof(ActivateAdditionalThemes), value); }
        }

        /// <summary>
        /// This switch and the Show* switches that follow declare no DefaultValue, unlike the
        /// boolean options above them.
        /// </summary>
        [Category("System")]
        [DisplayName("Show Dashboard View on Start up")]
        [ToolTip("Show Dashboard View on Start up")]
        [ImmediatePostData]
        public bool ShowDashboardView
        {
            get { return GetPropertyValue<bool>(nameof(ShowDashboardView)); }
            set { SetPropertyValue(nameof(ShowDashboardView), value); }
        }

        [Category("System")]
        [DisplayName("Monthly Sales Chart")]
        [ImmediatePostData]
        public bool ShowMonthlySales
        {
            get { return GetPropertyValue<bool>(nameof(ShowMonthlySales)); }
            set { SetPropertyValue(nameof(ShowMonthlySales), value); }
        }

        [Category("System")]
        [DisplayName("Bank Account Balance")]
        [ImmediatePostData]
        public bool ShowAccountBalance
        {
            get { return GetPropertyValue<bool>(nameof(ShowAccountBalance)); }
            set { SetPropertyValue(nameof(ShowAccountBalance), value); }
        }

        [Category("System")]
        [DisplayName("Total Overdue Amount (Today, This Week and This Month)")]
        [ImmediatePostData]
        public bool ShowOverdueAnalysis
        {
            get { return GetPropertyValue<bool>(nameof(ShowOverdueAnalysis)); }
            set { SetPropertyValue(nameof(ShowOverdueAnalysis), value); }
        }

        [Category("System")]
        [DisplayName("Total Collection Amount (Today, This Week and This Month)")]
        [ImmediatePostData]
        public bool ShowCollectionAnalysis
        {
            get { return GetPropertyValue<bool>(nameof(ShowCollectionAnalysis)); }
            set { SetPropertyValue(nameof(ShowCollectionAnalysis), value); }
        }

        [Category("System")]
        [DisplayName("Total Sales Amount (Today, This Week and This Month)")]
        [ImmediatePostData]
        public bool ShowSalesAnalysis
        {
            get { return GetPropertyValue<bool>(nameof(ShowSalesAnalysis)); }
            set { SetPropertyValue(nameof(ShowSalesAnalysis), value); }
        }

        [Category("System")]
        [DisplayName("Top 3 Overdue Customer")]
        [ImmediatePostData]
        public bool ShowOverdueCustomer
        {
            get { return GetPropertyValue<bool>(nameof(ShowOverdueCustomer)); }
            set { SetPropertyValue(nameof(ShowOverdueCustomer), value); }
        }

        [Category("System")]
        [DisplayName("Top 3 Overdue Supplier")]
        [ImmediatePostData]
        public bool ShowOverdueSupplier
        {
            get { return GetPropertyValue<bool>(nameof(ShowOverdueSupplier)); }
            set { SetPropertyValue(nameof(ShowOverdueSupplier), value); }
        }

        [Category("System")]
        [DisplayName("Outstanding Sales Order By Require Date")]
        [ImmediatePostData]
        public bool ShowOutstandingSalesOrder
        {
            get { return GetPropertyValue<bool>(nameof(ShowOutstandingSalesOrder)); }
            set { SetPropertyValue(nameof(ShowOutstandingSalesOrder), value); }
        }

        [Category("System")]
        [DisplayName("Top 3 Stock Re-order")]
        [ImmediatePostData]
        public bool ShowStockReorder
        {
            get { return GetPropertyValue<bool>(nameof(ShowStockReorder)); }
            set { SetPropertyValue(nameof(ShowStockReorder), value); }
        }

        [Category("System")]
        [DisplayName("Top 3 Near Expiry Items")]
        [ImmediatePostData]
        public bool ShowNearExpiryItem
        {
            get { return GetPropertyValue<bool>(nameof(ShowNearExpiryItem)); }
            set { SetPropertyValue(nameof(ShowNearExpiryItem), value); }
        }

        [Category("System")]
        [DisplayName("Prompt Running No. Selection")]
        [ToolTip("Prompt Running No. Selection")]
        [ImmediatePostData]
        public bool PromptMultipleRunningNo
        {
            get { return GetPropertyValue<bool>(nameof(PromptMultipleRunningNo)); }
            set { SetPropertyValue(nameof(PromptMultipleRunningNo), value); }
        }

        /// <summary>
        /// LoginAttemptsAllowed and LockOutDurationNo have appearance criteria that test this flag.
        /// ImmediatePostData is what makes those two fields become enabled or disabled as soon as
        /// the box is ticked or cleared.
        /// </summary>
        [Category("System")]
        [DisplayName("Lock-Out User Account")]
        [ImmediatePostData]
        public bool UserAccountLockOut
        {
            get { return GetPropertyValue<bool>(nameof(UserAccountLockOut)); }
            set { SetPropertyValue(nameof(UserAccountLockOut), value); }
        }

        /// <summary>
        /// The field can be edited only while UserAccountLockOut is true. With the flag false it is
        /// disabled but keeps its value; for example, a stored 3 stays 3 and is still read back as
        /// 3. ValueRange declares the allowed span of 1 to 10, and the declared default is 5.
        /// </summary>
        [Category("System")]
        [ValueRange(1, 10)]
        [DefaultValue(5)]
        [Appearance("DisableLoginAttemptsAllowed", Enabled = false, Criteria = "UserAccountLockOut = False")]
        public int LoginAttemptsAllowed
        {
            get { return GetPropertyValue<int>(nameof(LoginAttemptsAllowed)); }
            set { SetPropertyValue(nameof(LoginAttemptsAllowed), value); }
        }

        /// <summary>
        /// Disabled under the same condition as LoginAttemptsAllowed. The LockOutDuration members
        /// are numbered from 1, so the enum's default numeric value of 0 matches no named member.
        /// </summary>
        [Category("System")]
        [Appearance("DisableLockOutDurationNo", Enabled = false, Criteria = "UserAccountLockOut = False")]
        public LockOutDuration LockOutDurationNo
        {
            get { return GetPropertyValue<LockOutDuration>(nameof(LockOutDurationNo)); }
            set { SetPropertyValue(nameof(LockOutDurationNo), value); }
        }

        /// <summary>
        /// Tagged with a module attribute, in the same way as PackingUOMOptions and
        /// FinanceChargeOptions further down.
        /// </summary>
        [Category("System")]
        [DisplayName("Enable 2-way authentication")]
        [SysaVelModule3Member(ModuleValue3.Maintenance)]
        [DefaultValue(false)]
        [ImmediatePostData]
        public bool EnableTwoWayAuthentication
        {
            get { return GetPropertyValue<bool>(nameof(EnableTwoWayAuthentication)); }
            set { SetPropertyValue(nameof(EnableTwoWayAuthentication), value); }
        }

        /// <summary>
        /// DetailPropertyEditor shows the referenced object's own detail view inline inside this
        /// form. The same editor is used for every option sub-object below, so editing happens
        /// directly on the instances created in the constructor.
        /// </summary>
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("General")]
        public GeneralOptions GeneralOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Customers")]
        public CustomerOptions CustomerOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Suppliers")]
        public SupplierOptions SupplierOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Sales")]
        public SalesOptions SalesOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Purchases")]
        public PurchaseOptions PurchaseOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Stocks")]
        public StockOptions StockOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Negative Stock Control")]
        public NegativeStockControlOptions NegativeStockControlOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Stock Reorder Level Control")]
        public StockReorderLevelControlOptions StockReorderLevelControlOptions { get; }

        /// <summary>
        /// This nested editor alone carries the second module attribute, with its PackingUOM value.
        /// </summary>
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Packing UOM")]
        [SysaVelModule2Member(ModuleValue2.PackingUOM)]
        public PackingUOMOptions PackingUOMOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Customer Pricing Rules")]
        public DebtorPricingRuleOptions DebtorPricingRuleOptions { get; }

        /// <summary>
        /// The XafDisplayName captions here and in the next two properties are the text the UI
        /// shows, so they are given exactly as written.
        /// </summary>
        [XafDisplayName("Transfered Document - Sales")]
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        public SalesTransferredDocumentOptions SalesTransferredDocumentOptions { get; }

        [XafDisplayName("Transfered Document - Purchases")]
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        public PurchaseTransferredDocumentOptions PurchaseTransferredDocumentOptions { get; }

        [XafDisplayName("Transfered Document - Stock")]
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        public StockTransferredDocumentOptions StockTransferredDocumentOptions { get; }

        /// <summary>
        /// Unlike the other sub-objects, this one has a private setter because LoadDataCore assigns
        /// it, not the constructor. It is null from construction until that call. The Country
        /// attribute takes several codes separated by semicolons.
        /// </summary>
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [Country("MY;BN;SG;KH")]
        public RoundingOptions RoundingOptions { get; private set; }

        /// <summary>
        /// With no XafDisplayName set, this nested editor and the next one are captioned by XAF
        /// from their property names.
        /// </summary>
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        public ReportOptions ReportOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        public AdjustmentOptions AdjustmentOptions { get; }

        /// <summary>
        /// Uses the same Country attribute as RoundingOptions, here with a single code.
        /// </summary>
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("Stock HSN Control")]
        [Country("IN")]
        public StockHsnControlOptions StockHsnControlOptions { get; }

        /// <summary>
        /// Tagged with the first module attribute, using its FinanceCharge value.
        /// </summary>
        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [SysaVelModule1Member(ModuleValue.FinanceCharge)]
        [XafDisplayName("Finance Charge")]
        public FinanceChargeOptions FinanceChargeOptions { get; }

        [EditorAlias(EditorAliases.DetailPropertyEditor)]
        [XafDisplayName("VAT")]
        public VATOptions VATOptions { get; }

        /// <summary>
        /// Resolves RoundingOptions before delegating to the base loader. GetInstance is tried
        /// first; if it returns null, CreateInstance supplies a new object for the same session, so
        /// RoundingOptions is non-null after this method. The assignment comes before
        /// base.LoadDataCore, so the property is already set while the base class processes the
        /// data array.
        /// </summary>
        protected override void LoadDataCore(SystemData[] data)
        {
            RoundingOptions = RoundingOptions.GetInstance(Session);
            if (RoundingOptions == null) RoundingOptions = RoundingOptions.CreateInstance(Session);
            base.LoadDataCore(data);
        }

        /// <summary>
        /// Choices for LockOutDurationNo. XafDisplayName gives the caption shown for each member,
        /// such as "15 minutes" for FifteenMinutes. Each member has an explicit number from 1 to 6,
        /// so reordering or inserting members does not change the value of an existing member.
        /// </summary>
        public enum LockOutDuration
        {
            [XafDisplayName("5 minutes")] FiveMinutes = 1,
            [XafDisplayName("15 minutes")] FifteenMinutes = 2,
            [XafDisplayName("30 minutes")] ThirtyMinutes = 3,
            [XafDisplayName("1 hour")] OneHour = 4,
            [XafDisplayName("24 hours")] TwentyFourHours = 5,
            [XafDisplayName("Lock Permanently")] Permanent = 6
        }
    }
}
