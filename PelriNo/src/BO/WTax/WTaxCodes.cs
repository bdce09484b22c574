/*
 * Defines the persistent withholding-tax code lookup, holding a unique code, a description, a
 * rate, an active flag and up to three GL accounts. New codes start active. The public constant
 * strings are criteria over these properties. CREDITABLE and PAYABLE pick active codes that are
 * not withholding VAT and have the matching account set. ACTIVE_WVAT picks active withholding-VAT
 * codes that have a creditable account. Each account picker is limited by the same
 * DataSourceCriteria on GLAccount.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;

namespace PelriNo.BO.WTax {
    [SysaVelStarterPackModule("PH;MM;VN;TH;LA;KH;ID;US;LK")]
    [NavigationItem("WTax")]
    [XafDisplayName("W/Tax Codes")]
    [ImageName("BO_TaxCode")]
    [XafDefaultProperty(nameof(Code))]
    [FriendlyKeyProperty(nameof(Code))]
    [DefaultListViewOptions(true, NewItemRowPosition.None)]
    [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
    [SysaVelModuleV2(ModuleValue2.WTax)]
    public class WTaxCodes : XPBaseObject {
        /// <summary>
        /// Criteria strings written against this class's properties; every one requires IsActive,
        /// and the first two exclude withholding-VAT codes.
        /// </summary>
        public const string CREDITABLE = "IsActive = True And Not IsNull(CreditableAccount) And IsWVat = False";
        public const string PAYABLE = "IsActive = True And Not IsNull(PayableAccount) And IsWVat = False";
        public const string ACTIVE_WTAX = "IsActive = True";
        /// <summary>
        /// A withholding-VAT code qualifies only with a CreditableAccount; its PayableAccount is
        /// not checked here.
        /// </summary>
        public const string ACTIVE_WVAT = "IsActive = True And IsWVat = True And Not IsNull(CreditableAccount)";
        private bool _IsActive;
        private string _Remark;
        private GLAccount _CreditableAccount;
        private GLAccount _PayableAccount;
        private GLAccount _SelfBearWTaxAccount;

        private decimal _Rate;
        private string _Description;

        private Guid _Id;

        private string _Code;

        public WTaxCodes(Session session) : base(session) {
        }

        /// <summary>
        /// Runs only for new objects, so stored codes keep their saved IsActive value.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
            IsActive = true;
        }

        /// <summary>
        /// Key(true) makes XPO generate the Guid for each new code.
        /// </summary>
        [Key(true), Browsable(false)]
        public Guid Id {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }

        /// <summary>
        /// Code is required, must be unique among WTaxCodes and holds at most 20 characters; it is
        /// also the default and friendly key property.
        /// </summary>
        [RuleUniqueValue]
        [RuleRequiredField]
        [Size(20)]
        public string Code {
            get => _Code;
            set => SetPropertyValue(nameof(Code), ref _Code, value);
        }

        [Size(250)]
        [VisibleInLookupListView(true)]
        public string Description {
            get => _Description;
            set => SetPropertyValue(nameof(Description), ref _Description, value);
        }

        /// <summary>
        /// The rate is stored as a fraction and shown with the "P" format, so 0.02 is displayed as
        /// 2%.
        /// </summary>
        [VisibleInLookupListView(true)]
        [ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p")]
        public decimal Rate {
            get => _Rate;
            set => SetPropertyValue(nameof(Rate), ref _Rate, value);
        }

        /// <summary>
        /// ImmediatePostData posts each change to the object as soon as it is edited rather than
        /// when the editor loses focus.
        /// </summary>
        [ImmediatePostData]
        public bool IsActive {
            get => _IsActive;
            set => SetPropertyValue(nameof(IsActive), ref _IsActive, value);
        }

        /// <summary>
        /// The picker lists only active, non-sub accounts whose SpecialAccount is null or has one
        /// of the listed Ids; CreditableAccount and SelfBearWTaxAccount use the same filter.
        /// </summary>
        [VisibleInListView(false)]
        [DataSourceCriteria(
            "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        public GLAccount PayableAccount {
            get => _PayableAccount;
            set => SetPropertyValue(nameof(PayableAccount), ref _PayableAccount, value);
        }

        [VisibleInListView(false)]
        [DataSourceCriteria(
            "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        public GLAccount CreditableAccount {
            get => _CreditableAccount;
            set => SetPropertyValue(nameof(CreditableAccount), ref _CreditableAccount, value);
        }

        /// <summary>
        /// This account carries the MY country tag and is hidden by an appearance rule on every
        /// code except the one whose Code is exactly 'Royalty-10%'.
        /// </summary>
        [VisibleInListView(false)]
        [DataSourceCriteria(
            "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))"),
         Country("MY"), XafDisplayName("Self Borne W/Holding Tax"),
         Appearance("SelfBearWTaxAccountOption_Hide", Criteria = "Code != 'Royalty-10%'", Visibility = ViewItemVisibility.Hide)]
        public GLAccount SelfBearWTaxAccount
        {
            get => _SelfBearWTaxAccount;
            set => SetPropertyValue(nameof(SelfBearWTaxAccount), ref _SelfBearWTaxAccount, value);
        }

        [Size(250)]
        public string Remark {
            get => _Remark;
            set => SetPropertyValue(nameof(Remark), ref _Remark, value);
        }

        [DevExpress.Xpo.DisplayName("Is Withholding VAT")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        public bool IsWVat
        {
            // IsWVat and IsSystemDefined keep their values in XPO's own property storage through
            // GetPropertyValue rather than in backing fields.
            get => GetPropertyValue<bool>(nameof(IsWVat));
            set => SetPropertyValue(nameof(IsWVat), value);
        }

        /// <summary>
        /// Hidden from both views and read-only in the model, so users cannot edit it through the
        /// UI.
        /// </summary>
        [Country("PH")]
        [VisibleInListView(false), VisibleInDetailView(false), ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.DisplayName("System-Defined Withholding Tax")]
        public bool IsSystemDefined{
            get => GetPropertyValue<bool>(nameof(IsSystemDefined));
            set => SetPropertyValue(nameof(IsSystemDefined), value);
        }
    }
}
