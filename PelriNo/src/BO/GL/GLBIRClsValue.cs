/*
 * A stored, reusable set of BIR company details that GLBIRClsInfo offers through its GLBIRClsValue
 * picker; GLBIRClsInfo.OnChanged copies these fields when one is chosen. It carries the same
 * fields as GLBIRClsInfo except the taxpayer type. The same Appearance rules hide the name fields
 * that don't fit the classification. Unlike GLBIRClsInfo it has no OnChanged handler, so changing
 * Classification here leaves the hidden names in place. It also has no uniqueness rule on TIN and
 * branch.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;

namespace PelriNo.BO.GL
{
    [SysaVelModule(ModuleValue.SAPull)]
    [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
    [XafDisplayName("BIR Company Info")]
    [Appearance("Classification_NonIndividual", TargetItems = "FirstName;LastName;MiddleName", Criteria = "Classification = 'NonIndividual'", Visibility = ViewItemVisibility.Hide)]
    [Appearance("Classification_Individual", TargetItems = "CompanyName", Criteria = "Classification = 'Individual'", Visibility = ViewItemVisibility.Hide)]

    public class GLBIRClsValue : XPBaseObject
    {
        /// <summary>
        /// Numbered 1 and 2 to match GLBIRClsInfo's enums, because GLBIRClsInfo.OnChanged copies
        /// these values by casting the number.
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
        /// <summary>
        /// Defaults to 0000, which the 3-to-5-digit BranchCode rule accepts.
        /// </summary>
        private string _BranchCode = "0000";

        public GLBIRClsValue(Session session) : base(session) { }

        /// <summary>
        /// Key(true) lets XPO generate the Guid; it is hidden from both list and detail views.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        /// <summary>
        /// New records default to a private, non-individual withholding agent; names and company
        /// name start null.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            this.WACate = WithholdingAgentCategory.Private;
            this.Classification = TaxpayerClassification.NonIndividual;
        }
        [XafDisplayName("Category")]
        [ToolTip("Category of Withholding Agent")]
        public WithholdingAgentCategory WACate
        {
            get { return this._WACate; }
            set { this.SetPropertyValue<WithholdingAgentCategory>(nameof(WACate), ref this._WACate, value); }
        }
        [ToolTip("Taxpayer Classification")]
        [ImmediatePostData]
        public TaxpayerClassification Classification
        {
            get { return this._Classification; }
            set { this.SetPropertyValue<TaxpayerClassification>(nameof(Classification), ref this._Classification, value); }
        }

        [Size(20), DisplayName("Reg/TIN")]
        [ModelDefault("EditMask", "000-000-000")]
        public string RegTIN
        {
            get { return this._RegTIN; }
            set { this.SetPropertyValue<string>(nameof(RegTIN), ref this._RegTIN, value); }
        }

        /// <summary>
        /// The save rule accepts 3 to 5 digits only, e.g. 123 or 00012; 12 fails.
        /// </summary>
        [DisplayName("BranchCode")]
        [ModelDefault("EditMask", "#####")]
        [RuleRegularExpression(DefaultContexts.Save, @"^[0-9]{3,5}$",CustomMessageTemplate = "Invalid TIN Branch Code")]
        [ImmediatePostData]
        public string BranchCode
        {
            get { return this._BranchCode; }
            set { this.SetPropertyValue<string>(nameof(BranchCode), ref this._BranchCode, value); }
        }
        [Size(150), DisplayName("Company Name")]
        public string CompanyName
        {
            get { return this._CompanyName; }
            set { this.SetPropertyValue<string>(nameof(CompanyName), ref this._CompanyName, value); }
        }
        [Size(100), DisplayName("Sub street, Street, Barangay")]
        public string Address
        {
            get { return this._Address; }
            set { this.SetPropertyValue<string>(nameof(Address), ref this._Address, value); }
        }

        [Size(100), DisplayName("District, City")]
        public string DistrictCode
        {
            get { return this._DistrictCode; }
            set { this.SetPropertyValue<string>(nameof(DistrictCode), ref this._DistrictCode, value); }
        }
        [Size(5), DisplayName("Zipcode")]
        public string ZipCode
        {
            get { return this._ZipCode; }
            set { this.SetPropertyValue<string>(nameof(ZipCode), ref this._ZipCode, value); }
        }
        [Size(30)]
        [VisibleInListView(false)]
        public string LastName
        {
            get { return this._LastName; }
            set { this.SetPropertyValue<string>(nameof(LastName), ref this._LastName, value); }
        }
        [Size(30)]
        [VisibleInListView(false)]
        public string FirstName
        {
            get { return this._FirstName; }
            set { this.SetPropertyValue<string>(nameof(FirstName), ref this._FirstName, value); }
        }
        [Size(30)]
        [VisibleInListView(false)]
        public string MiddleName
        {
            get { return this._MiddleName; }
            set { this.SetPropertyValue<string>(nameof(MiddleName), ref this._MiddleName, value); }
        }

        /// <summary>
        /// Joins the non-empty parts as Last, First, Middle, putting ", " after Last and after
        /// First. Example: Santos and Maria with no middle name give "Santos, Maria, " with a
        /// trailing separator; all three give "Santos, Maria, Cruz". The separators sit differently
        /// from GLBIRClsInfo.ReportDisplayName, so the same names can render differently in the two
        /// classes.
        /// </summary>
        [NonPersistent]
        public string ReportDisplayName
        {
            get
            {
                string result = "";
                if (LastName != "" && LastName != null)
                {
                    result = result + LastName + ", ";
                }
                if (FirstName != "" && FirstName != null)
                {
                    result = result + FirstName + ", ";
                }
                if (MiddleName != "" && MiddleName != null)
                {
                    result = result + MiddleName;
                }
                return result;
            }
        }

        /// <summary>
        /// Not stored and hidden from the detail view. A non-individual shows CompanyName, and an
        /// individual shows the joined name from ReportDisplayName.
        /// </summary>
        [NonPersistent]
        [EditorAlias("LookupProperty")]
        [VisibleInDetailView(false)]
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
  
    }
}
