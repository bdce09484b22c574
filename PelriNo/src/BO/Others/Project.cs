/*
 * Defines a project record that also carries its own copy of company contact details, and a
 * lightweight non-persistent item that shows only a project code. When a new project is created,
 * the fields are filled from the first CompanyProfile in the session. Those copied fields are then
 * fed into an RTF letterhead template, with the GST caption chosen by the system country code.
 * Projects form a tree through the Parent reference and the Children collection, and ITreeNode
 * exposes that tree to tree-style views. A save rule blocks creating a sub-project under a parent
 * that is already referenced elsewhere.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.Maint;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using Newtonsoft.Json.Linq;
using PelriNo.Attributes;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys.Attributes;
using DevExpress.Xpo.DB;
using PelriNo.ValidationRules;
using System.Numerics;
using System.Data.Sql;
using PelriNo.Sys.Interfaces;
using Xpand.Persistent.Base.General;
using PelriNo.Sys.Security;
using PelriNo.Sys;

namespace PelriNo.BO.Others
{
    /// <summary>
    /// Inactive projects are drawn in gray across all items, and any project with at least one
    /// child is drawn in bold, using the same criteria text as Active_Project and Main_Project
    /// below.
    /// </summary>
    [DefaultClassOptions, XafDefaultProperty("ProjectCode"), Persistent("Projects"), NavigationItem("Maintenance")]
    [System.ComponentModel.DisplayName("Project")]
    [ImageName("BO_Project")]
    [RuleObjectNotInUse("GLTransactions;StockTransactions")]
    [FriendlyKeyProperty("ProjectCode")]
    [Appearance("InactiveItem", TargetItems = "*", FontColor = "Gray", Criteria = "IsActive = False")]
    [Appearance("BoldParent", TargetItems = "*", FontStyle = FontStyle.Bold, Criteria = "Children.Count() > 0")]
    [SysaVelModule(ModuleValue.Others)]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    public class Project : XPBaseObject, ITreeNode, INotifyMessage
    {
        public Project(Session session) : base(session) { }
        /// <summary>
        /// AfterConstruction runs only for newly created objects, not for ones loaded from the
        /// database. A new project therefore starts active and receives a snapshot of the company
        /// profile. Later edits to the profile do not reach existing projects. If no CompanyProfile
        /// exists, only IsActive is set and the contact fields stay null.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsActive = true;
            // GetInstance returns a CompanyProfile, not a Project. The query has no ordering, so
            // the first row the query yields is the one used.
            var compProf = Project.GetInstance(this.Session);
            if (compProf == null) return;
            CompanyName = compProf.CompanyName;
            RegNo = compProf.RegNo;
            Address1 = compProf.Address1;
            Address2 = compProf.Address2;
            Address3 = compProf.Address3;
            Address4 = compProf.Address4;
            Picture = compProf.Picture;
            Fax1 = compProf.Fax1;
            Email = compProf.Email;
            ContactPerson = compProf.ContactPerson;
            RegNo = compProf.RegNo;
            Phone1 = compProf.Phone1;
            HomePage = compProf.HomePage;
            Phone2 = compProf.Phone2;
            GSTRegNo = compProf.GSTRegNo;
        }
        /// <summary>
        /// Before deletion, the generated letterhead is written straight into the backing field
        /// rather than through SetPropertyValue, so no property-change notification is raised for
        /// it.
        /// </summary>
        protected override void OnDeleting()
        {
            base.OnDeleting();
            fHeader = GetDefaultHeader(this);
        }
        #region internal
        /// <summary>
        /// This is an RTF letterhead with square-bracket placeholders. GetDefaultHeader substitutes
        /// each one by plain text replacement, so a placeholder spelled differently here would stay
        /// in the output unchanged.
        /// </summary>
        private const string DefaultHeader =
        @"{\rtf1\deff0{\fonttbl{\f0 Times New Roman;}{\f1 Tahoma;}{\f2 Calibri;}}{\colortbl\red0\green0\blue0 ;\red0\green0\blue255 ;}
{\*\listoverridetable}{\stylesheet {\ql Normal;}{\*\cs1 Default Paragraph Font;}{\*\cs2\sbasedon1 Line Number;}{\*\cs3\ul\cf1 Hyperlink;}
{\*\ts4\tsrowd\ql\trautofit1\tscellpaddfl3\tscellpaddl108\tscellpaddfr3\tscellpaddr108\tsvertalt\cltxlrtb Normal Table;}
{\*\ts5\tsrowd\sbasedon4\ql\trbrdrt\brdrs\brdrw10\trbrdrl\brdrs\brdrw10\trbrdrb\brdrs\brdrw10\trbrdrr\brdrs\brdrw10\trbrdrh\brdrs\brdrw10\trbrdrv
\brdrs\brdrw10\trautofit1\tscellpaddfl3\tscellpaddl108\tscellpaddfr3\tscellpaddr108\tsvertalt\cltxlrtb Table Simple 1;}}\nouicompat\splytwnine\htmautsp
\sectd\pard\plain\qc{\b\f1\fs28\cf0\ [CompanyName]}{\i\f1\fs16\cf0 ([RegNo])}\i\f1\fs16\cf0\par\pard\plain\qc{\i\f1\fs16\cf0 
[GSTRegNo.Caption]: [GSTRegNo]}\f1\fs20\cf0\par\pard\plain\qc{\f1\fs20\cf0 [Address]}\f1\fs20\cf0\par\pard\plain\qc{\f1\fs20\cf0 Tel : [TelNo]  Fax : [FaxNo]}
\f1\fs20\cf0\par\pard\plain\qc{\f1\fs20\cf0 URL : [Homepage]     Email : [Email]}\f2\par}";
        /// <summary>
        /// These are criteria strings for filtering. A sub-project is any leaf with no children,
        /// and a main project is any node with at least one child, whether or not it has a parent.
        /// </summary>
        public const string Active_Project = "IsActive = True";
        public const string Sub_Project = "Children.Count() = 0";
        public const string Main_Project = "Children.Count() > 0";
        #region properties
        private int fId;
        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }
        #endregion
        private string fProjectCode;
        /// <summary>
        /// The code is required, unique and at most 20 characters. The edit mask permits only
        /// letters, digits, spaces, hyphens, dots, forward slashes and backslashes.
        /// </summary>
        [RuleRequiredField]
        [RuleUniqueValue]
        [Size(20)]
        [ModelDefault("EditMask", "[ \\-\\.\\/\\\\ a-zA-Z0-9]+"), ModelDefault("EditMaskType", "RegEx")]
        [ExcelTemplateMember]
        public string ProjectCode
        {
            get { return fProjectCode; }
            set { SetPropertyValue("ProjectCode", ref fProjectCode, value); }
        }
        private string fDescription;
        [VisibleInLookupListView(true)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }
        private DateTime fStartDate;
        [ExcelTemplateMember]
        public DateTime StartDate
        {
            get { return fStartDate; }
            set { SetPropertyValue("StartDate", ref fStartDate, value); }
        }
        private DateTime fProjectedEndDate;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public DateTime ProjectedEndDate
        {
            get { return fProjectedEndDate; }
            set { SetPropertyValue("ProjectedEndDate", ref fProjectedEndDate, value); }
        }
        private DateTime fEndDate;
        [ExcelTemplateMember]
        public DateTime EndDate
        {
            get { return fEndDate; }
            set { SetPropertyValue("EndDate", ref fEndDate, value); }
        }
        private decimal fContractSum;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal ContractSum
        {
            get { return fContractSum; }
            set { SetPropertyValue("ContractSum", ref fContractSum, value); }
        }
        private bool fIsActive;

        [DevExpress.Xpo.DisplayName("Active")]
        [ExcelTemplateMember]
        public bool IsActive
        {
            get { return fIsActive; }
            set { SetPropertyValue("IsActive", ref fIsActive, value); }
        }
        /// <summary>
        /// IsSubProject is a non-persistent auto-property that is neither stored nor derived from
        /// Parent, so it holds whatever the UI or caller sets during this object's lifetime.
        /// </summary>
        [NonPersistent, VisibleInListView(false)]
        public bool IsSubProject { get; set; }
        private Project fParent;
        /// <summary>
        /// The parent reference is stored in the ParentId column. Through the shared association
        /// name it is the inverse of Children, and it is read-only in the generated UI.
        /// </summary>
        [Persistent("ParentId")]
        [Association("Parent-Children"), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        public Project Parent
        {
            get { return fParent; }
            set { SetPropertyValue("Parent", ref fParent, value); }
        }
        /// <summary>
        /// The association name matches Parent's, which is how XPO pairs the two ends. Adding a
        /// project here sets its Parent, and the reverse also holds.
        /// </summary>
        [Association("Parent-Children", typeof(Project)), VisibleInDetailView(false)]
        public XPCollection<Project> Children
        {
            get { return GetCollection<Project>("Children"); }
        }
        /// <summary>
        /// For example, ProjectCode "P01" with Description "Tower" displays as "P01: Tower", while
        /// an empty or null description displays just "P01".
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(Description)
                ? ProjectCode
                : string.Format("{0}: {1}", ProjectCode, Description);
        }
        #region ITreeNode Members
        /// <summary>
        /// These explicit ITreeNode members let tree list editors walk the hierarchy, using
        /// ProjectCode as the node name and the same Children and Parent as the class members.
        /// </summary>
        IBindingList ITreeNode.Children
        {
            get { return Children; }
        }

        string ITreeNode.Name
        {
            get { return ProjectCode; }
        }

        ITreeNode ITreeNode.Parent
        {
            get { return Parent; }
        }
        /// <summary>
        /// The rule passes when this property is true. A top-level project always passes. A child
        /// passes only when ObjectInUseBy returns null for its parent; any non-null result blocks
        /// the save, and the message shows the parent's code.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(DefaultContexts.Save, CustomMessageTemplate = "The Parent Project {ParentProjectCode} is being used in transaction. Cannot create new sub-Project")]
        public bool IsParentProjectInUse
        {
            get
            {
                if (Parent != null)
                {
                    return ValidationHelper.ObjectInUseBy(Session, Parent, "Projects") == null;
                }
                else return true;
            }
        }
        /// <summary>
        /// ParentProjectCode exists to fill the {ParentProjectCode} token in the rule message
        /// above, and it yields an empty string for top-level projects.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public String ParentProjectCode
        {
            get
            {
                if (Parent != null) { return Parent.ProjectCode; }
                else return "";
            }
        }
        /// <summary>
        /// Message is a non-persistent text shown in red bold through the label editor, satisfying
        /// INotifyMessage. It is hidden in both the list and detail views.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
        #endregion

        #region Header
        /// <summary>
        /// When nothing has been stored, the getter builds the default letterhead on every read.
        /// The built text is not saved unless the editor writes it back through the setter.
        /// </summary>
        private string fHeader;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [EditorAlias("SysaVelRichTextPropertyEditor")]
        [ImmediatePostData, Size(-1)]
        public string Header
        {
            get
            {
                if (!string.IsNullOrEmpty(fHeader)) return fHeader;
                return GetDefaultHeader(this);
            }
            set { SetPropertyValue("Header", ref fHeader, value); }
        }
        /// <summary>
        /// GetInstance is used by AfterConstruction as the source of the copied company fields.
        /// </summary>
        public static CompanyProfile GetInstance(Session session)
        {
            CompanyProfile company = session.Query<CompanyProfile>().FirstOrDefault();
            return company;
        }

        /// <summary>
        /// GetDefaultHeader reads the company fields copied onto the given project, not a
        /// CompanyProfile. It fills the RTF template through chained Replace calls, so each later
        /// step works on the output of the previous one.
        /// </summary>
        public static string GetDefaultHeader(Project company)
        {
            var line1 = string.IsNullOrEmpty(company.Address1) ? "" : company.Address1 + " ";
            var line2 = string.IsNullOrEmpty(company.Address2) ? "" : company.Address2 + " ";
            var line3 = string.IsNullOrEmpty(company.Address3) ? "" : company.Address3 + " ";
            var line4 = string.IsNullOrEmpty(company.Address4) ? "" : company.Address4;
            var Address = line1 + line2 + line3 + line4;
            // string.Replace treats a null replacement as empty, so a null company field removes
            // its placeholder instead of throwing.
            var h = DefaultHeader.Replace("[CompanyName]", company.CompanyName);
            h = h.Replace("[Address]", Address);
            h = h.Replace("[RegNo]", company.RegNo);
            // Replacing "[GSTRegNo]" does not touch "[GSTRegNo.Caption]" because the closing
            // bracket differs, so the caption placeholder survives until the country check below.
            h = h.Replace("[GSTRegNo]", company.GSTRegNo);
            h = h.Replace("[Email]", company.Email);
            h = h.Replace("[TelNo]", company.Phone1);
            h = h.Replace("[FaxNo]", company.Fax1);
            h = h.Replace("[Homepage]", company.HomePage);
            string countryCode;
            // Only the out value is used here, and it falls back to "MY" when the lookup fails.
            // Code "IN" gives the caption "GSTIN", and every other code, including the fallback,
            // gives "GST Reg. No.".
            TryGetCountryCode(company.Session, out countryCode);
            if (countryCode == "IN") h = h.Replace("[GSTRegNo.Caption]", "GSTIN");
            else h = h.Replace("[GSTRegNo.Caption]", "GST Reg. No.");
            return h;
        }

        /// <summary>
        /// Any exception from the system-data lookup is swallowed. The method returns false with
        /// "MY", so header generation never fails because of this setting.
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
                countryCode = "MY";
                return false;
            }
        }

        /// <summary>
        /// GetHtmlContent builds a simple HTML summary directly from a CompanyProfile, independent
        /// of any project. Values are inserted without HTML encoding.
        /// </summary>
        public static string GetHtmlContent(CompanyProfile company)
        {
            var htmlTemplate = @"<h3>Company Profile</h3>
<HR WIDTH=100% SIZE=1>
<h4>[CompanyName]</h4>
<p>Address: [Address]</p>
<p>Contact Person: [Contact]</p>
<p>Email: [Email]</p>
<p>Homepage: [HomePage]</p>
<p>Business Nature: [BusinessNature]</p>
<p>Phone: [Phone]</p>
<p>Fax: [Fax]</p>";
            // string.Join writes null elements as empty strings. A missing CompanyName2 yields
            // "Acme<br>", and similarly Phone "03-1" with no Phone2 yields "03-1; ".
            var companyName = string.Join("<br>", company.CompanyName, company.CompanyName2);
            htmlTemplate = htmlTemplate.Replace("[CompanyName]", companyName);
            htmlTemplate = htmlTemplate.Replace("[Address]", string.Join(", ", company.Address1, company.Address2, company.Address3, company.Address4));
            htmlTemplate = htmlTemplate.Replace("[Contact]", company.ContactPerson);
            htmlTemplate = htmlTemplate.Replace("[Email]", company.Email);
            htmlTemplate = htmlTemplate.Replace("[HomePage]", company.HomePage);
            htmlTemplate = htmlTemplate.Replace("[BusinessNature]", company.BusinessNature);
            htmlTemplate = htmlTemplate.Replace("[Phone]", string.Join("; ", company.Phone1, company.Phone2));
            htmlTemplate = htmlTemplate.Replace("[Fax]", string.Join("; ", company.Fax1, company.Fax2));
            return htmlTemplate;
        }
        #endregion
        #region CompanyProfile Translated
        /// <summary>
        /// The fields in this region are hidden in both the list and detail views. They act as
        /// per-project storage for the letterhead and are filled from the company profile at
        /// creation.
        /// </summary>
        private string fCompanyName;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string CompanyName
        {
            get { return fCompanyName; }
            set { SetPropertyValue("CompanyName", ref fCompanyName, value); }
        }
        private string fCompanyName2;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string CompanyName2
        {
            get { return fCompanyName2; }
            set { SetPropertyValue("CompanyName2", ref fCompanyName2, value); }
        }
        private string fRegNo;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        [XafDisplayName("Reg No.")]
        public string RegNo
        {
            get { return fRegNo; }
            set { SetPropertyValue("RegNo", ref fRegNo, value); }
        }

        private string fAddress1;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string Address1
        {
            get { return fAddress1; }
            set { SetPropertyValue("Address1", ref fAddress1, value); }
        }
        private string fAddress2;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string Address2
        {
            get { return fAddress2; }
            set { SetPropertyValue("Address2", ref fAddress2, value); }
        }
        private string fAddress3;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string Address3
        {
            get { return fAddress3; }
            set { SetPropertyValue("Address3", ref fAddress3, value); }
        }
        private string fAddress4;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string Address4
        {
            get { return fAddress4; }
            set { SetPropertyValue("Address4", ref fAddress4, value); }
        }
        private string fAddress5;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public string Address5
        {
            get { return fAddress5; }
            set { SetPropertyValue("Address5", ref fAddress5, value); }
        }
        private string fTradeName;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public string TradeName
        {
            get { return fTradeName; }
            set { SetPropertyValue("TradeName", ref fTradeName, value); }
        }
        private string fZipCode;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(20)]
        public string ZipCode
        {
            get { return fZipCode; }
            set { SetPropertyValue("ZipCode", ref fZipCode, value); }
        }

        private string fContactPerson;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string ContactPerson
        {
            get { return fContactPerson; }
            set { SetPropertyValue("ContactPerson", ref fContactPerson, value); }
        }
        private string fPhone1;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        public string Phone1
        {
            get { return fPhone1; }
            set { SetPropertyValue("Phone1", ref fPhone1, value); }
        }
        private string fPhone2;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        public string Phone2
        {
            get { return fPhone2; }
            set { SetPropertyValue("Phone2", ref fPhone2, value); }
        }
        private string fGSTRegNo;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        [XafDisplayName("GST Reg No.")]
        [Country("MY;IN;BN;SG")]
        public string GSTRegNo
        {
            get { return fGSTRegNo; }
            set { SetPropertyValue("GSTRegNo", ref fGSTRegNo, value); }
        }
        private string fFax1;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        public string Fax1
        {
            get { return fFax1; }
            set { SetPropertyValue("Fax1", ref fFax1, value); }
        }
        private string fFax2;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        public string Fax2
        {
            get { return fFax2; }
            set { SetPropertyValue("Fax2", ref fFax2, value); }
        }
        private string fEmail;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string Email
        {
            get { return fEmail; }
            set { SetPropertyValue("Email", ref fEmail, value); }
        }
        private string fHomePage;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string HomePage
        {
            get { return fHomePage; }
            set { SetPropertyValue("HomePage", ref fHomePage, value); }
        }
        private string fBusinessNature;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(150)]
        public string BusinessNature
        {
            get { return fBusinessNature; }
            set { SetPropertyValue("BusinessNature", ref fBusinessNature, value); }
        }
        private string fSignatory;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(50)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public string Signatory
        {
            get { return fSignatory; }
            set { SetPropertyValue("Signatory", ref fSignatory, value); }
        }
        /// <summary>
        /// GSTApprovalNo is stored in a plain field without SetPropertyValue, so changing it raises
        /// no property-change notification.
        /// </summary>
        private string _GSTApprovalNo;
        [Country("MY")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("GST Approval No.")]
        public string GSTApprovalNo { get => _GSTApprovalNo; set => _GSTApprovalNo = value; }

        /// <summary>
        /// Delayed(true) keeps the image out of the initial object load and fetches it on first
        /// access. ImageValueConverter converts between Image and the stored value, and Size(-1)
        /// allows unlimited length.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ImageEditor(DetailViewImageEditorMode = ImageEditorMode.DropDownPictureEdit, DetailViewImageEditorFixedHeight = 200, DetailViewImageEditorFixedWidth = 200)]
        [ValueConverter(typeof(DevExpress.Xpo.Metadata.ImageValueConverter))]
        [Size(-1), Delayed(true)]//make the value loaded on demand
        public System.Drawing.Image Picture
        {
            get { return GetDelayedPropertyValue<System.Drawing.Image>("Picture"); }
            set { SetDelayedPropertyValue<System.Drawing.Image>("Picture", value); }
        }
        /// <summary>
        /// Aggregated makes the classification object part of this project, so XPO saves and
        /// deletes it together with the project.
        /// </summary>
        [XafDisplayName("Classification")]
        [ExpandObjectMembers(ExpandObjectMembers.Never), VisibleInListView(false), VisibleInDetailView(false)]
        [Aggregated]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public CompanyBIRClassification CBIRClassification { get => _CBIRClassification; set => SetPropertyValue("CBIRClassification", ref _CBIRClassification, value); }
        [VisibleInListView(false), VisibleInDetailView(false)]
        private CompanyBIRClassification _CBIRClassification;
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public RDOData RDOData { get => _RDOData; set => SetPropertyValue("RDOData", ref _RDOData, value); }
        [VisibleInListView(false), VisibleInDetailView(false)]
        private RDOData _RDOData;
        #endregion CompanyProfile Translated
    }

    /// <summary>
    /// ProjectFilterItem is a non-persistent, in-memory item carrying just an Id, a code and a
    /// description, suitable for filter or lookup lists. Its Key marks Id as the identity used to
    /// tell items apart.
    /// </summary>
    [NonPersistent]
    public class ProjectFilterItem : PersistentBase
    {
        public ProjectFilterItem(Session session) : base(session) { }

        [Key]
        [VisibleInLookupListView(false)]
        public int Id { get; set; }

        public string ProjectCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Unlike Project.ToString, this shows only the code and never the description.
        /// </summary>
        public override string ToString()
        {
            return ProjectCode;
        }
    }
    #endregion internal
}
