/*
 * Backs an unsaved opening-balance maintenance screen. It turns the chart of accounts into a flat
 * list of OBDataItem tree rows and fills their amounts from FN_GetGLOpeningBalance, filtered by
 * the chosen project and cost centre. RefreshData must run before OBDataItemCollection or
 * DiffAmount is read: the first call builds the rows, and every call reloads the values. Amounts
 * are written only to leaf rows, and the OBDataItem setters roll them up to the parents. Several
 * standard record actions are hidden on this object's views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.Common;
using DevExpress.Data.Filtering;
using PelriNo.BO.Maint;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GL
{
    [NonPersistent, SysaVelFreeModule, SysaVelModule(ModuleValue.Gl), DisplayName("Opening Balance Maintenance"), ImageName("BO_OpeningBalance"),
     Appearance("OBMaint_HiddenActions", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, TargetItems = "New;" +
        "Delete;"+
        "Save,SaveAndClose,SaveAndNew;"+
        "PreviousObject;"+
        "NextObject;"+
        "UserViewVariants;"+
        "Cancel;"+
        "Refresh"),
     Appearance("OBMaint_Label",FontColor = "BLUE",  TargetItems = "Label")]
    public class OBMaint : PersistentBase
    {
        /// <summary>
        /// Filled on the first read of CutoffDate; null means not yet loaded.
        /// </summary>
        private DateTime? _cutoffDate;

        public OBMaint(Session session) : base(session)
        {
        }
        #region defines

        /// <summary>
        /// Built once per instance from the AccountStartYear and AccountStartMonth settings, on day
        /// 1 of that month; a missing or zero setting counts as unset, as in SystemData.GetCutoffDate.
        /// </summary>
        [Browsable(false)]
        public DateTime CutoffDate
        {
            get
            {
                if (_cutoffDate == null)
                    _cutoffDate = SystemData.GetCutoffDate(Session);

                return _cutoffDate.Value;
            }
        }

        /// <summary>
        /// -1 is the NONE entry and -2 the ALL entry of AllProjects, so the default -1 limits
        /// balances to those with no project.
        /// </summary>
        private int? _Project = -1;

        [RuleRequiredField(), ImmediatePostData(),
         VisibleInListView(false), XafDisplayName("Project"), SysaVelModule1Member(ModuleValue.Nj),
         DataSourceProperty("AllProjects"), EditorAlias("DropDownPropertyEditor")]
        public int? Project
        {
            get { return _Project; }
            set
            {
                if (!Equals(_Project, value))
                    SetPropertyValue("Project", ref _Project, value);
            }
        }

        private IEnumerable<DropDownValueItem> _AllProjects;

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllProjects
        {
            get
            {
                // Built once and cached. The list holds NONE (-1), ALL (-2) and every active
                // project that no other project names as its parent, so only projects without
                // sub-projects can be picked.
                if (_AllProjects == null)
                {
                    List<DropDownValueItem> projSrc = new List<DropDownValueItem>();
                    ICollection<ProjectFilterItem> pfis = Session.GetObjectsFromQuery<ProjectFilterItem>(
                        "Select - 1 as Id, '-- NONE --' as ProjectCode, 'No Project' as Description union " +
                        "Select -2 as Id, '-- ALL --' as ProjectCode, 'All Projects' as Description union " +
                        "Select Id, ProjectCode, Description from Projects Where IsActive = 1 and id not in (select parentid from projects where parentid is not null)");

                    foreach (ProjectFilterItem pfi in pfis)
                    {
                        projSrc.Add(new DropDownValueItem(pfi.Id, pfi.ProjectCode));
                    }
                    _AllProjects = projSrc;
                }

                return _AllProjects;
            }
        }

        /// <summary>
        /// Uses the same -1 (NONE) and -2 (ALL) convention as Project.
        /// </summary>
        private int? _CostCentre = -1;

        [RuleRequiredField(), ImmediatePostData(),
         VisibleInListView(false), XafDisplayName("Cost Centre"), SysaVelModule1Member(ModuleValue.Cc),
         DataSourceProperty("AllCostCentres"), EditorAlias("DropDownPropertyEditor")]
        public int? CostCentre
        {
            get { return _CostCentre; }
            set
            {
                if (_CostCentre != value)
                    SetPropertyValue("CostCentre", ref _CostCentre, value);
            }
        }

        private IEnumerable<DropDownValueItem> _AllCostCentres;

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllCostCentres
        {
            get
            {
                // Same shape as AllProjects, over active cost centres that no other cost centre
                // names as its parent.
                if (_AllCostCentres == null)
                {
                    List<DropDownValueItem> projSrc = new List<DropDownValueItem>();
                    ICollection<CostCentreFilterItem> pfis = Session.GetObjectsFromQuery<CostCentreFilterItem>(
                        "Select - 1 as Id, '-- NONE --' as CostCentreCode, 'No CostCentre' as Description union " +
                        "Select -2 as Id, '-- ALL --' as CostCentreCode, 'All Cost Centres' as Description union " +
                        "Select Id, CostCentreCode, Description from CostCentre Where IsActive = 1 and id not in (select parentid from CostCentre where parentid is not null)");

                    foreach (CostCentreFilterItem pfi in pfis)
                    {
                        projSrc.Add(new DropDownValueItem(pfi.Id, pfi.CostCentreCode));
                    }
                    _AllCostCentres = projSrc;
                }

                return _AllCostCentres;
            }
        }

        [Browsable(false)]
        public decimal DiffAmount
        {
            get
            {
                // Sums Debit minus Credit over root rows only, because each root already totals
                // its subtree; the foreign-currency columns are used. Example: roots at Debit 500
                // / Credit 0 and Debit 0 / Credit 450 give 50.
                return (_OBDataItemCollection.Where(o=>o.Parent == null).Sum(o=>o.Debit - o.Credit));
            }
        }

        /// <summary>
        /// Holds every row, parents ahead of their children, in the order AddAccount adds them;
        /// null until RefreshData first runs.
        /// </summary>
        private List<OBDataItem> _OBDataItemCollection;

        public List<OBDataItem> OBDataItemCollection
        {
            get { return _OBDataItemCollection; }
        }

        #endregion

        /// <summary>
        /// Rows are built only on the first call; later calls keep the same row objects and only
        /// reload the amounts.
        /// </summary>
        public void RefreshData()
        {
            if (_OBDataItemCollection == null) RefreshAccounts();
            RefreshOBValue();
        }

        /// <summary>
        /// Zeroes every row before a reload, because RefreshOBValue writes only accounts that have
        /// matching data. Without this, amounts from an earlier filter would stay on accounts that
        /// now have none.
        /// </summary>
        private void ResetList()
        {
            foreach (OBDataItem ob in _OBDataItemCollection)
            {
                ob.Debit = 0m;
                ob.DebitLocal = 0m;
                ob.Credit = 0m;
                ob.CreditLocal = 0m;
                ob.CurrencyCode = ob.CurrencyCode;
                ob.Rate = ob.Rate;
            }
        }

        private void RefreshAccounts()
        {
            if (_OBDataItemCollection == null)
                _OBDataItemCollection = new List<OBDataItem>();
            else
                _OBDataItemCollection.Clear();

            ChartOfAccountTree chartTree = new ChartOfAccountTree();
            chartTree.PopulateNodes(Session, false);

            // Day 1 of the configured fiscal start month. AddAccount compares it with CutoffDate
            // to decide whether the listed account types are locked.
            DateTime fiscalStart = new DateTime(SystemData.GetSystemData<int>(Session, "FiscalStartYear"),
                                                SystemData.GetSystemData<int>(Session, "FiscalStartMonth"), 1);

            // The walk starts from root nodes only; AddAccount recurses into their children.
            foreach (
                ChartOfAccountTreeDataItem item in
                    chartTree.AllNodes.Where(o => o.Parent == null).Select(o => o))
            {
                AddAccount(item, null, fiscalStart);
            }
        }

        public void RefreshOBValue()
        {
            ResetList();
            string sql =
                @"SELECT GLAccountId , CurrencyId,
       CurrencyRate,
       DebitForeign,
       CreditForeign,
       Debit,
       Credit,
       ProjectId,
       DepartmentId,
       CostCentreId FROM FN_GetGLOpeningBalance()";

            // When GetCurrentCriteria returns null, no Where clause is added and the query stays
            // unfiltered. Example: Project -1 with CostCentre 7 adds a condition for a null
            // ProjectId and a CostCentreId equal to 7.
            if(GetCurrentCriteria()!= null)                
                sql += " Where " + GetCurrentCriteria().LegacyToString();

            ICollection<OBData> objs = Session.GetObjectsFromQuery<OBData>(sql);
            foreach (OBDataItem account in _OBDataItemCollection)
            {
                // Parent rows are skipped because their amounts are sums kept by the setters; rows
                // without a GL account id come from account-type nodes.
                if(account.Children.Count > 0) continue;

                if (!account.GLAccountId.HasValue) continue;

                // Every matching row is summed, so several rows for one account add together, for
                // example different projects when the filter is ALL. The foreign columns go to
                // Debit and Credit, and the query's Debit and Credit go to DebitLocal and
                // CreditLocal.
                OBData[] obdata = objs.Where(o=>o.GLAccountId == account.GLAccountId.GetValueOrDefault()).ToArray();
                if (obdata.Length == 0) continue;

                account.Debit = obdata.Sum(o => o.DebitForeign);
                account.DebitLocal = obdata.Sum(o => o.Debit);

                account.Credit = obdata.Sum(o => o.CreditForeign);
                account.CreditLocal = obdata.Sum(o => o.Credit);
            }

            // DiffAmount is derived from the rows, so its change is announced separately.
            RaisePropertyChangedEvent("OBDataItemCollection");
            RaisePropertyChangedEvent("DiffAmount");
        }

        /// <summary>
        /// -2 (ALL) adds no condition, -1 (NONE) requires the column to be null, and any other
        /// value requires equality; the conditions are joined with AND.
        /// </summary>
        public CriteriaOperator GetCurrentCriteria()
        {
            List<CriteriaOperator> criteriaOperatorArray = new List<CriteriaOperator>();
            if(Project != -2) criteriaOperatorArray.Add(GetCriteria("ProjectId", Project == -1 ? null : Project));

            if(CostCentre != -2)
                criteriaOperatorArray.Add(GetCriteria("CostCentreId", this.CostCentre == -1 ? null : this.CostCentre));
            
            return CriteriaOperator.And(criteriaOperatorArray);
        }

        static CriteriaOperator GetCriteria(string propertyName, object value)
        {
            if (value == null)
                return new NullOperator(propertyName);
            else
                return new BinaryOperator(propertyName, value);
        }

        /// <summary>
        /// Each row starts editable, and each rule below can only switch AllowEdit off. The rules
        /// cover root rows, the listed account types when the cutoff equals the fiscal start, the
        /// listed SACode values, and any row with children. Example: a leaf with SACode NONE under
        /// a root stays editable.
        /// </summary>
        private void AddAccount(ChartOfAccountTreeDataItem coa, OBDataItem parent, DateTime fiscalStart)
        {
            
            var item = new OBDataItem(this, coa)
                           {
                               ChartSequence = coa.ChartSequence,
                               AllowEdit = true
                            };

            if (parent != null)
            {
                item.Parent = parent;
                parent.Children.Add(item);
            }
            else
            {
                item.AllowEdit = false;
            }


            // Applies only when the cutoff date falls exactly on the first day of the fiscal year.
            if (CutoffDate == fiscalStart && 
                (
                    coa.AccountTypeCode == AccType.INC.ToString() ||
                    coa.AccountTypeCode == AccType.INA.ToString() ||
                    coa.AccountTypeCode == AccType.COG.ToString() ||
                    coa.AccountTypeCode == AccType.OTI.ToString() ||
                    coa.AccountTypeCode == AccType.EXP.ToString() ||
                    coa.AccountTypeCode == AccType.TAX.ToString() ||
                    coa.AccountTypeCode == AccType.EOI.ToString() ||
                    coa.AccountTypeCode == AccType.EOE.ToString() ||
                    coa.AccountTypeCode == AccType.APP.ToString()
                ))
                item.AllowEdit = false;
                

            // The row is added before its children, which gives the list its parent-first order.
            _OBDataItemCollection.Add(item);

            // Account-type nodes count as NONE whatever SACode they carry, so this rule never
            // locks them.
            switch (coa.IsAccountType ? SAType.NONE : coa.SACode)
            {
                case SAType.OST:
                case SAType.CST:
                case SAType.SAC:
                case SAType.CCAC:
                case SAType.DAC:
                    item.AllowEdit = false;
                    break;
            }

            if (coa.Children.Count == 0) return;
            item.AllowEdit = false;

            // The children are copied into an array and visited in their existing order, with each
            // one cast to ChartOfAccountTreeDataItem.
            ITreeNode[] childrens = new ITreeNode[coa.Children.Count];
            coa.Children.CopyTo(childrens, 0);
            foreach (ChartOfAccountTreeDataItem child in childrens)
                AddAccount(child, item, fiscalStart);
        }

        /// <summary>
        /// Exposes RaisePropertyChangedEvent so that OBDataItem.RefreshData can notify views bound
        /// to this object.
        /// </summary>
        public void RefreshProperty(string property)
        {
            RaisePropertyChangedEvent(property);
        }
    }

    /// <summary>
    /// Row shape for the results of the opening-balance query in RefreshOBValue. DebitForeign and
    /// CreditForeign hold foreign-currency amounts, and Debit and Credit hold the local amounts.
    /// </summary>
    [NonPersistent]
    public class OBData : PersistentBase
    {
        protected OBData(Session session) : base(session)
        {
        }
        
        public Guid GLAccountId { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public decimal DebitForeign { get; set; }
        public decimal CreditForeign { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public int ProjectId { get; set; }
        [Browsable(false)]
        public int DepartmentId { get; set; }
        public int CostCentreId { get; set; }
    }
}
