/*
 * Stores one settings profile per user, with default choices and restrictions for locations,
 * projects, cost centres, agents, purchasers, deposit accounts, customer and supplier categories,
 * and ranges of stock categories, groups and classes. A new profile gets a client-side Guid and
 * permissive allow-change flags in AfterConstruction. After that, OnChanged stops the header and
 * detail compulsory-selection flags for location and project from both being on. The user is
 * persisted only as SystemUserId, and the non-persistent UserAccount property converts between
 * that id and a SystemUser read by raw SQL from SecuritySystemUser. Each multi-select string is
 * edited against a matching All... property that builds its list of choices on first read and
 * caches it for this object.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.BO.Purchase;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace PelriNo.BO.UserSetting
{
    /// <summary>
    /// This class holds one settings profile per system user. The RuleUniqueValue on SystemUserId
    /// rejects a second profile for the same user. For each area it stores a single default, a
    /// multi-select list, and flags that control allow-change, filter-by and compulsory-select
    /// behaviour.
    /// </summary>
    [System.ComponentModel.DisplayName("User Default Settings")]
    [ImageName("BO_Terms")]
    [SysaVelModuleV2(ModuleValue2.GeneralModule)]
    [DefaultClassOptions]
    public class UserSettings : XPBaseObject, IUserSettings, INotifyMessage
    {
        /// <summary>
        /// The session is passed to the XPO base. Field defaults are set in AfterConstruction,
        /// which XPO calls for newly created objects and not when it loads saved ones.
        /// </summary>
        public UserSettings(Session session) : base(session) { }
        /// <summary>
        /// Every allow-change flag starts as true, so a new profile does not stop the user from
        /// picking other values until an administrator turns a flag off. The filter and compulsory
        /// flags start as false.
        /// </summary>
        public override void AfterConstruction()
        {
            // The key is a Guid generated on the client, because the Key attribute has
            // auto-generation turned on and every new object needs an id before it is saved.
            Id = Guid.NewGuid();
            AllowChangeLocation = true;
            AllowChangeProject = true;
            AllowChangeCostCentre = true;
            AllowChangePurchaser = true;
            AllowChangeSalesPerson = true;
            AllowChangeDepositTo = true;
            AllowChangeDebtorCategory = true;
            AllowChangeCreditorCategory = true;
        }

        /// <summary>
        /// Example: with CompulsorySelectDetailLocation true, setting CompulsorySelectLocation to
        /// true reaches the first branch and sets the detail flag to false. That nested assignment
        /// calls OnChanged again with newValue false, so no branch matches and the chain stops
        /// after one step.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // The compulsory-selection flags for header and detail rows are mutually exclusive:
            // turning one on clears its partner, so at most one of each pair can be true. Turning
            // a flag off leaves its partner unchanged. The cast is only reached when the property
            // name matches one of these bool properties, so newValue is always a bool there.
            if (propertyName == "CompulsorySelectLocation" && (bool) newValue)
                CompulsorySelectDetailLocation = false;
            else if (propertyName == "CompulsorySelectDetailLocation" && (bool) newValue)
                CompulsorySelectLocation = false;
            else if (propertyName == "CompulsorySelectProject" && (bool) newValue)
                CompulsorySelectDetailProject = false;
            else if (propertyName == "CompulsorySelectDetailProject" && (bool) newValue)
                CompulsorySelectProject = false;
        }

        /// <summary>
        /// Backing field of the primary key. It is filled in AfterConstruction for new profiles and
        /// loaded from the database for saved ones.
        /// </summary>
        Guid fId;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// The persisted link to the user, held as a bare Guid rather than an XPO reference.
        /// UserAccount reads and writes through this field.
        /// </summary>
        Guid fUserId;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [RuleRequiredField]
        [RuleUniqueValue(CustomMessageTemplate = "This user already has a user settings profile")]
        public Guid SystemUserId
        {
            get { return fUserId; }
            // The UserAccount getter reads fUserId directly, so a value assigned here is what the
            // next read of UserAccount uses to query.
            set { SetPropertyValue("UserId", ref fUserId, value); }
        }

        /// <summary>
        /// Holds the last SystemUser loaded by the getter. The setter only ever clears it and never
        /// fills it, so after a non-null assignment it stays stale until the next read reloads it.
        /// </summary>
        SystemUser fUserAccount;
        /// <summary>
        /// The lookup editor finds its choices through the property named in DataSourceProperty, so
        /// renaming UsersLookup also requires changing this string.
        /// </summary>
        [DataSourceProperty("UsersLookup")]
        [DevExpress.Xpo.DisplayName("User")]
        [NonPersistent]
        [RuleRequiredField]
        public SystemUser UserAccount
        {
            // The user is read from SecuritySystemUser by the stored SystemUserId each time the
            // getter runs, so the displayed user always follows the persisted id. When the id is
            // empty, the last cached value is returned unchanged.
            get
            {
                // Each read made while an id is set runs a database query, so a view that reads
                // UserAccount repeatedly issues one query per read.
                if (fUserId != Guid.Empty)
                {
                    // Only Oid, UserName, FullName and Signature are loaded into the SystemUser
                    // returned here. FirstOrDefault gives null when no row matches the stored id.
                    fUserAccount = Session.GetObjectsFromQuery<SystemUser>("Select TOP 1 Oid, UserName, FullName, Signature From SecuritySystemUser Where Oid = @Oid", new[] { "@Oid" }, new object[] { fUserId }).FirstOrDefault();
                }
                // Example: if the parsed id came out as Guid.Empty, the branch above is skipped
                // and whatever SystemUser was cached earlier is returned, which may be null or a
                // previously loaded user.
                return fUserAccount;
            }
            set
            {
                // A chosen user is looked up by its UserId, and the Oid that comes back is parsed
                // and assigned through SystemUserId. If the text does not parse as a Guid, the id
                // is set to Guid.Empty.
                if (value != null)
                {
                    // The query selects the Oid back, so a non-null result means a row with that
                    // id exists in SecuritySystemUser.
                    string sql = "SELECT TOP 1 Oid FROM SecuritySystemUser WHERE Oid = @Oid";

                    // ExecuteScalar returns the first column of the first row as an object, which
                    // the next line turns into text before parsing it as a Guid.
                    var result = Session.ExecuteScalar(sql, new[] { "@Oid" }, new object[] { value.UserId });

                    Guid.TryParse(result.ToString(), out Guid parsedUserId);
                    // The assignment goes through SystemUserId rather than fUserId, so it passes
                    // through SetPropertyValue and the change is tracked like any other property
                    // edit.
                    SystemUserId = parsedUserId;
                }
                else
                {
                    // Clearing the user clears the persisted id as well as the cached object, so
                    // the getter has nothing left to reload.
                    SystemUserId = Guid.Empty;
                    fUserAccount = null;
                }
            }
        }

        /// <summary>
        /// Null until the first read of UsersLookup. Nothing resets it, so the list lives as long
        /// as this object.
        /// </summary>
        ICollection<SystemUser> _UsersLookup;
        /// <summary>
        /// This is the data source for the User lookup. It lists only users whose GCRecord is null,
        /// so users that have been soft-deleted cannot be picked. The list is loaded once per
        /// instance and cached.
        /// </summary>
        ICollection<SystemUser> UsersLookup
        {
            get
            {
                // The check is for null, not for an empty list, so an empty result is still cached
                // and is not queried again.
                if (_UsersLookup == null)
                {
                    // Unlike the query in the UserAccount getter, this one has no TOP clause and
                    // no Oid filter. Its column list is the same, so lookup items carry the same
                    // four members as the loaded user.
                    _UsersLookup = Session.GetObjectsFromQuery<SystemUser>("Select Oid, UserName, FullName, Signature From SecuritySystemUser Where GCRecord is null");
                }
                return _UsersLookup;
            }
        }

        /// <summary>
        /// The single default location, kept as an XPO reference in its own column. No code in this
        /// class ties it to MultiLocations, so changing one does not update the other.
        /// </summary>
        StockLocations fLocationId;
        /// <summary>
        /// This keeps the LocationId column name, while the default-location editor itself is
        /// hidden. The visible editor is MultiLocations.
        /// </summary>
        [Persistent("LocationId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("Default Location")]
        public StockLocations Location
        {
            get { return fLocationId; }
            set { SetPropertyValue("Location", ref fLocationId, value); }
        }

        string fMultiLocations;
        /// <summary>
        /// This holds the locations checked in the combo box, stored as a single string. Its items
        /// come from AllLocations, and it is nvarchar(max) so that long selections are not cut
        /// short.
        /// </summary>
        [DbType("nvarchar(max)")]
        [XafDisplayName("Location")]
        [CheckedComboBoxEditor("AllLocations")]
        public string MultiLocations
        {
            get => fMultiLocations;
            set => SetPropertyValue("MultiLocations", ref fMultiLocations, value);
        }

        IEnumerable<StockLocations> _AllLocations;
        /// <summary>
        /// It is public so the checked combo editor, which names it by string on MultiLocations,
        /// can read it, while Browsable(false) keeps it off the forms. Renaming it means changing
        /// that string too.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<StockLocations> AllLocations
        {
            get
            {
                if (_AllLocations == null)
                {
                    // All stock locations are loaded once for this instance and kept for later
                    // reads. Locations added after the first read do not appear until a new object
                    // is created.
                    _AllLocations = new XPQuery<StockLocations>(Session).ToList();
                }
                return _AllLocations;
            }
        }

        /// <summary>
        /// The Persistent attributes in this class fix the column names, so a property can be
        /// renamed without changing the table schema.
        /// </summary>
        bool fAllowChangeLocation;
        [SysaVelModule1Member(ModuleValue.WhOrders)]
        [DevExpress.Xpo.DisplayName("Allow to select other location")]
        [Persistent("AllowChangeLocation")]
        [VisibleInListView(false)]
        public bool AllowChangeLocation
        {
            get { return fAllowChangeLocation; }
            set { SetPropertyValue("AllowChangeLocation", ref fAllowChangeLocation, value); }
        }

        /// <summary>
        /// Stored beside AllowChangeLocation. No code in this class makes one depend on the other,
        /// so any combination of the two can be saved.
        /// </summary>
        bool fFilterByLocation;
        [SysaVelModule1Member(ModuleValue.WhOrders)]
        [DevExpress.Xpo.DisplayName("Viewed by location only")]
        [Persistent("FilterByLocation")]
        [VisibleInListView(false)]
        public bool FilterByLocation
        {
            get { return fFilterByLocation; }
            set { SetPropertyValue("FilterByLocation", ref fFilterByLocation, value); }
        }

        /// <summary>
        /// ImmediatePostData sends each checkbox change to the object at once, so OnChanged can
        /// clear CompulsorySelectDetailLocation while the form is still open and the view can show
        /// the partner turning off.
        /// </summary>
        bool fCompulsorySelectLocation;
        [SysaVelModule1Member(ModuleValue.WhOrders)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectLocation
        {
            get => fCompulsorySelectLocation;
            set => SetPropertyValue("CompulsorySelectLocation", ref fCompulsorySelectLocation, value);
        }

        /// <summary>
        /// The partner of CompulsorySelectLocation: turning this on clears that flag through
        /// OnChanged. It has no Persistent attribute, so XPO stores it under a column named after
        /// the property.
        /// </summary>
        bool fCompulsorySelectDetailLocation;
        [SysaVelModule1Member(ModuleValue.WhOrders)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectDetailLocation
        {
            get => fCompulsorySelectDetailLocation;
            set => SetPropertyValue("CompulsorySelectDetailLocation", ref fCompulsorySelectDetailLocation, value);
        }

        /// <summary>
        /// The DataSourceCriteria here requires only IsActive, while AllProjects also drops
        /// projects that have children, so this editor and the multi-select list can offer
        /// different projects.
        /// </summary>
        Project fProject;
        [Persistent("ProjectId")]
        [XafDisplayName("Default Project")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.Projects)]
        [DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue("Project", ref fProject, value); }
        }


        /// <summary>
        /// Project selections held as one string. Its format is set by the checked combo editor,
        /// and nothing in this class parses it or checks it against Project.
        /// </summary>
        string fMultiProjects;
        [DbType("nvarchar(max)")]
        [XafDisplayName("Project")]
        [CheckedComboBoxEditor("AllProjects")]
        [SysaVelModule1Member(ModuleValue.Projects)]
        public string MultiProjects
        {
            get => fMultiProjects;
            set => SetPropertyValue("MultiProjects", ref fMultiProjects, value);
        }

        /// <summary>
        /// Cache of the leaf-project choices. It is filled on first read and is not refreshed when
        /// projects are later activated, deactivated or given children.
        /// </summary>
        IEnumerable<Project> _AllProjects;
        [Browsable(false)]
        public IEnumerable<Project> AllProjects
        {
            get
            {
                // Example: a project with two child projects is left out, while each active child
                // that has no children of its own is offered.
                if (_AllProjects == null)
                {
                    // Only active projects without children are offered, so only leaf projects can
                    // be selected in the multi-select list.
                    _AllProjects = new XPQuery<Project>(Session).Where(o => o.IsActive && o.Children.Count == 0).ToList();
                }
                return _AllProjects;
            }
        }

        bool fAllowChangeProject;
        [SysaVelModule1Member(ModuleValue.Projects)]
        [DevExpress.Xpo.DisplayName("Allow to select other project")]
        [Persistent("AllowChangeProject")]
        [VisibleInListView(false)]
        public bool AllowChangeProject
        {
            get { return fAllowChangeProject; }
            set { SetPropertyValue("AllowChangeProject", ref fAllowChangeProject, value); }
        }

        /// <summary>
        /// The column name is given explicitly here, unlike the compulsory flags, which fall back
        /// to XPO's default of the property name.
        /// </summary>
        bool fFilterByProject;
        [SysaVelModule1Member(ModuleValue.Projects)]
        [DevExpress.Xpo.DisplayName("Viewed by project only")]
        [Persistent("FilterByProject")]
        [VisibleInListView(false)]
        public bool FilterByProject
        {
            get { return fFilterByProject; }
            set { SetPropertyValue("FilterByProject", ref fFilterByProject, value); }
        }

        /// <summary>
        /// Paired with CompulsorySelectDetailProject in the same way as the location flags, and
        /// ImmediatePostData lets the form show the partner being cleared straight away.
        /// </summary>
        bool fCompulsorySelectProject;
        [SysaVelModule1Member(ModuleValue.Projects)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectProject
        {
            get => fCompulsorySelectProject;
            set => SetPropertyValue("CompulsorySelectProject", ref fCompulsorySelectProject, value);
        }

        /// <summary>
        /// The partner of CompulsorySelectProject. Turning either flag on leaves the other one off.
        /// </summary>
        bool fCompulsorySelectDetailProject;
        [SysaVelModule1Member(ModuleValue.Projects)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool CompulsorySelectDetailProject
        {
            get => fCompulsorySelectDetailProject;
            set => SetPropertyValue("CompulsorySelectDetailProject", ref fCompulsorySelectDetailProject, value);
        }

        /// <summary>
        /// Default cost centre. Its DataSourceCriteria filters only on IsActive, while
        /// AllCostCentres also excludes cost centres that have children.
        /// </summary>
        CostCentre fCostCentre;

        [Persistent("CostCentreId")]
        [XafDisplayName("Default Cost Centre")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }

        /// <summary>
        /// Cost centre selections, linked to AllCostCentres by the name given in the editor
        /// attribute.
        /// </summary>
        string fMultiCostCentres;
        [DbType("nvarchar(max)")]
        [XafDisplayName("Cost Centre")]
        [CheckedComboBoxEditor("AllCostCentres")]
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        public string MultiCostCentres
        {
            get => fMultiCostCentres;
            set => SetPropertyValue("MultiCostCentres", ref fMultiCostCentres, value);
        }

        /// <summary>
        /// Cache of the leaf cost centres. It stays null until first read and is then reused for
        /// this object's lifetime.
        /// </summary>
        IEnumerable<CostCentre> _AllCostCentres;
        [Browsable(false)]
        public IEnumerable<CostCentre> AllCostCentres
        {
            get
            {
                if (_AllCostCentres == null)
                {
                    // Only active cost centres without children are offered, so the choices are
                    // leaf nodes, as with projects.
                    _AllCostCentres = new XPQuery<CostCentre>(Session).Where(o => o.IsActive && o.Children.Count == 0).ToList();
                }
                return _AllCostCentres;
            }
        }

        bool fAllowChangeCostCentre;
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        [DevExpress.Xpo.DisplayName("Allow to select other cost centre")]
        [Persistent("AllowChangeCostCentre")]
        [VisibleInListView(false)]
        public bool AllowChangeCostCentre
        {
            get { return fAllowChangeCostCentre; }
            set { SetPropertyValue("AllowChangeCostCentre", ref fAllowChangeCostCentre, value); }
        }

        bool fFilterByCostCentre;
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        [DevExpress.Xpo.DisplayName("Viewed by cost centre only")]
        [Persistent("FilterByCostCentre")]
        [VisibleInListView(false)]
        public bool FilterByCostCentre
        {
            get { return fFilterByCostCentre; }
            set { SetPropertyValue("FilterByCostCentre", ref fFilterByCostCentre, value); }
        }

        /// <summary>
        /// Cost centres have a single compulsory flag with no detail partner and no
        /// ImmediatePostData, so OnChanged never touches it.
        /// </summary>
        bool fCompulsorySelectCostCentre;
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        [VisibleInListView(false)]
        public bool CompulsorySelectCostCentre
        {
            get => fCompulsorySelectCostCentre;
            set => SetPropertyValue("CompulsorySelectCostCentre", ref fCompulsorySelectCostCentre, value);
        }

        /// <summary>
        /// The sales person, purchaser, deposit and customer and supplier category properties carry
        /// no module attribute, unlike the location, project and cost centre ones.
        /// </summary>
        SalesPersons fSalesPerson;
        [Persistent("SalesPersonId")]
        [XafDisplayName("Default Agent")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public SalesPersons SalesPerson
        {
            get { return fSalesPerson; }
            set { SetPropertyValue("SalesPerson", ref fSalesPerson, value); }
        }

        /// <summary>
        /// Agent selections, linked to AllSalesPersons by the name in the editor attribute.
        /// </summary>
        string fMultiSalesPersons;
        [DbType("nvarchar(max)")]
        [XafDisplayName("Agent")]
        [CheckedComboBoxEditor("AllSalesPersons")]
        public string MultiSalesPersons
        {
            get => fMultiSalesPersons;
            set => SetPropertyValue("MultiSalesPersons", ref fMultiSalesPersons, value);
        }

        IEnumerable<SalesPersons> _AllSalesPersons;
        [Browsable(false)]
        public IEnumerable<SalesPersons> AllSalesPersons
        {
            get
            {
                if (_AllSalesPersons == null)
                {
                    // All sales persons are listed with no active filter, loaded once and cached.
                    _AllSalesPersons = new XPQuery<SalesPersons>(Session).ToList();
                }
                return _AllSalesPersons;
            }
        }

        /// <summary>
        /// The field and column are spelled AllowChangeSalePerson while the property is
        /// AllowChangeSalesPerson. The Persistent name keeps the stored column as it is.
        /// </summary>
        bool fAllowChangeSalePerson;
        [DevExpress.Xpo.DisplayName("Allow to select other agent")]
        [Persistent("AllowChangeSalePerson")]
        [VisibleInListView(false)]
        public bool AllowChangeSalesPerson
        {
            get { return fAllowChangeSalePerson; }
            set { SetPropertyValue("AllowChangeSalePerson", ref fAllowChangeSalePerson, value); }
        }

        /// <summary>
        /// The stored column is likewise FilterBySalePerson, although the property is
        /// FilterBySalesPerson.
        /// </summary>
        bool fFilterBySalePerson;
        [DevExpress.Xpo.DisplayName("Viewed by agent only")]
        [Persistent("FilterBySalePerson")]
        [VisibleInListView(false)]
        public bool FilterBySalesPerson
        {
            get { return fFilterBySalePerson; }
            set { SetPropertyValue("FilterBySalePerson", ref fFilterBySalePerson, value); }
        }

        /// <summary>
        /// No Persistent attribute, so its column takes the property name
        /// CompulsorySelectSalesPerson.
        /// </summary>
        bool fCompulsorySelectSalesPerson;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Compulsory Select Agent")]
        public bool CompulsorySelectSalesPerson
        {
            get => fCompulsorySelectSalesPerson;
            set => SetPropertyValue("CompulsorySelectSalesPerson", ref fCompulsorySelectSalesPerson, value);
        }

        /// <summary>
        /// Default purchaser, hidden in both views like the other single defaults. MultiPurchasers
        /// is the field shown for editing.
        /// </summary>
        Purchasers fPurchaser;
        [Persistent("PurchaserId")]
        [XafDisplayName("Default Purchaser")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Purchasers Purchaser
        {
            get { return fPurchaser; }
            set { SetPropertyValue("Purchaser", ref fPurchaser, value); }
        }

        /// <summary>
        /// Purchaser selections, linked to AllPurchasers by the name in the editor attribute.
        /// </summary>
        string fMultiPurchasers;
        [DbType("nvarchar(max)")]
        [XafDisplayName("Purchaser")]
        [CheckedComboBoxEditor("AllPurchasers")]
        public string MultiPurchasers
        {
            get => fMultiPurchasers;
            set => SetPropertyValue("MultiPurchasers", ref fMultiPurchasers, value);
        }

        IEnumerable<Purchasers> _AllPurchasers;
        [Browsable(false)]
        public IEnumerable<Purchasers> AllPurchasers
        {
            get
            {
                if (_AllPurchasers == null)
                {
                    // All purchasers are listed with no active filter, loaded once and cached.
                    _AllPurchasers = new XPQuery<Purchasers>(Session).ToList();
                }
                return _AllPurchasers;
            }
        }

        bool fAllowChangePurchaser;
        [DevExpress.Xpo.DisplayName("Allow to select other purchaser")]
        [Persistent("AllowChangePurchaser")]
        [VisibleInListView(false)]
        public bool AllowChangePurchaser
        {
            get { return fAllowChangePurchaser; }
            set { SetPropertyValue("AllowChangePurchaser", ref fAllowChangePurchaser, value); }
        }

        bool fFilterByPurchaser;
        [DevExpress.Xpo.DisplayName("Viewed by purchaser only")]
        [Persistent("FilterByPurchaser")]
        [VisibleInListView(false)]
        public bool FilterByPurchaser
        {
            get { return fFilterByPurchaser; }
            set { SetPropertyValue("FilterByPurchaser", ref fFilterByPurchaser, value); }
        }

        /// <summary>
        /// Purchasers have a single compulsory flag with no detail partner, so OnChanged leaves it
        /// alone.
        /// </summary>
        bool fCompulsorySelectPurchaser;
        [VisibleInListView(false)]
        public bool CompulsorySelectPurchaser
        {
            get => fCompulsorySelectPurchaser;
            set => SetPropertyValue("CompulsorySelectPurchaser", ref fCompulsorySelectPurchaser, value);
        }

        /// <summary>
        /// The criteria allow only active accounts that are not sub-accounts and whose
        /// SpecialAccount id is one of the three listed values.
        /// </summary>
        GLAccount fDepositTo;
        /// <summary>
        /// The default deposit account is stored in the BankAccountId column.
        /// </summary>
        [Persistent("BankAccountId")]
        [XafDisplayName("Default Deposit To")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public GLAccount DepositTo
        {
            get { return fDepositTo; }
            set { SetPropertyValue("DepositTo", ref fDepositTo, value); }
        }

        /// <summary>
        /// Deposit account selections, edited against AllDeposits.
        /// </summary>
        string fMultiDeposits;
        [DbType("nvarchar(max)")]
        [XafDisplayName("Deposit To")]
        [CheckedComboBoxEditor("AllDeposits")]
        public string MultiDeposits
        {
            get => fMultiDeposits;
            set => SetPropertyValue("MultiDeposits", ref fMultiDeposits, value);
        }

        /// <summary>
        /// Cache of the deposit account choices. It is filled on first read using the same
        /// conditions as the criteria on DepositTo.
        /// </summary>
        IEnumerable<GLAccount> _AllDeposits;
        [Browsable(false)]
        public IEnumerable<GLAccount> AllDeposits
        {
            get
            {
                // Example: an inactive account, a sub-account, or an account whose SpecialAccount
                // id is outside the three listed values is left out of the list.
                if (_AllDeposits == null)
                {
                    // This has to stay in step with the DataSourceCriteria on DepositTo.
                    _AllDeposits = new XPQuery<GLAccount>(Session).Where(o => o.IsActive && !o.IsSubAccount && (o.SpecialAccount.Id == 3 || o.SpecialAccount.Id == 4 || o.SpecialAccount.Id == 5)).ToList();
                }
                return _AllDeposits;
            }
        }

        bool fAllowChangeDepositTo;
        [DevExpress.Xpo.DisplayName("Allow to select other deposit to")]
        [Persistent("AllowChangeDepositTo")]
        [VisibleInListView(false)]
        public bool AllowChangeDepositTo
        {
            get { return fAllowChangeDepositTo; }
            set { SetPropertyValue("AllowChangeDepositTo", ref fAllowChangeDepositTo, value); }
        }

        /// <summary>
        /// Deposit accounts have allow-change and filter flags but no compulsory-selection flag in
        /// this class.
        /// </summary>
        bool fFilterByDepositTo;
        [DevExpress.Xpo.DisplayName("Viewed by deposit to only")]
        [Persistent("FilterByDepositTo")]
        [VisibleInListView(false)]
        public bool FilterByDepositTo
        {
            get { return fFilterByDepositTo; }
            set { SetPropertyValue("FilterByDepositTo", ref fFilterByDepositTo, value); }
        }

        /// <summary>
        /// Start of a stock category range. With StockCategoryTo it stores a From and To pair, and
        /// nothing in this class checks that both are set or that they are in order.
        /// </summary>
        StockCategories fStockCategoryFrom;
        [Persistent("StockCategoryIdFrom")]
        [DevExpress.Xpo.DisplayName("Stock Category From")]
        public StockCategories StockCategoryFrom
        {
            get => fStockCategoryFrom;
            set => SetPropertyValue("StockCategoryFrom", ref fStockCategoryFrom, value);
        }

        /// <summary>
        /// End of the stock category range. Unlike the hidden area defaults, the range ends have no
        /// VisibleIn attributes, so they use the framework's default visibility.
        /// </summary>
        StockCategories fStockCategoryTo;
        [Persistent("StockCategoryIdTo")]
        [DevExpress.Xpo.DisplayName("To")]
        public StockCategories StockCategoryTo
        {
            get => fStockCategoryTo;
            set => SetPropertyValue("StockCategoryTo", ref fStockCategoryTo, value);
        }

        /// <summary>
        /// Filter flag for the category range. The stock ranges have no allow-change flag and no
        /// multi-select list.
        /// </summary>
        bool fFilterByStockCategory;

        [DevExpress.Xpo.DisplayName("Filter by this category only")]
        [Persistent("FilterByStockCategory")]
        [VisibleInListView(false)]
        public bool FilterByStockCategory
        {
            get => fFilterByStockCategory;
            set => SetPropertyValue("FilterByStockCategory", ref fFilterByStockCategory, value);
        }

        /// <summary>
        /// Compulsory flag for the category range, with no partner and no ImmediatePostData.
        /// </summary>
        bool fCompulsorySelectCategory;
        [VisibleInListView(false)]
        public bool CompulsorySelectCategory
        {
            get => fCompulsorySelectCategory;
            set => SetPropertyValue("CompulsorySelectCategory", ref fCompulsorySelectCategory, value);
        }

        /// <summary>
        /// Start of the stock group range, built like the category range: two references with no
        /// order check between them.
        /// </summary>
        StockGroups fStockGroupFrom;
        [Persistent("StockGroupIdFrom")]
        [DevExpress.Xpo.DisplayName("Stock Group From")]
        public StockGroups StockGroupFrom
        {
            get => fStockGroupFrom;
            set => SetPropertyValue("StockGroupFrom", ref fStockGroupFrom, value);
        }

        StockGroups fStockGroupTo;
        [Persistent("StockGroupIdTo")]
        [DevExpress.Xpo.DisplayName("To")]
        public StockGroups StockGroupTo
        {
            get => fStockGroupTo;
            set => SetPropertyValue("StockGroupTo", ref fStockGroupTo, value);
        }

        /// <summary>
        /// Filter flag for the group range, stored in its own named column.
        /// </summary>
        bool fFilterByStockGroup;
        [DevExpress.Xpo.DisplayName("Filter by this group only")]
        [Persistent("FilterByStockGroup")]
        [VisibleInListView(false)]
        public bool FilterByStockGroup
        {
            get => fFilterByStockGroup;
            set => SetPropertyValue("FilterByStockGroup", ref fFilterByStockGroup, value);
        }

        bool fCompulsorySelectGroup;
        [VisibleInListView(false)]
        public bool CompulsorySelectGroup
        {
            get => fCompulsorySelectGroup;
            set => SetPropertyValue("CompulsorySelectGroup", ref fCompulsorySelectGroup, value);
        }

        /// <summary>
        /// Start of the stock class range, the same shape as the category and group ranges.
        /// </summary>
        StockClasses fStockClassFrom;
        [Persistent("StockClassIdFrom")]
        [DevExpress.Xpo.DisplayName("Stock Class From")]
        public StockClasses StockClassFrom
        {
            get => fStockClassFrom;
            set => SetPropertyValue("StockClassFrom", ref fStockClassFrom, value);
        }

        StockClasses fStockClassTo;
        [Persistent("StockClassIdTo")]
        [DevExpress.Xpo.DisplayName("To")]
        public StockClasses StockClassTo
        {
            get => fStockClassTo;
            set => SetPropertyValue("StockClassTo", ref fStockClassTo, value);
        }

        /// <summary>
        /// Filter flag for the class range, stored in its own named column.
        /// </summary>
        bool fFilterByStockClass;
        [DevExpress.Xpo.DisplayName("Filter by this class only")]
        [Persistent("FilterByStockClass")]
        [VisibleInListView(false)]
        public bool FilterByStockClass
        {
            get => fFilterByStockClass;
            set => SetPropertyValue("FilterByStockClass", ref fFilterByStockClass, value);
        }

        bool fCompulsorySelectClass;
        [VisibleInListView(false)]
        public bool CompulsorySelectClass
        {
            get => fCompulsorySelectClass;
            set => SetPropertyValue("CompulsorySelectClass", ref fCompulsorySelectClass, value);
        }

        /// <summary>
        /// Default customer category. Unlike projects and cost centres, it has no
        /// DataSourceCriteria, so its editor is not limited to active records.
        /// </summary>
        DebtorCategory fDebtorCategory;
        [Persistent("DebtorCategoryId")]
        [XafDisplayName("Default Customer Category")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public DebtorCategory DebtorCategory
        {
            get { return fDebtorCategory; }
            set { SetPropertyValue("DebtorCategory", ref fDebtorCategory, value); }
        }

        /// <summary>
        /// Customer category selections, edited against AllDebtorCategories.
        /// </summary>
        string fMultiDebtorCategories;
        [DbType("nvarchar(max)")]
        [XafDisplayName("Customer Category")]
        [CheckedComboBoxEditor("AllDebtorCategories")]
        public string MultiDebtorCategories
        {
            get => fMultiDebtorCategories;
            set => SetPropertyValue("MultiDebtorCategories", ref fMultiDebtorCategories, value);
        }

        IEnumerable<DebtorCategory> _AllDebtorCategories;
        [Browsable(false)]
        public IEnumerable<DebtorCategory> AllDebtorCategories
        {
            get
            {
                if (_AllDebtorCategories == null)
                {
                    // All customer categories are loaded once and cached as the choices for
                    // MultiDebtorCategories.
                    _AllDebtorCategories = new XPQuery<DebtorCategory>(Session).ToList();
                }
                return _AllDebtorCategories;
            }
        }

        bool fAllowChangeDebtorCategory;
        [DevExpress.Xpo.DisplayName("Allow to select other customer category")]
        [Persistent("AllowChangeDebtorCategory")]
        [VisibleInListView(false)]
        public bool AllowChangeDebtorCategory
        {
            get { return fAllowChangeDebtorCategory; }
            set { SetPropertyValue("AllowChangeDebtorCategory", ref fAllowChangeDebtorCategory, value); }
        }

        bool fFilterByDebtorCategory;
        [DevExpress.Xpo.DisplayName("Filter by customer category only")]
        [Persistent("FilterByDebtorCategory")]
        [VisibleInListView(false)]
        public bool FilterByDebtorCategory
        {
            get { return fFilterByDebtorCategory; }
            set { SetPropertyValue("FilterByDebtorCategory", ref fFilterByDebtorCategory, value); }
        }

        /// <summary>
        /// Compulsory flag for customer categories. OnChanged has no branch for it, so it never
        /// clears or is cleared by another flag.
        /// </summary>
        bool fCompulsorySelectDebtorCategory;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Compulsory Select Customer Category")]
        public bool CompulsorySelectDebtorCategory
        {
            get => fCompulsorySelectDebtorCategory;
            set => SetPropertyValue("CompulsorySelectDebtorCategory", ref fCompulsorySelectDebtorCategory, value);
        }

        /// <summary>
        /// Default supplier category, stored in CreditorCategoryId and hidden like the other single
        /// defaults.
        /// </summary>
        CreditorCategory fCreditorCategory;
        [Persistent("CreditorCategoryId")]
        [XafDisplayName("Default Supplier Category")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public CreditorCategory CreditorCategory
        {
            get { return fCreditorCategory; }
            set { SetPropertyValue("CreditorCategory", ref fCreditorCategory, value); }
        }

        /// <summary>
        /// Supplier category selections, edited against AllCreditorCategories.
        /// </summary>
        string fMultiCreditorCategories;
        [DbType("nvarchar(max)")]
        [XafDisplayName("Supplier Category")]
        [CheckedComboBoxEditor("AllCreditorCategories")]
        public string MultiCreditorCategories
        {
            get => fMultiCreditorCategories;
            set => SetPropertyValue("MultiCreditorCategories", ref fMultiCreditorCategories, value);
        }

        IEnumerable<CreditorCategory> _AllCreditorCategories;
        [Browsable(false)]
        public IEnumerable<CreditorCategory> AllCreditorCategories
        {
            get
            {
                if (_AllCreditorCategories == null)
                {
                    // All supplier categories are loaded once and cached as the choices for
                    // MultiCreditorCategories.
                    _AllCreditorCategories = new XPQuery<CreditorCategory>(Session).ToList();
                }
                return _AllCreditorCategories;
            }
        }

        bool fAllowChangeCreditorCategory;
        [DevExpress.Xpo.DisplayName("Allow to select other supplier category")]
        [Persistent("AllowChangeCreditorCategory")]
        [VisibleInListView(false)]
        public bool AllowChangeCreditorCategory
        {
            get { return fAllowChangeCreditorCategory; }
            set { SetPropertyValue("AllowChangeCreditorCategory", ref fAllowChangeCreditorCategory, value); }
        }

        bool fFilterByCreditorCategory;
        [DevExpress.Xpo.DisplayName("Filter by supplier category only")]
        [Persistent("FilterByCreditorCategory")]
        [VisibleInListView(false)]
        public bool FilterByCreditorCategory
        {
            get { return fFilterByCreditorCategory; }
            set { SetPropertyValue("FilterByCreditorCategory", ref fFilterByCreditorCategory, value); }
        }

        /// <summary>
        /// The last compulsory flag in the class. It has no Persistent attribute, so its column
        /// name comes from the property.
        /// </summary>
        bool fCompulsorySelectCreditorCategory;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Compulsory Select Supplier Category")]
        public bool CompulsorySelectCreditorCategory
        {
            get => fCompulsorySelectCreditorCategory;
            set => SetPropertyValue("CompulsorySelectCreditorCategory", ref fCompulsorySelectCreditorCategory, value);
        }
        /// <summary>
        /// This is a non-persistent text for notifications, shown in bold red through the label
        /// editor. It is hidden in both views by default and is never saved.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        public string Message { get; set; }
    }
}
