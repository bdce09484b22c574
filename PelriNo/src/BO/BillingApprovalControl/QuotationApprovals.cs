/*
 * Keeps one approval step for a quotation in XPO, linking the quotation to the user chosen to
 * approve it. Loading the record resolves the requestor from the quotation's document info and
 * sets a flag for whether the current user may see all quotation approvals. Setting ApproverUser
 * translates the chosen user into an Oid string in ApproverUserId and resets approval state. A
 * change to ApproverUserId makes OnChanged fetch MaxAmountLimit from the rule for that approver at
 * this Level. Candidate approvers for the picker come from UsersLookup, queried once per instance
 * for the record's Level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using PelriNo.Sys;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.BO.Sales;
using PelriNo.BO.Purchase;
using PelriNo.Common;
using SYSAVEL.ERP.Sys.Plugin.Base;


namespace PelriNo.BO.BillingApprovalControl
{
    [SysaVelModuleAttribute(ModuleValue.BillingApprovalControl)]
    [ProcessCurrentObject(false)]
    public class QuotationApprovals : ApprovalsBaseObject, IBillingApprovalProcess
    {
        private Quotations fQuotation;
        /// <summary>
        /// Requestor cache filled lazily by RequestorUser; a null here means either not yet read or
        /// no creator found.
        /// </summary>
        private UserInfo _RequestorUser;
        private SystemUser fApproverUser;
        /// <summary>
        /// Filled on first read and kept for the object's lifetime; changing Level later leaves the
        /// old list in place.
        /// </summary>
        private ICollection<SystemUser> _UsersLookup;
        /// <summary>
        /// Only OnLoaded assigns this, so it is false until the record is loaded from the database.
        /// </summary>
        private Boolean fIsAllowToViewAll = false;

        public QuotationApprovals(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Looks up the user by Oid and assigns it through ApproverUser, so the id, the cache and
        /// the cleared approval state are all set by the one setter path.
        /// </summary>
        public QuotationApprovals(Session session, Guid UserId)
            : base(session, UserId)
        {
            UpdateApproverUser(UserId);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void OnLoaded()
        {
            // This read resolves and caches the requestor before base loading finishes; it
            // requires Quotation to be non-null.
            _RequestorUser = RequestorUser;
            base.OnLoaded();

            // Any detail row where the current user approves a quotation rule with view-all set is
            // enough, because the filter itself demands IsAllowToViewAll.
            BillingApprovalDetails _BillingApprovalDetails = Session.Query<BillingApprovalDetails>()
                .Where(o => o.ApproverUserId == CurrentUserId && o.BillingApproval.TableType == TableType.Quotations && o.BillingApproval.IsAllowToViewAll).FirstOrDefault();
            // No such row gives false.
            fIsAllowToViewAll = (_BillingApprovalDetails != null) ? _BillingApprovalDetails.BillingApproval.IsAllowToViewAll : false;
        }

        protected override void OnChanged(String propertyName, Object oldValue, Object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Only approver changes trigger the limit lookup; other properties pass through to the
            // base handler alone.
            if (propertyName == nameof(ApproverUserId))
            {
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl, ModuleType.Enabled))
                {
                    // Picks the rule for this approver on quotations at the same Level; e.g. a
                    // Level 1 record whose approver sits on a Level 1 rule with limit 2000 gets
                    // 2000, otherwise 0.
                    BillingApprovalDetails _BillingApprovalDetails = Session.Query<BillingApprovalDetails>()
                        .Where(o => o.ApproverUserId == ApproverUserId && o.BillingApproval.TableType == TableType.Quotations && o.BillingApproval.Level == Level).FirstOrDefault();
                    MaxAmountLimit = (_BillingApprovalDetails != null) ? _BillingApprovalDetails.BillingApproval.MaxAmountLimit : 0;
                }
            }
        }

        [Association("QuotationApprovalsReferencesQuotations"), Persistent(@"QuotationId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Quotations Quotation
        {
            get
            {
                return fQuotation;
            }
            set
            {
                SetPropertyValue<Quotations>(nameof(Quotation), ref fQuotation, value);
            }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public UserInfo RequestorUser
        {
            get
            {
                // Runs the lookup only while the cache is empty; the first document info entry
                // carrying a non-empty creator id supplies both RequestorUserId and the user.
                if (Quotation.DocumentInfo != null && _RequestorUser == null)
                {
                    DocumentInfo DocInfo = Quotation.DocumentInfo.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault();
                    RequestorUserId = DocInfo?.FirstCreatedUserId;
                    _RequestorUser = DocInfo?.FirstCreatedUser;
                    return _RequestorUser;
                }
                return _RequestorUser;
            }
        }

        [NonPersistent]
        [DataSourceProperty(nameof(UsersLookup))]
        [DisplayName("Approver/Supervisor")]
        public SystemUser ApproverUser
        {
            get
            {
                if (fApproverUser == null)
                {
                    // Guid.TryParse fails on null or malformed text, leaving Guid.Empty, which
                    // skips the query and returns null.
                    Guid UserId = Guid.Empty;
                    Guid.TryParse(ApproverUserId, out UserId);
                    if (UserId != Guid.Empty)
                    {
                        fApproverUser = Session.GetObjectsFromQuery<SystemUser>(q: "Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid", parameterNames: new String[] { "@Oid" }, parameterValues: new Object[] { UserId })
                            .FirstOrDefault();
                    }
                }

                return fApproverUser;
            }
            set
            {
                // Both the id and the cache are cleared first and restored only when the user name
                // matches a non-deleted user, so an unknown or null value leaves the approver
                // empty.
                ApproverUserId = null;
                fApproverUser = null;

                if (value != null)
                {
                    String _SQLScript = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord is null";
                    // Resolves the Oid by UserName rather than trusting the passed object's key;
                    // rows with a non-null GCRecord are excluded.
                    Object UserId = Session.ExecuteScalar(_SQLScript, new String[] { "@UserName" }, new Object[] { value.UserName });
                    
                    if (UserId != null)
                    {
                        ApproverUserId = UserId.ToString();
                        fApproverUser = value;
                    }
                }

                // Reached for every assignment, so changing or clearing the approver always drops
                // the previous approval and its date.
                IsApproved = false;
                ApprovedDate = null;
            }
        }

        [PersistentAlias("fIsAllowToViewAll"), System.ComponentModel.Browsable(false)]
        public Boolean IsAllowToViewAll
        {
            get => (Boolean)EvaluateAlias(nameof(IsAllowToViewAll));
        }

        /// <summary>
        /// Presents the quotation as the IBillingApprovalControl for callers that only know
        /// IBillingApprovalProcess.
        /// </summary>
        IBillingApprovalControl IBillingApprovalProcess.BillingApprovalControl
        {
            get => Quotation;
        }

        private ICollection<SystemUser> UsersLookup
        {
            get
            {
                if (_UsersLookup == null)
                {
                    // The table id is a fixed number formatted into the text while Level is a
                    // bound parameter; the join keeps only approvers on rules with this Level and
                    // drops users marked deleted.
                    String _SQLScript = String.Format("SELECT SU.Oid, SU.UserName, SU.FullName, SU.Signature FROM BillingApprovalDetails BAD "
                    + "JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId LEFT JOIN SecuritySystemUser SU ON BAD.ApproverUserId = SU.Oid "
                    + "WHERE BA.Level= @Level AND BA.TableId = {0} And SU.GCRecord is null", 61);

                    _UsersLookup = Session.GetObjectsFromQuery<SystemUser>(q: _SQLScript, parameterNames: new String[] { "@Level" },
                        parameterValues: new Object[] { Level });
                }

                return _UsersLookup;
            }
        }

        /// <summary>
        /// The Oid query has no GCRecord filter, but the ApproverUser setter then re-checks the
        /// user name against non-deleted users, so a deleted user ends up as no approver.
        /// </summary>
        private void UpdateApproverUser(Guid oid)
        {
            String _GetApproverQuery = "SELECT Oid, UserName, FullName, Signature FROM SecuritySystemUser WHERE Oid = @Oid";
            var ApproverUser = Session.GetObjectsFromQuery<SystemUser>(q: _GetApproverQuery, parameterNames: new string[] { "@Oid" }, parameterValues: new object[] { oid }).FirstOrDefault();

            this.ApproverUser = ApproverUser;
        }
    }
}
