/*
 * Declares the general ledger module to the application framework. It depends on the base PelriNo
 * module and exports the bank reconciliation objects, the cash flow forecast and chart of accounts
 * filters, and the trial balance, summary ledger, monthly trial balance and general ledger report
 * types. It registers no regular types and no controllers.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using PelriNo.GL.BO;

namespace PelriNo.GL
{
    /// <summary>
    /// The general ledger part's own objects, filters and inquiry results; its controllers are
    /// bases that the Windows module completes and registers.
    /// </summary>
    public sealed class GLModule : ModuleBase
    {
        public GLModule()
        {
            // Listing the base module as required makes the framework load it along with this one.
            RequiredModuleTypes.Add(typeof(PelriNo.Base.PelriNoModule));
        }

        protected override IEnumerable<Type> GetRegularTypes()
        {
            return Type.EmptyTypes;
        }

        protected override IEnumerable<Type> GetDeclaredExportedTypes()
        {
            // Only types listed here are exported by this module. A new filter or result type
            // needs an entry to be added to the application model from this module.
            return new Type[] { typeof(BankRecon), typeof(BankReconDataItem), typeof(CIMBBizChannelDataItem),
                typeof(Filters.CashFlowForecastStatementFilter), typeof(Filters.ChartOfAccountFilter),
                typeof(SYSAVEL.ERP.Reports.GL.Filters.TrialBalanceFilter), typeof(SYSAVEL.ERP.Reports.GL.BO.TrialBalanceResults),
                typeof(SYSAVEL.ERP.Reports.GL.Filters.TrialBalanceDateRangeFilter), typeof(SYSAVEL.ERP.Reports.GL.BO.TrialBalanceDateRangeResults),
                typeof(SYSAVEL.ERP.Reports.GL.Filters.SummaryLedgerAccountFilter), typeof(SYSAVEL.ERP.Reports.GL.BO.SummaryLedgerAccountResults),
                typeof(SYSAVEL.ERP.Reports.GL.Filters.MonthlyTrialBalanceFilter), typeof(SYSAVEL.ERP.Reports.GL.BO.MonthlyTrialBalanceResult),
                typeof(SYSAVEL.ERP.Reports.GL.Filters.GeneralLedgerFilter) };
        }

        protected override IEnumerable<Type> GetDeclaredControllerTypes()
        {
            return Type.EmptyTypes;
        }
    }
}
