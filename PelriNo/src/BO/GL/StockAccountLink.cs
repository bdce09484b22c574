/*
 * Persists one link between three GL accounts (SACAccount, OSTAccount, CSTAccount) and gives an
 * editor for the MonthlyStockValue records of SACAccount. Year, project and cost centre selections
 * are non-persistent. GetCurrentCriteria turns them into a criteria, and RefreshData rebuilds a
 * fixed twelve-month grid and fills it from matching records. The three account data sources hide
 * accounts already used by other links, which keeps the unique indexes on the account columns from
 * being violated. The code properties let import resolve accounts by GLAccountCode instead of by
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.BO.Others;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Attributes;
using PelriNo.Attributes;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// The appearance rules disable the monthly grid and the save actions while Project or
    /// CostCentre is null or -2, so values are only edited against one concrete project and cost
    /// centre pair. They also lock SACAccount once the link has been saved.
    /// </summary>
    [ImageName("BO_MonthlyStockValue")]
    [NavigationItem("GL")]
    [DisplayName("Stock Value Maintenance")]
    [ImportCompoundKey("SACAccountCode,OSTAccountCode,CSTAccountCode")]
    [Persistent("StockAccountLinks")]
	[SysaVelStarterPackModule(StarterPackModules.None)]
	[SysaVelFreeModule()]
	[SysaVelModule(ModuleValue.ProfitNLoss)]
    [Appearance("StockAccountLink_DisableGLAccount", Enabled = false, TargetItems = "SACAccount", Criteria = "IsNew == false")]
    [Appearance("SAL_ModificationActions", AppearanceItemType = "Action", Enabled = false, Criteria = "Project = null Or Project = -2 Or CostCentre = null Or CostCentre = -2", TargetItems = "Save;SaveAndNew;SaveAndClose")]
    [Appearance("SAL_MSVCollection", Enabled = false, Criteria = "Project = -2 Or CostCentre = -2 Or Project = null Or CostCentre = null", TargetItems = "MonthlyStockValueCollection")]
	public class StockAccountLink : XPBaseObject, IUserDefineField
    {
        #region Constructors
        public StockAccountLink(Session session)
            : base(session)
        {
        }
        #endregion

        #region Persistent Properties
        private int fId;
        [Key(true)]
        [Browsable(false)]
        public int Id
        {
            get => fId;
            set => SetPropertyValue("Id", ref fId, value);
        }

        private GLAccount fSACAccount;
        /// <summary>
        /// The unique index lets each GL account be the SACAccount of at most one link;
        /// SACDataSource filters its list the same way.
        /// </summary>
        [Indexed(Unique = true, Name = "UQ_SACAccount")]
        [Persistent("SACAccountId")]
        [RuleRequiredField]
        [XafDisplayName("B/S Account")]
        public GLAccount SACAccount
        {
            get => fSACAccount;
            set => SetPropertyValue("SACAccount", ref fSACAccount, value);
        }

        private GLAccount fOSTAccount;
        [Indexed(Unique = true, Name = "UQ_OSTAccount")]
        [Persistent("OSTAccountId")]
        [RuleRequiredField]
        [XafDisplayName("Opening Stock")]
        public GLAccount OSTAccount
        {
            get => fOSTAccount;
            set => SetPropertyValue("OSTAccount", ref fOSTAccount, value);
        }

        private GLAccount fCSTAccount;
        [Indexed(Unique = true, Name = "UQ_CSTAccount")]
        [Persistent("CSTAccountId")]
        [RuleRequiredField]
        [XafDisplayName("Closing Stock")]
        public GLAccount CSTAccount
        {
            get => fCSTAccount;
            set => SetPropertyValue("CSTAccount", ref fCSTAccount, value);
        }

        /// <summary>
        /// Not stored, so every new instance starts at the year of AppData.WorkingDate.
        /// ImmediatePostData posts changes at once so the grid can be reloaded for the new year.
        /// </summary>
        private int fStockYear = AppData.WorkingDate.Year;
        [NonPersistent]
        [ImmediatePostData]
        [ModelDefault("DisplayFormat", "####")]
        [ModelDefault("EditMask", "####")]
        [VisibleInListView(false)]
        [ValueRange(2000, 2999)]
        public int StockYear
        {
            get => fStockYear;
            set => SetPropertyValue("StockYear", ref fStockYear, value);
        }
        #endregion

        #region Non-Persistent Properties
        private IEnumerable<DropDownValueItem> _AllProjects;
        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllProjects
        {
            get
            {
                // The list is built once per instance, so projects added or deactivated later only
                // show on a fresh object.
                if (_AllProjects == null)
                {
                    var values = new List<DropDownValueItem>();
                    // The union adds two sentinel rows, -1 for no project and -2 for all projects,
                    // ahead of active projects that are not the parent of any other project.
                    // GetCurrentCriteria reads those sentinels.
                    string query = "Select - 1 as Id, '-- NONE --' as ProjectCode, 'No Project' as Description union " +
                        "Select -2 as Id, '-- ALL --' as ProjectCode, 'All Projects' as Description union " +
                        "Select Id, ProjectCode, Description from Projects Where IsActive = 1 and id not in (select parentid from projects where parentid is not null)";
                    var projectItems = Session.GetObjectsFromQuery<BO.Others.ProjectFilterItem>(query);
                    foreach (var projectItem in projectItems)
                        values.Add(new DropDownValueItem(projectItem.Id, projectItem.ProjectCode));
                    _AllProjects = values;
                }
                return _AllProjects;
            }
        }

		/// <summary>
		/// The default -1 selects records whose Project is null.
		/// </summary>
		private int? _Project = -1;
        [NonPersistent]
        [XafDisplayName("Project")]
		[ImmediatePostData]
        [VisibleInListView(false)]
        [RuleRequiredField]
        [EditorAlias(EditorAliases.DropDownPropertyEditor)]
        [DataSourceProperty("AllProjects")]
		[SysaVelModule1Member(ModuleValue.Project)]
        public int? Project
        {
            get => _Project;
            set => SetPropertyValue(nameof(Project), ref _Project, value);
        }

        private IEnumerable<DropDownValueItem> _AllCostCentres;
        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllCostCentres
        {
            get
            {
                if (_AllCostCentres == null)
                {
                    var values = new List<DropDownValueItem>();
                    // Same shape as the project query: -1 for none, -2 for all, then active cost
                    // centres that have no children.
                    string query = "Select - 1 as Id, '-- NONE --' as CostCentreCode, 'No CostCentre' as Description union " +
                    "Select -2 as Id, '-- ALL --' as CostCentreCode, 'All Cost Centres' as Description union " +
                    "Select Id, CostCentreCode, Description from CostCentre Where IsActive = 1 and id not in (select parentid from CostCentre where parentid is not null)";
                    var CostCentreItems = Session.GetObjectsFromQuery<CostCentreFilterItem>(query);
                    foreach (var CostCentreItem in CostCentreItems)
                        values.Add(new DropDownValueItem(CostCentreItem.Id, CostCentreItem.CostCentreCode));
                    _AllCostCentres = values;
                }
                return _AllCostCentres;
            }
        }

		/// <summary>
		/// The default -1 selects records whose CostCentre is null.
		/// </summary>
		private int? _CostCentre = -1;
        [NonPersistent]
        [XafDisplayName("Cost Centre")]
		[ImmediatePostData]
        [VisibleInListView(false)]
        [RuleRequiredField]
        [EditorAlias(EditorAliases.DropDownPropertyEditor)]
        [DataSourceProperty("AllCostCentres")]
		[SysaVelModule1Member(ModuleValue.CostCentre)]
        public int? CostCentre
        {
            get => _CostCentre;
            set => SetPropertyValue(nameof(CostCentre), ref _CostCentre, value);
        }

        IList<MonthlyStockValueDataItem> _MonthlyStockValueCollection;
        public IList<MonthlyStockValueDataItem> MonthlyStockValueCollection
        {
            get
            {
                // Built on first access with twelve zeroed months, without reading the database;
                // RefreshData does the loading.
                if (_MonthlyStockValueCollection == null)
                    CreateMSVObjectList();
                return _MonthlyStockValueCollection;
            }
        }
        #endregion

        #region Methods
        public void RefreshData(IObjectSpace os)
        {
            // The grid is reset before loading because LoadValues leaves items untouched when
            // nothing matches. Without the reset, values from the previous filter would stay on
            // screen.
            CreateMSVObjectList();
            LoadValues(os);
            // Raised by hand because the list instance stays the same, so the bound editor would
            // otherwise not redraw.
            RaisePropertyChangedEvent(nameof(MonthlyStockValueCollection));
        }
        public void CreateMSVObjectList()
        {
            // The existing list is cleared rather than replaced, so anything already holding the
            // reference sees the new rows.
            if (_MonthlyStockValueCollection == null)
                _MonthlyStockValueCollection = new List<MonthlyStockValueDataItem>();
            else
                _MonthlyStockValueCollection.Clear();
            // There is always exactly one row per month, 1 to 12. PersistentId 0 marks a month
            // with no stored record.
            for (int i = 1; i <= 12; i++)
                _MonthlyStockValueCollection.Add(new MonthlyStockValueDataItem(this)
                {
                    PersistentId = 0,
                    StockMonth = (byte)i,
                    StockValue = 0
                });
        }

        /// <summary>
        /// Example: Project -1, CostCentre 5 and StockYear Y give Project is null AND CostCentre =
        /// 5 AND StockYear = Y. Project -2 adds no Project condition at all. A null Project passes
        /// both tests and is treated like -1.
        /// </summary>
        public CriteriaOperator GetCurrentCriteria()
        {
            var filters = new List<CriteriaOperator>();
            if (Project != -2)
                filters.Add(GetCriteria(nameof(Project), Project == -1 ? null : Project));
            if (CostCentre != -2)
                filters.Add(GetCriteria(nameof(CostCentre), CostCentre == -1 ? null : CostCentre));
            filters.Add(GetCriteria(nameof(StockYear), StockYear));

            return CriteriaOperator.And(filters);
        }

        static CriteriaOperator GetCriteria(string propertyName, object value)
        {
            // A null value becomes an IsNull test instead of an equality with null.
            return value == null ? new NullOperator(propertyName) : new BinaryOperator(propertyName, value);
        }

        private void LoadValues(IObjectSpace os)
        {
            // SACAccount is fetched into os so the criteria refers to an object from the space
            // being queried.
            var filteredColl = os.GetObjects<MonthlyStockValue>(CriteriaOperator.And(GetCurrentCriteria(),
                new BinaryOperator("GLAccount", os.GetObject<GLAccount>(SACAccount))));
            // When nothing matches, the loop is skipped and every month keeps its current values.
            if (filteredColl != null && filteredColl.Count > 0)
                foreach (var item in MonthlyStockValueCollection)
                {
                    // The first matching record gives the Id that is kept in PersistentId.
                    var filteredItem = filteredColl
                        .Where(o => o.StockMonth == item.StockMonth).Select(o => o).FirstOrDefault();
                    if (filteredItem == null)
                    {
                        item.PersistentId = 0;
                        item.StockValue = 0;
                    }
                    else
                    {
                        item.PersistentId = filteredItem.Id;
                        // All records for the month are summed. For example, with Project -2 and
                        // two month-3 records of 100 and 50, the grid shows 150, and PersistentId
                        // holds the first record's Id only.
                        item.StockValue = filteredColl.Where(o => o.StockMonth == item.StockMonth)
                        .GroupBy(o => o.StockMonth)
                        .Select(g => g.Sum(o => o.StockValue))
                        .FirstOrDefault();
                    }

                }
        }
        [Browsable(false)]
        [NonPersistent]
        public bool IsNew => Session.IsNewObject(this);
        protected override void OnDeleting()
        {
            base.OnDeleting();

            // Takes every MonthlyStockValue of SACAccount across all years, projects and cost
            // centres, not just the current filter.
            var stockValueCollection = new XPCollection<MonthlyStockValue>(Session,
                new BinaryOperator("GLAccount", Session.GetObjectByKey<GLAccount>(SACAccount.Id)));
            // The check is on the net total. Records of +100 and -100 sum to 0, so deletion goes
            // ahead and both are removed.
            if (stockValueCollection.Count > 0 && stockValueCollection.Sum(o => o.StockValue) != 0)
                throw new DevExpress.ExpressApp.UserFriendlyException("Stock value exists. Deletion failed to proceed.");

            // Runs inside the same session, so the stock values are deleted together with the link
            // when it is committed.
            Session.Delete(stockValueCollection);
        }
        #endregion

        #region Non-Persistent Data Sources
        [Browsable(false)]
        public IList<GLAccount> SACDataSource
        {
            get
            {
                // Candidates are active, non-sub accounts whose SACode is SAC. The query runs
                // again on every read.
                var collection = Session.Query<GLAccount>().Where(a => a.IsActive && !a.IsSubAccount && a.SACode == SAType.SAC).ToList();
                var linked = Session.Query<StockAccountLink>().Where(l => l.SACAccount != null).Select(l => l.SACAccount.Id).ToList();
                // Accounts used by any link are dropped, except the one this link already holds.
                // That way the current selection stays visible in the dropdown.
                var filteredCollection = collection.Where(a => !linked.Contains(a.Id) || a == SACAccount).ToList();

                return filteredCollection;
            }
        }
        [Browsable(false)]
        public IList<GLAccount> OSTDataSource
        {
            get
            {
                // Same rule as SACDataSource, applied to OST accounts and the OSTAccount column.
                var collection = Session.Query<GLAccount>().Where(a => a.IsActive && !a.IsSubAccount && a.SACode == SAType.OST).ToList();
                var linked = Session.Query<StockAccountLink>().Where(l => l.OSTAccount != null).Select(l => l.OSTAccount.Id).ToList();
                var filteredCollection = collection.Where(a => !linked.Contains(a.Id) || a == OSTAccount).ToList();

                return filteredCollection;
            }
        }
        [Browsable(false)]
        public IList<GLAccount> CSTDataSource
        {
            get
            {
                // Same rule as SACDataSource, applied to CST accounts and the CSTAccount column.
                var collection = Session.Query<GLAccount>().Where(a => a.IsActive && !a.IsSubAccount && a.SACode == SAType.CST).ToList();
                var linked = Session.Query<StockAccountLink>().Where(l => l.CSTAccount != null).Select(l => l.CSTAccount.Id).ToList();
                var filteredCollection = collection.Where(a => !linked.Contains(a.Id) || a == CSTAccount).ToList();

                return filteredCollection;
            }
        }
        #endregion

        #region Import
        /// <summary>
        /// Raw codes set by import. Once set, they take precedence over the linked account in the
        /// getters.
        /// </summary>
        private string fSACAccountCode, fOSTAccountCode, fCSTAccountCode;

        public TableType[] TableTypes()
            => new TableType[] { TableType.StockAccountLinks, };

        [Browsable(false)]
        [NonPersistent]
        public string SACAccountCode
        {
            get
            {
                // When no code was set, the code is read from SACAccount. A null SACAccount, or
                // more than one account with that code, ends in the catch and gives null.
                try
                {
                    if (string.IsNullOrEmpty(fSACAccountCode))
                    {
                        var glAccount = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == this.SACAccount.GLAccountCode);
                        return glAccount is null ? null : glAccount.GLAccountCode;
                    }
                    else
                        return fSACAccountCode;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // The raw code is stored first, so the getter returns it even when no account is
                // found.
                fSACAccountCode = value;
                try
                {
                    // An empty code leaves SACAccount unchanged. A code that matches no account,
                    // or more than one, clears SACAccount.
                    if (!string.IsNullOrEmpty(fSACAccountCode))
                    {
                        var glAccount = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == fSACAccountCode);
                        if (glAccount != null)
                        {
                            this.SACAccount = glAccount;
                        }
                        else
                            this.SACAccount = null;
                    }
                }
                catch
                {
                    this.SACAccount = null;
                }
            }
        }
        [Browsable(false)]
        [NonPersistent]
        public string OSTAccountCode
        {
            // Works like SACAccountCode: a set code wins, otherwise the code comes from
            // OSTAccount, and null is returned when OSTAccount is null or the lookup fails.
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fOSTAccountCode))
                    {
                        var glAccount = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == this.OSTAccount.GLAccountCode);
                        return glAccount is null ? null : glAccount.GLAccountCode;
                    }
                    else
                        return fOSTAccountCode;
                }
                catch
                {
                    return null;
                }
            }
            // An empty value leaves OSTAccount as it is; an unknown or ambiguous code sets it to
            // null.
            set
            {
                fOSTAccountCode = value;
                try
                {
                    if (!string.IsNullOrEmpty(fOSTAccountCode))
                    {
                        var glAccount = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == fOSTAccountCode);
                        if (glAccount != null)
                        {
                            this.OSTAccount = glAccount;
                        }
                        else
                            this.OSTAccount = null;
                    }
                }
                catch
                {
                    this.OSTAccount = null;
                }
            }
        }

        [Browsable(false)]
        [NonPersistent]
        public string CSTAccountCode
        {
            // Works like SACAccountCode for CSTAccount, giving null when CSTAccount is null or the
            // lookup fails.
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fCSTAccountCode))
                    {
                        var glAccount = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == this.CSTAccount.GLAccountCode);
                        return glAccount is null ? null : glAccount.GLAccountCode;
                    }
                    else
                        return fCSTAccountCode;
                }
                catch
                {
                    return null;
                }
            }
            // An empty value leaves CSTAccount as it is; an unknown or ambiguous code sets it to
            // null.
            set
            {
                fCSTAccountCode = value;
                try
                {
                    if (!string.IsNullOrEmpty(fCSTAccountCode))
                    {
                        var glAccount = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == fCSTAccountCode);
                        if (glAccount != null)
                        {
                            this.CSTAccount = glAccount;
                        }
                        else
                            this.CSTAccount = null;
                    }
                }
                catch
                {
                    this.CSTAccount = null;
                }
            }
        }
        #endregion
    }
}
