/*
 * The Windows-side module for general ledger. It tells the framework which property editors and
 * controllers it supplies and which modules must load first. Before module setup it registers a
 * fixed set of report types with the security system. After application setup it intercepts
 * shortcuts to three list views and opens dedicated forms instead. Database updates go through
 * Updater, which does only the base work.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using PelriNo.Base.Win;
using PelriNo.GL.Win.Controllers;
using PelriNo.GL.Win.Editors;
using DevExpress.ExpressApp.PivotGrid.Win;
using System.ComponentModel;
using SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance;
using SYSAVEL.ERP.Win.Forms.GL;

namespace PelriNo.GL.Win
{
    /// <summary>
    /// Module for GL - win
    /// </summary>
    public sealed class GLWinModule : ModuleBase
    {
        /// <summary>
        /// InitializeComponent here never assigns this field, so the null check in Dispose skips
        /// it.
        /// </summary>
        private IContainer components = null;

        #region Constructor
        public GLWinModule() : base()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Lists the property editors so the framework can find them. Views whose model names one
        /// of their aliases depend on these entries.
        /// </summary>
        protected override IEnumerable<Type> GetRegularTypes()
        {
            List<Type> types = new List<Type>();

            types.Add(typeof(GLAccountCodePropertyEditor));
            types.Add(typeof(BankChargesPropertyEditorEx));
            types.Add(typeof(JournalCurrencyRateOptionRadioGroupPropertyEditor));
            types.Add(typeof(PaymentReceiptInfoPropertyEditor));
            types.Add(typeof(MonthlyStockValuePropertyEditor));

            return types;
        }

        /// <summary>
        /// Returns an empty list, so this module declares no exported business types of its own.
        /// </summary>
        protected override IEnumerable<Type> GetDeclaredExportedTypes()
        {
            List<Type> types = new List<Type>();

            return types;
        }

        /// <summary>
        /// Controllers the framework creates for this module; a controller left out of this list is
        /// not registered through this module.
        /// </summary>
        protected override IEnumerable<Type> GetDeclaredControllerTypes()
        {
            List<Type> types = new List<Type>()
            {
                    typeof(PrintInPlaceGLTransaction),
                    typeof(ChartOfAccountImportWizardController),
                    typeof(ChartOfAccountTreeListViewController),
                    typeof(WinBankReconDataItemListViewController),
                    typeof(WinImportFromSysaVelPayrollController),
                    typeof(WinImportFromCloudPayrollController),
                    typeof(WinPostToAccountingViewController),
                    typeof(WinAutoReconController),
                    typeof(WinJournalDetailListViewController),
                    typeof(WinCashFlowForecastInquiryMasterDataListViewController),
                    typeof(CashFlowForecastStatementInquiryMasterColumnCaptionViewController),
                    typeof(CashFlowForecastAdvisorInquiryMasterColumnCaptionViewController),
                    typeof(MonthlyTrialBalanceInquiryController),
                    typeof(MonthlyTrialBalanceZoomInController),
                    typeof(ZoomInTrialBalanceController),
                    typeof(ZoomInTrialBalanceDateRangeController),
                    typeof(WinBankReconDetailViewController),
                    typeof(ZoomInSummaryLedgerAccountController), 

            };

            return types;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns exactly one updater per call, built from the object space and the version read
        /// from the database.
        /// </summary>
        public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB)
        {
            ModuleUpdater updater = new DatabaseUpdate.Updater(objectSpace, versionFromDB);

            return new ModuleUpdater[] { updater };
        }
        #endregion

        /// <summary>
        /// All additions go to the static AdditionalSecuredTypes collection before base.Setup runs,
        /// so the types are already registered when base setup runs.
        /// </summary>
        public override void Setup(DevExpress.ExpressApp.ApplicationModulesManager moduleManager)
        {
            #region Setup Security Manually
            // Report classes are added as secured types so security permissions can be granted or
            // denied for them like business types.
            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Master.ChartOfAccountListing));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.BankReconciliation));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.BankReconciliationChecklist));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.BankReconciliationChecklistWithSummary));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ReceiptsAndPayments));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.CashFlowStatement));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.CashFlowStatementWithNetFlow));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.CashFlowStatus));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ChangesInEquity));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.BalanceSheetAccountComparison));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.BalanceSheetAccountComparison_3_Columns));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.BalanceSheetAccountQuarterly));

            // The four ratio reports come from the FinancialAdvisor.Reports namespace, not the GL
            // report namespaces.
            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
               .Add(typeof(FinancialAdvisor.Reports.EfficiencyRatios));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
               .Add(typeof(FinancialAdvisor.Reports.LiquidityRatios));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
               .Add(typeof(FinancialAdvisor.Reports.PerformanceRatios));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
               .Add(typeof(FinancialAdvisor.Reports.SolvencyRatios));

            // The remaining entries are further report types from the GL main report namespace,
            // registered the same way.
            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.FixedAssets));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.FixedAssetsThreeColumns));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.NotesToAccounts));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.NotesToAccountsComparison));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccountComparison));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccountComparisionsWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccount_3_Columns));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccount_3_ColumnsWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccountComparisonQuarterly));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccountComparisonQuarterlyWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccountWithDetails));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ManufacturingAccountWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.MonthlyManufacturingAccount));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main._12MonthsManufacturingAccount));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main._12MonthsBudgetedManufacturingAccount));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountComparisons2));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountComparison_3_Columns));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountComparisonQuarterly));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountComparisonWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountComparison_3_ColumnsWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountComparisonQuarterlyWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.MonthlyProfitAndLossAccountWithoutBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.MonthlyProfitAndLossAccount));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main._12MonthsProfitAndLossAccount));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main._12MonthsBudgetedProfitAndLossAccount));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountWithBudget));

            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes
                .Add(typeof(SYSAVEL.ERP.Reports.GL.Files.Main.ProfitAndLossAccountWithDetails));
            #endregion Setup Security Manually

            // Base setup runs only after every report type has been added.
            base.Setup(moduleManager);
        }
        public override void Setup(XafApplication application)
        {
            // The base setup runs first; then the shortcut handler is attached to this application
            // instance.
            base.Setup(application);

            application.CustomProcessShortcut += new EventHandler<CustomProcessShortcutEventArgs>(application_CustomProcessShortcut);
        }

        void application_CustomProcessShortcut(object sender, CustomProcessShortcutEventArgs e)
        {
            // Only three view IDs are intercepted. Any other shortcut is left unhandled, so the
            // framework processes it as usual.
            switch (e.Shortcut.ViewId)
            {
                case "ChartOfAccountTreeDataItem_ListView":

                    // Opens the chart of accounts form with a null argument in place of the list
                    // view.
                    PelriNo.Sys.Helpers.ViewHelper.ShowForm<SYSAVEL.ERP.Win.Forms.GL.ChartOfAccounts>(null);

                    // Setting Handled stops the framework from also opening the
                    // ChartOfAccountTreeDataItem list view.
                    e.Handled = true;

                    break;

                case "MonthlyBudget_ListView":

                    // The monthly budget shortcut opens BudgetForm with a null argument.
                    PelriNo.Sys.Helpers.ViewHelper.ShowForm<BudgetForm>(null);

                    e.Handled = true;

                    break;

                case "GLOpeningBalance_ListView":

                    // Here Handled is set before the form is shown; either way it is true before
                    // the handler returns.
                    e.Handled = true;

                    PelriNo.Sys.Helpers.ViewHelper.ShowForm<SYSAVEL.ERP.Win.Forms.GL.OpeningBalance>(null);

                    break;
            }
        }

        /// <summary>
        /// Disposes the designer container when it exists and then lets the base class release its
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Declares the modules this one depends on: the base Windows module, the
        /// platform-independent GL module and the pivot grid Windows Forms module, so they are
        /// added to the application along with it.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // GLWinModule
            // 
            this.RequiredModuleTypes.Add(typeof(PelriNo.Base.Win.PelriNoWinModule));
            this.RequiredModuleTypes.Add(typeof(PelriNo.GL.GLModule));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.PivotGrid.Win.PivotGridWindowsFormsModule));
        }
    }
}
