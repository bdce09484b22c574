/*
 * Persistent budget amount for one GL account in one month of one year, optionally narrowed by
 * project, department and cost centre, stored in the MonthlyBudgets table. Unlike
 * MonthlyStockValue it holds object references for project, department and cost centre rather than
 * raw ids.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.Sys;
using System.ComponentModel;
using PelriNo.BO.Others;

namespace PelriNo.BO.GL
{
    [SysaVelModule(ModuleValue.BackOffice)]
    [Persistent("MonthlyBudgets")]
    [NavigationItem("GL")]
    [ImageName("BO_Budget")]
    public class MonthlyBudget : XPBaseObject
    {
        public MonthlyBudget(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        int fId;
        [Key(AutoGenerate = true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        GLAccount fGLAccount;
        /// <summary>
        /// Stored in the GLAccountId column as a reference to the account.
        /// </summary>
        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue<GLAccount>("GLAccount", ref fGLAccount, value); }
        }

        int fBudgetYear;
        public int BudgetYear
        {
            get { return fBudgetYear; }
            set { SetPropertyValue<int>("BudgetYear", ref fBudgetYear, value); }
        }

        int fBudgetMonth;
        /// <summary>
        /// Plain integer with no range check in this class; nothing here stops values outside 1–12.
        /// </summary>
        public int BudgetMonth
        {
            get { return fBudgetMonth; }
            set { SetPropertyValue<int>("BudgetMonth", ref fBudgetMonth, value); }
        }

        decimal fBudgetValue;
        public decimal BudgetValue
        {
            get { return fBudgetValue; }
            set { SetPropertyValue<decimal>("BudgetValue", ref fBudgetValue, value); }
        }

        Project fProject;
        [Persistent("ProjectId")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue<Project>("Project", ref fProject, value); }
        }

        Department fDepartment;
        /// <summary>
        /// Stored as DepartmentId and hidden from the UI; unlike the stock value row, it can be
        /// null.
        /// </summary>
        [Persistent("DepartmentId")]
        [Browsable(false)]
        public Department Department
        {
            get { return fDepartment; }
            set { SetPropertyValue<Department>("Department", ref fDepartment, value); }
        }

        CostCentre fCostCentre;
        [Persistent("CostCentreId")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue<CostCentre>("CostCentre", ref fCostCentre, value); }
        }
    }
}
