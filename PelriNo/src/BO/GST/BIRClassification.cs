/*
 * Holds one taxpayer's tax profile: a withholding agent category, a classification, a VAT type,
 * and either a company name or a person's names. The profile can be attached to a debtor and a
 * creditor record. New objects start as private, non-individual and non-VAT. Before an Excel
 * import, ActionBeforeImport first gives the object an Id and then attaches it to the companies
 * whose codes were set on it, deleting any profile those companies held. Address and tax identity
 * values are read from the creditor linked to this profile, which is queried through the session
 * and cached once found.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using PelriNo.Helpers;
using PelriNo.Sys.Interfaces;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.AP;
using PelriNo.Interfaces;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;

namespace PelriNo.BO.GST
{
    /// <summary>
    /// When Classification is NonIndividual the person name fields are hidden, and when it is
    /// Individual CompanyName is hidden, so only one form of name is edited at a time.
    /// </summary>
    [XafDisplayName("BIR Classification")]
    [XafDefaultProperty("Classification")]
    [AppearanceAttribute("Classification_NonIndividual", Criteria = "Classification = 'NonIndividual'", TargetItems = "FirstName;MiddleName;LastName", Visibility = ViewItemVisibility.Hide)]
    [AppearanceAttribute("Classification_Individual", Criteria = "Classification = 'Individual'", TargetItems = "CompanyName", Visibility = ViewItemVisibility.Hide)]
    [ExcelAliasClass]
    public class BIRClassification : XPBaseObject, IExcelAllowEmptyKey, IBIRClassification
    {
        private string _MiddleName;
        private string _FirstName;
        private string _CompanyName;
        private string _LastName;
        private TaxpayerClassification _Classification;
        private WithholdingAgentCategory _WACate;
        private TaxpayerType _TaxpayerType;
        private Guid _Id;
        public BIRClassification(Session session) : base(session) { }
        /// <summary>
        /// XPO calls this only for objects created in code or the UI, not for ones loaded from the
        /// database, so these defaults never overwrite stored values. A new profile therefore opens
        /// with the company name field shown.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            WACate = WithholdingAgentCategory.Private;
            Classification = TaxpayerClassification.NonIndividual;
            TaxpayerType = TaxpayerType.NonVAT;
        }

        /// <summary>
        /// With Key(true), XPO generates the Guid on save when it is still empty. GenerateNewId can
        /// assign it earlier.
        /// </summary>
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        [ExcelTemplateMember, ToolTip("Category of Withholding Agent"), XafDisplayName("Category")]
        public WithholdingAgentCategory WACate
        {
            get { return _WACate; }
            set { SetPropertyValue(nameof(WACate), ref _WACate, value); }
        }

        /// <summary>
        /// ImmediatePostData sends each change back at once, so the appearance rules on the class
        /// show or hide the name fields without waiting for a save.
        /// </summary>
        [ExcelTemplateMember, ToolTip("Taxpayer Classification")]
        [ImmediatePostData]
        public TaxpayerClassification Classification
        {
            get { return _Classification; }
            set { SetPropertyValue(nameof(Classification), ref _Classification, value); }
        }

        [ToolTip("Taxpayer Type")]
        [ImmediatePostData]
        public TaxpayerType TaxpayerType
        {
            get { return _TaxpayerType; }
            set { SetPropertyValue(nameof(TaxpayerType), ref _TaxpayerType, value); }
        }

        [VisibleInListView(false), ExcelTemplateMember, Size(150)]
        public string CompanyName
        {
            get { return _CompanyName; }
            set { SetPropertyValue(nameof(CompanyName), ref _CompanyName, value); }
        }

        [VisibleInListView(false), ExcelTemplateMember, Size(30)]
        public string LastName
        {
            get { return _LastName; }
            set { SetPropertyValue(nameof(LastName), ref _LastName, value); }
        }

        [VisibleInListView(false), ExcelTemplateMember, Size(30)]
        public string FirstName
        {
            get { return _FirstName; }
            set { SetPropertyValue(nameof(FirstName), ref _FirstName, value); }
        }

        [VisibleInListView(false), ExcelTemplateMember, Size(30)]
        public string MiddleName
        {
            get { return _MiddleName; }
            set { SetPropertyValue(nameof(MiddleName), ref _MiddleName, value); }
        }

        [ExcelTemplateMember, NonPersistent]
        public string ReportDisplayName
        {
            // Adds LastName, FirstName and MiddleName in that order, each only when non-empty,
            // with a comma before the second and third parts.
            get
            {
                string name = "";
                if (!string.IsNullOrEmpty(LastName))
                {
                    name = $"{name}{LastName}";
                }
                if (!string.IsNullOrEmpty(FirstName))
                {
                    name = $"{name}, {FirstName} ";
                }
                if (!string.IsNullOrEmpty(MiddleName))
                {
                    name = $"{name}, {MiddleName}";
                }
                return name;
            }
        }

        /// <summary>
        /// Backing field filled by the setter, for example from import data. When it is empty, the
        /// getter falls back to a lookup, and GenerateCompanyLink reads this field directly.
        /// </summary>
        private string debtorCode;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false), ExcelAliasTemplateMember]
        public string DebtorCode
        {
            // A code set explicitly wins. Otherwise the code comes from the one Debtors row whose
            // BIRClassification is this object, and no match gives null. Any exception, such as
            // SingleOrDefault finding two debtors, is caught and also returns null.
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(debtorCode))
                    {
                        var debtor = Session.Query<Debtors>().SingleOrDefault(o => o.BIRClassification == this);
                        if (debtor != null) { return debtor.CompanyCode; }
                        else { return null; }
                    }
                    else{ return debtorCode; }
                }
                catch
                {
                    return null;
                }
                

            }
            set => debtorCode = value;
        }

        private string creditorCode;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false), ExcelAliasTemplateMember]
        public string CreditorCode
        {
            // Same rules as DebtorCode, applied to Creditors.
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(creditorCode))
                    {
                        var creditor = Session.Query<Creditors>().SingleOrDefault(o => o.BIRClassification == this);
                        if (creditor != null) { return creditor.CompanyCode; }
                        else { return null; }
                    }
                    else { return creditorCode; }
                }
                catch
                {
                    return null;
                }
            }
            set => creditorCode = value;
        }

        [NonPersistent, Browsable(false)]
        public string Address
        {
            get
            {
                // Every address part comes from the linked creditor. With no creditor linked,
                // this getter returns an empty string, and DistrictCode and the creditor-based
                // interface members below return null.
                string[] arrAddress = {
                    Creditor?.Address1,
                    Creditor?.Address2,
                    Creditor?.Address3,
                    Creditor?.Address4
                };
                return string.Join(", ", arrAddress.Where(o => !string.IsNullOrEmpty(o)));
            }
        }
        [NonPersistent, Browsable(false)]
        public string DistrictCode => Creditor?.Address2;
        /// <summary>
        /// These interface members, other than CompanyName, come from the linked creditor and are
        /// null when no creditor points at this profile.
        /// </summary>
        string IBIRClassification.ZipCode => Creditor?.ZipCode;
        string IBIRClassification.RegTIN => Creditor?.RegistrationNo;
        string IBIRClassification.CompanyName => this.CompanyName;
        string IBIRClassification.BranchCode => Creditor?.BranchCode;
        [NonPersistent, VisibleInDetailView(false)]
        public string DisplayName
        {
            get
            {
                // NonIndividual profiles show the company name. Every other classification shows
                // the built person name.
                if (Classification == TaxpayerClassification.NonIndividual)
                    return CompanyName;
                else
                    return ReportDisplayName;
            }
        }

        /// <summary>
        /// The lookup result is kept in _Creditor once a creditor is found. While none is found,
        /// the query runs again on every read. If two creditors reference this profile,
        /// SingleOrDefault throws, and nothing here catches it.
        /// </summary>
        [Browsable(false)]
        private Creditors Creditor
        {
            get
            {
                if (_Creditor == null)
                    _Creditor = Session.Query<Creditors>().SingleOrDefault(o => o.BIRClassification == this);
                return _Creditor;
            }
        }
        private Creditors _Creditor;

       #region Function
        /// <summary>
        /// Writes the field directly rather than through SetPropertyValue, and only while the Id is
        /// empty, so a second call keeps the first Guid.
        /// </summary>
        public void GenerateNewId()
        {
            if (this._Id == Guid.Empty)
            {
                this._Id = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Works from the stored codes, not the looked-up ones. For each code that matches a
        /// company by CompanyCode, any profile already on that company is detached and deleted, and
        /// this profile takes its place. Returns true when at least one code matched. Empty or
        /// unmatched codes are skipped, and a CompanyCode shared by two rows makes SingleOrDefault
        /// throw.
        /// </summary>
        public bool GenerateCompanyLink()
        {
            bool isCompanyFound = false;
            if (!string.IsNullOrEmpty(debtorCode))
            {
                var debtor = Session.Query<Debtors>().Where(o => o.CompanyCode == debtorCode).SingleOrDefault();
                if (debtor != null)
                {
                    if (debtor.BIRClassification != null)
                    {
                        // The old profile is fetched by Id before the reference is cleared, so it
                        // can still be deleted once the company no longer points at it.
                        BIRClassification oldBIRClass = Session.Query<BIRClassification>().Where(o => o.Id == debtor.BIRClassification.Id).SingleOrDefault();
                        debtor.BIRClassification = null;
                        Session.Delete(oldBIRClass);
                    }
                    debtor.BIRClassification = this;
                    isCompanyFound = true;
                }
            }
            if (!string.IsNullOrEmpty(creditorCode))
            {
                var creditor = Session.Query<Creditors>().Where(o => o.CompanyCode == creditorCode).SingleOrDefault();
                if (creditor != null)
                {
                    if (creditor.BIRClassification != null)
                    {
                        BIRClassification oldBIRClass = Session.Query<BIRClassification>().Where(o => o.Id == creditor.BIRClassification.Id).SingleOrDefault();
                        creditor.BIRClassification = null;
                        Session.Delete(oldBIRClass);
                    }
                    creditor.BIRClassification = this;
                    isCompanyFound = true;
                }
            }
            return isCompanyFound;
        }

        /// <summary>
        /// Runs GenerateNewId and then GenerateCompanyLink. The boolean saying whether any company
        /// matched is not used here.
        /// </summary>
        public void ActionBeforeImport()
        {
            GenerateNewId();
            GenerateCompanyLink();
        }
        #endregion

        #region Custom Criteria Operator
        /// <summary>
        /// Returns an equality criterion on CreditorCode when that resolves to a value, otherwise
        /// one on DebtorCode, otherwise null. Both checks go through the getters, so a code set for
        /// import and a code found by lookup count alike.
        /// </summary>
        public CriteriaOperator CustomCriteriaOperator()
        {
            CriteriaOperator criteria = null;
            if (DebtorCode != null)
            {
                criteria = new BinaryOperator("DebtorCode", DebtorCode);
            }
            if (CreditorCode != null)
            {
                criteria = new BinaryOperator("CreditorCode", CreditorCode);
            }
            return criteria;
        }
        #endregion
    }
}
