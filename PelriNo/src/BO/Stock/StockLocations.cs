/*
 * Defines the persistent stock location record, which holds a code, a description, four address
 * lines, contact details and an active flag, and a lightweight non-persistent filter item that
 * carries only an id, code and description. The location is keyed by an XPO-generated GUID, must
 * have a unique, non-empty code, and defaults to active when first created. It exposes its code
 * and description through IMergable and reports a single table type. Both classes display
 * themselves by their location code.
 */
using System;
using DevExpress.Xpo;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;

using DevExpress.Data.Filtering;
using System.Drawing;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
    [SysaVelModule(ModuleValue.Basic)]
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Locations")]
    [ImageName("BO_Country_v92")]
    [DefaultProperty("LocationCode")]
    [FriendlyKeyProperty("LocationCode")]
    [DefaultClassOptions]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    [RuleObjectNotInUse("StockTransactions")]
    [OnlineVideo(typeof(StockLocations))]
    public class StockLocations : XPBaseObject, IMergable, IUserDefineField, INotifyMessage
    {
        /// <summary>
        /// Backing fields for the persistent properties below; each setter goes through
        /// SetPropertyValue so XPO sees the change and marks the object modified.
        /// </summary>
        private Guid fId;
        private string fLocationCode;
        private string fDescription;
        private string fAddress1;
        private string fAddress2;
        private string fAddress3;
        private string fAddress4;
        private string fContact;
        private string fPhoneNo;
        private string fFaxNo;
        private bool fIsActive;
        public StockLocations(Session session) : base(session) { }
        /// <summary>
        /// AfterConstruction runs for newly created objects only, not for ones loaded from the
        /// database, so stored records keep their saved IsActive value.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsActive = true;
        }

        /// <summary>
        /// Key(true) lets XPO generate the GUID, so callers never need to assign Id themselves.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        /// <summary>
        /// The code must be non-empty and unique across locations, and the column holds at most 20
        /// characters.
        /// </summary>
        [RuleUniqueValue]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [Size(20)]
        public string LocationCode
        {
            get => fLocationCode;
            set => SetPropertyValue(nameof(LocationCode), ref fLocationCode, value);
        }

        [ExcelTemplateMember]
        [Size(100)]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }

        [VisibleInListView(false)]
        [Size(100)]
        public string Address1
        {
            get => fAddress1;
            set => SetPropertyValue(nameof(Address1), ref fAddress1, value);
        }

        [VisibleInListView(false)]
        [Size(100)]
        public string Address2
        {
            get => fAddress2;
            set => SetPropertyValue(nameof(Address2), ref fAddress2, value);
        }

        [VisibleInListView(false)]
        [Size(100)]
        public string Address3
        {
            get => fAddress3;
            set => SetPropertyValue(nameof(Address3), ref fAddress3, value);
        }

        [VisibleInListView(false)]
        [Size(100)]
        public string Address4
        {
            get => fAddress4;
            set => SetPropertyValue(nameof(Address4), ref fAddress4, value);
        }

        [Size(50)]
        public string Contact
        {
            get => fContact;
            set => SetPropertyValue(nameof(Contact), ref fContact, value);
        }

        [Size(50)]
        public string PhoneNo
        {
            get => fPhoneNo;
            set => SetPropertyValue(nameof(PhoneNo), ref fPhoneNo, value);
        }

        [VisibleInListView(false)]
        [Size(50)]
        public string FaxNo
        {
            get => fFaxNo;
            set => SetPropertyValue(nameof(FaxNo), ref fFaxNo, value);
        }

        [DevExpress.Xpo.DisplayName("Active")]
        [ExcelTemplateMember]
        public bool IsActive
        {
            get => fIsActive;
            set => SetPropertyValue(nameof(IsActive), ref fIsActive, value);
        }

        /// <summary>
        /// IMergable sees the location code as its Code and the description as its Name.
        /// </summary>
        string IMergable.Code => LocationCode;
        string IMergable.Name => Description;

        /// <summary>
        /// A location maps to one table type.
        /// </summary>
        public TableType[] TableTypes() => new[] { TableType.StockLocations };

        #region custom

        /// <summary>
        /// Not stored; the text is shown bold and red through the WebNotifyMsg appearance rule and
        /// is hidden from both views by default.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        #endregion

        /// <summary>
        /// Returns null for a new location whose code has not been entered yet.
        /// </summary>
        public override string ToString() => LocationCode;
    }

    /// <summary>
    /// Lives only in memory and has no table; its Id is a plain auto-property marked as key, not
    /// generated, so whoever builds the item must fill it in.
    /// </summary>
    [NonPersistent]
    public class LocationFilterItem : PersistentBase
    {
        public LocationFilterItem(Session session)
            : base(session)
        {
        }

        [VisibleInLookupListView(false)]
        [Key]
        public Guid Id { get; set; }

        public string LocationCode { get; set; }
        public string Description { get; set; }

        public override string ToString()
            => LocationCode;
    }
}
