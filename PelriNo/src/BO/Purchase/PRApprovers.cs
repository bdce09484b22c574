/*
 * Defines a purchase requisition approver: a user, stored as an id string, at a numbered approval
 * level, with default and supervisor flags and an owned list of detail rows. The user is exposed
 * as a non-persistent SystemUser read from SecuritySystemUser with SQL, and setting that user
 * writes its Oid back into ApproverUserId. Loading fills the non-persistent FullName from the same
 * table. Saving first rejects the same user appearing twice at one level, then, if this record is
 * the default, clears the default flag on every row at its level using direct SQL.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using Xpand.Persistent.Base.General.CustomAttributes;
using Newtonsoft.Json;
using System;
using DevExpress.Persistent.Validation;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.BO.Purchase
{

    [NavigationItem("Purchases")]
    [SysaVelModule(Sys.ModuleValue.Purchase)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [global::System.ComponentModel.DisplayName("Purchase Requisition Approver")]
    [ImageName("BO_Person")]
    [OnlineVideo(typeof(PRApprovers))]
    public class PRApprovers : XPBaseObject
    {
        public PRApprovers(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // New records start at level 1, the lowest value the range rule on Level accepts (1 to
            // 30).
            Level = 1;
        }

        protected override void OnSaving()
        {
            // Validation runs before UpdateDefault, so a duplicate throws before the UPDATE
            // statement reaches the database.
            base.OnSaving();
            ValidateApprover();
            UpdateDefault();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // FullName is only ever filled here, and it is written to the field directly, which
            // bypasses SetPropertyValue and its change notification.
            if (!string.IsNullOrEmpty(fApproverUserId))
            {
                Guid userId = Guid.Empty;
                Guid.TryParse(ApproverUserId, out userId);
                string sqlUser = $"SELECT TOP 1 FullName FROM SecuritySystemUser WHERE Oid = '{userId.ToString()}'";
                object user = Session.ExecuteScalar(sqlUser);
                if (user != null)
                    fFullName = user.ToString();
            }
        }

        private void ValidateApprover()
        {
            // QueryInTransaction also sees this session's uncommitted changes, and the Id test
            // excludes this record itself. For example, saving user X at level 2 while another row
            // already holds X at level 2 gives a count of 1 and throws, but X at level 3 passes.
            var reqs = base.Session.QueryInTransaction<PRApprovers>().Where(o => o.Level == Level & o.ApproverUserId == ApproverUserId & o.Id != Id);
            if (reqs.Count() > 0)
                throw new UserFriendlyException("User '" + ApproverUser.UserName + "' with  '" + Level.ToString() + "' already exists");
        }

        private void UpdateDefault()
        {
            if (IsDefaultApprover)
            {
                // Every row at this Level is affected, not only the others. For example, with A
                // (default) and B at level 2, saving B as the default sets A's flag to 0.
                string sql = $"Update PRApprovers SET IsDefaultApprover = 0 WHERE Level = {Level}";
                Session.ExecuteQuery(sql);
            }
        }


        private Guid fId;
        [Key(true), VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        private string fApproverUserId;
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public string ApproverUserId
        {
            get => fApproverUserId;
            set { SetPropertyValue(nameof(ApproverUserId), ref fApproverUserId, value); }
        }

        private SystemUser fApproverUser;
        [NonPersistent]
        [DataSourceProperty("UsersLookup")]
        [DevExpress.Xpo.DisplayName("User")]
        [RuleRequiredField()]
        public SystemUser ApproverUser
        {
            get
            {
                // The user is loaded lazily and cached in the field. If the id is empty or not a
                // valid Guid, no query runs, the getter returns null, and the lookup is tried
                // again on the next access.
                if (fApproverUser is null)
                {
                    Guid userId = Guid.Empty;
                    Guid.TryParse(fApproverUserId, out userId);
                    if (userId != Guid.Empty)
                    {
                        fApproverUser = Session.GetObjectsFromQuery<SystemUser>($"Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid", new string[] { "@Oid" }, new object[] { userId }).FirstOrDefault();
                    }
                }
                return fApproverUser;
            }
            set
            {
                if (value != null)
                {
                    // The Oid is looked up by UserName among users whose GCRecord is null, not
                    // taken from value itself; its string form becomes ApproverUserId.
                    string sqlUser = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord is null";
                    object userOid = Session.ExecuteScalar(sqlUser, new string[] { "@UserName" }, new object[] { value.UserName });
                    ApproverUserId = userOid.ToString();

                    fApproverUser = value;
                }
                else
                {
                    // Clearing the user clears the stored id as well, so both stay in step.
                    ApproverUserId = null;
                    fApproverUser = null;
                }
            }
        }

        ICollection<SystemUser> _UsersLookup;
        /// <summary>
        /// This feeds the DataSourceProperty lookup for ApproverUser. It is queried once per object
        /// and lists only users whose GCRecord is null.
        /// </summary>
        ICollection<SystemUser> UsersLookup
        {
            get
            {
                if (_UsersLookup is null)
                {
                    _UsersLookup = Session.GetObjectsFromQuery<SystemUser>($"Select Oid, UserName, FullName, Signature From SecuritySystemUser Where GCRecord is null");
                }

                return _UsersLookup;
            }
        }


        private int fLevel;
        [VisibleInLookupListView(false)]
        [DevExpress.Xpo.DisplayName("Approval Level")]
        [RuleRequiredField]
        [RuleRange("PRApprovers.Level", DefaultContexts.Save, 1, 30)]
        public int Level
        {
            get => fLevel;
            set => SetPropertyValue(nameof(Level), ref fLevel, value);
        }

        private string fFullName;
        [NonPersistent, VisibleInListView(true), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public string FullName
        {
            get => fFullName;
            set => SetPropertyValue(nameof(FullName), ref fFullName, value);
        }

        private bool fIsDefaultApprover;
        [DevExpress.Xpo.DisplayName("Default Approver")]
        public bool IsDefaultApprover
        {
            get => fIsDefaultApprover;
            set => SetPropertyValue(nameof(IsDefaultApprover), ref fIsDefaultApprover, value);
        }

        private bool fIsSupervisor;
        [DevExpress.Xpo.DisplayName("Supervisor")]
        public bool IsSupervisor
        {
            get => fIsSupervisor;
            set => SetPropertyValue(nameof(IsSupervisor), ref fIsSupervisor, value);
        }


        /// <summary>
        /// Aggregated makes these detail rows owned by this approver, so XPO deletes them together
        /// with it.
        /// </summary>
        [Association("PRApproverDetailsReferencesPRApprovers", typeof(PRApproverDetails)), Aggregated]
        public XPCollection<PRApproverDetails> PRApproverDetailsCollection { get { return GetCollection<PRApproverDetails>("PRApproverDetailsCollection"); } }

    }
}
