/*
 * Holds the general ledger settings as bindable properties on an XPO object, with every setter
 * going through SetPropertyValue so XPO raises change notice and calls OnChanged. OnChanged reacts
 * to the two reporting-standard dropdowns by setting the UseMPERS and UseMFRS flags, which the
 * view shows as not editable. LoadDataCore runs after the base has read the stored values,
 * supplies a country-based date format when none came back, and fills DatePreview. The DateFormat
 * setter keeps that preview in step on later edits. Most properties use private fields with
 * initial values, while PostRVDescToGL keeps its value in the base property bag instead.
 */
using System;
using System.ComponentModel;
using System.Linq;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Common;
using PelriNo.Common;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;
namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Settings page for general ledger options; it is not a table of its own, BaseSystemOptions
    /// loads and saves its values, and the toolbar is hidden in the view.
    /// </summary>
    [NonPersistent()]
    [ModelDefault("HideToolBar", "True")]
    public class GeneralOptions : BaseSystemOptions
    {
        /// <summary>
        /// Only forwards the session to the base; the fields below hold their initializer values
        /// until something loads or sets them.
        /// </summary>
        public GeneralOptions(Session session) : base(session) { }

        /// <summary>
        /// Null for a fresh instance; LoadDataCore treats null or empty as nothing stored and picks
        /// a default, and the DateFormat setter never writes null or empty back.
        /// </summary>
        private string _DateFormat;
        private bool _AllowModifyAfterKnockOff;
        private bool _AllowModifyAfterBankRecon;
        private bool _AllowLowerCaseInGLAccountDescription;
        private string _AccountCodeFormat;
        /// <summary>
        /// These initializers give a fresh instance its starting values; the DefaultValue
        /// attributes on the properties are a separate thing and do not assign these fields.
        /// </summary>
        private PostDescToGLStrategy _PostDescToGL = PostDescToGLStrategy.OverwriteAll;
        private ReportingStandardsMY _ReportStdMY = ReportingStandardsMY.None;
        private ReportingStandards _ReportStd = ReportingStandards.None;
        private bool _EnableInvoiceTaxType;
        private ForexPostingStrategy _ForexPostingStrategy = ForexPostingStrategy.AlwaysExchangeRateVariance;
        private bool _AllowMultipleWindows;
        private bool _ConsolidateTaxPosting;
        private bool _UseGroupModeOnBankRecon;
        /// <summary>
        /// Only OnChanged in this class writes these two flags, so they follow the
        /// reporting-standard dropdowns rather than direct user input.
        /// </summary>
        private bool _UseMPERS = false;
        private bool _UseMFRS = false;
        private bool _CompulsorySelectPaymentMethod = false;
        private bool _MultiPaymentMultiGLPosting = false;
        private PVDetailDescription _PVDetailDesc = PVDetailDescription.HeaderOnly;
        private RVDetailDescription _RVDetailDesc = RVDetailDescription.Header;
        /// <summary>
        /// Keeps UseMPERS and UseMFRS in step with whichever reporting standard was picked, so the
        /// two read-only flags never disagree with the dropdown.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Setting UseMPERS or UseMFRS below re-enters OnChanged with those names, which match
            // neither branch, so the cascade stops after one level.
            base.OnChanged(propertyName, oldValue, newValue);
            // The comparison is on the enum name as text, so renaming an enum member silently
            // stops the flags from being set.
            if (propertyName == "ReportStdMY")
            {
                // Picking MPERS turns MFRS off and MFRS turns MPERS off; any other choice clears
                // both.
                if (newValue.ToString() == "UseMPERS")
                {
                    // SetPropertyValue calls OnChanged again only when a flag actually changes
                    // value, so repeating the same choice raises nothing further.
                    this.UseMPERS = true;
                    this.UseMFRS = false;
                }
                else if (newValue.ToString() == "UseMFRS")
                {
                    this.UseMPERS = false;
                    this.UseMFRS = true;
                }
                else
                {
                    // For example, switching ReportStdMY from UseMFRS to None leaves both flags
                    // false.
                    this.UseMPERS = false;
                    this.UseMFRS = false;

                }
            }
            // This dropdown can only switch MPERS, and leaves UseMFRS as it was.
            if (propertyName == "ReportStd")
            {
                // Any value other than UseMPERS, None included, sets the flag false.
                if (newValue.ToString() == "UseMPERS")
                {
                    this.UseMPERS = true;
                }
                else
                {
                    this.UseMPERS = false;
                }
            }

        }

        /// <summary>
        /// Fills the date format by country when none is stored, then builds the preview from it.
        /// </summary>
        protected override void LoadDataCore(SystemData[] systemData)
        {
            // The base runs first, so the empty check below sees whatever format the base has
            // loaded.
            base.LoadDataCore(systemData);

            // A stored format, even one differing from the country default, is never overwritten
            // here.
            if (string.IsNullOrEmpty(_DateFormat))
            {
                // Only the first row coded CountryCode is read, and the comparisons below are
                // exact and case-sensitive, so a value of ph falls to the dd/MM/yyyy branch.
                SystemData d = systemData.FirstOrDefault(o => o.SystemDataCode == "CountryCode");
                if (d != null)
                {
                    // For a country code other than PH or CN the format is dd/MM/yyyy, the same
                    // as when the CountryCode row is missing.
                    if (d.SystemDataValue == "PH") _DateFormat = "MM/dd/yyyy";
                    else if (d.SystemDataValue == "CN") _DateFormat = "yyyy-MM-dd";
                    else _DateFormat = "dd/MM/yyyy";
                }
                else _DateFormat = "dd/MM/yyyy";

            }
            // The preview is rebuilt on every load, whether the format was stored or just
            // defaulted; because the field is used directly, no change notice is raised for
            // DateFormat here.
            DatePreview = DateTime.Now.ToString(_DateFormat);
        }

        /// <summary>
        /// Starts at OverwriteAll through its field initializer, unlike the RV option below.
        /// </summary>
        [DisplayName("PV - Post Desc to GL"), ToolTip("Default Post Description to GL Option in Payment Voucher "), Category("General")]
        public PostDescToGLStrategy PostDescToGL { get => _PostDescToGL; set => SetPropertyValue(nameof(PostDescToGL), ref _PostDescToGL, value); }

        [DisplayName("RV - Post Desc to GL"), ToolTip("Default Post Description to GL Option in Receipt Voucher "), Category("General")]
        public PostDescToGLStrategy PostRVDescToGL
        {
            // Stored through the base property bag rather than a field, so it has no initial value
            // set in this class.
            get { return GetPropertyValue<PostDescToGLStrategy>(nameof(PostRVDescToGL)); }
            set { SetPropertyValue(nameof(PostRVDescToGL), value); }
        }

        
        /// <summary>
        /// ImmediatePostData makes the view push each edit at once, so the preview refreshes as
        /// soon as the format changes; the predefined values are suggestions, and the setter takes
        /// any other text that formats.
        /// </summary>
        [DisplayName("Date Format"), ToolTip("This option is to set the date format which displayed by system\r\nIt will take affects on each screen which has 'Date' column\r\nYou can display either 'dd/MM/YYYY' = Day / Month / Year 'MM/dd/yyyy' = Month / Day / Year or even your own date format."), Category("General")]
        [ImmediatePostData()]
        [ModelDefault("PredefinedValues", "dd/MM/yyyy;MM/dd/yyyy;dd-MMM-yyyy;MMM-dd-yyyy;yyyy-MM-dd;dd MMM, yyyy;MMM dd, yyyy")]
        public string DateFormat
        {
            get
            {
                return _DateFormat;
            }
            set
            {
                // Empty or null input is ignored and the previous format is kept.
                if (!string.IsNullOrEmpty(value))
                {
                    // Most text is accepted, because letters that are not format specifiers are
                    // copied as they are; a lone character is read as a standard format and throws
                    // if it is not one, for example Q, as does an unclosed quote. The catch then
                    // drops the error, so DateFormat and DatePreview both keep their old values.
                    try
                    {
                        // The preview is built first, so a format that makes ToString throw is
                        // rejected before the value is stored.
                        DatePreview = DateTime.Now.ToString(value);
                        // This raises change notice for DateFormat and calls OnChanged, which has
                        // no branch for it.
                        SetPropertyValue(nameof(DateFormat), ref _DateFormat, value);
                        // DatePreview has no setter of its own that raises change notice, so the
                        // view is told here.
                        RaisePropertyChangedEvent(nameof(DatePreview));
                    }
                    catch
                    {
                    }
                }
                
            }
        }
        /// <summary>
        /// Read-only text showing today's date in the chosen format, for example 25/12/2024 for
        /// dd/MM/yyyy.
        /// </summary>
        public string DatePreview { get; private set; }

        /// <summary>
        /// The setter stores any text as given, including empty, which the tooltip calls free text
        /// format; no pattern check happens here.
        /// </summary>
        [DisplayName("Account Code Format"), ToolTip("After set the account code format, all account codes have to follow this setting Example in sample database.\r\nThe standard format set as AAA-AAAA.\r\n(A: an alphanumeric character in the position, this is A-Z, 0-9), so the account for sales software is 100-0100.)\r\nLeave this empty if you want to use free text format.\r\n\r\nNote: It will not affect on debtor and creditor code"), Category("General")]
        [Browsable(true), Casing(Sys.Common.CharacterCasing.Upper)]
        [DefaultValue("AAA-AAAA")]
        public string AccountCodeFormat
        {
            get { return _AccountCodeFormat; }
            set { SetPropertyValue(nameof(AccountCodeFormat), ref _AccountCodeFormat, value); }
        }
        /// <summary>
        /// This and the two options below are plain field-backed flags; ImmediatePostData pushes
        /// each toggle to the object at once.
        /// </summary>
        [DisplayName("Allow Modify After BankRecon"), ToolTip("If this option is enabled, system will allow you update the transaction documents' status or amount after bank recon cleared."), Category("General")]
        [DefaultValue(false)]
        [ImmediatePostData()]
        [Browsable(true)]
        public bool AllowModifyAfterBankRecon
        {
            get { return _AllowModifyAfterBankRecon; }
            set { SetPropertyValue(nameof(AllowModifyAfterBankRecon), ref _AllowModifyAfterBankRecon, value); }
        }

        [DisplayName("Allow Modify After KnockOff"), ToolTip("If this option is enabled, system will allow you update the transaction documents after knock off."), Category("General")]
        [DefaultValue(false)]
        [ImmediatePostData()]
        [Browsable(true)]
        public bool AllowModifyAfterKnockOff
        {
            get { return _AllowModifyAfterKnockOff; }
            set { SetPropertyValue(nameof(AllowModifyAfterKnockOff), ref _AllowModifyAfterKnockOff, value); }
        }

        [DisplayName("Allow Lower Case in the Description of Accounts"), ToolTip("If this option is enabled, system will allow you input lower case in the Account Description."), Category("General")]
        [DefaultValue(false)]
        [ImmediatePostData()]
        [Browsable(true)]
        public bool AllowLowerCaseInGLAccountDescription
        {
            get { return _AllowLowerCaseInGLAccountDescription; }
            set { SetPropertyValue(nameof(AllowLowerCaseInGLAccountDescription), ref _AllowLowerCaseInGLAccountDescription, value); }
        }


        /// <summary>
        /// OnChanged matches this property and ReportStd by string literal, while the setters use
        /// nameof, so renaming either property stops the flag updates unless those strings are
        /// changed too.
        /// </summary>
        [DisplayName("Reporting Standards"), ImmediatePostData()]
        [Country("MY")]
        [DefaultValue(ReportingStandardsMY.None)]
        [Category("General")]
        public ReportingStandardsMY ReportStdMY
        {
            get { return _ReportStdMY; }
            set { SetPropertyValue(nameof(ReportStdMY), ref _ReportStdMY, value); }
        }

        /// <summary>
        /// Unlike ReportStdMY, this has no DefaultValue attribute, though its field still starts at
        /// None.
        /// </summary>
        [DisplayName("Reporting Standards"), ImmediatePostData()]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        [Category("General")]
        public ReportingStandards ReportStd
        {
            get { return _ReportStd; }
            set { SetPropertyValue(nameof(ReportStd), ref _ReportStd, value); }
        }

        /// <summary>
        /// Not editable in the view; OnChanged sets it from either dropdown.
        /// </summary>
        [DisplayName("Use International Financial Reporting Standards (IFRS)"), ImmediatePostData()]
        [ModelDefault("AllowEdit", "false")]
        [Category("General")]
        public bool UseMPERS { get => _UseMPERS; set => SetPropertyValue(nameof(UseMPERS), ref _UseMPERS, value); }

        /// <summary>
        /// Set only by the ReportStdMY branch of OnChanged; a change to ReportStd never touches it.
        /// </summary>
        [DisplayName("Use Malaysia Financial Reporting Standards (MFRS)"), ImmediatePostData()]
        [Country("MY")]
        [ModelDefault("AllowEdit", "false")]
        [Category("General")]
        public bool UseMFRS { get => _UseMFRS; set => SetPropertyValue(nameof(UseMFRS), ref _UseMFRS, value); }

        [DisplayName("Enable Invoice Tax Type"), ToolTip("Enable this option to set the Tax Type of transactions."), ImmediatePostData()]
        [Country("KH")]
        [DefaultValue(false)]
        [Category("General")]
        public bool EnableInvoiceTaxType { get => _EnableInvoiceTaxType; set => SetPropertyValue(nameof(EnableInvoiceTaxType), ref _EnableInvoiceTaxType, value); }

        /// <summary>
        /// Starts at AlwaysExchangeRateVariance from its field, and has no ImmediatePostData,
        /// unlike most options here.
        /// </summary>
        [DisplayName("Forex Gain/Loss Posting Strategy"), Category("General")]
        public ForexPostingStrategy ForexPostingStrategy
        {
            get => _ForexPostingStrategy;
            set => SetPropertyValue(nameof(ForexPostingStrategy), ref _ForexPostingStrategy, value);
        }

        [ToolTip("Allow to open multiple windows"), ImmediatePostData()]
        [DefaultValue(true)]
        [Category("General")]
        public bool AllowMultipleWindows { get => _AllowMultipleWindows; set => SetPropertyValue(nameof(AllowMultipleWindows), ref _AllowMultipleWindows, value); }

        [ToolTip("Enable this option to consolidate tax posting in journal"), ImmediatePostData()]
        [DisplayName("Consolidate Tax Posting in Journal")]
        [DefaultValue(false)]
        [Category("General")]
        public bool ConsolidateTaxPosting { get => _ConsolidateTaxPosting; set => SetPropertyValue(nameof(ConsolidateTaxPosting), ref _ConsolidateTaxPosting, value); }
       
        /// <summary>
        /// Browsable(false) hides it from the view, so users cannot toggle it on this page.
        /// </summary>
        [ToolTip("Enable this option to use group mode on Bank Reconciliation"), ImmediatePostData()]
        [DisplayName("Use Group mode on Bank Reconciliation")]
        [DefaultValue(true)]
        [Browsable(false)]
        [Category("General")]
        public bool UseGroupModeOnBankRecon { get => _UseGroupModeOnBankRecon; set => SetPropertyValue(nameof(UseGroupModeOnBankRecon), ref _UseGroupModeOnBankRecon, value); }

        /// <summary>
        /// Has no DefaultValue attribute; its field starts false.
        /// </summary>
        [DisplayName("Compulsory select Payment Method"), ImmediatePostData()]
        [Category("General")]
        public bool CompulsorySelectPaymentMethod { get => _CompulsorySelectPaymentMethod; set => SetPropertyValue(nameof(CompulsorySelectPaymentMethod), ref _CompulsorySelectPaymentMethod, value); }

        [DisplayName("Enable Multi GL Posting for Multi Payment Method"), ImmediatePostData()]
        [DefaultValue(false)]
        [Category("General")]
        public bool MultiPaymentMultiGLPosting { get => _MultiPaymentMultiGLPosting; set => SetPropertyValue(nameof(MultiPaymentMultiGLPosting), ref _MultiPaymentMultiGLPosting, value); }

        /// <summary>
        /// PV starts at HeaderOnly and RV below at Header; the two use separate enum types, so
        /// their members need not match.
        /// </summary>
        [DisplayName("PV – Display Detail Description"), Category("General")]
        public PVDetailDescription PVDetailDesc
        {
            get => _PVDetailDesc;
            set => SetPropertyValue(nameof(PVDetailDesc), ref _PVDetailDesc, value);
        }

        [DisplayName("RV – Display Detail Description"), Category("General")]
        public RVDetailDescription RVDetailDesc
        {
            get => _RVDetailDesc;
            set => SetPropertyValue(nameof(RVDetailDesc), ref _RVDetailDesc, value);
        }

    }
}
