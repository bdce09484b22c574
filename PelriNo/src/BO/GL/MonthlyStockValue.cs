/*
 * Persistent stock value for one GL account, year and month, with project, department and cost
 * centre kept as raw integer ids rather than references. For import, rows are matched by the
 * compound key of account code, year, month, project code and cost centre code. The three unsaved
 * code properties let imported codes be translated into a reference or id on set, and back into a
 * code on get. Lookup failures, including a code matched by more than one record, are swallowed
 * and give null.
 */
using System.Linq;
using DevExpress.Xpo;
using PelriNo;
using DevExpress.Persistent.Base;
using PelriNo.Attributes;
using PelriNo.Sys;
using System.ComponentModel;

namespace PelriNo.BO.GL
{
    [ImportCompoundKey("GLAccountCode,StockYear,StockMonth,ProjectCode,CostCentreCode")]
    [SysaVelModule(ModuleValue.BackOffice)]
    [ImageName("BO_MonthlyStockValue")]
    [SysaVelFreeModule]
    public class MonthlyStockValue : XPBaseObject
    {
        public MonthlyStockValue(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        int fId;
        [Key(true)]
        [Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        GLAccount fGLAccount;
        [Persistent("GLAccountId")]
        [VisibleInListView(false)]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue<GLAccount>("GLAccount", ref fGLAccount, value); }
        }

        int fStockYear;
        [VisibleInListView(false)]
        public int StockYear
        {
            get { return fStockYear; }
            set { SetPropertyValue<int>("StockYear", ref fStockYear, value); }
        }

        byte fStockMonth;
        [VisibleInListView(false)]
        public byte StockMonth
        {
            get { return fStockMonth; }
            set { SetPropertyValue<byte>("StockMonth", ref fStockMonth, value); }
        }

        decimal fStockValue;
        public decimal StockValue
        {
            get { return fStockValue; }
            set { SetPropertyValue<decimal>("StockValue", ref fStockValue, value); }
        }

        int? fProject;
        [Persistent("ProjectId"), VisibleInListView(false)]
        public int? Project
        {
            get { return fProject; }
            set { SetPropertyValue<int?>("Project", ref fProject, value); }
        }

        /// <summary>
        /// Non-nullable, so a row without a department carries 0 instead of null.
        /// </summary>
        int fDepartment;
        [Persistent("DepartmentId"), VisibleInListView(false)]
        [Browsable(false)]
        public int Department
        {
            get { return fDepartment; }
            set { SetPropertyValue<int>("Department", ref fDepartment, value); }
        }

        int? fCostCentre;
        [Persistent("CostCentreId"), VisibleInListView(false)]
        public int? CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue<int?>("CostCentre", ref fCostCentre, value); }
        }

        /// <summary>
        /// Holds the code exactly as it was last assigned, so after an import set the getter
        /// returns this text unchanged rather than a lookup result.
        /// </summary>
        string fGlAccountCode;
        [Browsable(false)]
        [NonPersistent()]
        public string GLAccountCode
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fGlAccountCode))
                    {

                        // When GLAccount is null, reading its code throws, and the catch turns
                        // that into a null result.
                        var account = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == this.GLAccount.GLAccountCode);

                        if (account != null)
                            return account.GLAccountCode;
                        return null;
                    }
                    return fGlAccountCode;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // The code is kept even when no account matches it, so the getter then returns the
                // unmatched code while GLAccount is null.
                fGlAccountCode = value;
                try
                {
                    // An empty or null code is stored but leaves GLAccount as it was.
                    if (!string.IsNullOrEmpty(fGlAccountCode))
                    {
                        // SingleOrDefault throws when two accounts share the code, and the catch
                        // then clears GLAccount.
                        var account = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == fGlAccountCode);

                        if (account != null)
                            this.GLAccount = account;
                        else
                            this.GLAccount = null;
                    }
                }
                catch
                {
                    this.GLAccount = null;
                }
            }
        }

        string fProjectCode;
        [Browsable(false)]
        [NonPersistent()]
        public string ProjectCode
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fProjectCode))
                    {
                        // Resolves the stored Project id back to its code. A null id, an unknown
                        // id or a lookup error gives null.
                        var project=Session.Query<Others.Project>().SingleOrDefault(o => o.Id == this.Project);
                        
                        if (project != null)
                            return project.ProjectCode;
                        return null;


                    }
                    return fProjectCode;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                fProjectCode = value;
                try
                {
                    if (!string.IsNullOrEmpty(fProjectCode))
                    {
                        // An unknown code clears Project, and so does a lookup error, such as two
                        // projects with the same code.
                        var project = Session.Query<Others.Project>().SingleOrDefault(o => o.ProjectCode == fProjectCode);

                        if (project != null)
                            Project = project.Id;
                        else
                            Project = null;
                    }
                }
                catch
                {
                    Project = null;
                }
            }
        }

        string fCostCentreCode;
        [Browsable(false)]
        [NonPersistent()]
        public string CostCentreCode
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fCostCentreCode))
                    {
                        // Resolves the stored CostCentre id back to its code, giving null when
                        // none is found.
                        var cost = Session.Query<CostCentre>().SingleOrDefault(o => o.Id == this.CostCentre);

                        if (cost != null)
                            return cost.CostCentreCode;
                        return null;
                    }
                    return fCostCentreCode;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                fCostCentreCode = value;
                try
                {
                    // An empty code leaves the CostCentre id unchanged; an unknown or ambiguous
                    // code clears it.
                    if (!string.IsNullOrEmpty(fCostCentreCode))
                    {
                        var cost = Session.Query<CostCentre>().SingleOrDefault(o => o.CostCentreCode == fCostCentreCode);

                        if (cost != null)
                            this.CostCentre = cost.Id;
                        else
                            this.CostCentre = null;
                    }
                }
                catch
                {
                    this.CostCentre = null;
                }
            }
        }
    }
}
