/*
 * Holds one set of taxpayer details (TIN, branch, address, classification, and either a company
 * name or a person's name) and keeps them consistent as they are filled in. Values arrive in three
 * ways: typed in, copied from a chosen GLBIRClsValue through OnChanged, or pulled by SetBirCompany
 * from the debtor or creditor behind a GL account. OnChanged empties the name fields whenever
 * Classification changes, so each fill path sets Classification before the names. DisplayName and
 * both save rules branch on Classification: a non-individual needs and shows CompanyName, and an
 * individual needs at least one name part and shows the joined name.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// The two Appearance rules hide the name fields that don't fit the current classification. The
    /// uniqueness rule rejects a save when another record has the same RegTIN and BranchCode pair,
    /// e.g. 123-456-789 with branch 0000 twice.
    /// </summary>
    [SysaVelModule(ModuleValue.SAPull)]
    [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
    [ExpandObjectMembers(ExpandObjectMembers.Never)]
    [Appearance("Classification_NonIndividual", TargetItems = "FirstName;LastName;MiddleName", Criteria = "Classification = 'NonIndividual'", Visibility = ViewItemVisibility.Hide)]
    [Appearance("Classification_Individual", TargetItems = "CompanyName", Criteria = "Classification = 'Individual'", Visibility = ViewItemVisibility.Hide)]
    [RuleCombinationOfPropertiesIsUnique("RegTIN; BranchCode",TargetContextIDs = "Save")]
    public class GLBIRClsInfo : XPBaseObject, IBIRClassification
    {
        /// <summary>
        /// The numbers 1 and 2 match GLBIRClsValue's enums of the same names. OnChanged and
        /// SetBirCompany convert between them by casting the number, so renumbering either side
        /// would copy the wrong member.
        /// </summary>
        public enum TaxpayerClassification
        {
            [XafDisplayName("Non-Individual")]
            NonIndividual = 1,
            Individual = 2,
        }
        public enum WithholdingAgentCategory
        {
            Private = 1,
            Government = 2,
        }
        public enum TaxpayerType
        {
            [XafDisplayName("Non-VAT")]
            NonVAT = 1,
            VAT = 2,
        }

        private Guid _Id;
        private string _RegTIN;
        private string _CompanyName;
        private string _Address;
        private string _DistrictCode;
        private string _ZipCode;
        private string _MiddleName;
        private string _FirstName;
        private string _LastName;
        private TaxpayerClassification _Classification;
        private WithholdingAgentCategory _WACate;
        private TaxpayerType _Type;
        /// <summary>
        /// Starts as 0000, which the 3-to-5-digit rule on BranchCode accepts, so a new record
        /// passes that rule untouched.
        /// </summary>
        private string _BranchCode = "0000";
        /// <summary>
        /// Backs the non-persistent picker, so the chosen GLBIRClsValue is held only in memory and
        /// is never saved with this record.
        /// </summary>
        private GLBIRClsValue _GLBIRClsValue;
        public GLBIRClsInfo(Session session) : base(session)
        {
        }

        /// <summary>
        /// Sets defaults for new records only. Classification moves from the enum's zero default to
        /// NonIndividual, which runs OnChanged's clearing branch while the names are still empty,
        /// so nothing is lost.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            WACate = WithholdingAgentCategory.Private;
            Classification = TaxpayerClassification.NonIndividual;
            Type = TaxpayerType.NonVAT;
        }
        [XafDisplayName("Category")]
        [ToolTip("Category of Withholding Agent")]
        public WithholdingAgentCategory WACate
        {
            get { return _WACate; }
            set { SetPropertyValue(nameof(WACate), ref _WACate, value); }
        }
        [ToolTip("Taxpayer Classification")]
        [ImmediatePostData]
        public TaxpayerClassification Classification
        {
            get { return _Classification; }
            set { SetPropertyValue(nameof(Classification), ref _Classification, value); }
        }
        [ToolTip("Taxpayer Type")]
        [XafDisplayName("Taxpayer Type")]
        [ImmediatePostData]
        public TaxpayerType Type
        {
            get { return _Type; }
            set { SetPropertyValue(nameof(Type), ref _Type, value); }
        }

        /// <summary>
        /// Runs after each property change made through SetPropertyValue. Only a newly picked
        /// GLBIRClsValue and a change of Classification are handled here.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Picking a value copies every field it has. GLBIRClsValue has no taxpayer type, so
            // Type keeps its current value. Clearing the picker (null) copies nothing and leaves
            // all fields as they were.
            if (propertyName=="GLBIRClsValue" && newValue!=null)
            {
                GLBIRClsValue glBIRClsValue = (GLBIRClsValue)newValue;
                // Classification is copied first because its change runs the clearing branch
                // below. Names and the company name copied afterwards therefore survive. Example:
                // Individual = 2 casts to Individual = 2.
                Classification = (GLBIRClsInfo.TaxpayerClassification)glBIRClsValue.Classification;
                WACate = (GLBIRClsInfo.WithholdingAgentCategory)glBIRClsValue.WACate;
                CompanyName = glBIRClsValue.CompanyName;
                Address = glBIRClsValue.Address;
                RegTIN = glBIRClsValue.RegTIN;
                BranchCode = glBIRClsValue.BranchCode;
                DistrictCode = glBIRClsValue.DistrictCode;
                ZipCode = glBIRClsValue.ZipCode;
                LastName = glBIRClsValue.LastName;
                MiddleName = glBIRClsValue.MiddleName;
                FirstName = glBIRClsValue.FirstName;
            }
            else if (propertyName == "Classification")
            {
                LastName = "";
                MiddleName = "";
                FirstName = "";
                CompanyName = "";
            }
        }

        /// <summary>
        /// Key(true) lets XPO generate the Guid itself; the property is hidden from both views.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }
        /// <summary>
        /// Not stored; it serves only as a picker whose choice OnChanged copies into this record's
        /// own fields. ImmediatePostData posts the choice at once, so the copied values appear
        /// while the user is still editing.
        /// </summary>
        [ImmediatePostData]
        [NonPersistent]
        [VisibleInDetailView(false)]
        public GLBIRClsValue GLBIRClsValue { 
            get { return  _GLBIRClsValue;}
            set { SetPropertyValue(nameof(GLBIRClsValue), ref _GLBIRClsValue, value); }
        }

        /// <summary>
        /// The edit mask shows nine digits in three groups, while the column itself allows up to 20
        /// characters.
        /// </summary>
        [Size(20), DisplayName("Reg/TIN")]
        [ModelDefault("EditMask", "000-000-000")]
        public string RegTIN
        {
            get => _RegTIN;
            set => SetPropertyValue(nameof(RegTIN), ref _RegTIN, value);
        }

        /// <summary>
        /// The save rule accepts 3 to 5 digits only: 000 and 00012 pass, while 12 and 12A fail.
        /// </summary>
        [DisplayName("BranchCode")]
        [ModelDefault("EditMask", "#####")]
        [RuleRegularExpression(DefaultContexts.Save, @"^[0-9]{3,5}$",CustomMessageTemplate = "Invalid TIN Branch Code")]
        [ImmediatePostData]
        public string BranchCode
        {
            get => _BranchCode;
            set => SetPropertyValue(nameof(BranchCode), ref _BranchCode, value);
        }
        [Size(150), DisplayName("Company Name")]
        public string CompanyName
        {
            get => _CompanyName;
            set => SetPropertyValue(nameof(CompanyName), ref _CompanyName, value);
        }

        [Size(100), DisplayName("Sub street, Street, Barangay")]
        public string Address
        {
            get => _Address;
            set => SetPropertyValue(nameof(Address), ref _Address, value);
        }

        [Size(100), DisplayName("District, City")]
        public string DistrictCode
        {
            get => _DistrictCode;
            set => SetPropertyValue(nameof(DistrictCode), ref _DistrictCode, value);
        }
        [Size(5), DisplayName("Zipcode")]
        public string ZipCode
        {
            get => _ZipCode;
            set => SetPropertyValue(nameof(ZipCode), ref _ZipCode, value);
        }

        [Size(30)]
        [VisibleInListView(false)]
        public string LastName
        {
            get { return _LastName; }
            set { SetPropertyValue(nameof(LastName), ref _LastName, value); }
        }
        [Size(30)]
        [VisibleInListView(false)]
        public string FirstName
        {
            get { return _FirstName; }
            set { SetPropertyValue(nameof(FirstName), ref _FirstName, value); }
        }
        [Size(30)]
        [VisibleInListView(false)]
        public string MiddleName
        {
            get { return _MiddleName; }
            set { SetPropertyValue(nameof(MiddleName), ref _MiddleName, value); }
        }

        /// <summary>
        /// Fills the TIN, branch and address from the debtor (AR account) or creditor (AP account)
        /// whose CompanyCode equals the account's GLAccountCode. Nothing changes when the account
        /// is null, has any other SACode, or has no matching debtor or creditor. Address1 goes to
        /// Address and Address2 to DistrictCode. When the party has no BIRClassification, the
        /// classification, names and category keep their current values.
        /// </summary>
        public void SetBirCompany(GLAccount birCompany)
        {
            if (birCompany != null)
            {
                if (birCompany.SACode == SAType.AR)
                {
                    // The debtor is found by matching CompanyCode to the account code. FindObject
                    // returns null when none matches, and that ends the call.
                    PelriNo.BO.AR.Debtors debtors = Session.FindObject<PelriNo.BO.AR.Debtors>(new BinaryOperator(nameof(PelriNo.BO.AR.Debtors.CompanyCode), birCompany.GLAccountCode));
                    if (debtors != null)
                    {
                        PelriNo.BO.GST.BIRClassification birClassification = debtors.BIRClassification;
                        // Values are copied as they are. The RegTIN mask applies only in the
                        // editor, and the branch-code rule is checked only on save.
                        RegTIN = debtors.RegistrationNo;
                        BranchCode = debtors.BranchCode;
                        Address = debtors.Address1;
                        DistrictCode = debtors.Address2;
                        ZipCode = debtors.ZipCode;
                        // Classification is set before the names, so the clearing in OnChanged
                        // runs first and the names set after it are kept. All fields go through
                        // the setters.
                        if (birClassification != null)
                        {                           
                            Classification = (GLBIRClsInfo.TaxpayerClassification)birClassification.Classification;
                            CompanyName = birClassification.CompanyName;
                            LastName = birClassification.LastName;
                            MiddleName = birClassification.MiddleName;
                            FirstName = birClassification.FirstName;
                            WACate = (GLBIRClsInfo.WithholdingAgentCategory)birClassification.WACate;
                        }
                    }
                }
                else if (birCompany.SACode == SAType.AP)
                {
                    // Same lookup as the AR branch, run against creditors for AP accounts.
                    PelriNo.BO.AP.Creditors creditors = Session.FindObject<PelriNo.BO.AP.Creditors>(new BinaryOperator(nameof(PelriNo.BO.AP.Creditors.CompanyCode), birCompany.GLAccountCode));
                    if (creditors != null)
                    {
                        PelriNo.BO.GST.BIRClassification birClassification = creditors.BIRClassification;
                        RegTIN = creditors.RegistrationNo;
                        BranchCode = creditors.BranchCode;
                        Address = creditors.Address1;
                        DistrictCode = creditors.Address2;
                        ZipCode = creditors.ZipCode;
                        // As in the AR branch, Classification is set before the names.
                        if (birClassification != null)
                        { 
                            Classification = (GLBIRClsInfo.TaxpayerClassification)birClassification.Classification;
                            CompanyName = birClassification.CompanyName;
                            LastName = birClassification.LastName;
                            MiddleName = birClassification.MiddleName;
                            FirstName = birClassification.FirstName;
                            WACate = (GLBIRClsInfo.WithholdingAgentCategory)birClassification.WACate;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Joins the non-empty parts as Last, First, Middle, putting ", " before First and before
        /// Middle. Example: Santos, Maria, Cruz gives "Santos, Maria, Cruz"; with no LastName,
        /// Maria and Cruz give ", Maria, Cruz". The result is empty when all three parts are empty.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [VisibleInDetailView(false)]
        public string ReportDisplayName
        {
            get
            {
                string result = "";
                if (!string.IsNullOrEmpty(LastName))
                {
                    result += LastName;
                }
                if (!string.IsNullOrEmpty(FirstName))
                {
                    result = result + ", " + FirstName;
                }
                if (!string.IsNullOrEmpty(MiddleName))
                {
                    result = result + ", " + MiddleName;
                }
                return result;
            }
        }

        /// <summary>
        /// A non-individual shows CompanyName, which is null if never set; an individual shows
        /// ReportDisplayName. With only a getter, the value is always derived from the current
        /// fields.
        /// </summary>
        [XafDisplayName("Display Name")]
        public string DisplayName
        {
            get
            {
                if (Classification == TaxpayerClassification.NonIndividual)
                    return CompanyName;
                else
                    return ReportDisplayName;
            }
        }

        /// <summary>
        /// Read by the save rule, which fails only for a non-individual whose CompanyName is null
        /// or empty. An individual always passes here.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty("RuleIsCompanyNameNotNull", DefaultContexts.Save, "Please enter value for Company Name!")]
        public bool IsCompanyNameNotNull
        {
            get
            {
                bool flag = true;
                if (this._Classification == GLBIRClsInfo.TaxpayerClassification.NonIndividual && string.IsNullOrEmpty(this._CompanyName))
                    flag = false;
                return flag;
            }
        }
        /// <summary>
        /// Fails only for an individual whose first, middle and last names are all null or empty.
        /// One part is enough; for example, only LastName set passes.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty("RuleIsIndividualNameNotNull", DefaultContexts.Save, "Please enter value for Individual Name!")]
        public bool IsIndividualNameNotNull
        {
            get
            {
                bool flag = true;
                if (this._Classification == GLBIRClsInfo.TaxpayerClassification.Individual)
                {
                    if (string.IsNullOrEmpty(this._FirstName) && string.IsNullOrEmpty(this._MiddleName) && string.IsNullOrEmpty(this._LastName))
                        flag = false;
                }
                return flag;
            }
        }

    }
}
