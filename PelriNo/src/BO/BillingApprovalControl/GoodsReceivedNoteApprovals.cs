/*
 * Ties one approval step to a goods received note and tracks the note's requestor and the step's
 * approver. The requestor is read lazily from the note's DocumentInfo, the approver is cached
 * after a query on SecuritySystemUser, and the approver picker lists users from billing approval
 * detail rows at this step's Level. Assigning an approver writes ApproverUserId and withdraws any
 * earlier approval, after which OnChanged refreshes MaxAmountLimit. OnLoaded fills the requestor
 * cache and decides whether the current user may view all such approvals.
 */
using System;
using System.Linq;
using PelriNo.BO.Purchase;
using PelriNo.Common;

namespace PelriNo.BO.BillingApprovalControl
{
    [PelriNo.Sys.SysaVelModuleAttribute(PelriNo.Sys.ModuleValue.Purchases)]
    [PelriNo.Attributes.ProcessCurrentObject(false)]
    public class GoodsReceivedNoteApprovals : ApprovalsBaseObject, PelriNo.Interfaces.IBillingApprovalProcess
    {
        private PelriNo.BO.Purchase.GoodsReceivedNotes fGoodsReceivedNote;
        private UserInfo _RequestorUser;
        private PelriNo.BO.Purchase.SystemUser fApproverUser;
        /// <summary>
        /// Filled on the first read of UsersLookup and then kept, so the list matches the Level in
        /// effect at that first read.
        /// </summary>
        private System.Collections.Generic.ICollection<SystemUser> _UsersLookup;

        public GoodsReceivedNoteApprovals(DevExpress.Xpo.Session session) : base(session) { }

        /// <summary>
        /// After the base constructor runs with UserId, that id is resolved to a user and passed
        /// through the ApproverUser setter, so a new record starts unapproved; if no active user
        /// matches, the approver stays empty.
        /// </summary>
        public GoodsReceivedNoteApprovals(DevExpress.Xpo.Session session, System.Guid UserId) : base(session, UserId)
        {
            UpdateApproverUser(UserId);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        [DevExpress.Xpo.Association("GoodsReceivedNoteApprovalsReferencesGoodsReceivedNotes")]
        [DevExpress.Xpo.Persistent("GoodsReceivedNoteId")]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        [DevExpress.Persistent.Base.VisibleInDetailView(false)]
        public PelriNo.BO.Purchase.GoodsReceivedNotes GoodsReceivedNote
        {
            get { return fGoodsReceivedNote; }
            set { SetPropertyValue(nameof(GoodsReceivedNote), ref fGoodsReceivedNote, value); }
        }

        [DevExpress.Xpo.NonPersistent]
        [DevExpress.Persistent.Base.VisibleInListView(false)]
        [DevExpress.Persistent.Base.VisibleInDetailView(false)]
        public UserInfo RequestorUser
        {
            get
            {
                // Only the first DocumentInfo entry with a non-empty FirstCreatedUserId counts.
                // RequestorUserId is written on each lookup, null when no entry qualifies, and
                // then the cache stays null so the next read searches again.
                if (GoodsReceivedNote.DocumentInfo != null && _RequestorUser == null)
                {
                    var user = GoodsReceivedNote.DocumentInfo.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault();
                    RequestorUserId = user?.FirstCreatedUserId;
                    _RequestorUser = user?.FirstCreatedUser;
                    return _RequestorUser;
                }
                else return _RequestorUser;
            }
        }

        [DevExpress.Xpo.NonPersistent]
        [DevExpress.Persistent.Base.DataSourceProperty(nameof(UsersLookup))]
        [DevExpress.Xpo.DisplayName("Approver/Supervisor")]
        public PelriNo.BO.Purchase.SystemUser ApproverUser
        {
            get
            {
                // While the cache is null every read may query again. Example: ApproverUserId null
                // or "abc" fails TryParse, guid stays Guid.Empty, no query runs and null is
                // returned.
                if (fApproverUser == null)
                {
                    Guid guid = Guid.Empty;
                    Guid.TryParse(ApproverUserId, out guid);
                    if (guid != Guid.Empty)
                    {
                        const string sql = @"Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid";
                        fApproverUser = Session.GetObjectsFromQuery<PelriNo.BO.Purchase.SystemUser>(sql, new[] { "@Oid" }, new object[] { guid }).FirstOrDefault();
                    }
                }
                return fApproverUser;
            }
            set
            {
                // The stored id is read again from SecuritySystemUser by user name, and deleted
                // rows are skipped. If no active user has that name, the scalar is null and
                // the approver is cleared.
                if (value != null)
                {
                    const string sql = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord is null";
                    var userOid = Session.ExecuteScalar(sql, new[] { "@UserName" }, new object[] { value.UserName });
                    ApproverUserId = userOid?.ToString();
                    fApproverUser = userOid != null ? value : null;
                }
                else
                {
                    this.ApproverUserId = null;
                    this.fApproverUser = null;
                }

                // Every assignment, including null or the same user again, clears a prior
                // approval.
                this.IsApproved = false;
                this.ApprovedDate = null;
            }
        }


        private System.Collections.Generic.ICollection<PelriNo.BO.Purchase.SystemUser> UsersLookup
        {
            get
            {
                // Lists approvers named on detail rows whose header matches this record's Level
                // and the TableId written into the query; users deleted through GCRecord are left
                // out.
                if (_UsersLookup == null)
                {
                    string sql = $"SELECT SU.Oid, SU.UserName, SU.FullName, SU.Signature FROM {"BillingApprovalDetails"} BAD JOIN {"BillingApprovals"} BA ON BA.Id = BAD.BillingApprovalId LEFT JOIN SecuritySystemUser SU " +
                        $"ON BAD.ApproverUserId = SU.Oid WHERE BA.Level= @Level AND BA.TableId = {23} And SU.GCRecord is null";

                    _UsersLookup = Session.GetObjectsFromQuery<PelriNo.BO.Purchase.SystemUser>(sql, new[] { "@Level" }, new object[] { Level });
                }
                return _UsersLookup;
            }
        }

        /// <summary>
        /// The user found by Oid goes through the ApproverUser setter, which finds it again by
        /// UserName among non-deleted rows, so a deleted or unknown user leaves the approver
        /// cleared.
        /// </summary>
        private void UpdateApproverUser(System.Guid oid)
        {
            const string sql = @"SELECT Oid, UserName, FullName, Signature FROM SecuritySystemUser WHERE Oid = @Oid";
            var user = Session.GetObjectsFromQuery<SystemUser>(sql, new[] { "@Oid" }, new object[] { oid })
                .FirstOrDefault();
            this.ApproverUser = user;
        }

        protected override void OnLoaded()
        {
            _RequestorUser = RequestorUser;
            base.OnLoaded();
            // The filter already requires IsAllowToViewAll, so the flag ends true when the current
            // user approves goods received notes at any level under a view-all header, and false
            // otherwise.
            var maxAmtApprovalDetails = new DevExpress.Xpo.XPQuery<BillingApprovalDetails>(Session)
                   .Where(o => o.ApproverUserId == this.CurrentUserId && o.BillingApproval.TableType == TableType.GoodsReceivedNotes
                   && o.BillingApproval.IsAllowToViewAll).FirstOrDefault();

            fIsAllowToViewAll = maxAmtApprovalDetails != null ? maxAmtApprovalDetails.BillingApproval.IsAllowToViewAll : false;

        }

        private bool fIsAllowToViewAll = false;



        #region IBillingApprovalProcess Implementation

        PelriNo.Interfaces.IBillingApprovalControl PelriNo.Interfaces.IBillingApprovalProcess.BillingApprovalControl
        {
            get { return GoodsReceivedNote; }
        }

        #endregion

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // On an ApproverUserId change with the billing approval module enabled, MaxAmountLimit
            // comes from the detail row for the new approver, this Level and goods received notes,
            // or 0 if none matches; with the module off it keeps its value.
            if (propertyName == nameof(ApproverUserId))
            {
                if (PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue2.BillingApproval, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.Process))
                {
                    var maxAmtApprovalDetails = new DevExpress.Xpo.XPQuery<BillingApprovalDetails>(Session)
                        .Where(o => o.ApproverUserId == this.ApproverUserId && o.BillingApproval.TableType == TableType.GoodsReceivedNotes
                         && o.BillingApproval.Level == this.Level).FirstOrDefault();
                    this.MaxAmountLimit = maxAmtApprovalDetails != null ? maxAmtApprovalDetails.BillingApproval.MaxAmountLimit : 0;
                }
            }
        }

        /// <summary>
        /// Returns the flag set in OnLoaded through an XPO alias over fIsAllowToViewAll.
        /// </summary>
        [DevExpress.Xpo.PersistentAlias(nameof(fIsAllowToViewAll)), System.ComponentModel.Browsable(false)]
        public bool IsAllowToViewAll => (bool)EvaluateAlias(nameof(IsAllowToViewAll));
    }
}
