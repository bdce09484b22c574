/*
 * Keeps one stored record of default values and permission flags for each security role, edited
 * through XAF views and saved by XPO. The role is picked through the non-persistent Role property,
 * which checks the row in SecuritySystemRole with raw SQL and stores only its id in SystemRoleId.
 * Reading Role looks the role up again from that id. Locations, projects, cost centres, agents,
 * purchasers, deposit accounts and customer and supplier categories each get a hidden single
 * default reference, a multi-select string filled from a lazily cached list, and Allow and Filter
 * flags, and most also get a Compulsory flag. Stock categories, groups and classes are kept as
 * From/To pairs with their own Filter and Compulsory flags. AfterConstruction turns every
 * AllowChange flag on for new records, and OnChanged keeps the header and detail compulsory flags
 * for location and for project from both being on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using Xpand.Persistent.Base.General;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp.Model;
using Newtonsoft.Json;
using DevExpress.Xpo.DB;
using System.ComponentModel;
using PelriNo.Common;
using PelriNo.BO.Stock;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.Others;
using PelriNo.BO.GL;

namespace PelriNo.BO.UserSetting
{
    /// <summary>
    /// Id is the stored key, and SystemRoleId links the record to a role. The DisplayName,
    /// ImageName and DefaultClassOptions attributes set how XAF labels the class and lists it in
    /// navigation and views.
    /// </summary>
    [System.ComponentModel.DisplayName("User Default Role Settings")]

    [ImageName("Role_16x16")]
    [SysaVelModuleV2(ModuleValue2.POS)]
    [DefaultClassOptions]
    public class UserRoleSettings : XPBaseObject, IUserSettings, INotifyMessage
    {
        /// <summary>
        /// XPO builds and loads instances through this constructor with the session that owns them.
        /// Every lazy lookup and raw SQL query below runs through that same Session.
        /// </summary>
        public UserRoleSettings(Session session) : base(session) { }

        /// <summary>
        /// XPO calls this only when new objects are created in code, not when existing rows are
        /// loaded, so stored values are never overwritten. Every AllowChange flag starts true,
        /// while the Filter and Compulsory flags keep their false default. A new role therefore may
        /// change every default until someone restricts it.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            this.AllowChangeLocation = true;
            this.AllowChangeProject = true;
            this.AllowChangeCostCentre = true;
            this.AllowChangePurchaser = true;
            this.AllowChangeSalesPerson = true;
            this.AllowChangeDepositTo = true;
            this.AllowChangeDebtorCategory = true;
            this.AllowChangeCreditorCategory = true;
        }
        private Guid fId;
        [Key(true), VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set
            {
                SetPropertyValue(nameof(Id), ref fId, value);
            }
        }
        /// <summary>
        /// This field is the only stored link to the role. RuleUniqueValue in the Save context
        /// rejects a second record with the same role id, so each role has at most one settings
        /// record. The field is required and hidden in lookup, list and detail views, so it changes
        /// only through the Role setter.
        /// </summary>
        private Guid fSystemRoleId;
        [RuleUniqueValue(DefaultContexts.Save), RuleRequiredField, VisibleInLookupListView(false), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid SystemRoleId
        {
            get { return fSystemRoleId; }
            set
            {
                SetPropertyValue(nameof(SystemRoleId), ref fSystemRoleId, value);
            }
        }

        /// <summary>
        /// This value is not stored. The Role setter fills it when the chosen role no longer exists
        /// and clears it when the choice is valid. ModelDefault makes it read-only in the UI, and
        /// the UserRoleMessage appearance rule draws it in red.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [Appearance("UserRoleMessage", FontColor = "Red")]
        [ModelDefault("AllowEdit", "False")]
        public string UserRoleMessage { get; set; }

        /// <summary>
        /// Holds the role lookup list. It is filled on first read and kept for the life of this
        /// object instance.
        /// </summary>
        private ICollection<SystemUserRole> _RolesLookup;

        /// <summary>
        /// DataSourceProperty on Role makes this the source of the Role lookup. The raw SQL skips
        /// rows whose GCRecord is set, which is how XPO marks deferred-deleted records, so
        /// soft-deleted roles are not offered. Because the result is cached, roles added after the
        /// first read do not show until a new instance is made.
        /// </summary>
        private ICollection<SystemUserRole> RolesLookup
        {
            get
            {
                if (_RolesLookup == null)
                {
                    // Only Oid and Name are selected, and they are mapped onto SystemUserRole
                    // objects rather than full role objects.
                    _RolesLookup = Session.GetObjectsFromQuery<SystemUserRole>("Select Oid, Name From SecuritySystemRole Where GCRecord is null");
                }
                return _RolesLookup;
            }
        }

        /// <summary>
        /// Backing field for Role. It holds the role the getter last loaded, and the setter resets
        /// it to null whenever it clears SystemRoleId.
        /// </summary>
        SystemUserRole fRole;
        /// <summary>
        /// The role is not stored as a reference; SystemRoleId carries it. RuleRequiredField makes
        /// validation fail while Role returns null.
        /// </summary>
        [DataSourceProperty(nameof(RolesLookup)), DevExpress.Xpo.DisplayName("Role"), NonPersistent, RuleRequiredField]
        public SystemUserRole Role
        {
            get
            {

                // When an id is stored, every read fetches the role again, so the result shows the
                // current Name. If that row has since been deleted, the result is null, because
                // FirstOrDefault gives null on an empty result. When the id is Guid.Empty, the
                // cached field is returned unchanged.
                if (fSystemRoleId != Guid.Empty)
                {
                    fRole = Session.GetObjectsFromQuery<SystemUserRole>("Select TOP 1 Oid, Name From SecuritySystemRole Where Oid = @Oid and GCRecord is null", new string[] { "@Oid" }, new object[] { fSystemRoleId }).FirstOrDefault();
                }
                return fRole;
            }
            set
            {
                // A chosen role is checked against the database again, because the cached
                // RolesLookup can still hold roles that were deleted after it was loaded.
                if (value != null)
                {
                    // COUNT(Name) is positive only when a live row with that Oid and a non-null
                    // Name exists, and 0 otherwise. Convert.ToInt32 turns the scalar result into
                    // an int for the test.
                    string query = "SELECT COUNT(Name) FROM SecuritySystemRole WHERE Oid = @Oid and GCRecord is null";
                    object resultCount = Session.ExecuteScalar(query, new string[] { "@Oid" }, new object[] { value.RoleId });
                    if (Convert.ToInt32(resultCount) > 0)
                    {
                        // A valid choice clears any earlier deletion warning before the id is
                        // stored.
                        UserRoleMessage = null;
                        string query2 = "SELECT TOP 1 Oid, Name FROM SecuritySystemRole WHERE Oid = @Oid and GCRecord is null";
                        object resultCount2 = Session.ExecuteScalar(query2, new string[] { "@Oid" }, new object[] { value.RoleId });
                        // ExecuteScalar returns the first column of the first row, which is Oid
                        // here. It is parsed and stored through the SystemRoleId setter, so the
                        // change is tracked. If the value does not parse, the id becomes
                        // Guid.Empty.
                        Guid parsedRoleId;
                        Guid.TryParse(resultCount2.ToString(), out parsedRoleId);
                        this.SystemRoleId = parsedRoleId;
                    }
                    else
                    {
                        // Example: a role named Sales is picked from the cached list, but its row
                        // was soft-deleted in the meantime. The count is 0, so the id becomes
                        // Guid.Empty, the cached role is dropped, and the message reads "* User
                        // role Sales was deleted".
                        this.SystemRoleId = Guid.Empty;
                        fRole = null;
                        UserRoleMessage = string.Format("* User role {0} was deleted", value.Name);
                    }
                }
                else
                {
                    // Clearing the editor stores Guid.Empty and drops the cached role. Role then
                    // returns null, so RuleRequiredField on Role fails when the record is saved.
                    this.SystemRoleId = Guid.Empty;
                    fRole = null;
                }
            }
        }

        /// <summary>
        /// This runs after each property change raised through SetPropertyValue. It keeps the
        /// header and detail compulsory flags from both being true, once for location and once for
        /// project: turning one on turns its partner off, and turning one off leaves the partner as
        /// it is. Example: with CompulsorySelectDetailLocation true, ticking
        /// CompulsorySelectLocation sets the detail flag to false. That nested change calls
        /// OnChanged again with newValue false, which matches no branch, so the chain stops there.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // The base call sends the change notice for the original property before any partner
            // flag changes, so listeners see the two changes in that order.
            base.OnChanged(propertyName, oldValue, newValue);
            // The casts to bool are reached only for these four boolean properties, so newValue is
            // always a bool when it is cast.
            if (propertyName == "CompulsorySelectLocation" && (bool)newValue) CompulsorySelectDetailLocation = false;
            else if (propertyName == "CompulsorySelectDetailLocation" && (bool)newValue) CompulsorySelectLocation = false;
            else if (propertyName == "CompulsorySelectProject" && (bool)newValue) CompulsorySelectDetailProject = false;
            else if (propertyName == "CompulsorySelectDetailProject" && (bool)newValue) CompulsorySelectProject = false;
        }
        /// <summary>
        /// The default location is stored in the LocationId column. It is hidden in detail and list
        /// views, so the field users see under the Location label is MultiLocations.
        /// </summary>
        private StockLocations fLocationId;
        [XafDisplayName("Default Location"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("LocationId")]
        public StockLocations Location
        {
            get { return fLocationId; }
            set
            {
                SetPropertyValue(nameof(Location), ref fLocationId, value);
            }
        }

        /// <summary>
        /// Stores the locations ticked in a checked combo box whose items come from AllLocations.
        /// The editor decides the text format of the stored selection. nvarchar(max) leaves the
        /// column length unbounded, so a long selection is not cut off.
        /// </summary>
        private string fMultiLocations;
        [XafDisplayName("Location")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllLocations))]
        public string MultiLocations
        {
            get { return fMultiLocations; }
            set
            {
                SetPropertyValue(nameof(MultiLocations), ref fMultiLocations, value);
            }
        }

        /// <summary>
        /// Loads every StockLocations record on first read and then keeps that list for this
        /// instance, so records added later are not listed. Browsable(false) keeps it out of the
        /// UI; it only feeds the MultiLocations editor.
        /// </summary>
        private IEnumerable<StockLocations> _AllLocations;
        [Browsable(false)]
        public IEnumerable<StockLocations> AllLocations
        {
            get
            {
                if (_AllLocations == null)
                {
                    _AllLocations = (from o in new XPQuery<StockLocations>(Session) select o).ToList();
                }
                return _AllLocations;
            }
        }

        /// <summary>
        /// Persistent attributes in this class fix the database column names. A property can be
        /// renamed and still keep its column, but changing a Persistent name points the property at
        /// a different column than existing rows use. The location members share the POS1 module
        /// value.
        /// </summary>
        private bool fAllowChangeLocation;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS1)]
        [DevExpress.Xpo.DisplayName("Allow to select other location")]
        [VisibleInListView(false)]
        [Persistent("AllowChangeLocation")]
        public bool AllowChangeLocation
        {
            get { return fAllowChangeLocation; }
            set
            {
                SetPropertyValue(nameof(AllowChangeLocation), ref fAllowChangeLocation, value);
            }
        }

        /// <summary>
        /// Stored in the FilterByLocation column. It defaults to false for new records.
        /// </summary>
        private bool fFilterByLocation;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS1)]
        [DevExpress.Xpo.DisplayName("Viewed by location only")]
        [VisibleInListView(false)]
        [Persistent("FilterByLocation")]
        public bool FilterByLocation
        {
            get { return fFilterByLocation; }
            set
            {
                SetPropertyValue(nameof(FilterByLocation), ref fFilterByLocation, value);
            }
        }

        /// <summary>
        /// ImmediatePostData sends the checkbox value to the object right away, so OnChanged clears
        /// CompulsorySelectDetailLocation and the view shows that before the record is saved.
        /// </summary>
        private bool fCompulsorySelectLocation;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS1)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectLocation
        {
            get { return fCompulsorySelectLocation; }
            set { SetPropertyValue(nameof(CompulsorySelectLocation), ref fCompulsorySelectLocation, value); }
        }

        /// <summary>
        /// Partner of CompulsorySelectLocation. Through the setters at most one of the two is true,
        /// though both may be false.
        /// </summary>
        private bool fCompulsorySelectDetailLocation;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS1)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectDetailLocation
        {
            get { return fCompulsorySelectDetailLocation; }
            set { SetPropertyValue(nameof(CompulsorySelectDetailLocation), ref fCompulsorySelectDetailLocation, value); }
        }

        /// <summary>
        /// Stored in the ProjectId column. DataSourceCriteria limits its lookup to active projects,
        /// but unlike AllProjects it does not leave out projects that have children.
        /// </summary>
        private Project fProject;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS11)]
        [XafDisplayName("Default Project"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("ProjectId"), DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get { return fProject; }
            set
            {
                SetPropertyValue(nameof(Project), ref fProject, value);
            }
        }

        /// <summary>
        /// Holds the selected projects, with the editor's items taken from AllProjects. The project
        /// members share the POS11 module value.
        /// </summary>
        private string fMultiProjects;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS11)]
        [XafDisplayName("Project")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllProjects))]
        public string MultiProjects
        {
            get { return fMultiProjects; }
            set
            {
                SetPropertyValue(nameof(MultiProjects), ref fMultiProjects, value);
            }
        }

        /// <summary>
        /// Offers only projects that are active and have no children. Like the other lists, the
        /// result is cached on first read.
        /// </summary>
        private IEnumerable<Project> _AllProjects;
        [Browsable(false)]
        public IEnumerable<Project> AllProjects
        {
            get
            {
                if (_AllProjects == null)
                {
                    _AllProjects = (from o in new XPQuery<Project>(Session) where o.IsActive && o.Children.Count == 0 select o).ToList();
                }
                return _AllProjects;
            }
        }

        /// <summary>
        /// AfterConstruction sets this to true for new records. It is stored in the
        /// AllowChangeProject column.
        /// </summary>
        private bool fAllowChangeProject;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS11)]
        [DevExpress.Xpo.DisplayName("Allow to select other project")]
        [VisibleInListView(false)]
        [Persistent("AllowChangeProject")]
        public bool AllowChangeProject
        {
            get { return fAllowChangeProject; }
            set
            {
                SetPropertyValue(nameof(AllowChangeProject), ref fAllowChangeProject, value);
            }
        }

        /// <summary>
        /// Stored in the FilterByProject column. It defaults to false.
        /// </summary>
        private bool fFilterByProject;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS11)]
        [DevExpress.Xpo.DisplayName("Viewed by project only")]
        [VisibleInListView(false)]
        [Persistent("FilterByProject")]
        public bool FilterByProject
        {
            get { return fFilterByProject; }
            set
            {
                SetPropertyValue(nameof(FilterByProject), ref fFilterByProject, value);
            }
        }

        /// <summary>
        /// OnChanged pairs this with CompulsorySelectDetailProject the same way as the location
        /// pair. ImmediatePostData makes the partner checkbox refresh at once.
        /// </summary>
        private bool fCompulsorySelectProject;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS11)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectProject
        {
            get { return fCompulsorySelectProject; }
            set { SetPropertyValue(nameof(CompulsorySelectProject), ref fCompulsorySelectProject, value); }
        }

        /// <summary>
        /// Turning this on clears CompulsorySelectProject through OnChanged, and turning it off
        /// changes nothing else.
        /// </summary>
        private bool fCompulsorySelectDetailProject;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS11)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectDetailProject
        {
            get { return fCompulsorySelectDetailProject; }
            set { SetPropertyValue(nameof(CompulsorySelectDetailProject), ref fCompulsorySelectDetailProject, value); }
        }

        /// <summary>
        /// Stored in the CostCentreId column, with the lookup limited to active cost centres. The
        /// cost-centre members share the POS17 module value.
        /// </summary>
        private CostCentre fCostCentre;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS17)]
        [XafDisplayName("Default Cost Centre"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("CostCentreId"), DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set
            {
                SetPropertyValue(nameof(CostCentre), ref fCostCentre, value);
            }
        }

        /// <summary>
        /// Holds the selected cost centres, with the editor's items taken from AllCostCentres.
        /// </summary>
        private string fMultiCostCentres;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS17)]
        [XafDisplayName("Cost Centre")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllCostCentres))]
        public string MultiCostCentres
        {
            get { return fMultiCostCentres; }
            set
            {
                SetPropertyValue(nameof(MultiCostCentres), ref fMultiCostCentres, value);
            }
        }

        /// <summary>
        /// Uses the same active, childless filter as AllProjects, applied to CostCentre, and is
        /// cached on first read.
        /// </summary>
        private IEnumerable<CostCentre> _AllCostCentres;
        [Browsable(false)]
        public IEnumerable<CostCentre> AllCostCentres
        {
            get
            {
                if (_AllCostCentres == null)
                {
                    _AllCostCentres = (from o in new XPQuery<CostCentre>(Session) where o.IsActive && o.Children.Count == 0 select o).ToList();
                }
                return _AllCostCentres;
            }
        }

        /// <summary>
        /// AfterConstruction sets this to true for new records.
        /// </summary>
        private bool fAllowChangeCostCentre;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS17)]
        [DevExpress.Xpo.DisplayName("Allow to select other cost centre")]
        [VisibleInListView(false)]
        [Persistent("AllowChangeCostCentre")]
        public bool AllowChangeCostCentre
        {
            get { return fAllowChangeCostCentre; }
            set
            {
                SetPropertyValue(nameof(AllowChangeCostCentre), ref fAllowChangeCostCentre, value);
            }
        }

        private bool fFilterByCostCentre;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS17)]
        [DevExpress.Xpo.DisplayName("Viewed by cost centre only")]
        [VisibleInListView(false)]
        [Persistent("FilterByCostCentre")]
        public bool FilterByCostCentre
        {
            get { return fFilterByCostCentre; }
            set
            {
                SetPropertyValue(nameof(FilterByCostCentre), ref fFilterByCostCentre, value);
            }
        }

        /// <summary>
        /// Unlike the location and project flags, this one has no detail partner and no
        /// ImmediatePostData, and OnChanged does not touch it.
        /// </summary>
        private bool fCompulsorySelectCostCentre;
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.POS17)]
        [VisibleInListView(false)]
        public bool CompulsorySelectCostCentre
        {
            get { return fCompulsorySelectCostCentre; }
            set { SetPropertyValue(nameof(CompulsorySelectCostCentre), ref fCompulsorySelectCostCentre, value); }
        }

        /// <summary>
        /// Stored in the SalesPersonId column. The agent members carry no SysaVelModule1Member
        /// attribute, unlike the location, project and cost-centre groups.
        /// </summary>
        private SalesPersons fSalesPerson;
        [XafDisplayName("Default Agent"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("SalesPersonId")]
        public SalesPersons SalesPerson
        {
            get { return fSalesPerson; }
            set
            {
                SetPropertyValue(nameof(SalesPerson), ref fSalesPerson, value);
            }
        }

        /// <summary>
        /// Holds the selected agents, with the editor's items taken from AllSalesPersons.
        /// </summary>
        private string fMultiSalesPersons;
        [XafDisplayName("Agent")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllSalesPersons))]
        public string MultiSalesPersons
        {
            get { return fMultiSalesPersons; }
            set
            {
                SetPropertyValue(nameof(MultiSalesPersons), ref fMultiSalesPersons, value);
            }
        }

        /// <summary>
        /// Loads every SalesPersons record without a filter and caches the list on first read.
        /// </summary>
        private IEnumerable<SalesPersons> _AllSalesPersons;
        [Browsable(false)]
        public IEnumerable<SalesPersons> AllSalesPersons
        {
            get
            {
                if (_AllSalesPersons == null)
                {
                    _AllSalesPersons = (from o in new XPQuery<SalesPersons>(Session) select o).ToList();
                }
                return _AllSalesPersons;
            }
        }

        /// <summary>
        /// The property is named AllowChangeSalesPerson, but the field and column use
        /// AllowChangeSalePerson. The Persistent name has to stay as it is for existing rows to
        /// keep being read.
        /// </summary>
        private bool fAllowChangeSalePerson;
        [DevExpress.Xpo.DisplayName("Allow to select other agent")]
        [VisibleInListView(false)]
        [Persistent("AllowChangeSalePerson")]
        public bool AllowChangeSalesPerson
        {
            get { return fAllowChangeSalePerson; }
            set
            {
                SetPropertyValue(nameof(AllowChangeSalesPerson), ref fAllowChangeSalePerson, value);
            }
        }

        /// <summary>
        /// The column is named FilterBySalePerson, while the property name has SalesPerson, as with
        /// the Allow flag above.
        /// </summary>
        private bool fFilterBySalePerson;
        [DevExpress.Xpo.DisplayName("Viewed by agent only")]
        [VisibleInListView(false)]
        [Persistent("FilterBySalePerson")]
        public bool FilterBySalesPerson
        {
            get { return fFilterBySalePerson; }
            set
            {
                SetPropertyValue(nameof(FilterBySalesPerson), ref fFilterBySalePerson, value);
            }
        }

        /// <summary>
        /// This is a plain stored flag. OnChanged does not pair it with any other flag.
        /// </summary>
        private bool fCompulsorySelectSalesPerson;
        [VisibleInListView(false), DevExpress.Xpo.DisplayName("Compulsory Select Agent")]
        public bool CompulsorySelectSalesPerson
        {
            get { return fCompulsorySelectSalesPerson; }
            set { SetPropertyValue(nameof(CompulsorySelectSalesPerson), ref fCompulsorySelectSalesPerson, value); }
        }

        /// <summary>
        /// Stored in the PurchaserId column and hidden in list and detail views, like the other
        /// single defaults.
        /// </summary>
        private Purchasers fPurchaser;
        [XafDisplayName("Default Purchaser"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("PurchaserId")]
        public Purchasers Purchaser
        {
            get { return fPurchaser; }
            set
            {
                SetPropertyValue(nameof(Purchaser), ref fPurchaser, value);
            }
        }


        /// <summary>
        /// Holds the selected purchasers, with the editor's items taken from AllPurchasers.
        /// </summary>
        private string fMultiPurchasers;
        [XafDisplayName("Purchaser")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllPurchasers))]
        public string MultiPurchasers
        {
            get { return fMultiPurchasers; }
            set
            {
                SetPropertyValue(nameof(MultiPurchasers), ref fMultiPurchasers, value);
            }
        }

        /// <summary>
        /// Loads every Purchasers record without a filter and caches the list on first read.
        /// </summary>
        private IEnumerable<Purchasers> _AllPurchasers;
        [Browsable(false)]
        public IEnumerable<Purchasers> AllPurchasers
        {
            get
            {
                if (_AllPurchasers == null)
                {
                    _AllPurchasers = (from o in new XPQuery<Purchasers>(Session) select o).ToList();
                }
                return _AllPurchasers;
            }
        }

        /// <summary>
        /// AfterConstruction sets this to true for new records.
        /// </summary>
        private bool fAllowChangePurchaser;
        [DevExpress.Xpo.DisplayName("Allow to select other purchaser")]
        [VisibleInListView(false)]
        [Persistent("AllowChangePurchaser")]
        public bool AllowChangePurchaser
        {
            get { return fAllowChangePurchaser; }
            set
            {
                SetPropertyValue(nameof(AllowChangePurchaser), ref fAllowChangePurchaser, value);
            }
        }

        private bool fFilterByPurchaser;
        [DevExpress.Xpo.DisplayName("Viewed by purchaser only")]
        [VisibleInListView(false)]
        [Persistent("FilterByPurchaser")]
        public bool FilterByPurchaser
        {
            get { return fFilterByPurchaser; }
            set
            {
                SetPropertyValue(nameof(FilterByPurchaser), ref fFilterByPurchaser, value);
            }
        }

        /// <summary>
        /// This is a plain stored flag with no partner in OnChanged.
        /// </summary>
        private bool fCompulsorySelectPurchaser;
        [VisibleInListView(false)]
        public bool CompulsorySelectPurchaser
        {
            get { return fCompulsorySelectPurchaser; }
            set { SetPropertyValue(nameof(CompulsorySelectPurchaser), ref fCompulsorySelectPurchaser, value); }
        }

        /// <summary>
        /// Stored in the BankAccountId column. The criteria limit the lookup to active accounts
        /// that are not sub-accounts and whose SpecialAccount id is 3, 4 or 5. AllDeposits repeats
        /// the same filter in LINQ, so the two must be changed together.
        /// </summary>
        private GLAccount fDepositTo;
        [XafDisplayName("Default Deposit To"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("BankAccountId"), DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        public GLAccount DepositTo
        {
            get { return fDepositTo; }
            set
            {
                SetPropertyValue(nameof(DepositTo), ref fDepositTo, value);
            }
        }

        /// <summary>
        /// Holds the selected deposit accounts, with the editor's items taken from AllDeposits.
        /// </summary>
        private string fMultiDeposits;
        [XafDisplayName("Deposit To")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllDeposits))]
        public string MultiDeposits
        {
            get { return fMultiDeposits; }
            set
            {
                SetPropertyValue(nameof(MultiDeposits), ref fMultiDeposits, value);
            }
        }

        /// <summary>
        /// Applies the same account filter as the DepositTo criteria, written as an XPQuery, and
        /// caches the result on first read.
        /// </summary>
        private IEnumerable<GLAccount> _AllDeposits;
        [Browsable(false)]
        public IEnumerable<GLAccount> AllDeposits
        {
            get
            {
                if (_AllDeposits == null)
                {
                    _AllDeposits = (from o in new XPQuery<GLAccount>(Session) where o.IsActive && !o.IsSubAccount && (o.SpecialAccount.Id == 3 || o.SpecialAccount.Id == 4 || o.SpecialAccount.Id == 5) select o).ToList();
                }
                return _AllDeposits;
            }
        }

        /// <summary>
        /// AfterConstruction sets this to true for new records.
        /// </summary>
        private bool fAllowChangeDepositTo;
        [DevExpress.Xpo.DisplayName("Allow to select other deposit to")]
        [VisibleInListView(false)]
        [Persistent("AllowChangeDepositTo")]
        public bool AllowChangeDepositTo
        {
            get { return fAllowChangeDepositTo; }
            set
            {
                SetPropertyValue(nameof(AllowChangeDepositTo), ref fAllowChangeDepositTo, value);
            }
        }

        /// <summary>
        /// Deposit accounts have Allow and Filter flags but no Compulsory flag.
        /// </summary>
        private bool fFilterByDepositTo;
        [DevExpress.Xpo.DisplayName("Viewed by deposit to only")]
        [VisibleInListView(false)]
        [Persistent("FilterByDepositTo")]
        public bool FilterByDepositTo
        {
            get { return fFilterByDepositTo; }
            set
            {
                SetPropertyValue(nameof(FilterByDepositTo), ref fFilterByDepositTo, value);
            }
        }

        /// <summary>
        /// Start of a stock category range that ends at StockCategoryTo. The two ends are stored in
        /// separate columns, and either may be null.
        /// </summary>
        private StockCategories fStockCategoryFrom;
        [Persistent("StockCategoryIdFrom"), DevExpress.Xpo.DisplayName("Stock Category From")]
        public StockCategories StockCategoryFrom
        {
            get { return fStockCategoryFrom; }
            set { SetPropertyValue(nameof(StockCategoryFrom), ref fStockCategoryFrom, value); }
        }

        /// <summary>
        /// End of the category range. Its label is just "To", so it reads next to
        /// StockCategoryFrom.
        /// </summary>
        private StockCategories fStockCategoryTo;
        [Persistent("StockCategoryIdTo"), DevExpress.Xpo.DisplayName("To")]
        public StockCategories StockCategoryTo
        {
            get { return fStockCategoryTo; }
            set { SetPropertyValue(nameof(StockCategoryTo), ref fStockCategoryTo, value); }
        }

        /// <summary>
        /// Stored in the FilterByStockCategory column and hidden in list views.
        /// </summary>
        private bool fFilterByStockCategory;
        [DevExpress.Xpo.DisplayName("Filter by this category only")]
        [Persistent("FilterByStockCategory"), VisibleInListView(false)]
        public bool FilterByStockCategory
        {
            get { return fFilterByStockCategory; }
            set { SetPropertyValue(nameof(FilterByStockCategory), ref fFilterByStockCategory, value); }
        }

        /// <summary>
        /// This flag has no Persistent attribute, so XPO names its column after the property.
        /// OnChanged does not pair it with anything.
        /// </summary>
        private bool fCompulsorySelectCategory;
        [VisibleInListView(false)]
        public bool CompulsorySelectCategory
        {
            get { return fCompulsorySelectCategory; }
            set { SetPropertyValue(nameof(CompulsorySelectCategory), ref fCompulsorySelectCategory, value); }
        }

        /// <summary>
        /// Start of a stock group range that ends at StockGroupTo. The two ends are stored in
        /// separate columns.
        /// </summary>
        private StockGroups fStockGroupFrom;
        [Persistent("StockGroupIdFrom"), DevExpress.Xpo.DisplayName("Stock Group From")]
        public StockGroups StockGroupFrom
        {
            get { return fStockGroupFrom; }
            set { SetPropertyValue(nameof(StockGroupFrom), ref fStockGroupFrom, value); }
        }

        private StockGroups fStockGroupTo;
        [Persistent("StockGroupIdTo"), DevExpress.Xpo.DisplayName("To")]
        public StockGroups StockGroupTo
        {
            get { return fStockGroupTo; }
            set { SetPropertyValue(nameof(StockGroupTo), ref fStockGroupTo, value); }
        }

        /// <summary>
        /// Stored in the FilterByStockGroup column and used next to the group range above.
        /// </summary>
        private bool fFilterByStockGroup;
        [DevExpress.Xpo.DisplayName("Filter by this group only")]
        [Persistent("FilterByStockGroup"), VisibleInListView(false)]
        public bool FilterByStockGroup
        {
            get { return fFilterByStockGroup; }
            set { SetPropertyValue(nameof(FilterByStockGroup), ref fFilterByStockGroup, value); }
        }

        private bool fCompulsorySelectGroup;
        [VisibleInListView(false)]
        public bool CompulsorySelectGroup
        {
            get { return fCompulsorySelectGroup; }
            set { SetPropertyValue(nameof(CompulsorySelectGroup), ref fCompulsorySelectGroup, value); }
        }

        /// <summary>
        /// Start of a stock class range that ends at StockClassTo. The two ends are stored in
        /// separate columns.
        /// </summary>
        private StockClasses fStockClassFrom;
        [Persistent("StockClassIdFrom"), DevExpress.Xpo.DisplayName("Stock Class From")]
        public StockClasses StockClassFrom
        {
            get { return fStockClassFrom; }
            set { SetPropertyValue(nameof(StockClassFrom), ref fStockClassFrom, value); }
        }

        private StockClasses fStockClassTo;
        [Persistent("StockClassIdTo"), DevExpress.Xpo.DisplayName("To")]
        public StockClasses StockClassTo
        {
            get { return fStockClassTo; }
            set { SetPropertyValue(nameof(StockClassTo), ref fStockClassTo, value); }
        }

        /// <summary>
        /// Stored in the FilterByStockClass column and used next to the class range above.
        /// </summary>
        private bool fFilterByStockClass;
        [DevExpress.Xpo.DisplayName("Filter by this class only")]
        [Persistent("FilterByStockClass"), VisibleInListView(false)]
        public bool FilterByStockClass
        {
            get { return fFilterByStockClass; }
            set { SetPropertyValue(nameof(FilterByStockClass), ref fFilterByStockClass, value); }
        }

        private bool fCompulsorySelectClass;
        [VisibleInListView(false)]
        public bool CompulsorySelectClass
        {
            get { return fCompulsorySelectClass; }
            set { SetPropertyValue(nameof(CompulsorySelectClass), ref fCompulsorySelectClass, value); }
        }

        /// <summary>
        /// The default customer category is stored in the DebtorCategoryId column. It is hidden in
        /// views, and its lookup is not filtered.
        /// </summary>
        private DebtorCategory fDebtorCategory;
        [XafDisplayName("Default Customer Category"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("DebtorCategoryId")]
        public DebtorCategory DebtorCategory
        {
            get { return fDebtorCategory; }
            set
            {
                SetPropertyValue(nameof(DebtorCategory), ref fDebtorCategory, value);
            }
        }

        /// <summary>
        /// Holds the selected customer categories, with the editor's items taken from
        /// AllDebtorCategories.
        /// </summary>
        private string fMultiDebtorCategories;
        [XafDisplayName("Customer Category")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllDebtorCategories))]
        public string MultiDebtorCategories
        {
            get { return fMultiDebtorCategories; }
            set
            {
                SetPropertyValue(nameof(MultiDebtorCategories), ref fMultiDebtorCategories, value);
            }
        }

        /// <summary>
        /// Loads every DebtorCategory record without a filter and caches the list on first read.
        /// </summary>
        private IEnumerable<DebtorCategory> _AllDebtorCategories;
        [Browsable(false)]
        public IEnumerable<DebtorCategory> AllDebtorCategories
        {
            get
            {
                if (_AllDebtorCategories == null)
                {
                    _AllDebtorCategories = (from o in new XPQuery<DebtorCategory>(Session) select o).ToList();
                }
                return _AllDebtorCategories;
            }
        }

        /// <summary>
        /// AfterConstruction sets this to true for new records.
        /// </summary>
        private bool fAllowChangeDebtorCategory;
        [DevExpress.Xpo.DisplayName("Allow to select other customer category")]
        [VisibleInListView(false)]
        [Persistent("AllowChangeDebtorCategory")]
        public bool AllowChangeDebtorCategory
        {
            get { return fAllowChangeDebtorCategory; }
            set
            {
                SetPropertyValue(nameof(AllowChangeDebtorCategory), ref fAllowChangeDebtorCategory, value);
            }
        }

        private bool fFilterByDebtorCategory;
        [DevExpress.Xpo.DisplayName("Filter by customer category only")]
        [VisibleInListView(false)]
        [Persistent("FilterByDebtorCategory")]
        public bool FilterByDebtorCategory
        {
            get { return fFilterByDebtorCategory; }
            set
            {
                SetPropertyValue(nameof(FilterByDebtorCategory), ref fFilterByDebtorCategory, value);
            }
        }

        /// <summary>
        /// This is a plain stored flag with no partner in OnChanged.
        /// </summary>
        private bool fCompulsorySelectDebtorCategory;
        [VisibleInListView(false), DevExpress.Xpo.DisplayName("Compulsory Select Customer Category")]
        public bool CompulsorySelectDebtorCategory
        {
            get { return fCompulsorySelectDebtorCategory; }
            set { SetPropertyValue(nameof(CompulsorySelectDebtorCategory), ref fCompulsorySelectDebtorCategory, value); }
        }

        /// <summary>
        /// The default supplier category is stored in the CreditorCategoryId column. It is hidden
        /// in views, and its lookup is not filtered.
        /// </summary>
        private CreditorCategory fCreditorCategory;
        [XafDisplayName("Default Supplier Category"), VisibleInDetailView(false), VisibleInListView(false)]
        [Persistent("CreditorCategoryId")]
        public CreditorCategory CreditorCategory
        {
            get { return fCreditorCategory; }
            set
            {
                SetPropertyValue(nameof(CreditorCategory), ref fCreditorCategory, value);
            }
        }

        /// <summary>
        /// Holds the selected supplier categories, with the editor's items taken from
        /// AllCreditorCategories.
        /// </summary>
        private string fMultiCreditorCategories;
        [XafDisplayName("Supplier Category")]
        [DbType("nvarchar(max)"), CheckedComboBoxEditor(nameof(AllCreditorCategories))]
        public string MultiCreditorCategories
        {
            get { return fMultiCreditorCategories; }
            set
            {
                SetPropertyValue(nameof(MultiCreditorCategories), ref fMultiCreditorCategories, value);
            }
        }

        /// <summary>
        /// Loads every CreditorCategory record without a filter and caches the list on first read.
        /// </summary>
        private IEnumerable<CreditorCategory> _AllCreditorCategories;
        [Browsable(false)]
        public IEnumerable<CreditorCategory> AllCreditorCategories
        {
            get
            {
                if (_AllCreditorCategories == null)
                {
                    _AllCreditorCategories = (from o in new XPQuery<CreditorCategory>(Session) select o).ToList();
                }
                return _AllCreditorCategories;
            }
        }

        /// <summary>
        /// AfterConstruction sets this to true for new records.
        /// </summary>
        private bool fAllowChangeCreditorCategory;
        [DevExpress.Xpo.DisplayName("Allow to select other supplier category")]
        [VisibleInListView(false)]
        [Persistent("AllowChangeCreditorCategory")]
        public bool AllowChangeCreditorCategory
        {
            get { return fAllowChangeCreditorCategory; }
            set
            {
                SetPropertyValue(nameof(AllowChangeCreditorCategory), ref fAllowChangeCreditorCategory, value);
            }
        }

        private bool fFilterByCreditorCategory;
        [DevExpress.Xpo.DisplayName("Filter by supplier category only")]
        [VisibleInListView(false)]
        [Persistent("FilterByCreditorCategory")]
        public bool FilterByCreditorCategory
        {
            get { return fFilterByCreditorCategory; }
            set
            {
                SetPropertyValue(nameof(FilterByCreditorCategory), ref fFilterByCreditorCategory, value);
            }
        }

        /// <summary>
        /// This is a plain stored flag with no partner in OnChanged.
        /// </summary>
        private bool fCompulsorySelectCreditorCategory;
        [VisibleInListView(false), DevExpress.Xpo.DisplayName("Compulsory Select Supplier Category")]
        public bool CompulsorySelectCreditorCategory
        {
            get { return fCompulsorySelectCreditorCategory; }
            set { SetPropertyValue(nameof(CompulsorySelectCreditorCategory), ref fCompulsorySelectCreditorCategory, value); }
        }

        /// <summary>
        /// This value is not stored and is hidden in list and detail views by default. Where a view
        /// shows it, the WebNotifyMsg appearance rule and the SysaVelLabelPropertyEditor alias
        /// display it as bold red text.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData, VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold), EditorAlias("SysaVelLabelPropertyEditor")]
        public string Message { get; set; }
    }

}
