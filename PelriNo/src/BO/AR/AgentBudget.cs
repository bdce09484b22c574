/*
 * Stores a budget amount for a sales agent in a given year and month, optionally tied to a
 * project, department, cost centre and debtor, as an XPO persistent object. Every setter goes
 * through SetPropertyValue so XPO records the change and raises change notification. Reference
 * properties are saved as foreign-key columns named by their Persistent attributes.
 * AgentBudgetLite mirrors these values without persistence and adds a NewBudgetValue beside the
 * existing BudgetValue.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.XtraReports.UI;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;
namespace PelriNo.BO.AR{
    /// <summary>
    /// Places the class under the AR navigation group, grants sales permissions, and limits
    /// managers to navigating and reading.
    /// </summary>
    [SysaVelFreeModule, SysaVelModule(SysaVelFuncModule.AccountsReceivable,SysaVelFuncModule.SalesMarketing)]
    [NavigationItem("AR"), DisplayName("Agent Budget"), ImageName("BO_Opportunity")]
    [SalesPermissions,ManagerPermissions("Navigate;Read")]
    public class AgentBudget : XPBaseObject{
        /// <summary>
        /// Backing fields written only through SetPropertyValue in the matching property setters.
        /// </summary>
        int fId;
        SalesPersons fAgent;
        int fBudgetYear;
        int fBudgetMonth;
        decimal fBudgetValue;
        PelriNo.BO.Others.Project fProject;
        Department fDepartment;
        CostCentre fCostCentreId;
        Debtors fDebtorId;

        public AgentBudget(Session session)
            : base(session) {}

        /// <summary>
        /// XPO calls this only for newly created objects, not ones loaded from the database, so any
        /// defaults would be set here.
        /// </summary>
        public override void AfterConstruction(){
            base.AfterConstruction();
        }

        /// <summary>
        /// Key(true) makes XPO generate the Id value when the object is first saved.
        /// </summary>
        [Key(true)]
        public int Id {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// Saved in the AgentId column; the association name pairs this reference with the other
        /// side of the SalesPersons relationship.
        /// </summary>
        [Association("AgentBudgetReferencesSalesPersons"), Persistent("AgentId")]
        public SalesPersons Agent {
            get { return fAgent; }
            set { SetPropertyValue("Agent", ref fAgent, value); }
        }

        public int BudgetYear {
            get { return fBudgetYear; }
            set { SetPropertyValue("BudgetYear", ref fBudgetYear, value); }
        }

        public int BudgetMonth {
            get { return fBudgetMonth; }
            set { SetPropertyValue("BudgetMonth", ref fBudgetMonth, value); }
        }

        public decimal BudgetValue 
        {
            get { return fBudgetValue; }
            set { SetPropertyValue("BudgetValue", ref fBudgetValue, value); }
        }
        /// <summary>
        /// DataSourceCriteria limits the lookup list to active projects; it does not check the
        /// value assigned in code.
        /// </summary>
        [Persistent("ProjectId"), DataSourceCriteria("IsActive = True")]
        public PelriNo.BO.Others.Project Project
        {
            get { return fProject; }
            set { SetPropertyValue("Project", ref fProject, value); }
        }
        /// <summary>
        /// Hidden from the UI by Browsable(false) but still saved in the DepartmentId column.
        /// </summary>
        [Persistent("DepartmentId"), Browsable(false)]
        public Department Department
        {
            get { return fDepartment; }
            set { SetPropertyValue("Department", ref fDepartment, value); }
        }
        [Persistent("CostCentreId"), DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentreId; }
            // The name passed must be the property name CostCentre, not the field name, or change
            // notification reports the wrong member.
            set { SetPropertyValue("CostCentre", ref fCostCentreId, value); }
        }
        [Persistent("DebtorId")]
        public Debtors Debtor
        {
            get { return fDebtorId; }
            set { SetPropertyValue("Debtor", ref fDebtorId, value); }
        }
    }
    /// <summary>
    /// Never saved and holds no session; its references are plain values assigned by whoever builds
    /// it.
    /// </summary>
    [NonPersistent]
    public class AgentBudgetLite 
    {
        public SalesPersons Agent { get; set; }
        public int BudgetYear { get; set; }
        public int BudgetMonth { get; set; }
        public decimal BudgetValue { get; set; }
        public decimal NewBudgetValue { get; set; }

        public PelriNo.BO.Others.Project Project { get; set; }
        public Department Department { get; set; }
        public CostCentre CostCentre { get; set; }
        public Debtors Debtor { get; set; }
    }
}
