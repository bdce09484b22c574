/*
 * Edits one year of monthly stock values for a single stock account, filtered by project,
 * department and cost centre, as twelve month slots on an unsaved object. RefreshData loads the
 * matching MonthlyStockValue rows and copies each month's value into its slot, using zero where no
 * row exists. PopulateMonthlyStockValue then deletes those loaded rows and writes new ones from
 * the slots. It works on the collection that RefreshData creates, so RefreshData has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelriNo.Interfaces;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.Common;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using System.ComponentModel;

namespace PelriNo.BO.GL
{
    [NonPersistent]
    public class MSVDataItem : AccountMonthlyValue
    {

        /// <summary>
        /// Key of the GL account whose stock values are edited; StockAccount resolves it through
        /// the session on every read.
        /// </summary>
        private Guid _StockAccountId;
        private int _Year;
        private PelriNo.BO.CostCentre _CostCentre;
        private Department _Department;
        private Others.Project _Project;

        private XPCollection<MonthlyStockValue> _MonthlyStockValues;

        public MSVDataItem(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Defaults to the application's working year.
            Year = AppData.WorkingDate.Year;
        }

        [Browsable(false)]
        public Guid StockAccountId
        {
            get { return _StockAccountId; }
            set
            {
                SetPropertyValue("StockAccountId", ref _StockAccountId, value);

            }
        }

        public int Year
        {
            get { return _Year; }
            // Years outside 1900–9999 are silently ignored and the previous year stays in place.
            set
            {
                // test if valid year
                if (value > 1899 && value <= 9999)
                    SetPropertyValue("Year", ref _Year, value);
            }
        }

        public Others.Project Project
        {
            get { return _Project; }
            set { SetPropertyValue<Others.Project>("Project", ref _Project, value); }
        }

        [Browsable(false)]
        public PelriNo.BO.Department Department
        {
            get { return _Department; }
            set { SetPropertyValue<PelriNo.BO.Department>("Department", ref _Department, value); }
        }

        public PelriNo.BO.CostCentre CostCentre
        {
            get { return _CostCentre; }
            set { SetPropertyValue<PelriNo.BO.CostCentre>("CostCentre", ref _CostCentre, value); }
        }



        private GLAccount StockAccount
        {
            get { return Session.GetObjectByKey<GLAccount>(StockAccountId); }
        }

        public void RefreshData()
        {
            // Created once and then reused, so later refreshes only swap the criteria and reload.
            if (_MonthlyStockValues == null)
                _MonthlyStockValues = new XPCollection<MonthlyStockValue>(Session);

            _MonthlyStockValues.Criteria = GetCurrentCriteria();
            _MonthlyStockValues.Reload();

            for (byte month = 1; month <= 12; month++)
            {
                // Picks the first row for this account and month. Months with no row are shown as
                // zero instead of keeping a stale value.
                var msv = _MonthlyStockValues.Where(o => o.GLAccount == StockAccount && o.StockMonth == month).FirstOrDefault();

                if (msv != null)
                    SetMonthValue(month, msv.StockValue);
                else
                    SetMonthValue(month, 0);
            }
        }

        public void PopulateMonthlyStockValue()
        {
            if (StockAccount == null)
                return;
            
            // With DeleteObjectOnRemove set, each Remove below also deletes the stored row instead
            // of only detaching it from the collection.
            _MonthlyStockValues.DeleteObjectOnRemove = true; //delete all this records

            while (_MonthlyStockValues.Count > 0)
                _MonthlyStockValues.Remove(_MonthlyStockValues[0]);
            
            for (byte month = 1; month <= 12; month++)
            {
                decimal budgetValue = GetMonthValue(month);

                // Only positive month values are written back, so a month set to zero or below
                // ends up with no row at all.
                if (budgetValue > 0)
                {
                    var newMSV = CreateNewMSV(StockAccount, month, budgetValue);

                    _MonthlyStockValues.Add(newMSV);
                }
            }
        }

        private MonthlyStockValue CreateNewMSV(GLAccount account, byte month, decimal budgetValue)
        {
            // References are stored as raw ids. A missing department is stored as 0 rather than
            // null, because the stock value's Department column is a non-nullable int.
            var newMBV = new MonthlyStockValue(Session) { StockMonth = month, StockValue = budgetValue, StockYear = Year, CostCentre = CostCentre?.Id, Department = Department?.Id ?? 0, Project = Project?.Id, GLAccount = account };

            return newMBV;
        }

        private DevExpress.Data.Filtering.CriteriaOperator GetCurrentCriteria()
        {
            var projectCriteria = GetCriteria("Project", Project);
            // A missing department is matched as 0, the same value CreateNewMSV writes, rather
            // than as a null test.
            var departmentCriteria = GetCriteria("Department", (object)Department ?? 0);
            var costCentreCriteria = GetCriteria("CostCentre", CostCentre);
            var accountCriteria = GetCriteria("GLAccount", StockAccount);
            var yearCriteria = GetCriteria("StockYear", Year);

            var criteria = DevExpress.Data.Filtering.CriteriaOperator.And(projectCriteria, departmentCriteria, costCentreCriteria, accountCriteria, yearCriteria);

            return criteria;
        }

        /// <summary>
        /// A null value becomes an IS NULL test on the property, and anything else becomes an
        /// equality test.
        /// </summary>
        private static DevExpress.Data.Filtering.CriteriaOperator GetCriteria(string propertyName, object value)
        {
            if (value == null)
                return new DevExpress.Data.Filtering.NullOperator(propertyName);
            else
                return new DevExpress.Data.Filtering.BinaryOperator(propertyName, value);
        }
    }
}
