/*
 * Holds one approval step for a document as a non-persistent XPO object: the approve and reject
 * flags, their dates, the rejection reason and the limits shown read-only. OnLoaded snapshots the
 * loaded flags and the requestor match. OnChanged uses those snapshots to undo flag changes by
 * anyone who is not the approver. Setting either flag stamps today's date and clears the other
 * flag, and writing ApprovedDate drives IsApproved back, so flags and dates stay in step through
 * re-entrant OnChanged calls. Date exposes whichever date belongs to the current state.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.BillingApprovalControl
{
    [NonPersistent]
    public class ApprovalsBaseObject : XPBaseObject
    {
        public ApprovalsBaseObject(Session session) : base(session) { }

        public ApprovalsBaseObject(Session session, Guid UserId) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Only new rows pass through here, so only they get a fresh key and start with
            // approval required; loaded rows keep their stored values.
            Id = Guid.NewGuid();
            IsApprovalRequired = true;
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // These snapshots are the values a non-approver is held to; rows created in memory
            // never pass through OnLoaded, so their snapshots stay false.
            _IsApprovedO = IsApproved;
            _IsRejectedO = IsRejected;

            // Computed once, at load, by string comparison, and not refreshed if RequestorUserId
            // changes afterwards.
            fIsRequestor = CurrentUserId == RequestorUserId;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(IsApproved))
            {
                // A non-approver's change is undone by writing the snapshot back. That write
                // re-enters OnChanged with IsApproved equal to the snapshot, so this check passes
                // and the date logic below runs for the restored value. Example: a row loaded as
                // false is ticked by a non-approver; it is reset to false and ApprovedDate is
                // nulled.
                if (!IsApprover && _IsApprovedO != IsApproved)
                {
                    IsApproved = _IsApprovedO;
                    return;
                }

                // Approving stamps today's date and clears Rejected. That clear fires the
                // IsRejected branch, which nulls RejectedDate, so the two states stay mutually
                // exclusive. Unticking clears ApprovedDate; an already-dated row keeps its date.
                if ((bool)newValue && !ApprovedDate.HasValue)
                {
                    ApprovedDate = DateTime.Today;
                    IsRejected = false;
                }
                else if (!(bool)newValue)
                    ApprovedDate = null;
            }
            else if (propertyName == nameof(IsRejected))
            {
                if (!IsApprover && _IsRejectedO != IsRejected)
                {
                    IsRejected = _IsRejectedO;
                    return;
                }

                // Rejecting stamps today's date and clears IsApproved, whose branch then nulls
                // ApprovedDate. Clearing IsRejected nulls RejectedDate.
                if ((bool)newValue && !RejectedDate.HasValue)
                {
                    RejectedDate = DateTime.Today;
                    IsApproved = false;
                }
                else
                    RejectedDate = null;
            }
            else if (propertyName == nameof(ApprovedDate))
            {
                // A date written here marks the row approved, and clearing it un-approves the row,
                // which in turn runs the IsApproved branch above.
                if (!ApprovedDate.HasValue)
                    IsApproved = false;
                else
                    IsApproved = true;
            }
        }

        #region Properties

        private Guid fId;
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        private int fLevel;
        public int Level
        {
            get { return fLevel; }
            set { SetPropertyValue(nameof(Level), ref fLevel, value); }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        public String RequestorUserId
        {
            get { return GetPropertyValue<String>(nameof(RequestorUserId)); }
            set { SetPropertyValue(nameof(RequestorUserId), value); }
        }

        private bool fIsRequestor;
        [PersistentAlias("fIsRequestor")]
        [Browsable(false)]
        public bool IsRequestor { get { return (bool)EvaluateAlias(nameof(IsRequestor)); } }

        private String fApproverUserId;
        [VisibleInListView(false)]
        [ImmediatePostData]
        public String ApproverUserId
        {
            get { return fApproverUserId; }
            set { SetPropertyValue(nameof(ApproverUserId), ref fApproverUserId, value); }
        }

        [NonPersistent]
        [Browsable(false)]
        public String CurrentUserId
        {
            // The logged-in user's id from the XAF security system, as text, so it can be compared
            // with the string ids ApproverUserId and RequestorUserId.
            get { return SecuritySystem.CurrentUserId.ToString(); }
        }

        [PersistentAlias(nameof(CurrentUserId) + " == " + nameof(ApproverUserId))]
        [Browsable(false)]
        public bool IsApprover { get { return (bool)EvaluateAlias(nameof(IsApprover)); } }

        /// <summary>
        /// Flag values as loaded from storage, used by OnChanged as the values a non-approver is
        /// reset to.
        /// </summary>
        private bool _IsApprovedO { get; set; }
        private bool _IsRejectedO { get; set; }

        private bool fIsApproved;
        /// <summary>
        /// The Appearance rules grey out and lock the flags and their dates for anyone but the
        /// approver; OnChanged applies the same rule to changes that bypass the UI.
        /// </summary>
        [DisplayName("Approved")]
        [ImmediatePostData]
        [Appearance("IsApproved", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        public bool IsApproved
        {
            get { return fIsApproved; }
            set { SetPropertyValue(nameof(IsApproved), ref fIsApproved, value); }
        }

        private DateTime? fApprovedDate;
        [DisplayName("Approved Date")]
        [Appearance("ApprovedDate", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        [VisibleInListView(false)]
        public DateTime? ApprovedDate
        {
            get { return fApprovedDate; }
            set { SetPropertyValue(nameof(ApprovedDate), ref fApprovedDate, value); }
        }

        private bool fIsRejected;
        [DisplayName("Rejected")]
        [ImmediatePostData]
        [Appearance("IsRejected", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        public bool IsRejected
        {
            get { return fIsRejected; }
            set { SetPropertyValue(nameof(IsRejected), ref fIsRejected, value); }
        }

        private DateTime? fRejectedDate;
        [DisplayName("Rejected Date")]
        [Appearance("RejectedDate", FontColor = "Gray", Enabled = false, Criteria = "IsApprover != True")]
        [VisibleInListView(false)]
        public DateTime? RejectedDate
        {
            get { return fRejectedDate; }
            set { SetPropertyValue(nameof(RejectedDate), ref fRejectedDate, value); }
        }

        /// <summary>
        /// Reading gives ApprovedDate when approved, else RejectedDate when rejected, else null,
        /// and a write with neither flag set is dropped. It is editable only for the approver once
        /// a decision exists. Example: on an approved row, writing null clears ApprovedDate, which
        /// un-approves the row through OnChanged.
        /// </summary>
        [NonPersistent]
        [Appearance("Date", FontColor = "Gray", Enabled = true, Criteria = "IsApprover == True && (IsApproved == True || IsRejected == True)")]
        public DateTime? Date
        {
            get
            {
                if (IsApproved)
                    return ApprovedDate;
                else if (IsRejected)
                    return RejectedDate;
                return null;
            }
            set
            {
                if (IsApproved)
                    ApprovedDate = value;
                else if (IsRejected)
                    RejectedDate = value;
            }
        }

        private string fRejectedReason;
        /// <summary>
        /// Editable only while IsRejected is true, and its stored length is unlimited.
        /// </summary>
        [EditorAlias("QnEPRApproverRejectReasonEditor")]
        [DisplayName("Rejected Reason")]
        [Size(SizeAttribute.Unlimited)]
        [Appearance("RejectedReason", FontColor = "Gray", Enabled = false, Criteria = "IsRejected != True")]
        public string RejectedReason
        {
            get { return fRejectedReason; }
            set { SetPropertyValue(nameof(RejectedReason), ref fRejectedReason, value); }
        }

        private decimal fMaxAmountLimit;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        public decimal MaxAmountLimit
        {
            get { return fMaxAmountLimit; }
            set { SetPropertyValue(nameof(MaxAmountLimit), ref fMaxAmountLimit, value); }
        }

        private bool fIsApprovalRequired;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        public bool IsApprovalRequired
        {
            get { return fIsApprovalRequired; }
            set { SetPropertyValue(nameof(IsApprovalRequired), ref fIsApprovalRequired, value); }
        }
        #endregion
    }
}
