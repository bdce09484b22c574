/*
 * Holds one approval step of a purchase requisition: the approver at a given level, approval and
 * rejection flags with their dates, a rejection reason and an amount limit. Approvers come from
 * PRApprovers or, when the ApprovalControl module is enabled, from BillingApprovalDetails rows for
 * the purchase requisition table type; both sources feed the lookup list and the current user's
 * rights. OnLoaded snapshots the stored flags and works out whether the current user is a
 * supervisor or may view all. OnChanged then keeps flags and dates consistent and reverts flag
 * edits by anyone who is not the approver. The approver is stored as a string Oid and also held as
 * a SystemUser read with direct SQL.
 */
namespace PelriNo.BO.Purchase
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using System.Collections.Generic;
    using DevExpress.Xpo;
    using DevExpress.ExpressApp;
    using DevExpress.Persistent.Base;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Actions;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.Xpo;
    using DevExpress.ExpressApp.Utils;
    using PelriNo.Sys;
    using PelriNo.Sys.Security;
    using PelriNo.Interfaces;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using PelriNo.Attributes;
    using DevExpress.Data.Filtering;
    using PelriNo.BO.BillingApprovalControl;
    using PelriNo.Common;
    using PelriNo.BO.Purchase;
    using Newtonsoft.Json;
    using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

    [SysaVelModule(ModuleValue.Purchase)]
    [ProcessCurrentObject(false)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    public class PurchaseRequisitionApprovals : XPBaseObject, IBillingApprovalProcess
    {
        public PurchaseRequisitionApprovals(Session session) : base(session) { }
        /// <summary>
        /// Loads the user row by Oid and assigns it through the ApproverUser setter, so
        /// ApproverUserId is resolved again by user name and the approval flag and date are
        /// cleared.
        /// </summary>
        public PurchaseRequisitionApprovals(Session session, Guid UserId) : base(session)
        {
            UpdateApproverUser(UserId);
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Id is the key and is created on the client, so each new row gets its Guid here
            // rather than from the database.
            Id = Guid.NewGuid();
            IsApprovalRequired = true;
        }
        protected override void OnLoaded()
        {
            // Reading RequestorUser fills both the cached user and RequestorUserId, which the
            // IsRequestor alias compares against the current user.
            _RequestorUser = RequestorUser;
            base.OnLoaded();

            // These snapshots are the values OnChanged restores when someone who is not the
            // approver toggles Approved or Rejected.
            _IsApprovedO = IsApproved;
            _IsRejectedO = IsRejected;
            _IsSupervisor = false;

            // Only one of the two flags is worked out per load: view-all under ApprovalControl,
            // supervisor otherwise, so _IsSupervisor stays false whenever the module is enabled.
            if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ApprovalControl))
            {
                // Matches any purchase requisition billing approval that lists the current user
                // and allows view-all, whatever its level.
                BillingApprovalDetails PRA = Session.Query<BillingApprovalDetails>().Where(o => o.ApproverUserId == CurrentUserId
                && o.BillingApproval.TableType == PelriNo.Common.TableType.PurchaseRequisitions && o.BillingApproval.IsAllowToViewAll).FirstOrDefault();

                fIsAllowToViewAll = PRA != null ? PRA.BillingApproval.IsAllowToViewAll : false;
            }
            else
            {
                PRApprovers PRA = Session.Query<PRApprovers>().Where(o => o.ApproverUserId == CurrentUserId && o.IsSupervisor == true).FirstOrDefault();
                _IsSupervisor = PRA != null ? PRA.IsSupervisor : false;
            }
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // The branches call setters that raise OnChanged again. Example: an approver ticks
            // Approved, ApprovedDate becomes today, which re-sets IsApproved to true with no
            // change, and IsRejected becomes false, which clears RejectedDate.
            if (propertyName == nameof(IsApproved))
            {
                // Setting the flag back to its loaded value re-enters this method, and since the
                // values now match, the date branches run instead of reverting again.
                if (!IsApprover && _IsApprovedO != IsApproved)
                    IsApproved = _IsApprovedO;
                else if ((bool)newValue == true && ApprovedDate == null)
                {
                    ApprovedDate = DateTime.Today;
                    IsRejected = false;
                }
                else if ((bool)newValue == false) ApprovedDate = null;
            }
            else if (propertyName == nameof(IsRejected))
            {
                // Same rule as for Approved: a non-approver's change is undone. Any case other
                // than a fresh rejection clears RejectedDate.
                if (!IsApprover && _IsRejectedO != IsRejected)
                    IsRejected = _IsRejectedO;
                else if ((bool)newValue == true && RejectedDate == null)
                {
                    RejectedDate = DateTime.Today;
                    IsApproved = false;
                }
                else RejectedDate = null;
            }
            else if (propertyName == nameof(ApprovedDate))
            {
                // Keeps the flag driven by the date, so clearing the date through Date or
                // ApprovedDate also clears Approved.
                if (ApprovedDate == null) IsApproved = false;
                else IsApproved = true;
            }
            else if (propertyName == nameof(ApproverUser))
            {
                IsApproved = false;
                ApprovedDate = null;
            }
            else if (propertyName == nameof(ApproverUserId))
            {
                // The limit comes from the billing approval at this row's Level that lists the new
                // approver. With no match it becomes 0, and with the module disabled it is left
                // unchanged.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ApprovalControl))
                {
                    BillingApprovalDetails PRA = Session.Query<BillingApprovalDetails>().Where(o => o.ApproverUserId == ApproverUserId
                    && o.BillingApproval.TableType == PelriNo.Common.TableType.PurchaseRequisitions && o.BillingApproval.Level == Level).FirstOrDefault();

                    MaxAmountLimit = PRA != null ? PRA.BillingApproval.MaxAmountLimit : 0;
                }
            }
        }

        private void UpdateApproverUser(Guid oid)
        {
            string SQL = "SELECT Oid, UserName, FullName, Signature FROM SecuritySystemUser WHERE Oid = @Oid";

            var approverUser = Session.GetObjectsFromQuery<SystemUser>(SQL, new string[] { "@Oid" }, new object[] { oid }).FirstOrDefault();
            ApproverUser = approverUser;
        }
        #region Properties
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        [Association("PurchaseRequisitionApprovalsReferencesPurchaseRequisitions")]
        [Persistent("PurchaseRequisitionId")]
        [DevExpress.Persistent.Base.VisibleInDetailView(false)]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        public PurchaseRequisitions PurchaseRequisition
        {
            get { return fPurchaseRequisition; }
            set { SetPropertyValue("PurchaseRequisition", ref fPurchaseRequisition, value); }
        }

        public int Level
        {
            get { return fLevel; }
            set { SetPropertyValue("Level", ref fLevel, value); }
        }

        [DevExpress.Persistent.Base.VisibleInListView(false)]
        [ImmediatePostData(true)]
        public string ApproverUserId
        {
            get { return fApproverUserId; }
            set { SetPropertyValue("ApproverUserId", ref fApproverUserId, value); }
        }

        /// <summary>
        /// True when the current user's billing approval level is below this row's Level. Example:
        /// user at level 1 and row at level 2 gives true, so the ApproverUser appearance rule
        /// disables that field. A user with no billing approval details gets false.
        /// </summary>
        bool CurrentUserIsLowerLvl
        {
            get
            {
                var IsLowerLevel = false;

                // Takes the first detail row for the current user regardless of table type. The
                // comparison uses the string form of the user's Oid.
                var BillingApproval = Session.FindObject<BillingApprovalDetails>(new BinaryOperator("ApproverUserId", SecuritySystem.CurrentUserId.ToString()));
                if (BillingApproval != null)
                {
                    var PRApproval = Session.FindObject<BillingApprovals>(CriteriaOperator.Parse("Id = ?", BillingApproval.BillingApproval.Id));
                    if (PRApproval != null)
                    {
                        if (PRApproval.Level >= Level) IsLowerLevel = false;
                        else IsLowerLevel = true;
                    }
                }
                return IsLowerLevel;
            }
        }

        [DataSourceProperty("UsersLookup")]
        [NonPersistent]
        [DisplayName("Approver/Supervisor")]
        [Appearance("ApproverUser", FontColor = "Gray", Enabled = false, Criteria = "IsApproved Or CurrentUserIsLowerLvl")]
        public SystemUser ApproverUser
        {
            get
            {
                // Loaded lazily from the stored Oid. A string that does not parse leaves Result as
                // Guid.Empty, so the user stays null.
                if (fApproverUser == null && !String.IsNullOrEmpty(fApproverUserId))
                {
                    Guid Result = Guid.Empty;
                    Guid.TryParse(fApproverUserId, out Result);

                    if (Result != Guid.Empty)
                    {
                        fApproverUser = Session.GetObjectsFromQuery<SystemUser>(
                    "Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid",
                    new string[] { "@Oid" },
                    new object[] { Result }).FirstOrDefault();
                }
                }
                return fApproverUser;
            }
            set
            {
                // The Oid is looked up again by user name among users whose GCRecord is null. If
                // none is found, both the Oid and the cached user are cleared.
                if (value != null)
                {
                    var GetUserOid = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord is null";
                    var ApprUserId = Session.ExecuteScalar(GetUserOid, new string[] { "@UserName" }, new object[] { value.UserName });

                    // Assigning ApproverUserId raises OnChanged, which refreshes MaxAmountLimit
                    // under ApprovalControl.
                    ApproverUserId = ApprUserId?.ToString();
                    fApproverUser = ApprUserId != null ? value : null;
                }
                else
                {
                    ApproverUserId = null;
                    fApproverUser = null;
                }

                // Any change of approver, including to null, drops an existing approval so the new
                // approver must approve again.
                IsApproved = false;
                ApprovedDate = null;
            }
        }
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public string CurrentUserId { get { return SecuritySystem.CurrentUserId.ToString(); } }

        /// <summary>
        /// Set only in OnLoaded and exposed read-only through the IsAllowToViewAll alias.
        /// </summary>
        bool fIsAllowToViewAll = false;
        [PersistentAlias(nameof(fIsAllowToViewAll))]
        [System.ComponentModel.Browsable(false)]
        public bool IsAllowToViewAll { get => (bool)EvaluateAlias(nameof(IsAllowToViewAll)); }

        ICollection<SystemUser> _UsersLookup;
        /// <summary>
        /// Lists the approver choices for this row's Level. The list is built once per instance
        /// from the Level at first read and is not rebuilt if Level changes later.
        /// </summary>
        private ICollection<SystemUser> UsersLookup
        {
            get
            {
                if (_UsersLookup == null)
                {
                    string SQL = "SELECT SU.Oid, SU.UserName, SU.FullName, SU.Signature FROM PRApprovers PRA LEFT JOIN SecuritySystemUser SU ON PRA.ApproverUserId = SU.Oid WHERE PRA.Level= @Level And SU.GCRecord is null";
                    // With ApprovalControl, candidates come from billing approvals restricted to
                    // the purchase requisition table id, instead of from PRApprovers.
                    if (PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ApprovalControl))
                        SQL = $"SELECT SU.Oid, SU.UserName, SU.FullName, SU.Signature FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId LEFT JOIN SecuritySystemUser SU ON BAD.ApproverUserId = SU.Oid WHERE BA.Level= @Level AND BA.TableId = {(int)PelriNo.Common.TableType.PurchaseRequisitions} And SU.GCRecord is null";

                    _UsersLookup = Session.GetObjectsFromQuery<SystemUser>(SQL,
                    new string[] { "@Level" },
                    new object[] { Level });
                }

                return _UsersLookup;
            }
        }

        /// <summary>
        /// True for the assigned approver or for a supervisor. It drives the appearance rules that
        /// disable the flag and date fields and the revert logic in OnChanged.
        /// </summary>
        [PersistentAlias("CurrentUserId == ApproverUserId || _IsSupervisor")]
        [System.ComponentModel.Browsable(false)]
        public bool IsApprover { get => (bool)EvaluateAlias(nameof(IsApprover)); }
        /// <summary>
        /// Private, so they are neither stored nor shown. _IsSupervisor is also read by the
        /// IsApprover alias.
        /// </summary>
        bool _IsApprovedO { get; set; }
        bool _IsRejectedO { get; set; }
        bool _IsSupervisor { get; set; }

        [DisplayName("Approved")]
        [ImmediatePostData(true)]
        [Appearance("IsApproved", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        public bool IsApproved
        {
            get { return fIsApproved; }
            set 
            { 
                SetPropertyValue("IsApproved", ref fIsApproved, value);
            }
        }

        [DisplayName("Approved Date")]
        [Appearance("ApprovedDate", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        public DateTime? ApprovedDate
        {
            get { return fApprovedDate; }
            set { SetPropertyValue("ApprovedDate", ref fApprovedDate, value); }
        }

        [DisplayName("Rejected")]
        [ImmediatePostData(true)]
        [Appearance("IsRejected", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        public bool IsRejected
        {
            get { return fIsRejected; }
            set 
            { 
                SetPropertyValue("IsRejected", ref fIsRejected, value);
            }
        }

        [DisplayName("Rejected Date")]
        [Appearance("RejectedDate", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        public DateTime? RejectedDate
        {
            get { return fRejectedDate; }
            set { SetPropertyValue("RejectedDate", ref fRejectedDate, value); }
        }

        /// <summary>
        /// One editable date that maps to ApprovedDate when approved, to RejectedDate when
        /// rejected, and to null otherwise. A value set while neither flag is on is discarded.
        /// </summary>
        [Appearance("Date", FontColor = "Gray", Enabled = true, Criteria = "IsApprover == True && (IsApproved == True || IsRejected == True)")]
        [NonPersistent]
        public DateTime? Date
        {
            get
            {
                if (IsApproved) return ApprovedDate;
                else if (IsRejected) return RejectedDate;
                else return null;
            }
            set
            {
                if (IsApproved) ApprovedDate = value;
                else if (IsRejected) RejectedDate = value;
            }
        }

        /// <summary>
        /// Editable only while the row is rejected.
        /// </summary>
        [DisplayName("Rejected Reason")]
        [Size(SizeAttribute.Unlimited)]
        [Appearance("RejectedReason", FontColor = "Gray", Enabled = false, Criteria = "IsRejected != True")]
        public string RejectedReason
        {
            get { return fRejectedReason; }
            set { SetPropertyValue("RejectedReason", ref fRejectedReason, value); }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        public decimal MaxAmountLimit
        {
            get { return fMaxAmountLimit; }
            set { SetPropertyValue("MaxAmountLimit", ref fMaxAmountLimit, value); }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        public bool IsApprovalRequired
        {
            get { return fIsApprovalRequired; }
            set { SetPropertyValue("IsApprovalRequired", ref fIsApprovalRequired, value); }
        }

        /// <summary>
        /// Cached requestor. It stays null and is searched for again on each read when no
        /// DocumentInfo entry has a FirstCreatedUserId.
        /// </summary>
        UserInfo _RequestorUser;
        [NonPersistent]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        [DevExpress.Persistent.Base.VisibleInDetailView(false)]
        public UserInfo RequestorUser
        {
            get
            {
                // Uses the first DocumentInfo entry with a non-empty FirstCreatedUserId as the
                // requisition's creator. It reads PurchaseRequisition without a null check, so the
                // parent must be set first.
                if (PurchaseRequisition.DocumentInfo != null && _RequestorUser == null)
                {
                    var UserInfo = PurchaseRequisition.DocumentInfo.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault();

                    RequestorUserId = UserInfo == null ? null : UserInfo.FirstCreatedUserId;
                    _RequestorUser = UserInfo == null ? null : UserInfo.FirstCreatedUser;

                    return _RequestorUser;
                }
                else return _RequestorUser;
            }
        }

        [NonPersistent]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        [ImmediatePostData(true)]
        public string RequestorUserId { get; set; }

        [PersistentAlias("RequestorUserId == CurrentUserId")]
        [System.ComponentModel.Browsable(false)]
        public bool IsRequestor { get => (bool)EvaluateAlias(nameof(IsRequestor)); }
        #endregion

        #region IBillingApprovalControl
        /// <summary>
        /// Approval control for this step is delegated to the parent requisition.
        /// </summary>
        IBillingApprovalControl IBillingApprovalProcess.BillingApprovalControl => PurchaseRequisition;
        #endregion

        #region Fields
        System.Guid fId;
        PelriNo.BO.Purchase.PurchaseRequisitions fPurchaseRequisition;
        int fLevel;
        string fApproverUserId;
        PelriNo.BO.Purchase.SystemUser fApproverUser;
        bool fIsApproved;
        DateTime? fApprovedDate;
        bool fIsRejected;
        DateTime? fRejectedDate;
        string fRejectedReason;
        decimal fMaxAmountLimit;
        bool fIsApprovalRequired;
        #endregion
    }
}
