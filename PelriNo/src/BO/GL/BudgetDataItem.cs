/*
 * Represents one chart-of-accounts node as a non-persistent budget row whose monthly values
 * BudgetMaint fills for months 1 to 12 through SetMonthValue. BudgetMaint builds one row per node
 * while walking the chart tree and passes itself in, so the row shares its session. The GL account
 * is resolved from the node's ID, and when none matches, the row still shows the node's own code
 * and name.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System.Drawing;
using DevExpress.ExpressApp;
using PelriNo.BO;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Sys;

namespace PelriNo.BO.GL
{
    [NonPersistent, XafDisplayName("Budget")]
    [Appearance("RootNode", TargetItems = "*", FontStyle = FontStyle.Bold,
        Criteria = "IsNull(GLAccount.ParentId)")]
    [Appearance("OB_HighlightValue", TargetItems = "January, February, March, April, May, June, July, August, _September, October, November, December",
        FontStyle = FontStyle.Italic, Criteria = "IsNull(GLAccount.ParentId)")]
    public class BudgetDataItem : AccountMonthlyValue
    {
        #region Fields
        private readonly BudgetMaint _budget;
        #endregion

        #region Constructor
        /// <summary>
        /// budgetMaintenance must not be null, because its Session is read before the body runs so
        /// that the GLAccount lookup uses that same session.
        /// </summary>
        public BudgetDataItem(BudgetMaint budgetMaintenance, ChartOfAccountTreeDataItem coa) : base(budgetMaintenance.Session)
        {
            _budget = budgetMaintenance;
            GLAccount = GetGLAccount(coa);
            // The code falls back to the tree node's code when coa.ID has no matching GLAccount.
            AccountCode = (GLAccount == null) ? coa.Code : GLAccount.GLAccountCode;
            Name = coa.Name;
        }
        #endregion

        #region Methods & Functions
        private GLAccount GetGLAccount(ChartOfAccountTreeDataItem coa)
        {
            return Session.GetObjectByKey<GLAccount>(coa.ID);
        }
        #endregion

        public GLAccount GLAccount { get; set; }
        [XafDisplayName("Account Code")]
        public string AccountCode { get; private set; }
        public bool AllowEdit { get; internal set; }

        public SAType SpecialAccountType
        {
            get
            {
                // A row without a GL account, or whose account has no special account, reports
                // NONE rather than reading SACode.
                if (GLAccount == null || GLAccount.SpecialAccount == null) return SAType.NONE;
                return GLAccount.SACode;
            }
        }
    }
}
