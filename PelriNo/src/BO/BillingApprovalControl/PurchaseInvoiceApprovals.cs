/*
 * Approval row for a purchase invoice that tracks the requestor, the chosen approver and whether
 * the current user may see every invoice approval. Loading caches the requestor and computes the
 * view-all flag from the current user's billing approval details. The approver is kept as a string
 * id, but it is edited through ApproverUser, whose setter re-resolves the id by user name and
 * resets the approval state. When the approval-limit license module is enabled, each change of
 * that id reloads MaxAmountLimit for the matching approval level. The constructor that takes a
 * user id loads that user and passes it through the same setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using SYSAVEL.ERP.Sys.Plugin.Base;
using PelriNo.Attributes;
using PelriNo.BO.Purchase;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;

namespace PelriNo.BO.BillingApprovalControl
{
    [ProcessCurrentObject(false)]
    [SysaVelModule(ModuleValue.Purchase)]
    public class PurchaseInvoiceApprovals : ApprovalsBaseObject, IBillingApprovalProcess
    {
        public PurchaseInvoiceApprovals(Session session) : base(session) { }

        public PurchaseInvoiceApprovals(Session session, Guid UserId) : base(session, UserId)
        {
            // The assignment goes through the ApproverUser setter, so IsApproved and ApprovedDate
            // are reset. If no user has this id, the approver id is left null.
            this.UpdateApproverUser(UserId);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void OnLoaded()
        {
            // Reading the getter here fills RequestorUserId and the requestor cache before base
            // loading runs.
            this._RequestorUser = this.RequestorUser;
            base.OnLoaded();

            // The filter already requires IsAllowToViewAll. So the flag is true when any
            // purchase-invoice approval detail for the current user grants view-all, and false
            // when none does.
            var approvalDetail = Session.Query<BillingApprovalDetails>()
                .Where(o => (o.ApproverUserId == this.CurrentUserId)
                && o.BillingApproval.TableType == TableType.PurchaseInvoices
                && o.BillingApproval.IsAllowToViewAll)
                .FirstOrDefault();
            this.fIsAllowToViewAll = approvalDetail != null ? approvalDetail.BillingApproval.IsAllowToViewAll : false;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(this.ApproverUserId))
            {
                // The limit comes from the detail for the new approver at this row's Level. For
                // example, an approver set up only at level 1 gets a limit of 0 on a level 2 row.
                // Without the license module, MaxAmountLimit is left unchanged.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.EnableApprovalLimit, ModuleType.License))
                {
                    var approvalDetail = Session.Query<BillingApprovalDetails>()
                        .Where(o => (o.ApproverUserId == this.ApproverUserId)
                        && o.BillingApproval.TableType == TableType.PurchaseInvoices
                        && o.BillingApproval.Level == this.Level)
                        .FirstOrDefault();
                    this.MaxAmountLimit = approvalDetail != null ? approvalDetail.BillingApproval.MaxAmountLimit : 0;
                }
            }
        }

        PurchaseInvoices fPurchaseInvoice;
        [Association("PurchaseInvoiceApprovalsReferencesPurchaseInvoices"), Persistent("PurchaseInvoiceId")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public PurchaseInvoices PurchaseInvoice
        {
            get { return fPurchaseInvoice; } set { SetPropertyValue(nameof(PurchaseInvoice), ref fPurchaseInvoice, value); }
        }

        UserInfo _RequestorUser;
        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public UserInfo RequestorUser
        {
            get
            {
                // The requestor comes from the first DocumentInfo entry that has a creator id. If
                // no entry qualifies, both the id and the cache become null, so the lookup runs
                // again on the next read.
                if (this.PurchaseInvoice.DocumentInfo != null && this._RequestorUser == null)
                {
                    var docInfo = this.PurchaseInvoice.DocumentInfo.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault();
                    this.RequestorUserId = docInfo?.FirstCreatedUserId;
                    this._RequestorUser = docInfo?.FirstCreatedUser;
                    return this._RequestorUser;
                }
                else return this._RequestorUser;
            }
        }

        SystemUser fApproverUser;
        ICollection<SystemUser> _UsersLookup;
        [NonPersistent]
        [DataSourceProperty(nameof(UsersLookup))]
        [DevExpress.Xpo.DisplayName("Approver/Supervisor")]
        public SystemUser ApproverUser
        {
            get
            {
                // The approver is loaded lazily from the stored string id. An unparsable or empty
                // id makes TryParse yield Guid.Empty, which skips the query and returns null.
                if (fApproverUser == null)
                {
                    Guid ApproverUserIdGuid = Guid.Empty;
                    Guid.TryParse(this.ApproverUserId, out ApproverUserIdGuid);

                    if (ApproverUserIdGuid != Guid.Empty)
                    {
                        fApproverUser = this.Session.GetObjectsFromQuery<SystemUser>("Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid", new string[] { "@Oid" }, new object[] { ApproverUserIdGuid }).FirstOrDefault();
                    }
                }
                return fApproverUser;
            }
            set
            {
                // The stored id is looked up again by user name among users that are not deleted;
                // if none matches, the approver is left empty.
                if (value != null)
                {
                    var query = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord is null";
                    var result = this.Session.ExecuteScalar(query, new string[] { "@UserName" }, new object[] { value.UserName });
                    this.ApproverUserId = result?.ToString();
                    // The cache keeps the object that was passed in, not a freshly loaded copy. It
                    // is kept only when the user name matched a live user.
                    fApproverUser = result != null ? value : null;
                }
                else
                {
                    this.ApproverUserId = null;
                    this.fApproverUser = null;
                }
                // Every assignment clears the approval, even one that re-selects the same user.
                this.IsApproved = false;
                this.ApprovedDate = null;
            }
        }

        /// <summary>
        /// Set only in OnLoaded, so a new, unloaded row reports false.
        /// </summary>
        bool fIsAllowToViewAll = false;
        [PersistentAlias("fIsAllowToViewAll"), Browsable(false)]
        public bool IsAllowToViewAll { get => (bool)EvaluateAlias(); }

        IBillingApprovalControl IBillingApprovalProcess.BillingApprovalControl { get { return this.PurchaseInvoice; } }

        private ICollection<SystemUser> UsersLookup
        {
            get
            {
                if (this._UsersLookup == null)
                {
                    // The candidates are the users in purchase-invoice approval details at this
                    // row's Level, skipping deleted users. The table id is written into the SQL as
                    // an integer, and Level is passed as a parameter. The list is built on first
                    // read and reused after that.
                    var query = string.Format(@"SELECT SU.Oid, SU.UserName, SU.FullName, SU.Signature FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId LEFT JOIN SecuritySystemUser SU ON BAD.ApproverUserId = SU.Oid WHERE BA.Level= @Level AND BA.TableId = {0} And SU.GCRecord is null", (int)TableType.PurchaseInvoices);
                    this._UsersLookup = this.Session.GetObjectsFromQuery<SystemUser>(query, new string[] { "@Level" }, new object[] { this.Level });
                }
                return this._UsersLookup;
            }
        }

        /// <summary>
        /// Loads the user by Oid and hands the result, even null, to the ApproverUser setter, which
        /// stores or clears the id.
        /// </summary>
        private void UpdateApproverUser(Guid oid)
        {
            var query = "SELECT Oid, UserName, FullName, Signature FROM SecuritySystemUser WHERE Oid = @Oid";
            var user = this.Session.GetObjectsFromQuery<SystemUser>(query, new string[] { "@Oid" }, new object[] { oid }).FirstOrDefault();
            this.ApproverUser = user;
        }
    }
}
