/*
 * Persists cost centres as a tree through a self-referencing Parent/Children association. Each
 * cost centre has a required, unique code, an optional description, dates, a contract sum and an
 * active flag. Appearance rules show nodes with children in bold and inactive ones in gray. Two
 * validation rules apply: RuleObjectNotInUse covers the centre's GL and stock transactions, and a
 * save-time rule runs when a new child is added under a parent that is already in use.
 * CostCentreFilterItem is a lightweight non-persistent row with just an id, code and description.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using System.ComponentModel;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.ValidationRules;
using System.Drawing;
using PelriNo.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;

namespace PelriNo.BO
{
    [DefaultClassOptions]
    [NavigationItem("Maintenance")]
    [XafDefaultProperty("CostCentreCode")]
    [FriendlyKeyProperty("CostCentreCode")]
    [ImageName("BO_CostCentre")]
    [System.ComponentModel.DisplayName("Cost Centre")]
    [Appearance("BoldParent", FontStyle = FontStyle.Bold, Criteria = "Children.Count() > 0", TargetItems = "*")]
    [Appearance("InactiveItem", FontColor = "Gray", Criteria = "IsActive = False", TargetItems = "*")]
    [SysaVelModule(ModuleValue.ManagerPrivilege)]
    [ManagerPermissions("Navigate;Read")]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [RuleObjectNotInUse("GLTransactions;StockTransactions")]
    public class CostCentre : XPBaseObject, ITreeNode, INotifyMessage
    {
        /// <summary>
        /// Criteria strings that callers can use to filter lists: the first keeps active centres,
        /// the second keeps leaf centres with no children.
        /// </summary>
        public const string Active_CostCentre = "IsActive = True";
        public const string Sub_CostCentre = "Children.Count() = 0";
            
        public CostCentre(Session session) : base(session) { }
        /// <summary>
        /// XPO calls AfterConstruction only for newly created objects, not for objects loaded from
        /// the database, so only new cost centres start out active.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsActive = true;
        }
        int fId;
        /// <summary>
        /// Key(true) lets XPO auto-generate the integer key on insert.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }
        string fCostCentreCode;
        /// <summary>
        /// The regex mask rejects ':' characters, the same character ToString uses to join code and
        /// description.
        /// </summary>
        [ExcelTemplateMember]
        [ModelDefault("EditMask", "[^:]+")]
        [ModelDefault("EditMaskType", "RegEx")]
        [RuleRequiredField]
        [RuleUniqueValue]
        [Size(20)]
        public string CostCentreCode
        {
            get { return fCostCentreCode; }
            set { SetPropertyValue<string>("CostCentreCode", ref fCostCentreCode, value); }
        }
        string fDescription;
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue<string>("Description", ref fDescription, value); }
        }
        DateTime fStartDate;
        [ExcelTemplateMember]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public DateTime StartDate
        {
            get { return fStartDate; }
            set { SetPropertyValue<DateTime>("StartDate", ref fStartDate, value); }
        }
        DateTime fProjectedEndDate;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        public DateTime ProjectedEndDate
        {
            get { return fProjectedEndDate; }
            set { SetPropertyValue<DateTime>("ProjectedEndDate", ref fProjectedEndDate, value); }
        }
        DateTime fEndDate;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        public DateTime EndDate
        {
            get { return fEndDate; }
            set { SetPropertyValue<DateTime>("EndDate", ref fEndDate, value); }
        }

        decimal fContractSum;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        public decimal ContractSum
        {
            get { return fContractSum; }
            set { SetPropertyValue<decimal>("ContractSum", ref fContractSum, value); }
        }

        bool fIsActive;
        [DevExpress.Xpo.DisplayName("Active")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public bool IsActive
        {
            get { return fIsActive; }
            set { SetPropertyValue<bool>("IsActive", ref fIsActive, value); }
        }

        /// <summary>
        /// Stored in the ParentId column; the shared association name pairs it with Children, so
        /// setting Parent also updates the parent's Children collection.
        /// </summary>
        CostCentre fParent;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Association("Parent-Children")]
        [Persistent("ParentId")]
        [ExcelTemplateMember]
        [ModelDefault("AllowEdit", "false")]
        public CostCentre Parent
        {
            get { return fParent; }
            set { SetPropertyValue<CostCentre>("Parent", ref fParent, value); }
        }

        /// <summary>
        /// Given code "CC01" and description "Admin" the result is "CC01: Admin"; with a null or
        /// empty description it is just "CC01".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Description))
                return string.Format("{0}: {1}", CostCentreCode, Description);
            else
                return CostCentreCode;
        }
        #region NonPersistent
        [VisibleInDetailView(false)]
        [Association("Parent-Children")]
        public XPCollection<CostCentre> Children
        {
            get { return GetCollection<CostCentre>("Children"); }
        }

        /// <summary>
        /// Explicit ITreeNode members expose the same parent, children and code to tree-list
        /// editors without changing the public API.
        /// </summary>
        IBindingList ITreeNode.Children
        {
            get { return Children; }
        }

        string ITreeNode.Name
        {
            get { return CostCentreCode; }
        }

        ITreeNode ITreeNode.Parent
        {
            get { return Parent; }
        }


        /// <summary>
        /// Returns "" when there is no parent; the save rule message below inserts this value
        /// through {ParentCode}.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public string ParentCode
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.CostCentreCode;
                }
                else
                    return "";

            }
        }
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        /// <summary>
        /// Returns true, so the save passes, when there is no parent or when ObjectInUseBy finds no
        /// usage of the parent through "CostCentre" references. A non-null result makes it false,
        /// and the save fails with the message shown.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(DefaultContexts.Save, CustomMessageTemplate = "The Parent Cost Centre {ParentCode} is being used in transaction. Cannot create new sub-Project")]
        public bool IsParentProjectInUse
        {
            get
            {
                if (Parent != null)
                {
                    return ValidationHelper.ObjectInUseBy(Session, Parent, new string[] { "CostCentre" }) == null;
                }
                else return true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Not stored in the database; only Id, code and description are kept, and ToString shows the
    /// code alone.
    /// </summary>
    [NonPersistent]
    public class CostCentreFilterItem : PersistentBase
    {
        public CostCentreFilterItem(Session session) : base(session) { }
        [Key]
        [VisibleInLookupListView(false)]
        public int Id { get; set; }
        public string CostCentreCode { get; set; }
        public string Description { get; set; }
        public override string ToString()
        {
            return CostCentreCode;
        }
    }
}
