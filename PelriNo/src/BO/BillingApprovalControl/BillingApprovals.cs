/*
 * Defines approval setup per document table and level. A BillingApprovals header picks a table
 * type, a level, a security role, an amount limit and a view-all flag, and owns
 * BillingApprovalDetails rows naming the approving users. The role and user pickers are
 * non-persistent wrappers that query the security tables with SQL and store only ids
 * (SystemRoleId, ApproverUserId). A detail's user list is limited to members of its header's role,
 * so a Role change notification deletes existing details. Saving is refused when a role is set but
 * no detail exists. Marking a detail as default clears that flag on others with the same level and
 * table.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.BillingApprovalControl
{
    [NavigationItem("Billing Approval Control")]
    [SysaVelModuleV2((ModuleValue2.Sales))]
    [System.ComponentModel.DisplayName("Billing Approvals")]
    [ImageName("user")]
    [ModelDefault("IsCloneable", "True")]
    public class BillingApprovals : XPBaseObject
    {
        public BillingApprovals(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            
            //Force to set default value for Level to 1
            Level = 1;
        }

        private Guid fId;
        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        private string fModule;
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        public string Module
        {
            // Derived from TableType on every read, so it always follows the chosen table.
            get
            {
                return GetModuleType(TableType);
            }
            set
            {
                SetPropertyValue(nameof(Module), ref fModule, value);
            }
        }

        private string GetModuleType(TableType tableType)
        {
            // The six sales document types give "Sales" and the six purchase types give
            // "Purchases"; detail tables and any other value fall through to an empty string.
            // Example: GoodsReceivedNotes gives "Purchases".
            switch (tableType)
            {
                case PelriNo.Common.TableType.Quotations:
                case PelriNo.Common.TableType.SalesOrders:
                case PelriNo.Common.TableType.DeliveryOrders:
                case PelriNo.Common.TableType.SalesInvoices:
                case PelriNo.Common.TableType.SalesCN:
                case PelriNo.Common.TableType.SalesDN:
                    return "Sales";

                case PelriNo.Common.TableType.GoodsReceivedNotes:
                case PelriNo.Common.TableType.PurchaseRequisitions:
                case PelriNo.Common.TableType.PurchaseOrders:
                case PelriNo.Common.TableType.PurchaseInvoices:
                case PelriNo.Common.TableType.PurchaseReturns:
                case PelriNo.Common.TableType.PurchaseDN:
                    return "Purchases";

                case PelriNo.Common.TableType.QuotationDetails:
                case PelriNo.Common.TableType.SalesOrderDetails:
                case PelriNo.Common.TableType.DeliveryOrderDetails:
                case PelriNo.Common.TableType.SalesInvoiceDetails:
                case PelriNo.Common.TableType.SalesCNDetails:
                case PelriNo.Common.TableType.SalesDNDetails:
                case PelriNo.Common.TableType.PurchaseRequisitionDetails:
                case PelriNo.Common.TableType.PurchaseOrderDetails:
                case PelriNo.Common.TableType.PurchaseInvoiceDetails:
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// New headers start on PurchaseRequisitions. The value is stored in the TableId column,
        /// and the picker offers only TableTypeLookupSource.
        /// </summary>
        private TableType fTableType = TableType.PurchaseRequisitions;
        [ImmediatePostData, Persistent("TableId")]
        [XafDisplayName("Table")]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        [DataSourceProperty(nameof(TableTypeLookupSource))]
        public TableType TableType
        {
            get { return fTableType; }
            set { SetPropertyValue(nameof(TableType), ref fTableType, value); }
        }

        [Browsable(false)]
        public IList<TableType> TableTypeLookupSource
        {
            get
            {
                // A new array of the twelve header table types is built on each read; detail
                // tables are left out, and these are the same twelve types GetModuleType maps to
                // an area.
                return new TableType[]
                {
                    TableType.Quotations,
                    TableType.SalesOrders,
                    TableType.DeliveryOrders,
                    TableType.SalesInvoices,
                    TableType.SalesDN,
                    TableType.SalesCN,
                    TableType.PurchaseRequisitions,
                    TableType.PurchaseOrders,
                    TableType.GoodsReceivedNotes,
                    TableType.PurchaseInvoices,
                    TableType.PurchaseDN,
                    TableType.PurchaseReturns
                };
            }
        }

        private int fLevel;
        [VisibleInLookupListView(false)]
        [DisplayName("Approval Level")]
        [RuleRequiredField(DefaultContexts.Save)]
        public int Level
        {
            get { return fLevel; }
            set { SetPropertyValue(nameof(Level), ref fLevel, value); }
        }

        /// <summary>
        /// The persisted link to the chosen role; Role reads and writes through it.
        /// </summary>
        private Guid fSystemRoleId;
        [VisibleInLookupListView(false), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid SystemRoleId
        {
            get { return fSystemRoleId; }
            set { SetPropertyValue(nameof(SystemRoleId), ref fSystemRoleId, value); }
        }

        ICollection<SystemUserRole> _RolesLookup;
        private ICollection<SystemUserRole> RolesLookup
        {
            get
            {
                // Loaded on first read and then reused for the life of this object, so roles added
                // later appear only in a freshly loaded object.
                if (_RolesLookup == null)
                {
                    _RolesLookup = Session.GetObjectsFromQuery<SystemUserRole>("Select Oid, Name From SecuritySystemRole");
                }
                return _RolesLookup;
            }
        }

        private SystemUserRole fRole;
        [NonPersistent, DataSourceProperty(nameof(RolesLookup)), DisplayName("User Role")]
        public SystemUserRole Role
        {
            get
            {
                // With a stored role id, every read queries the role again by Oid, so the result
                // follows SystemRoleId. Without one, it returns the last object assigned, or null.
                if (fSystemRoleId != Guid.Empty)
                {
                    fRole = Session.GetObjectsFromQuery<SystemUserRole>("Select TOP 1 Oid, Name From SecuritySystemRole Where Oid = @Oid", new[] { "@Oid" }, new object[] { fSystemRoleId }).FirstOrDefault();
                }
                return fRole;
            }
            set
            {
                if (value != null)
                {
                    fRole = value;
                    // Looks up the picked role by its RoleId and takes the returned Oid as the key
                    // to store.
                    string cmd = "SELECT TOP 1 Oid, Name FROM SecuritySystemRole WHERE Oid = @Oid";
                    var result = Session.ExecuteScalar(cmd, new[] { "@Oid" }, new object[] { value.RoleId });
                    // Goes through SystemRoleId, so the change is tracked. An empty or unparsable
                    // result sets SystemRoleId to Guid.Empty.
                    Guid.TryParse(result.ToString(), out Guid roleId);
                    SystemRoleId = roleId;
                }
                else
                {
                    // Clearing the role empties both the stored id and the cached object.
                    SystemRoleId = Guid.Empty;
                    fRole = null;
                }
            }
        }

        private decimal fMaxAmountLimit;
        public decimal MaxAmountLimit
        {
            get { return fMaxAmountLimit; }
            set { SetPropertyValue(nameof(MaxAmountLimit), ref fMaxAmountLimit, value); }
        }

        private bool fIsAllowToViewAll;
        [XafDisplayName("Allow To View All Transactions")]
        public bool IsAllowToViewAll
        {
            get { return fIsAllowToViewAll; }
            set { SetPropertyValue(nameof(IsAllowToViewAll), ref fIsAllowToViewAll, value); }
        }

        [Association("BillingApprovalDetailsReferencesBillingApprovals", typeof(BillingApprovalDetails)), Aggregated]
        public XPCollection<BillingApprovalDetails> BillingApprovalDetailsCollection { get { return GetCollection<BillingApprovalDetails>(nameof(BillingApprovalDetailsCollection)); } }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // Details hold users chosen from the previous role's members (see UsersLookup), so a
            // Role change deletes all of them.
            if (propertyName == nameof(Role))
            {
                Session.Delete(BillingApprovalDetailsCollection);
            }
        }

        /// <summary>
        /// The rule is inverted, so saving fails when this is true, which means a role is set and
        /// no detail exists. With no role the property is false and the rule passes.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "Billing Approval Detail must not be empty.", InvertResult = true)]
        public bool IsBillingApprovalDetailEmpty => Role == null ? false : BillingApprovalDetailsCollection.Count == 0;
    }

    /// <summary>
    /// One approver under a header. It stores the user id as text, exposes the user through
    /// ApproverUser, and can be flagged as the default approver for its header's level and table.
    /// </summary>
    public class BillingApprovalDetails : XPBaseObject, IPosition
    {
        public BillingApprovalDetails(Session session) : base(session) { }

        private Guid fId;
        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<Guid>(nameof(Id), ref fId, value); }
        }

        private BillingApprovals fBillingApproval;
        /// <summary>
        /// Foreign key column BillingApprovalId; the paired collection on the header is aggregated,
        /// so details are deleted together with their header.
        /// </summary>
        [Association("BillingApprovalDetailsReferencesBillingApprovals"), Persistent("BillingApprovalId")]
        public BillingApprovals BillingApproval
        {
            get { return fBillingApproval; }
            set { SetPropertyValue(nameof(BillingApproval), ref fBillingApproval, value); }
        }

        private bool fIsDefaultApprover;
        [DisplayName("Default Approver")]
        public bool IsDefaultApprover
        {
            get { return fIsDefaultApprover; }
            set { SetPropertyValue(nameof(IsDefaultApprover), ref fIsDefaultApprover, value); }
        }

        private string fApproverUserId;
        [VisibleInLookupListView(false)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string ApproverUserId
        {
            get { return fApproverUserId; }
            set { SetPropertyValue(nameof(ApproverUserId), ref fApproverUserId, value); }
        }

        BO.Purchase.SystemUser fApproverUser;
        ICollection<BO.Purchase.SystemUser> _UsersLookup;
        [NonPersistent, DataSourceProperty(nameof(UsersLookup)), DisplayName("User"), RuleRequiredField(DefaultContexts.Save)]
        public BO.Purchase.SystemUser ApproverUser
        {
            get
            {
                // Resolved lazily from the stored id text. An empty or unparsable id leaves the
                // result null, and while it is null, each read tries the lookup again.
                if (fApproverUser == null)
                {
                    Guid userId = Guid.Empty;
                    Guid.TryParse(fApproverUserId, out userId);
                    if (userId != Guid.Empty)
                    {
                        fApproverUser = Session.GetObjectsFromQuery<BO.Purchase.SystemUser>("Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid", new[] { "@Oid" }, new object[] { userId }).FirstOrDefault();
                    }
                }
                return fApproverUser;
            }
            set
            {
                if (value != null)
                {
                    // Maps the picked user to an id by UserName, among users whose GCRecord is
                    // null. When no row comes back, both the id and the cached user become null,
                    // and the required-field rule then blocks saving.
                    string cmd = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE UserName = @UserName And GCRecord is null";
                    var result = Session.ExecuteScalar(cmd, new[] { "@UserName" }, new object[] { value.UserName });
                    ApproverUserId = result?.ToString();
                    fApproverUser = result != null ? value : null;
                }
                else
                {
                    ApproverUserId = null;
                    fApproverUser = null;
                }
            }
        }

        private ICollection<BO.Purchase.SystemUser> UsersLookup
        {
            get
            {
                if (_UsersLookup == null)
                {
                    // Needs BillingApproval set, since it reads the header's role id. The list
                    // holds non-deleted users linked to that role and is cached on first read, so
                    // a later role change is not reflected in this object.
                    Guid systemRoleId = BillingApproval.SystemRoleId;
                    _UsersLookup = Session.GetObjectsFromQuery<BO.Purchase.SystemUser>("Select SU.Oid, SU.UserName, SU.FullName, SU.Signature From SecuritySystemUser SU Join SecuritySystemUserUsers_SecuritySystemRoleRoles SUR ON SUR.Users = SU.Oid Where SUR.Roles = @Roles And SU.GCRecord is null", new[] { "@Roles" }, new object[] { systemRoleId });
                }
                return _UsersLookup;
            }
        }

        private int fPos;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue(nameof(Pos), ref fPos, value); }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(IsDefaultApprover))
            {
                // Only a false-to-true change triggers the reset; the resets write false, which
                // re-enters OnChanged but skips this block. The query spans every header with the
                // same Level and TableType, leaving this row as the only one flagged among those
                // found.
                if (newValue is bool && (bool)newValue && !object.Equals(oldValue, newValue))
                {
                    // Reset all the previous default approving user for current level to false
                    var defaultApproverUsersCollections = new XPQuery<BillingApprovalDetails>(Session).Where(o => o.Id != Id && o.IsDefaultApprover && o.BillingApproval.Level == BillingApproval.Level && o.BillingApproval.TableType == BillingApproval.TableType).ToList();
                    defaultApproverUsersCollections.ForEach(o => o.IsDefaultApprover = false);
                }
            }
        }
    }
}
