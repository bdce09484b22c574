/*
 * Drives the budget maintenance screen. The user picks a project, a cost centre and a year, and
 * the object turns the chart of accounts into a flat list of BudgetDataItem rows whose monthly
 * values are summed from stored MonthlyBudget records. RefreshData rebuilds the rows by walking
 * the account tree from its roots and then calls RefreshBudgetValues. That method reloads the
 * MonthlyBudget collection under the criteria from GetCurrentCriteria and writes twelve totals per
 * row. RefreshBudgetValues reads the row list, so RefreshData must run at least once before it.
 * The filter drop-downs come from SQL queries that add two sentinel entries: -1 for none and -2
 * for all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Attributes;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Common;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GL
{
    [SysaVelModule(ModuleValue.Finance)]
    [Appearance("MonthlyBudeget_HiddenAction", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide,
        TargetItems = "New;Delete;Save;SaveAndClose;SaveAndNew;PreviousObject;NextObject;UserViewVariants;Cancel")]
    [DisplayName("Budget Maintenance")]
    [ImageName("BO_Budget")]
    [NonPersistent]
    public class BudgetMaint : PersistentBase
    {
        #region Fields
        /// <summary>
        /// Created on the first refresh and reused afterwards, with its criteria replaced on every
        /// refresh.
        /// </summary>
        XPCollection<MonthlyBudget> _MonthlyBudgets;
        IEnumerable<DropDownValueItem> _AllProjects;
        IEnumerable<DropDownValueItem> _AllCostCentres;
        private int fYear;
        private List<BudgetDataItem> _BudgetItems;
        #endregion

        #region Properties
        /// <summary>
        /// -1 selects budgets with no project, -2 selects budgets for any project, and any other
        /// value matches a project Id, as applied in GetCurrentCriteria.
        /// </summary>
        private int? _Project = -1;
        [RuleRequiredField, ImmediatePostData, VisibleInListView(false)]
        [XafDisplayName("Project"), SysaVelModule1Member(ModuleValue.ProjectAccounting), NonPersistent]
        [DataSourceProperty("AllProjects"), EditorAlias("DropDownPropertyEditor")]
        public int? Project
        {
            get => _Project;
            set => SetPropertyValue(nameof(Project), ref _Project, value);
        }

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllProjects
        {
            get
            {
                // The query runs once per BudgetMaint instance, and later reads return the cached
                // list. It unions the -1 and -2 sentinel rows with active projects that are not
                // the parent of any other project, so only leaf projects can be chosen.
                if (_AllProjects == null)
                {
                    var l = new List<DropDownValueItem>();
                    var s = Session.GetObjectsFromQuery<ProjectFilterItem>("Select - 1 as Id, '-- NONE --' as ProjectCode, 'No Project' as Description union " +
                        "Select -2 as Id, '-- ALL --' as ProjectCode, 'All Projects' as Description union " +
                        "Select Id, ProjectCode, Description from Projects Where IsActive = 1 and id not in (select parentid from projects where parentid is not null)");
                    foreach (var pr in s)
                    {
                        l.Add(new DropDownValueItem(pr.Id, pr.ProjectCode));
                    }
                    _AllProjects = l;
                }
                return _AllProjects;
            }
        }

        private int? _CostCentre = -1;
        [RuleRequiredField, ImmediatePostData, VisibleInListView(false)]
        [XafDisplayName("Cost Centre"), SysaVelModule1Member(ModuleValue.CostCentre), NonPersistent]
        [DataSourceProperty("AllCostCentres"), EditorAlias("DropDownPropertyEditor")]
        public int? CostCentre
        {
            get => _CostCentre;
            set => SetPropertyValue(nameof(CostCentre), ref _CostCentre, value);
        }

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllCostCentres
        {
            get
            {
                // Uses the same caching and sentinel scheme as AllProjects, applied to active leaf
                // cost centres.
                if (_AllCostCentres == null)
                {
                    var l = new List<DropDownValueItem>();
                    var s = Session.GetObjectsFromQuery<CostCentreFilterItem>("Select - 1 as Id, '-- NONE --' as CostCentreCode, 'No CostCentre' as Description union " +
                        "Select -2 as Id, '-- ALL --' as CostCentreCode, 'All Cost Centres' as Description union " +
                        "Select Id, CostCentreCode, Description from CostCentre Where IsActive = 1 and id not in (select parentid from CostCentre where parentid is not null)");
                    foreach (var cc in s)
                    {
                        l.Add(new DropDownValueItem(cc.Id, cc.CostCentreCode));
                    }
                    _AllCostCentres = l;
                }
                return _AllCostCentres;
            }
        }

        /// <summary>
        /// Gets or sets the budget year.
        /// </summary>
        /// <value>The year.</value>
        [ModelDefault("DisplayFormat", "####")]
        [ModelDefault("EditMask", "####")]
        [ValueRange(1900, 2090)]
        public int Year
        {
            get { return fYear; }
            set
            {
                // Values of 1899 or below are ignored, and the previous year stays in place.
                if (value > 1899)
                {
                    fYear = value;
                }
            }
        }

        /// <summary>
        /// Null until RefreshData has run, so reading it earlier yields null.
        /// </summary>
        public List<BudgetDataItem> BudgetDataItems => _BudgetItems;
        #endregion

        #region Constructor
        public BudgetMaint(Session session)
            : base(session)
        {
            Year = DateTime.Now.Year;
        }
        #endregion

        #region Methods & Functions
        public void RefreshData()
        {
            // The existing list is cleared rather than replaced, so the property keeps returning
            // the same instance across refreshes.
            if (_BudgetItems == null) _BudgetItems = new List<BudgetDataItem>();
            else _BudgetItems.Clear();

            var coaTree = new ChartOfAccountTree();
            coaTree.PopulateNodes(Session, true);
            // Only root nodes start the walk, and AddAccount recurses into the children, so rows
            // are added in parent-before-child order.
            foreach (var coaChild in coaTree.AllNodes.Where(o => o.Parent == null))
            {
                AddAccount(coaChild, null);
            }

            RefreshBudgetValues();
        }

        private void AddAccount(ChartOfAccountTreeDataItem coa, BudgetDataItem parent)
        {
            // A row stays editable only if it has a parent node and no children; roots and any
            // node with children end up read-only.
            var v = new BudgetDataItem(this, coa) { AllowEdit = true };
            if (coa.Parent == null) v.AllowEdit = false;
            v.ChartSequence = coa.ChartSequence;
            if (parent != null)
            {
                v.Parent = parent;
                parent.Children.Add(v);
            }
            _BudgetItems.Add(v);
            SAType spType;
            if (coa.IsAccountType) spType = SAType.NONE;
            else spType = coa.SACode;
            if (coa.Children.Count > 0)
            {
                v.AllowEdit = false;
                foreach (ChartOfAccountTreeDataItem child in coa.Children)
                    AddAccount(child, v);
            }
        }

        public void RefreshBudgetValues()
        {
            if (_MonthlyBudgets == null) _MonthlyBudgets = new XPCollection<MonthlyBudget>(Session);
            _MonthlyBudgets.Criteria = GetCurrentCriteria();
            _MonthlyBudgets.Reload();

            foreach (var dataItem in BudgetDataItems)
            {
                for (byte i = 1; i <= 12; i++)
                {
                    // Records for this month and the row's GL account are summed, and
                    // FirstOrDefault yields 0 when none match. For example, two March records of
                    // 100 and 50 for the account give 150.
                    decimal r = _MonthlyBudgets.Where(o => o.BudgetMonth == i && o.GLAccount == dataItem.GLAccount).
                        GroupBy(o => o.GLAccount).Select(g => g.Sum(o => o.BudgetValue)).FirstOrDefault();
                    // Every month's total is written, including zero and negative totals.
                    dataItem.SetMonthValue(i, r);
                }
            }
            // Notifies listeners that the row list's values have changed after all rows are
            // updated.
            RaisePropertyChangedEvent(nameof(BudgetDataItems));
        }

        public CriteriaOperator GetCurrentCriteria()
        {
            List<CriteriaOperator> l = new List<CriteriaOperator>();
            // A null selection reaches GetCriteria as null and so filters like -1. Example:
            // Project 7 and CostCentre -2 give Project = 7 And BudgetYear = Year, with no cost
            // centre condition at all.
            if (Project != -2) l.Add(GetCriteria("Project", Project == -1 ? null : Project));
            if (CostCentre != -2) l.Add(GetCriteria("CostCentre", CostCentre == -1 ? null : CostCentre));
            l.Add(GetCriteria("BudgetYear", Year));
            return CriteriaOperator.And(l);
        }

        private static CriteriaOperator GetCriteria(string propertyName, object value)
        {
            // Null becomes an IS NULL test on the property, and any other value becomes an
            // equality test.
            if (value == null) return new NullOperator(propertyName);
            else return new BinaryOperator(propertyName, value);
        }
        #endregion
    }
}
