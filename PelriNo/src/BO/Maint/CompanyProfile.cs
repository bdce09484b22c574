/*
 * Holds the company's own profile as one persistent XPO business object: names, address lines,
 * registration and tax numbers, contacts, JomPay reference settings, signatory and CAS permit
 * fields, a picture and a digital signature. GetInstance reads the first stored record, and the
 * class attributes hide New and Delete, so screens edit one profile instead of creating more.
 * Header and the static builders GetDefaultHeader and GetHtmlContent fill bracketed placeholders
 * in text templates from the current property values. GetDefaultHeader also reads the CountryCode
 * system setting through TryGetCountryCode to choose the GST caption. A save rule on the computed
 * PictureSize limits the picture to 512000.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Xpo.DB;

using PelriNo.Helpers;
using PelriNo.ValueConverters;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys.Attributes;
using DevExpress.ExpressApp.DC;
using System.Drawing.Printing;
using System.Windows.Forms;

using PelriNo.Sys.Interfaces;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Setting Company profile
    /// </summary>
    [NavigationItem("System")]
    [DefaultProperty("CompanyName")]
    [RuleCriteria("PictureSize <= 512000",CustomMessageTemplate ="Please upload image sized 500KB or smaller.",TargetContextIDs = "Save")]
    [CreatableItem(false)]
    [Appearance("CP_HiddenActions", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide,
    TargetItems = "New;Delete;SaveAndNew;PreviousObject,NextObject,ShowListView,Resave,IO")]
    public class CompanyProfile : XPBaseObject, IDefaultEditMode, INotifyMessage, PelriNo.Interfaces.IEmailSetting
    {
        /// <summary>
        /// RTF template for the default report header. Each bracketed token is replaced by
        /// GetDefaultHeader with a property value, inserted as it is. Any token renamed here must
        /// be renamed in the matching Replace call, or it stays in the output as literal text.
        /// [GSTRegNo.Caption] is a separate token from [GSTRegNo] because the closing bracket
        /// differs, so the two replacements do not interfere.
        /// </summary>
        private const string DefaultHeader = @"{\rtf1\deff0{\fonttbl{\f0 Times New Roman;}{\f1 Tahoma;}{\f2 Calibri;}}{\colortbl\red0\green0\blue0 ;\red0\green0\blue255 ;}
{\*\listoverridetable}{\stylesheet {\ql Normal;}{\*\cs1 Default Paragraph Font;}{\*\cs2\sbasedon1 Line Number;}{\*\cs3\ul\cf1 Hyperlink;}
{\*\ts4\tsrowd\ql\trautofit1\tscellpaddfl3\tscellpaddl108\tscellpaddfr3\tscellpaddr108\tsvertalt\cltxlrtb Normal Table;}
{\*\ts5\tsrowd\sbasedon4\ql\trbrdrt\brdrs\brdrw10\trbrdrl\brdrs\brdrw10\trbrdrb\brdrs\brdrw10\trbrdrr\brdrs\brdrw10\trbrdrh\brdrs\brdrw10\trbrdrv
\brdrs\brdrw10\trautofit1\tscellpaddfl3\tscellpaddl108\tscellpaddfr3\tscellpaddr108\tsvertalt\cltxlrtb Table Simple 1;}}\nouicompat\splytwnine\htmautsp
\sectd\pard\plain\qc{\b\f1\fs28\cf0\ [CompanyName]}{\i\f1\fs16\cf0 ([RegNo])}\i\f1\fs16\cf0\par\pard\plain\qc{\i\f1\fs16\cf0 
[GSTRegNo.Caption]: [GSTRegNo]  Sales Tax Reg. No.: [SalesTaxRegNo]  Service Tax Reg. No.: [ServiceTaxRegNo]}\f1\fs20\cf0\par\pard\plain\qc{\f1\fs20\cf0 [Address]}\f1\fs20\cf0\par\pard\plain\qc{\f1\fs20\cf0 Tel : [TelNo]  Fax : [FaxNo]}
\f1\fs20\cf0\par\pard\plain\qc{\f1\fs20\cf0 URL : [Homepage]     Email : [Email]}\f2\par}";

        /// <summary>
        /// Cache for LocalCurrency. It is marked non-persistent so XPO does not map it to a column.
        /// </summary>
        [NonPersistent]
        Currencies _LocalCurrency;
        public Currencies LocalCurrency
        {
            get
            {
                // Resolved on the first read and then reused for the life of this object. If the
                // lookup returns null, it is simply tried again on the next read.
                if(_LocalCurrency == null)
                {
                    _LocalCurrency = Currencies.GetLocalCurrency(Session);
                }
                return _LocalCurrency;
            }
        }

        XPCollection<AttachmentLink> _Files;
        /// <summary>
        /// Aggregated, so the attachment links are treated as part of this profile and not as
        /// independent objects.
        /// </summary>
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                if (_Files == null)
                {
                    // Created once per instance and bound to this owner. Later reads return the
                    // same collection, so changes made through it are kept together.
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }
        }

        public CompanyProfile(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        protected override void OnSaving()
        {
            base.OnSaving();
        }

        /// <summary>
        /// Template for ObjectFormatter. Each {AddressN} token is filled from the property of that
        /// name, and the tokens are separated by CRLF line breaks.
        /// </summary>
        private const string fullAddressFormat = "{Address1} \r\n{Address2} \r\n{Address3} \r\n{Address4}";
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string FullAddress
        {
            // Because of the empty-entries mode, a blank address line does not leave an empty line
            // behind.
            get { return ObjectFormatter.Format(fullAddressFormat, this, EmptyEntriesMode.RemoveDelimeterWhenEntryIsEmpty); }
        }

        string fHeader;
        /// <summary>
        /// Posted to the object at once when edited, and stored as unlimited-size text because it
        /// holds a full RTF document.
        /// </summary>
        [ImmediatePostData]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("SysaVelRichTextPropertyEditor")]
        public string Header
        {
            get
            {
                // An empty stored value falls back to a header rebuilt from current data on every
                // read. That fallback is not written back to fHeader, so it keeps following later
                // address or number changes until someone saves custom text.
                if (!String.IsNullOrEmpty(fHeader)) return fHeader; else return GetDefaultHeader(this);
            }
            set { SetPropertyValue(nameof(Header), ref fHeader, value); }
        }

        static public CompanyProfile GetInstance(Session session)
        {
            // Takes the first CompanyProfile the session can see, or returns null when none
            // exists. Callers must handle the null case.
            CompanyProfile company = session.Query<CompanyProfile>().FirstOrDefault();
            return company;
        }

        /// <summary>
        /// Builds the default RTF header from a profile's fields. A field that is null makes
        /// String.Replace remove its placeholder, so the header just omits that value.
        /// </summary>
        static public string GetDefaultHeader(CompanyProfile company)
        {
            // Address
            string a = (String.IsNullOrEmpty(company.Address1)) ? "" : company.Address1 + " ";
            string b = (String.IsNullOrEmpty(company.Address2)) ? "" : company.Address2 + " ";
            string c = (String.IsNullOrEmpty(company.Address3)) ? "" : company.Address3 + " ";
            string d = (String.IsNullOrEmpty(company.Address4)) ? "" : company.Address4;
            // Address1 to Address3 each carry a trailing space only when non-empty, and Address4
            // is added bare. For example "Lot 5", empty, "City", null gives "Lot 5 City ", with
            // the trailing space coming from Address3.
            string address = a + b + c + d;
            
            // Placeholders are replaced one at a time. Each Replace returns a new string, so
            // result must be reassigned every time.
            string result = DefaultHeader.Replace("[CompanyName]", company.CompanyName);
            result = result.Replace("[Address]", address);
            result = result.Replace("[RegNo]", company.RegNo);
            result = result.Replace("[GSTRegNo]", company.GSTRegNo);
            result = result.Replace("[SalesTaxRegNo]", company.SalesTaxRegNo);
            result = result.Replace("[ServiceTaxRegNo]", company.ServiceTaxRegNo);
            result = result.Replace("[Email]", company.Email);
            // The header shows only the first phone and the first fax number.
            result = result.Replace("[TelNo]", company.Phone1);
            result = result.Replace("[FaxNo]", company.Fax1);
            result = result.Replace("[Homepage]", company.HomePage);
            // Only the out value is used here. On failure it is already "MY", so the caption falls
            // to the non-India branch.
            TryGetCountryCode(company.Session, out string countryCode);
            // A country code of "IN" gives the caption "GSTIN". Any other code, including the "MY"
            // fallback, gives "GST Reg. No.".
            if (countryCode == "IN")
                result = result.Replace("[GSTRegNo.Caption]", "GSTIN");
            else
                result = result.Replace("[GSTRegNo.Caption]", "GST Reg. No.");
            return result;
        }
        /// <summary>
        /// Reads the CountryCode system setting, passing "MY" as its default. Any exception is
        /// caught, and countryCode still ends up as "MY" with false returned, so callers always get
        /// a usable code.
        /// </summary>
        private static bool TryGetCountryCode(Session session, out string countryCode)
        {
            try
            {
                countryCode = SystemData.GetSystemData(session, "CountryCode", "MY");
                return true;
            }
            catch
            {
                // The out parameter must be assigned on every path, so the catch sets the same
                // fallback as the default.
                countryCode = "MY";
                return false;
            }
        }

        /// <summary>
        /// Builds a short HTML summary of the profile by filling a fixed template. Unlike the RTF
        /// header, it includes the second name, the contact person, the business nature, and both
        /// phone and fax numbers.
        /// </summary>
        static public string GetHtmlContent(CompanyProfile company)
        {
            string result = "<h3>Company Profile</h3>\r\n<HR WIDTH=100% SIZE=1>\r\n<h4>[CompanyName]</h4>\r\n<p>Address: [Address]</p>\r\n<p>Contact Person: [Contact]</p>" +
                            "\r\n<p>Email: [Email]</p>\r\n<p>Homepage: [HomePage]</p>\r\n<p>Business Nature: [BusinessNature]</p>\r\n<p>Phone: [Phone]</p>\r\n<p>Fax: [Fax]</p>";

            // Name
            string n = String.Join("<br>", company.CompanyName, company.CompanyName2);
            // String.Join treats a null element as empty but still writes the separator. So a null
            // CompanyName2 yields "Name<br>", and the address with only Address1 "A" set yields
            // "A, , , ".
            result = result.Replace("[CompanyName]", n);
                        
            // Address
            result = result.Replace("[Address]", String.Join(", ", company.Address1, company.Address2, company.Address3, company.Address4));

            // Contact
            result = result.Replace("[Contact]", company.ContactPerson);

            result = result.Replace("[Email]", company.Email);

            result = result.Replace("[HomePage]", company.HomePage);

            result = result.Replace("[BusinessNature]", company.BusinessNature);

            // Both numbers are joined with "; ". Phone1 "123" with a null Phone2 gives "123; ".
            result = result.Replace("[Phone]", String.Join("; ", company.Phone1, company.Phone2));
            result = result.Replace("[Fax]", String.Join("; ", company.Fax1, company.Fax2));

            return result;
        }

        int fId;
        [Key(false)]
        [Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        string fCompanyName;
        [Size(150)]
        public string CompanyName
        {
            get { return fCompanyName; }
            set { SetPropertyValue(nameof(CompanyName), ref fCompanyName, value); }
        }

        string fCompanyName2;
        [Size(150)]
        public string CompanyName2
        {
            get { return fCompanyName2; }
            set { SetPropertyValue(nameof(CompanyName2), ref fCompanyName2, value); }
        }

        string fRegNo;
        [Size(50)]
        [XafDisplayName("Reg No.")]
        public string RegNo
        {
            get { return fRegNo; }
            set { SetPropertyValue(nameof(RegNo), ref fRegNo, value); }
        }

        string fAddress1;
        [Size(150)]
        public string Address1
        {
            get { return fAddress1; }
            set { SetPropertyValue(nameof(Address1), ref fAddress1, value); }
        }

        string fAddress2;
        [Size(150)]
        public string Address2
        {
            get { return fAddress2; }
            set { SetPropertyValue(nameof(Address2), ref fAddress2, value); }
        }

        string fAddress3;
        [Size(150)]
        public string Address3
        {
            get { return fAddress3; }
            set { SetPropertyValue(nameof(Address3), ref fAddress3, value); }
        }

        string fAddress4;
        [Size(150)]
        public string Address4
        {
            get { return fAddress4; }
            set { SetPropertyValue(nameof(Address4), ref fAddress4, value); }
        }

        string fState;
        [Size(50)]
        [Country("MY")]
        public string State
        {
            get { return fState; }
            set { SetPropertyValue(nameof(State), ref fState, value); }
        }

        string fTown;
        [Size(50)]
        [Country("MY")]
        public string Town
        {
            get { return fTown; }
            set { SetPropertyValue(nameof(Town), ref fTown, value); }
        }

        string fAddress5;
        [Size(150)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public string Address5
        {
            get { return fAddress5; }
            set { SetPropertyValue(nameof(Address5), ref fAddress5, value); }
        }

        string fTradeName;
        [Size(50)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public string TradeName
        {
            get { return fTradeName; }
            set { SetPropertyValue(nameof(TradeName), ref fTradeName, value); }
        }

        string fZipCode;
        /// <summary>
        /// The edit mask allows up to 20 letters or digits, the same limit as Size(20), so a masked
        /// entry cannot overflow the column.
        /// </summary>
        [Size(20)]
        [ModelDefault("EditMask", "[0-9A-Za-z]{0,20}")]
        [ModelDefault("EditMaskType", "RegEx")]
        public string ZipCode
        {
            get { return fZipCode; }
            set { SetPropertyValue(nameof(ZipCode), ref fZipCode, value); }
        }

        string fContactPerson;
        [Size(150)]
        public string ContactPerson
        {
            get { return fContactPerson; }
            set { SetPropertyValue(nameof(ContactPerson), ref fContactPerson, value); }
        }

        string _GSTApprovalNo;
        [Country("MY")]
        [XafDisplayName("GST Approval No.")]
        public string GSTApprovalNo
        {
            get { return _GSTApprovalNo; }
            set { _GSTApprovalNo = value; }
        }



        string fIdentityNo;
        [Size(20)]
        [Country("MY")]
        [XafDisplayName("Identity Card Number")]
        public string IdentityNo
        {
            get { return fIdentityNo; }
            set { SetPropertyValue(nameof(IdentityNo), ref fIdentityNo, value); }
        }

        string fPhone1;
        [Size(50)]
        public string Phone1
        {
            get { return fPhone1; }
            set { SetPropertyValue(nameof(Phone1), ref fPhone1, value); }
        }

        string fPhone2;
        [Size(50)]
        public string Phone2
        {
            get { return fPhone2; }
            set { SetPropertyValue(nameof(Phone2), ref fPhone2, value); }
        }

        string fGSTRegNo;
        [Country("MY;IN;BN;SG")]
        [Size(50)]
        [XafDisplayName("GST Reg No.")]
        public string GSTRegNo
        {
            get { return fGSTRegNo; }
            set { SetPropertyValue(nameof(GSTRegNo), ref fGSTRegNo, value); }
        }

        string fSalesTaxRegNo;
        [Size(20)]
        [Country("MY")]
        [XafDisplayName("Sales Tax Reg No.")]
        public string SalesTaxRegNo
        {
            get { return fSalesTaxRegNo; }
            set { SetPropertyValue(nameof(SalesTaxRegNo), ref fSalesTaxRegNo, value); }
        }
        string fServiceTaxRegNo;
        [Size(20)]
        [Country("MY")]
        [XafDisplayName("Service Tax Reg No.")]
        public string ServiceTaxRegNo
        {
            get { return fServiceTaxRegNo; }
            set { SetPropertyValue(nameof(ServiceTaxRegNo), ref fServiceTaxRegNo, value); }
        }

        /// <summary>
        /// Starts at "0000", which satisfies the save rule below. The rule requires 3 to 5 digits
        /// on save: "123" and "12345" pass, while "12" or "12A" fail with the TIN branch code
        /// message.
        /// </summary>
        string fBranchCode = "0000";
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        [ModelDefault("EditMask", "#####")]
        [RuleRegularExpression(DefaultContexts.Save, "^[0-9]{3,5}$", CustomMessageTemplate = "Invalid TIN Branch Code")]
        [ImmediatePostData]
        public string BranchCode
        {
            get { return fBranchCode; }
            set { SetPropertyValue(nameof(BranchCode), ref fBranchCode, value); }
        }

        string fFax1;
        [Size(50)]
        public string Fax1
        {
            get { return fFax1; }
            set { SetPropertyValue(nameof(Fax1), ref fFax1, value); }
        }

        string fFax2;
        [Size(50)]
        public string Fax2
        {
            get { return fFax2; }
            set { SetPropertyValue(nameof(Fax2), ref fFax2, value); }
        }

        string fEmail;
        [Size(150)]
        [EditorAlias("EmailSettingPropertyEditor")]
        public string Email
        {
            get { return fEmail; }
            set { SetPropertyValue(nameof(Email), ref fEmail, value); }
        }

        string fHomePage;
        [Size(150)]
        public string HomePage
        {
            get { return fHomePage; }
            set { SetPropertyValue(nameof(HomePage), ref fHomePage, value); }
        }

        string fBusinessNature;
        [Size(150)]
        public string BusinessNature
        {
            get { return fBusinessNature; }
            set { SetPropertyValue(nameof(BusinessNature), ref fBusinessNature, value); }
        }

        string fSignatory;
        [Size(50)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public string Signatory
        {
            get { return fSignatory; }
            set { SetPropertyValue(nameof(Signatory), ref fSignatory, value); }
        }
        string fTINSignatory;
        [Size(20)]
        [ModelDefault("EditMask", "###-###-###")]
        [Country("PH")]
        [XafDisplayName("TIN of Signatory")]
        public string TINSignatory
        {
            get { return fTINSignatory; }
            set { SetPropertyValue(nameof(TINSignatory), ref fTINSignatory, value); }
        }
        string fTitleSignatory;
        [Size(150)]
        [Country("PH")]
        [XafDisplayName("Title/Position of Signatory")]
        public string TitleOfSignatory
        {
            get { return fTitleSignatory; }
            set { SetPropertyValue("TitleSignatory", ref fTitleSignatory, value); }
        }

        /// <summary>
        /// Delayed loading keeps the image out of the initial record fetch. ImageValueConverter
        /// handles conversion between the Image and its stored form.
        /// </summary>
        [Size(SizeAttribute.Unlimited), Delayed(true)]
        [ValueConverter(typeof(ImageValueConverter))]
        [ImageEditor(ListViewImageEditorMode = ImageEditorMode.PictureEdit, DetailViewImageEditorMode = ImageEditorMode.PictureEdit, DetailViewImageEditorFixedHeight = 170, DetailViewImageEditorFixedWidth = 170)]
        [EditorAlias("ImagePropertyEditor")]
        [VisibleInListView(false)]
        [Country("PH")]
        public Image DigitalSignature
        {
            // The first read of the delayed value loads it from the database. The name passed here
            // must match the property name for XPO to find it.
            get { return GetDelayedPropertyValue<Image>("DigitalSignature"); }
            set { SetDelayedPropertyValue<Image>("DigitalSignature", value); }
        }

        string fBillerCode;
        [Size(50)]
        [Country("MY")]
        public string BillerCode
        {
            get { return fBillerCode; }
            set { SetPropertyValue(nameof(BillerCode), ref fBillerCode, value); }
        }

        string fJomPayRef1;
        [Size(50)]
        [Country("MY")]
        public string JomPayRef1
        {
            get { return fJomPayRef1; }
            set { SetPropertyValue(nameof(JomPayRef1), ref fJomPayRef1, value); }
        }

        string fJomPayRef2;
        [Size(50)]
        [Country("MY")]
        public string JomPayRef2
        {
            get { return fJomPayRef2; }
            set { SetPropertyValue(nameof(JomPayRef2), ref fJomPayRef2, value); }
        }

        /// <summary>
        /// Chooses which of the three Ref1 fields the detail view shows, through the Appearance
        /// rules on those fields.
        /// </summary>
        JomPayRefType fJomPayRefType1;
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        [Country("MY")]
        public JomPayRefType JomPayRefType1
        {
            get { return fJomPayRefType1; }
            set { SetPropertyValue(nameof(JomPayRefType1), ref fJomPayRefType1, value); }
        }

        /// <summary>
        /// Shown only while JomPayRefType1 compares equal to 0 and hidden otherwise. The companion
        /// fields use 1 and 2, so at most one Ref1 source is visible at a time.
        /// </summary>
        string fRef1ManualDefine;
        [Size(50)]
        [Country("MY")]
        [Appearance("Show_ManualDefine", Visibility = ViewItemVisibility.Show, Criteria = "JomPayRefType1 = 0")]
        [Appearance("Hide_ManualDefine", Visibility = ViewItemVisibility.Hide, Criteria = "JomPayRefType1 != 0")]
        public string Ref1ManualDefine
        {
            get { return fRef1ManualDefine; }
            set { SetPropertyValue(nameof(Ref1ManualDefine), ref fRef1ManualDefine, value); }
        }

        /// <summary>
        /// Shown only while JomPayRefType1 compares equal to 1.
        /// </summary>
        RefFromCustomerMain fRef1FromCustomerMain;
        [Country("MY")]
        [Appearance("Show_FromCustomerMain", Visibility = ViewItemVisibility.Show, Criteria = "JomPayRefType1 = 1")]
        [Appearance("Hide_FromCustomerMain", Visibility = ViewItemVisibility.Hide, Criteria = "JomPayRefType1 != 1")]
        public RefFromCustomerMain Ref1FromCustomerMain
        {
            get { return fRef1FromCustomerMain; }
            set { SetPropertyValue(nameof(Ref1FromCustomerMain), ref fRef1FromCustomerMain, value); }
        }
        /// <summary>
        /// Shown only while JomPayRefType1 compares equal to 2. For a value outside 0 to 2, all
        /// three Ref1 fields are hidden.
        /// </summary>
        RefFromTransaction fRef1FromTransaction;
        [Country("MY")]
        [Appearance("Show_FromTransaction", Visibility = ViewItemVisibility.Show, Criteria = "JomPayRefType1 = 2")]
        [Appearance("Hide_FromTransaction", Visibility = ViewItemVisibility.Hide, Criteria = "JomPayRefType1 != 2")]
        public RefFromTransaction Ref1FromTransaction
        {
            get { return fRef1FromTransaction; }
            set { SetPropertyValue(nameof(Ref1FromTransaction), ref fRef1FromTransaction, value); }
        }
        /// <summary>
        /// Plays the same role for the Ref2 fields as JomPayRefType1 does for Ref1, with the same
        /// 0, 1 and 2 mapping.
        /// </summary>
        JomPayRefType fJomPayRefType2;
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        [Country("MY")]
        public JomPayRefType JomPayRefType2
        {
            get { return fJomPayRefType2; }
            set { SetPropertyValue(nameof(JomPayRefType2), ref fJomPayRefType2, value); }
        }
        /// <summary>
        /// Shown only while JomPayRefType2 compares equal to 0.
        /// </summary>
        string fRef2ManualDefine;
        [Size(50)]
        [Country("MY")]
        [Appearance("Show_ManualDefine2", Visibility = ViewItemVisibility.Show, Criteria = "JomPayRefType2 = 0")]
        [Appearance("Hide_ManualDefine2", Visibility = ViewItemVisibility.Hide, Criteria = "JomPayRefType2 != 0")]
        public string Ref2ManualDefine
        {
            get { return fRef2ManualDefine; }
            set { SetPropertyValue(nameof(Ref2ManualDefine), ref fRef2ManualDefine, value); }
        }

        /// <summary>
        /// Shown only while JomPayRefType2 compares equal to 1.
        /// </summary>
        RefFromCustomerMain fRef2FromCustomerMain;
        [Country("MY")]
        [Appearance("Show_FromCustomerMain2", Visibility = ViewItemVisibility.Show, Criteria = "JomPayRefType2 = 1")]
        [Appearance("Hide_FromCustomerMain2", Visibility = ViewItemVisibility.Hide, Criteria = "JomPayRefType2 != 1")]
        public RefFromCustomerMain Ref2FromCustomerMain
        {
            get { return fRef2FromCustomerMain; }
            set { SetPropertyValue(nameof(Ref2FromCustomerMain), ref fRef2FromCustomerMain, value); }
        }

        /// <summary>
        /// Shown only while JomPayRefType2 compares equal to 2.
        /// </summary>
        RefFromTransaction fRef2FromTransaction;
        [Country("MY")]
        [Appearance("Show_FromTransaction2", Visibility = ViewItemVisibility.Show, Criteria = "JomPayRefType2 = 2")]
        [Appearance("Hide_FromTransaction2", Visibility = ViewItemVisibility.Hide, Criteria = "JomPayRefType2 != 2")]
        public RefFromTransaction Ref2FromTransaction
        {
            get { return fRef2FromTransaction; }
            set { SetPropertyValue(nameof(Ref2FromTransaction), ref fRef2FromTransaction, value); }
        }

        bool fUseCreditCard;
        [VisibleInListView(false)]
        [Country("MY")]
        public bool UseCreditCard
        {
            get { return fUseCreditCard; }
            set { SetPropertyValue(nameof(UseCreditCard), ref fUseCreditCard, value); }
        }

        [PelriNo.Sys.Attributes.Country("MY")]
        [XafDisplayName("PBT / Margin Scheme No.")]
        public string GSTPBTNo
        {
            // No backing field is declared here. XPO keeps the value in its own property store
            // under this name.
            get => GetPropertyValue<string>(nameof(GSTPBTNo));
            set => SetPropertyValue(nameof(GSTPBTNo), value);
        }

        /// <summary>
        /// Stored and loaded lazily like DigitalSignature, and shown in a fixed 200 by 200 picture
        /// editor.
        /// </summary>
        [Size(SizeAttribute.Unlimited), Delayed(true)]
        [ValueConverter(typeof(ImageValueConverter))]
        [ImageEditor(DetailViewImageEditorMode = ImageEditorMode.PictureEdit, DetailViewImageEditorFixedHeight = 200, DetailViewImageEditorFixedWidth = 200)]
        public Image Picture
        {
            get { return GetDelayedPropertyValue<Image>("Picture"); }
            set { SetDelayedPropertyValue<Image>("Picture", value); }
        }

        [Browsable(false)]
        public decimal PictureSize
        {
            // Computed from Picture on every read, so evaluating the class-level save rule
            // "PictureSize <= 512000" loads the delayed image. That limit matches the 500KB in the
            // rule's message.
            get { return ImageHelper.GetImageSizeInByte(Picture); }
        }

        /// <summary>
        /// Read-only fixed hint shown in red next to the picture. It does not enforce the limit;
        /// the save rule does.
        /// </summary>
        [VisibleInListView(false)]
        [Appearance("PictureNote", FontColor = "Red")]
        public string PictureNote
        {
            get { return "*** Suggest upload picture below or equal 500KB"; }
        }
        /// <summary>
        /// Aggregated, so the classification object is owned by this profile. It is kept out of
        /// both views and never expanded inline.
        /// </summary>
        CompanyBIRClassification _CBIRClassification;
        [XafDisplayName("Classification")]
        [Aggregated, VisibleInListView(false), VisibleInDetailView(false)]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public CompanyBIRClassification CBIRClassification
        {
            get { return _CBIRClassification; }
            set { SetPropertyValue(nameof(CBIRClassification), ref _CBIRClassification, value); }
        }

        RDOData _RDOData;
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public RDOData RDOData
        {
            get { return _RDOData; }
            set { SetPropertyValue(nameof(RDOData), ref _RDOData, value); }
        }

        string _CASPermitControlNo;
        [Country("PH")]
        [Size(50)]
        [XafDisplayName("CAS Permit Control No.")]
        public string CASPermitControlNo
        {
            get { return _CASPermitControlNo; }
            set { SetPropertyValue(nameof(CASPermitControlNo), ref _CASPermitControlNo, value); }
        }

        private DateTime _CASDateIssued;
        [XafDisplayName("Date Issued")]
        [Country("PH")]
        public DateTime CASDateIssued
        {
            get { return _CASDateIssued; }
            set { SetPropertyValue(nameof(CASDateIssued), ref _CASDateIssued, value); }
        }

        DateTime _CASValidUntil;
        [XafDisplayName("Valid Until")]
        [Country("PH")]
        public DateTime CASValidUntil
        {
            get { return _CASValidUntil; }
            set { SetPropertyValue(nameof(CASValidUntil), ref _CASValidUntil, value); }
        }

        /// <summary>
        /// Nullable, so "not set" stays apart from every enum value. It starts as null.
        /// </summary>
        CASInfoFooter? _CASInfoFooter = null;
        [EditorAlias("EnumCheckedComboBoxPropertyEditor")]
        [XafDisplayName("Display CAS Info Footer in")]
        [Country("PH")]
        public CASInfoFooter? CASInfoFooter
        {
            get { return _CASInfoFooter; }
            set { SetPropertyValue(nameof(CASInfoFooter), ref _CASInfoFooter, value); }
        }

        /// <summary>
        /// Not persisted and hidden in list and detail views. It is shown through the label editor
        /// in red bold when some view displays it.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold)]
        public string Message { get; set; }

        /// <summary>
        /// Parsed from a fixed literal on every read, so every instance reports the same ObjectId.
        /// </summary>
        public Guid ObjectId => Guid.Parse("e296910d-dc38-4364-9678-759a8ce91d4f");

        /// <summary>
        /// Maps a customer-field choice to its default label text. Any value without a case, for
        /// example an enum member added later, returns an empty string.
        /// </summary>
        public string GetDefaultValueRefFromCustomerMain(RefFromCustomerMain category)
        {
            string result = "";
            switch (category)
            {
                case RefFromCustomerMain.CompanyCode:
                    result = "Customer #";
                    break;
                case RefFromCustomerMain.PhoneNo1:
                    result = "Phone #";
                    break;
                case RefFromCustomerMain.PhoneNo2:
                    result = "Phone 2 #";
                    break;
                case RefFromCustomerMain.Email:
                    result = "Email Address";
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps a transaction-field choice to its default label. DocCode gives "Document #", RefNo
        /// gives "Reference #", and anything else gives an empty string.
        /// </summary>
        public string GetDefaultValueRefFromTransaction(RefFromTransaction category)
        {
            string result = "";
            switch (category)
            {
                case RefFromTransaction.DocCode:
                    result = "Document #";
                    break;
                case RefFromTransaction.RefNo:
                    result = "Reference #";
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
