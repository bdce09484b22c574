/*
 * Provides an in-memory screen for viewing agent budgets by year, with optional project and
 * cost-centre filters. RefreshData builds one row per sales person and then fills each row's
 * monthly values from AgentBudget records that match GetCurrentCriteria. The project and
 * cost-centre choices come from drop-down lists built by SQL and cached on first read. In both
 * filters, -1 means records with no value set and -2 means no filter at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using PelriNo.Sys;
using PelriNo.BO.Base;
using PelriNo.Common;
using DevExpress.Persistent.Base;
using PelriNo.Sys.Attributes;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using PelriNo.BO.Others;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AR
{
    [NonPersistent]
    [SysaVelModule(PelriNo.Sys.ModuleValue.Receivables, PelriNo.Sys.ModuleValue.OffboardTaxCode)]
    [SysaVelFreeModule]
    [DisplayName("Agent Budget")]
    [Appearance("AgentBudget_HiddenAction", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, TargetItems = "PreviousObject;NextObject;UserViewVariants;")]
    [ImageName("BO_Opportunity")]
    public class AgentBudgetMaint : PersistentBase
    {
        private XPCollection<AgentBudget> _AgentBudget;
        private IEnumerable<DropDownValueItem> _AllProjects;
        private IEnumerable<DropDownValueItem> _AllCostCentres;
        /// <summary>
        /// Starts at -1, so a new screen shows only budgets with no project until the user picks
        /// something else.
        /// </summary>
        private int? _Project = -1;
        private int? _CostCentre = -1;
        private List<AgentBudgetDataItem> _ABDataItemCollection;

        public AgentBudgetMaint(Session session) : base(session)
        {
            Year = DateTime.Now.Year;
        }

        /// <summary>
        /// Starts at the current year; the editor limits it to 1900–2090.
        /// </summary>
        [ModelDefault("DisplayFormat", "####")]
        [ModelDefault("EditMask", "####")]
        [ValueRange(1900, 2090)]
        public int Year { get; set; }

        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.CoreAccounting)]
        [ImmediatePostData]
        [XafDisplayName("Project"), DevExpress.Persistent.Base.DataSourceProperty("AllProjects"), EditorAlias("DropDownPropertyEditor")]
        [VisibleInListView(false)]
        public int? Project
        {
            get
            {
                return _Project;
            }
            set
            {
                SetPropertyValue("Project", ref _Project, value);
            }
        }

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllProjects
        {
            get
            {
                // The list is built once per object and kept; projects added or deactivated later
                // do not appear until a new instance is made.
                if (_AllProjects == null)
                {
                    List<DropDownValueItem> l = new List<DropDownValueItem>();
                    // The first two rows are the fixed choices -1 (none) and -2 (all). These are
                    // followed by active projects that are not the parent of any other project, so
                    // only leaf projects can be picked.
                    ICollection<Others.ProjectFilterItem> CtrProjects = Session.GetObjectsFromQuery<PelriNo.BO.Others.ProjectFilterItem>("Select - 1 as Id, '-- NONE --' as ProjectCode, 'No Project' as Description union Select -2 as Id, '-- ALL --' as ProjectCode, 'All Projects' as Description union Select Id, ProjectCode, Description from Projects Where IsActive = 1 and id not in (select parentid from projects where parentid is not null)");
                    foreach (PelriNo.BO.Others.ProjectFilterItem p in CtrProjects)
                    {
                        l.Add(new DropDownValueItem(p.Id, p.ProjectCode));
                    }
                    _AllProjects = l;
                }
                return _AllProjects;
            }
        }

        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.FixedAssets)]
        [ImmediatePostData]
        [XafDisplayName("Cost Centre"), DevExpress.Persistent.Base.DataSourceProperty("AllCostCentres"), EditorAlias("DropDownPropertyEditor")]
        [VisibleInListView(false)]
        public int? CostCentre
        {
            get
            {
                return _CostCentre;
            }
            set
            {
                SetPropertyValue("CostCentre", ref _CostCentre, value);
            }
        }

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllCostCentres
        {
            get
            {
                if (_AllCostCentres == null)
                {
                    List<DropDownValueItem> l = new List<DropDownValueItem>();
                    // Same shape as the project list: -1 and -2 first, then active cost centres
                    // that are not a parent of another cost centre.
                    ICollection<CostCentreFilterItem> Ctr = Session.GetObjectsFromQuery<CostCentreFilterItem>("Select - 1 as Id, '-- NONE --' as CostCentreCode, 'No CostCentre' as Description union Select -2 as Id, '-- ALL --' as CostCentreCode, 'All Cost Centres' as Description union Select Id, CostCentreCode, Description from CostCentre Where IsActive = 1 and id not in (select parentid from CostCentre where parentid is not null)");
                    foreach (CostCentreFilterItem p in Ctr)
                    {
                        l.Add(new DropDownValueItem(p.Id, p.CostCentreCode));
                    }
                    _AllCostCentres = l;
                }
                return _AllCostCentres;
            }
        }

        public List<AgentBudgetDataItem> ABDataItemCollection { get { return _ABDataItemCollection; } }

        /// <summary>
        /// RefreshAgents must run first, since RefreshABValue loops over the row list that it
        /// creates.
        /// </summary>
        public void RefreshData()
        {
            RefreshAgents();
            RefreshABValue();
        }
        private void RefreshAgents()
        {
            // The list instance is reused, so any reference held by a view still sees the
            // refreshed rows.
            if (_ABDataItemCollection == null)
                _ABDataItemCollection = new List<AgentBudgetDataItem>();
            else
                _ABDataItemCollection.Clear();

            // One row per sales person, ordered by StaffCode, whether or not that person has any
            // budget.
            SalesPersons[] spObjs = Session.Query<SalesPersons>().OrderBy(o => o.StaffCode).ToArray<SalesPersons>();
            foreach (SalesPersons sp in spObjs)
            {
                AddAgent(sp);
            }
        }
        /// <summary>
        /// Calling this before any RefreshAgents call leaves the row list null, and the loop then
        /// throws a NullReferenceException.
        /// </summary>
        public void RefreshABValue()
        {
            if (_AgentBudget == null) _AgentBudget = new XPCollection<AgentBudget>(Session);
            // Replacing the criteria and reloading makes the collection hold only the budgets for
            // the current year and filter settings before the in-memory sums below.
            _AgentBudget.Criteria = GetCurrentCriteria()  ;
            _AgentBudget.Reload();
            foreach (AgentBudgetDataItem dataItem in _ABDataItemCollection)
            {
                for (int i = 1; i <= 12; i++)
                {
                    // Runs in memory over the loaded budgets. It adds up every BudgetValue for
                    // this agent and month; with no match FirstOrDefault gives 0. For example, two
                    // records of 100 and 50 for month 3 give 150.
                    decimal v = (from o in _AgentBudget where o.BudgetMonth == i && o.Agent == dataItem.Agent group o by o.Agent into g select g.Sum(o => o.BudgetValue)).FirstOrDefault();
                    // Only a positive total is written, so a month that sums to zero or less keeps
                    // whatever value the row already had.
                    if (v > 0) dataItem.SetValue((byte)i, v);
                }
            }

        }

        private void AddAgent(SalesPersons sp)
        {
            AgentBudgetDataItem dataItem = new AgentBudgetDataItem(sp);
            _ABDataItemCollection.Add(dataItem);
        }

        /// <summary>
        /// Combines the filters with AND. For example, Project 5 and CostCentre -1 give Project =
        /// 5, CostCentre is null and BudgetYear = Year. A Project of -2 drops the project
        /// condition. A null Project acts like -1, because it is not -2 and the cast passes null
        /// through.
        /// </summary>
        public CriteriaOperator GetCurrentCriteria()
        {
            List<CriteriaOperator> result = new List<CriteriaOperator>();
            
            if (Project != -2) result.Add(GetCriteria("Project", Project == -1 ? null : (int?)Project));
            if (CostCentre != -2) result.Add(GetCriteria("CostCentre", CostCentre == -1 ? null : (int?)CostCentre));
            result.Add(GetCriteria("BudgetYear", Year));

            return CriteriaOperator.And(result);
        }

        /// <summary>
        /// A null value becomes an is-null test, and any other value becomes an equality test on
        /// the named property.
        /// </summary>
        private static CriteriaOperator GetCriteria(string propertyName, object value)
        {
            if (value == null) return new NullOperator(propertyName);
            return new BinaryOperator(propertyName, value);
        }
    }
}
