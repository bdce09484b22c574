/*
 * Purchaser staff records are stored as XPO persistent objects with a database-generated integer
 * key and a unique staff code. Each property reads its private field and writes it through
 * SetPropertyValue, which updates the field and raises the change notification. New records are
 * made active in AfterConstruction. GetDefault and the ISupportDefault member both look up records
 * by the IsDefault flag. The IMergable members give merging the staff code and name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// A purchaser staff record. It cannot be deleted while it is in use, and StaffCode is its
    /// display key and its business key.
    /// </summary>
    [SysaVelStarterPackModule("")]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.PP, ModuleValue.ERP)]
    [NavigationItem("AP")]
    [VisibleInReports]
    [FriendlyKeyProperty("StaffCode")]
    [XafDisplayName("Purchasers")]
    [XafDefaultProperty("StaffCode")]
    [ImageName("BO_Person")]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [RuleObjectNotInUse]
    [ModelDefault("IsCloneable", "True")]
    [OnlineVideo(typeof(Purchasers))]
    public class Purchasers : XPBaseObject, ISupportDefault, IMergable, IUserDefineField, Sys.Interfaces.IEntityName, INotifyMessage
    {
        #region parameter define
        /// <summary>
        /// These fields back the properties below one for one. Assigning a field directly would
        /// skip the change notification that SetPropertyValue raises, so the object would not be
        /// marked as modified.
        /// </summary>
        int fId;
        string fStaffCode;
        string fName;
        string fIDNo;
        /// <summary>
        /// Both dates are non-nullable DateTime, so a date that was never entered holds
        /// DateTime.MinValue, not null.
        /// </summary>
        DateTime fDateJoined;
        DateTime fDateLeft;
        string fMobileNo;
        string fEmail;
        decimal fSalary;
        string fSOCSO;
        string fEPF;
        string fTaxFile;
        string fRemarks;
        Gender fGender;
        /// <summary>
        /// AfterConstruction runs only for newly created objects, so records loaded from the
        /// database keep their stored IsActive value.
        /// </summary>
        bool fIsActive;
        bool fIsManager;
        string fDefaultTeam;
        bool fIsDefault;
        #endregion
        #region events
        public Purchasers(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // New purchasers start out active.
            IsActive = true;
        }
        #endregion
        /// <summary>
        /// FindObject runs the criteria in the given session, so the purchaser it returns belongs
        /// to that session.
        /// </summary>
        public static Purchasers GetDefault(Session session)
        {
            // This returns the first purchaser with IsDefault set, or null if there is none. More
            // than one default is not prevented here.
            return session.FindObject<Purchasers>(new BinaryOperator("IsDefault", true));
        }

        #region ISupportDefault Members

        /// <summary>
        /// This returns every purchaser currently marked as default, so the default handling can
        /// find them all.
        /// </summary>
        IList<ISupportDefault> ISupportDefault.GetCurrentDefaultObjects()
        {
            // An empty array is returned when no purchaser is marked as default. The array
            // converts to IList<ISupportDefault> through array covariance, so the list has a fixed
            // size, and calling Add or Remove on it throws NotSupportedException.
            Purchasers[] objPurchasers = Session.Query<Purchasers>().Where(o => o.IsDefault).ToArray();
            return objPurchasers;
        }

        #endregion
        #region IMergable Members

        /// <summary>
        /// Merging matches records by staff code and shows their name.
        /// </summary>
        string IMergable.Code
        {
            get { return StaffCode; }
        }

        /// <summary>
        /// Name has no required rule, so merging can receive a null name.
        /// </summary>
        string IMergable.Name
        {
            get { return Name; }
        }

        /// <summary>
        /// This is public rather than an explicit interface member, and it builds a new one-element
        /// array on each call that tags the record as TableType.Purchasers.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new TableType[1] { TableType.Purchasers };
        }
        #endregion
        /// <summary>
        /// Message is not stored and is hidden in both list and detail views. When the label editor
        /// does show it, the appearance rule draws it in bold red.
        /// </summary>
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false), EditorAlias("SysaVelLabelPropertyEditor"), Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        /// <summary>
        /// A new purchaser has a null StaffCode until one is entered, so ToString returns null
        /// until then.
        /// </summary>
        public override string ToString()
        {
            return StaffCode;
        }

        #region property define
        /// <summary>
        /// Id is a key the database generates automatically, and it is hidden in every view.
        /// </summary>
        [Key(true), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }
        /// <summary>
        /// StaffCode is required and limited to 20 characters. It must be unique when saved, and a
        /// unique index also enforces this in the database.
        /// </summary>
        [Size(20), RuleRequiredField(), RuleUniqueValue(DefaultContexts.Save), Indexed(Name = "UQ__Purchase__D83AD8120D1ADB2A", Unique = true)]
        [ExcelTemplateMember]
        public string StaffCode
        {
            get { return fStaffCode; }
            set { SetPropertyValue("StaffCode", ref fStaffCode, value); }
        }
        /// <summary>
        /// Name has no Size attribute, so its column uses the XPO default string length of 100.
        /// </summary>
        [ExcelTemplateMember]
        public string Name
        {
            get { return fName; }
            set { SetPropertyValue("Name", ref fName, value); }
        }
        [Size(20), DevExpress.Xpo.DisplayName("IC No."), VisibleInListView(false)]
        [ExcelTemplateMember]
        public string IDNo
        {
            get { return fIDNo; }
            set { SetPropertyValue("IDNo", ref fIDNo, value); }
        }
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public DateTime DateJoined
        {
            get { return fDateJoined; }
            set { SetPropertyValue("DateJoined", ref fDateJoined, value); }
        }
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public DateTime DateLeft
        {
            get { return fDateLeft; }
            set { SetPropertyValue("DateLeft", ref fDateLeft, value); }
        }
        /// <summary>
        /// The mobile number is kept as text of up to 20 characters, so leading zeros and symbols
        /// are kept.
        /// </summary>
        [Size(20)]
        [ExcelTemplateMember]
        public string MobileNo
        {
            get { return fMobileNo; }
            set { SetPropertyValue("MobileNo", ref fMobileNo, value); }
        }
        [ExcelTemplateMember]
        public string Email
        {
            get { return fEmail; }
            set { SetPropertyValue("Email", ref fEmail, value); }
        }
        /// <summary>
        /// Salary is not marked ExcelTemplateMember, unlike most of the properties around it.
        /// </summary>
        [VisibleInListView(false)]
        public decimal Salary
        {
            get { return fSalary; }
            set { SetPropertyValue("Salary", ref fSalary, value); }
        }
        [Size(20), VisibleInListView(false)]
        public string SOCSO
        {
            get { return fSOCSO; }
            set { SetPropertyValue("SOCSO", ref fSOCSO, value); }
        }
        [Size(20), VisibleInListView(false)]
        [ExcelTemplateMember]
        public string EPF
        {
            get { return fEPF; }
            set { SetPropertyValue("EPF", ref fEPF, value); }
        }
        [Size(20), VisibleInListView(false)]
        [ExcelTemplateMember]
        public string TaxFile
        {
            get { return fTaxFile; }
            set { SetPropertyValue("TaxFile", ref fTaxFile, value); }
        }
        /// <summary>
        /// SizeAttribute.Unlimited maps Remarks to a column with no fixed length, unlike the
        /// 20-character fields.
        /// </summary>
        [Size(SizeAttribute.Unlimited), VisibleInListView(false)]
        public string Remarks
        {
            get { return fRemarks; }
            set { SetPropertyValue("Remarks", ref fRemarks, value); }
        }

        /// <summary>
        /// Gender is stored in two characters under its enum name, not its number.
        /// </summary>
        [Size(2), ValueConverter(typeof(EnumNameConverter<Gender>))]
        [ExcelTemplateMember]
        public Gender Gender
        {
            get { return fGender; }
            set { SetPropertyValue("Gender", ref fGender, value); }
        }
        [DevExpress.Xpo.DisplayName("Active")]
        public bool IsActive
        {
            get { return fIsActive; }
            set { SetPropertyValue("IsActive", ref fIsActive, value); }
        }
        [DevExpress.Xpo.DisplayName("Manager"), VisibleInListView(false)]
        public bool IsManager
        {
            get { return fIsManager; }
            set { SetPropertyValue("IsManager", ref fIsManager, value); }
        }
        /// <summary>
        /// DefaultTeam is a free-text code of up to 20 characters, not a reference, so nothing here
        /// ties it to an existing team record.
        /// </summary>
        [VisibleInListView(false), Size(20)]
        public string DefaultTeam
        {
            get { return fDefaultTeam; }
            set { SetPropertyValue("DefaultTeam", ref fDefaultTeam, value); }
        }
        /// <summary>
        /// IsDefault marks the purchaser that GetDefault returns.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Default")]
        public bool IsDefault
        {
            get { return fIsDefault; }
            set { SetPropertyValue("IsDefault", ref fIsDefault, value); }
        }
        #endregion
    }
}
