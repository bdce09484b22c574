/*
 * Links a stock location and a project, each held as a raw id, to a balance-sheet GL account, and
 * separately stores per-location reorder quantities for a stock item. The link's location and
 * project pickers come from raw SQL that lists entries not used by any other link row, adds back
 * the row's own current value when one is set, and caches the result per instance. Non-persistent
 * code properties convert between codes and ids, and display properties turn ids back into codes
 * through scalar queries. Read-only helper lists offer filtered accounts, locations and leaf
 * projects through LINQ on the object's Session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Linq;
using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Attributes;
using PelriNo.BO.Others;
using PelriNo.Helper;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Maps to the SLPAccountLinks table. The import compound key names the two non-persistent code
    /// properties StockLocationCode and ProjectCode, whose setters resolve codes to ids.
    /// </summary>
    [DefaultClassOptions]
    [System.ComponentModel.DisplayName("Project & Stock Location Setup")]
    [DevExpress.Persistent.Base.NavigationItem("Stocks")]
    [PelriNo.Sys.SysaVelModuleV3(ModuleValue3.ProductionOrCollab)]
    [PelriNo.Sys.SysaVelStarterPackModule("")]
    [ImageName("BO_AAD")]
    [Persistent("SLPAccountLinks")]
    [ImportCompoundKey("StockLocationCode,ProjectCode")]
    public class SLPAccountLinks : XPBaseObject, INotifyMessage
    {
        public SLPAccountLinks(Session session) : base(session) { }

        public override void AfterConstruction() { base.AfterConstruction(); }

        #region Fields

        /// <summary>
        /// The location and project are held as raw nullable ids rather than object references, so
        /// there is no XPO association to StockLocations or Project.
        /// </summary>
        int fId;
        Guid? fStockLocation;
        int? fProject;
        GLAccount fSACAccount;

        #endregion Fields

        #region Properties&Collections

        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        /// <summary>
        /// Stored as the StockLocationId column, with choices drawn from AllLocations.
        /// ImmediatePostData posts each change to the object at once.
        /// </summary>
        [RuleRequiredField]
        [ImmediatePostData(true)]
        [DevExpress.Xpo.DisplayName("Stock Location #")]
        [DataSourceProperty(nameof(AllLocations))]
        [EditorAlias("DropDownPropertyEditor")]
        [Persistent("StockLocationId")]
        public Guid? StockLocation
        {
            get => fStockLocation;
            set => SetPropertyValue(nameof(StockLocation), ref fStockLocation, value);
        }

        [NonPersistent, VisibleInDetailView(false)]
        public string LocationCodes
        {
            // Runs on this instance's separate session field, not the object's Session. Returns
            // the matching LocationCode, or the literal 'Non-Location' when StockLocation is null
            // or matches no row.
            get { return (string)session.ExecuteScalar("IF EXISTS (Select LocationCode from StockLocations where Id = @stockLocation) BEGIN Select LocationCode from StockLocations where Id = @stockLocation END ELSE BEGIN Select 'Non-Location' END ", new[] { "@stockLocation" }, new object[] { StockLocation }); }
        }

        [RuleRequiredField]
        [ImmediatePostData(true)]
        [DevExpress.Xpo.DisplayName("Project #")]
        [DataSourceProperty(nameof(AllProjects))]
        [SysaVelModule1Member(ModuleValue.WorkOrder)]
        [EditorAlias("DropDownPropertyEditor")]
        [Persistent("ProjectId")]
        public int? Project {
            get => fProject;
            set => SetPropertyValue(nameof(Project), ref fProject, value);
        }

        [NonPersistent, VisibleInDetailView(false)]
        public string ProjectCodes
        {
            // Same pattern for projects: returns ProjectCode for the stored id, or 'Non-Project'
            // when Project is null or has no matching row.
            get { return (string)session.ExecuteScalar("IF EXISTS (Select ProjectCode from Projects where Id = @project) BEGIN Select ProjectCode from Projects where Id = @project END ELSE BEGIN Select 'Non-Project' END ", new[] { "@project" }, new object[] { Project }); }
        }

        [RuleRequiredField]
        [XafDisplayName("B/S Account")]
        [Persistent("SACAccountId")]
        public GLAccount SACAccount
        {
            get => fSACAccount;
            set => SetPropertyValue(nameof(SACAccount), ref fSACAccount, value);
        }

        [Browsable(false)]
        public IList<GLAccount> SACDataSource
        {
            get {
                var acc = new XPQuery<GLAccount>(this.Session).Where(a => a.IsActive == true && a.IsSubAccount == false && a.SACode == SAType.SAC).ToList();
                var defined = new XPQuery<StockAccountLink>(this.Session).Where(l => l.SACAccount != null).ToList();
                // Candidates are active, non-sub accounts whose SACode is SAC. Only those already
                // referenced by some StockAccountLink are kept, plus the currently assigned
                // account, so the current value stays selectable even if no link uses it.
                var all = acc.Where(a => defined.Select(o => o.SACAccount.Id).Contains(a.Id) || a == SACAccount).ToList();
                return all;
            }
        }

        [Browsable(false)]
        public IList<StockLocations> StockLocationDataSource
        {
            get
            {
                var acc = new XPQuery<StockLocations>(this.Session).Where(a => a.IsActive == true).ToList();
                var linked = new XPQuery<SLPAccountLinks>(this.Session).Where(l => l.StockLocation != null).Select(l => l.StockLocation).ToList();
                // Drops any location used by some SLPAccountLinks row unless it is this row's own.
                // Example: active A, B, C; links exist for A and B; this row holds B, so the
                // result is B and C.
                var all = acc.Where(a => linked.Contains(a.Id) ? a.Id == StockLocation : true).ToList();
                return all;
            }
        }

        [Browsable(false)]
        public IList<Project> ProjectDataSource
        {
            get
            {
                // Only active projects without children are candidates. The filter below then
                // excludes projects linked elsewhere but keeps the current one.
                var acc = new XPQuery<Project>(this.Session).Where(a => a.IsActive == true && a.Children.Count() == 0).ToList();
                var linked = new XPQuery<SLPAccountLinks>(this.Session).Where(l => l.Project != null).Select(l => l.Project).ToList();
                var all = acc.Where(a => linked.Contains(a.Id) ? a.Id == Project : true).ToList();
                return all;
            }
        }

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllLocations
        {
            get
            {
                // Computed on first read and cached in _AllLocations, so later changes to
                // StockLocation do not rebuild the list for this object.
                if (_AllLocations == null)
                {
                    List<DropDownValueItem> results = new List<DropDownValueItem>();
                    // A fresh Session is opened and disposed here just for the user-default lookup
                    // and the location queries.
                    using (Session uow = new Session())
                    {
                        // The current user's default settings decide, through MultiLocations,
                        // which of the two queries below supplies the list.
                        UserDefaultValues defaultUsers = UserDefaultValueHelper.GetUserDefaultValueSetting(uow, SecuritySystem.CurrentUser as ISecurityUserWithRoles);
                        // Builds a table variable with a synthetic 'NONE' row with a fixed Id plus
                        // every StockLocations row. It returns those not used by any link, adds
                        // the current location back when StockLocation has a value, and sorts by
                        // code. The @stockLocation parameter is passed even when its clause is
                        // left out.
                        ICollection<LocationFilterItem> Stocks = uow.GetObjectsFromQuery<LocationFilterItem>($@"Declare @results table (Id uniqueidentifier, LocationCode varchar(max), Description varchar(max)) Insert into @results Select 'B8FB9318-E6F0-40C4-9DF8-20F4A6AD4E91' as Id, 'NONE' as LocationCode, 'NO Location' as Description Insert into @results Select Id, LocationCode, Description from StockLocations Select * from @results where Id not in (Select StockLocationId from SLPAccountLinks) {(!StockLocation.HasValue ? "" : " or Id = @stockLocation ")} order by LocationCode ", new[] { "@stockLocation" }, new object[] { StockLocation });

                        // When the user has a MultiLocations default, this query fully replaces
                        // the one above. The 'NONE' row is lost there, but the current location
                        // stays visible through the same "or Id = @stockLocation" exception.
                        if (defaultUsers != null && defaultUsers.MultiLocations.Count() > 0)
                        {
                            // Generates one parameter name per user location; for example, two
                            // locations yield @loc0 and @loc1. The name and value arrays are built
                            // in the same order, with @stockLocation appended last to both, so
                            // they stay aligned.
                            string[] locationParams = defaultUsers.MultiLocations.Select((o, i) => "@loc" + i).ToArray();
                            Stocks = uow.GetObjectsFromQuery<LocationFilterItem>($@"Select Id, LocationCode, Description from StockLocations Where LocationCode in ({string.Join(",", locationParams)}) and Id not in (Select StockLocationId from SLPAccountLinks) {(!StockLocation.HasValue ? "" : " or Id = @stockLocation ")}", locationParams.Concat(new[] { "@stockLocation" }).ToArray(), defaultUsers.MultiLocations.Cast<object>().Concat(new object[] { StockLocation }).ToArray());
                        }
                        foreach (LocationFilterItem Stock in Stocks)
                        {
                            results.Add(new DropDownValueItem(Stock.Id, Stock.LocationCode));
                        }
                    }
                    _AllLocations = results;
                }
                return _AllLocations;
            }
        }

        private IEnumerable<DropDownValueItem> _AllLocations;

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllProjects
        {
            get
            {
                // Cached in _AllProjects after the first read, as with AllLocations, but queried
                // through the object's own Session.
                if (_AllProjects == null)
                {
                    List<DropDownValueItem> results = new List<DropDownValueItem>();
                    // Offers a synthetic 'NONE' row with Id -1, plus projects that are no
                    // project's parent. Projects already linked are removed, the current project
                    // is re-added when set, and the list is ordered by code.
                    ICollection<ProjectFilterItem> Projects = base.Session.GetObjectsFromQuery<ProjectFilterItem>($@"Declare @results table (Id int, ProjectCode varchar(max), Description varchar(max)) Insert into @results Select -1 as Id, 'NONE' as ProjectCode, 'No Project' as Description Insert into @results Select Id, ProjectCode, Description from Projects Where Id not in (select parentid from projects where parentid is not null) Select * from @results where Id not in (Select ProjectId from SLPAccountLinks) {(!Project.HasValue ? "" : "or Id = @project")} order by ProjectCode ", new[] { "@project" }, new object[] { Project });
                    // Inside this loop the name Project refers to the loop variable, not to the
                    // Project property.
                    foreach (ProjectFilterItem Project in Projects)
                    {
                        results.Add(new DropDownValueItem(Project.Id, Project.ProjectCode));
                    }
                    _AllProjects = results;
                }
                return _AllProjects;
            }
        }

        private IEnumerable<DropDownValueItem> _AllProjects;

        /// <summary>
        /// Separate session created with each instance and used only by the LocationCodes and
        /// ProjectCodes getters.
        /// </summary>
        private Session session = new Session();

        [NonPersistent, Browsable(false)]
        public string StockLocationCode
        {
            get
            {
                try
                {
                    // When no code has been assigned through the setter, the code is derived from
                    // the stored id. Otherwise the assigned text is returned as is, even if it
                    // matched no location.
                    if (string.IsNullOrEmpty(fStockLocationCode))
                    {
                        // Any exception here, such as SingleOrDefault finding more than one match,
                        // is swallowed and yields null.
                        var loc = Session.Query<StockLocations>().SingleOrDefault(o => o.Id == StockLocation);
                        if (loc != null)
                            return loc.LocationCode;
                        else return null;
                    }
                    else return fStockLocationCode;
                }
                catch { return null; }
            }
            set
            {
                // The text is kept before resolution so the getter echoes it. An empty value
                // leaves StockLocation untouched, while an unknown code, duplicate codes or any
                // query error set it to null.
                fStockLocationCode = value;
                try
                {
                    if (!string.IsNullOrEmpty(fStockLocationCode))
                    {
                        var loc = Session.Query<StockLocations>().SingleOrDefault(o => o.LocationCode == fStockLocationCode);
                        if (loc != null)
                        {
                            StockLocation = loc.Id;
                        }
                        else StockLocation = null;
                    }

                }
                catch { StockLocation = null; }
            }
        }
        [NonPersistent, Browsable(false)]
        public string ProjectCode
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fProjectCode))
                    {
                        var loc = Session.Query<Project>().SingleOrDefault(o => o.Id == Project);
                        if (loc != null)
                            return loc.ProjectCode;
                        else return null;
                    }
                    else return fProjectCode;
                }
                catch { return null; }
            }
            set
            {
                // Mirrors StockLocationCode: the text is stored and then resolved by ProjectCode
                // to Project. Project becomes null when no single match is found or the lookup
                // fails, and empty input changes nothing.
                fProjectCode = value;
                try
                {
                    if (!string.IsNullOrEmpty(fProjectCode))
                    {
                        var loc = Session.Query<Project>().SingleOrDefault(o => o.ProjectCode == fProjectCode);
                        if (loc != null)
                        {
                            Project = loc.Id;
                        }
                        else Project = null;
                    }

                }
                catch { Project = null; }
            }
        }

        /// <summary>
        /// These hold the last codes assigned through the setters; until one is assigned, the
        /// getters look up the stored ids instead.
        /// </summary>
        private string fStockLocationCode;
        private string fProjectCode;

        #endregion Properties&Collections

        #region NonPersistent

        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        /// <summary>
        /// Fixed read-only guidance, shown in red and hidden from list views.
        /// </summary>
        [NonPersistent]
        [Appearance("Notes", FontColor = "Red")]
        [VisibleInListView(false)]
        [XafDisplayName("Notes : ")]
        public string Notes
        {
            get
            {
                return @"1. Only ONE Project with ONE Location is allow to configure to avoid system conflict " + Environment.NewLine + "2. Main Project configuration is not available as Stock Value Maintenance figure is viewed by Sub Project only. ";
            }
        }
        #endregion
    }

    /// <summary>
    /// Reorder settings for one stock at one location. On Save, the rule rejects a second row with
    /// the same stock id and location, using the given message.
    /// </summary>
    [RuleCombinationOfPropertiesIsUnique("Stock.Id, StockLocation", TargetContextIDs = "Save", CustomMessageTemplate = "Stock Reorder Level of this Location already exist.")]
    public class StockReorderByLocation : XPBaseObject
    {
        public StockReorderByLocation(Session session) : base(session) { }

        [Key(true), Browsable(false)]
        public int Id { get; set; }

        [Persistent("StockId")]
        public Stocks Stock
        {
            get { return GetPropertyValue<Stocks>("Stock"); }
            set { SetPropertyValue<Stocks>("Stock", value); }
        }

        [Persistent("StockLocationId")]
        public StockLocations StockLocation
        {
            get { return GetPropertyValue<StockLocations>("StockLocation"); }
            set { SetPropertyValue<StockLocations>("StockLocation", value); }
        }

        /// <summary>
        /// All four quantities use the shared quantity editor, and no relation between min, max,
        /// reorder level and reorder quantity is enforced here.
        /// </summary>
        [EditorAlias("QtyPropertyEditor")]
        public decimal MinQty {
            get { return GetPropertyValue<decimal>("MinQty"); }
            set { SetPropertyValue<decimal>("MinQty", value); }
        }

        [EditorAlias("QtyPropertyEditor")]
        public decimal MaxQty
        {
            get { return GetPropertyValue<decimal>("MaxQty"); }
            set { SetPropertyValue<decimal>("MaxQty", value); }
        }

        [EditorAlias("QtyPropertyEditor")]
        public decimal ReorderLevel
        {
            get { return GetPropertyValue<decimal>("ReorderLevel"); }
            set { SetPropertyValue<decimal>("ReorderLevel", value); }
        }

        [EditorAlias("QtyPropertyEditor")]
        public decimal ReorderQty
        {
            get { return GetPropertyValue<decimal>("ReorderQty"); }
            set { SetPropertyValue<decimal>("ReorderQty", value); }
        }
    }
}
