/*
 * Holds one approval step for a purchase return: the linked return, the approver chosen at this
 * step's Level, and the lookup that feeds the approver picker. When loaded, it works out who
 * requested the return and whether the current user may view all purchase-return approvals.
 * Choosing an approver goes through ApproverUser, which stores the user's Oid as text in
 * ApproverUserId and clears any earlier approval. That change then triggers OnChanged, which
 * copies the spending limit for that approver and Level into MaxAmountLimit when the billing
 * approval control module is enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using SYSAVEL.ERP.Sys.Plugin.Base;
using PelriNo.Attributes;
using PelriNo.BO.Inventory;
using PelriNo.BO.Purchase;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.BillingApprovalControl
{
    [SysaVelModule(ModuleValue.Approval)]
    [ProcessCurrentObject(false)]
    public class PurchaseReturnApprovals : ApprovalsBaseObject, IBillingApprovalProcess
    {
        private PurchaseReturns fPurchaseReturn;
        private UserInfo _RequestorUser;
        private SystemUser fApproverUser;
        private ICollection<SystemUser> _UsersLookup;
        private bool fIsAllowToViewAll = false;

        public PurchaseReturnApprovals(Session session) : base(session)
        {
        }

        public PurchaseReturnApprovals(Session session, Guid UserId) : base(session, UserId)
        {
            // Resolves the given user id through the ApproverUser setter, so a new step starts
            // with that approver, its Oid read again by user name, and its approval state cleared.
            UpdateApproverUser(UserId);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void OnLoaded()
        {
            // Reading the property here fills _RequestorUser and RequestorUserId from the return's
            // document info before the base load logic runs.
            _RequestorUser = RequestorUser;
            base.OnLoaded();
            // The query already requires IsAllowToViewAll, so any match yields true and no match
            // yields false.
            var isAllowToViewAllQuery = Session.Query<BillingApprovalDetails>().
            Where(o => o.ApproverUserId == CurrentUserId && o.BillingApproval.TableType == TableType.PurchaseReturns && o.BillingApproval.IsAllowToViewAll).FirstOrDefault();
            fIsAllowToViewAll = (isAllowToViewAllQuery != null) ? isAllowToViewAllQuery.BillingApproval.IsAllowToViewAll : false;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // MaxAmountLimit comes from the first billing-approval detail for this approver, table
            // and Level, or is zero when there is none; with the module disabled the limit is left
            // as it was.
            if (propertyName == nameof(ApproverUserId))
            {
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.TransactionModule))
                {
                    var billingApprovalDetails =
                        Session.Query<BillingApprovalDetails>().Where(o =>
                                o.ApproverUserId == ApproverUserId && o.BillingApproval.TableType == TableType.PurchaseReturns
                                                                   && o.BillingApproval.Level == Level)
                            .FirstOrDefault();
                    MaxAmountLimit = billingApprovalDetails != null
                        ? billingApprovalDetails.BillingApproval.MaxAmountLimit
                        : decimal.Zero;
                }
            }
        }

        [Association("PurchaseReturnApprovalsReferencesPurchaseReturns")]
        [Persistent("PurchaseReturnId")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public PurchaseReturns PurchaseReturn
        {
            get
            {
                return fPurchaseReturn;
            }
            set
            {
                SetPropertyValue(nameof(PurchaseReturn), ref fPurchaseReturn, value);
            }
        }

        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public UserInfo RequestorUser
        {
            get
            {
                // Resolved lazily from the first document-info entry with a non-empty creator id;
                // while no such entry exists the field stays null and the search repeats on each
                // read.
                if (PurchaseReturn.DocumentInfo != null && _RequestorUser == null)
                {
                    var firstCreatedUser =
                        PurchaseReturn.DocumentInfo.FirstOrDefault(o => !string.IsNullOrEmpty(o.FirstCreatedUserId));
                    RequestorUserId = firstCreatedUser?.FirstCreatedUserId;
                    _RequestorUser = firstCreatedUser?.FirstCreatedUser;
                    return _RequestorUser;
                }
                return _RequestorUser;
            }
        }



        /// <summary>
        /// The value comes from evaluating the alias named in the attribute, which refers to the
        /// fIsAllowToViewAll field that OnLoaded sets.
        /// </summary>
        [PersistentAlias("fIsAllowToViewAll"), Browsable(false)]
        public bool IsAllowToViewAll { get => (bool)EvaluateAlias(nameof(IsAllowToViewAll)); }

        #region IBillingApprovalProcess
        /// <summary>
        /// Exposes the linked purchase return to code that works through the billing-approval
        /// interfaces.
        /// </summary>
        IBillingApprovalControl IBillingApprovalProcess.BillingApprovalControl
        {
            get { return this.PurchaseReturn; }
        }
        #endregion

        [DataSourceProperty(nameof(UsersLookup))]
        [NonPersistent]
        [DevExpress.Xpo.DisplayName("Approver/Supervisor")]
        public SystemUser ApproverUser
        {
            get
            {
                // Loaded on first read when ApproverUserId parses to a non-empty Guid; an empty or
                // unparseable id leaves this null, and the lookup is tried again on the next read.
                if (fApproverUser == null)
                {
                    Guid guid = Guid.Empty;
                    Guid.TryParse(ApproverUserId, out guid);
                    if (guid != Guid.Empty)
                    {
                        fApproverUser = Session.
                        GetObjectsFromQuery<SystemUser>("Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid", new[] { "@Oid" }, new object[] { guid })
                        .FirstOrDefault();
                    }
                }
                return fApproverUser;
            }
            set
            {
                if (value != null)
                {
                    // Re-resolves the Oid by UserName among users not marked deleted. When no such
                    // user exists, the approver is left empty.
                    var ApproverUserIdStr = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord is null";
                    object approverUserOid = Session.ExecuteScalar(ApproverUserIdStr, new[] { "@UserName" }, new object[] { value.UserName });

                    ApproverUserId = approverUserOid?.ToString();
                    // Keeps the object that was passed in rather than a user reloaded by the Oid
                    // just found.
                    fApproverUser = approverUserOid != null ? value : null;
                }
                else
                {
                    ApproverUserId = null;
                    fApproverUser = null;
                }
                // Any assignment, including the same user again or null, withdraws a previous
                // approval by resetting IsApproved and ApprovedDate.
                IsApproved = false;
                ApprovedDate = null;
            }

        }

        private ICollection<SystemUser> UsersLookup
        {
            get
            {
                // Built once on first read from the approvers configured at this step's Level for
                // the TableId fixed in the query; changing Level later does not rebuild it.
                if (_UsersLookup == null)
                {
                    var query = string.Format("SELECT SU.Oid, SU.UserName, SU.FullName, SU.Signature " +
                "FROM BillingApprovalDetails BAD " +
                "JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId " +
                "LEFT JOIN SecuritySystemUser SU ON BAD.ApproverUserId = SU.Oid " +
                "WHERE BA.Level= @Level AND BA.TableId = {0} And SU.GCRecord is null", 79);
                    _UsersLookup = Session.GetObjectsFromQuery<SystemUser>(query, new[] { "@Level" }, new object[] { Level });
                }
                return _UsersLookup;
            }
        }

        private void UpdateApproverUser(Guid oid)
        {
            string sql = "SELECT Oid, UserName, FullName, Signature " +
                "FROM SecuritySystemUser " +
                "WHERE Oid = @Oid";

            // A user that is not found gives null, which the setter turns into an empty
            // ApproverUserId.
            var approverUser = Session.GetObjectsFromQuery<SystemUser>(sql, new[] { "@Oid" }, new object[] { oid }).FirstOrDefault();
            ApproverUser = approverUser;
        }
    }
}
