using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Maintenance.Win.Controllers;
using PelriNo.Maintenance.Controllers;

namespace PelriNo.Maintenance {
    public sealed class MaintModule : DevExpress.ExpressApp.ModuleBase {
        IContainer components = null;

        public MaintModule() {
            InitializeComponent();
        }

        protected override IEnumerable<Type> GetRegularTypes() {
            return new Type[0];
        }

        protected override IEnumerable<Type> GetDeclaredExportedTypes() {
            return new Type[] { 
                typeof(PelriNo.BO.Maint.CashRoudingAdjustmentLog),
                typeof(PelriNo.BO.Maint.ReLoginMessageInfo),
                typeof(PelriNo.BO.Maint.FinancialPeriod),
                typeof(PelriNo.BO.Maint.RoundingOptions),
                typeof(PelriNo.BO.Maint.RoundingOptionData),
                typeof(PelriNo.BO.Maint.SystemOptions),
                typeof(PelriNo.BO.Maint.GeneralOptions),
                typeof(PelriNo.BO.Maint.CustomerOptions),
                typeof(PelriNo.BO.Maint.SupplierOptions),
                typeof(PelriNo.BO.Maint.SalesOptions),
                typeof(PelriNo.BO.Maint.PurchaseOptions),
                typeof(PelriNo.BO.Maint.StockOptions),
                typeof(PelriNo.BO.Maint.NegativeStockControlOptions),
                typeof(PelriNo.BO.Maint.StockReorderLevelControlOptions),
                typeof(PelriNo.BO.Maint.PackingUOMOptions),
                typeof(PelriNo.BO.Maint.DebtorPricingRuleOptions),
                typeof(PelriNo.BO.Maint.SalesTransferredDocumentOptions),
                typeof(PelriNo.BO.Maint.PurchaseTransferredDocumentOptions),
                typeof(PelriNo.BO.Maint.StockTransferredDocumentOptions),
                typeof(PelriNo.BO.Maint.ReportOptions),
                typeof(PelriNo.BO.Maint.AdjustmentOptions),
                typeof(PelriNo.BO.Maint.StockHsnControlOptions),
                typeof(PelriNo.BO.Maint.BaseSystemOptions),
                typeof(PelriNo.BO.Maint.FinanceChargeOptions),
                typeof(PelriNo.BO.Maint.UserDefaultReportFormats),
                typeof(PelriNo.BO.Maint.ReportForm),
                typeof(PelriNo.BO.Maint.UserDefaultReportFormatDetails),
                typeof(PelriNo.BO.Maint.ConsolidatedDatabaseSetting)
                };
        }


        protected override IEnumerable<Type> GetDeclaredControllerTypes()
        {
            return new Type[] { typeof(UserRoleSettingsController),
                typeof(UserSettingsController),
                typeof(CashRoundingDefaultOptionController),
                typeof(DIADetailViewController),
                typeof(DIACustomProcessController),
                typeof(UserDefaultReportFormatViewController),
                typeof(HideProjectCompanyProfileViewController),
                typeof(SystemOptionsViewController),
                typeof(DefaultRunningNumberViewController),
                typeof(FinanceChargeOptionViewController),
                typeof(ServerCredentialViewController),
                typeof(SupportHelpDeskViewController),
                };
        }
        
        public override IEnumerable<DevExpress.ExpressApp.Updating.ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
            DevExpress.ExpressApp.Updating.ModuleUpdater updater =  new DatabaseUpdate.Updater(objectSpace, versionFromDB);
            return new DevExpress.ExpressApp.Updating.ModuleUpdater[] { 
                updater,
                new DatabaseUpdate.CurrencyUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.TransactionCodeUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.DefaultDescriptionsUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.RoundingOptionsUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.SystemOptionsUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.FinancialPeriodUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.ValidPostingUserNameUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.DefaultInterfaceAccountUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.RunningNumberUpdater(objectSpace, versionFromDB),
                new DatabaseUpdate.RdoDataUpdater(objectSpace, versionFromDB)
            };
        }
        public override void Setup(DevExpress.ExpressApp.ApplicationModulesManager moduleManager) {
            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes.Add(typeof(PelriNo.BO.Maint.FinancialPeriod));
            DevExpress.ExpressApp.Security.SecurityStrategy.AdditionalSecuredTypes.Add(typeof(PelriNo.BO.Maint.SystemOptions));
            base.Setup(moduleManager);                        
        }

        public override void Setup(XafApplication application)
        {
            base.Setup(application);
            application.IgnoredExceptions.Add(typeof(Exceptions.ForexAccountNotDefinedException));
            application.CustomProcessShortcut += application_CustomProcessShortcut;
        }

        void application_CustomProcessShortcut(object sender, CustomProcessShortcutEventArgs e)
        {
            if (e.Shortcut.ViewId == "DefaultInterfaceAccountMatrix_ListView")
            {
                e.Handled = true;
                var os = (XPObjectSpace)Application.CreateObjectSpace();
                BO.Maint.DefaultInterfaceAccountMatrix currentObj = new BO.Maint.DefaultInterfaceAccountMatrix();
                List<PelriNo.Common.DIAType> db = new List<Common.DIAType>();
                if (!string.IsNullOrEmpty(e.Shortcut.ObjectKey))
                {
                    foreach (string dis in e.Shortcut.ObjectKey.Split(';'))
                    {
                        PelriNo.Common.DIAType diaType = PelriNo.Common.DIAType.NONE;
                        Enum.TryParse<PelriNo.Common.DIAType>(dis, out diaType);
                        if (diaType != PelriNo.Common.DIAType.NONE)
                            db.Add(diaType);
                    }
                    currentObj.PopulateMatrixItems(os, db.ToArray());
                }
                else
                    currentObj.PopulateMatrixItems(os);

                DetailView view = Application.CreateDetailView(os, currentObj, true);
                e.View = view;
            }
            else if (e.Shortcut.ViewId == "SystemOptions_ListView")
            {
                IObjectSpace objectSpace = Application.CreateObjectSpace();
                PelriNo.BO.Maint.SystemOptions currentObj = objectSpace.CreateObject<PelriNo.BO.Maint.SystemOptions>();



                DetailView settingsView = Application.CreateDetailView(objectSpace, currentObj, true);
                bool allowEdit = DataManipulationRight.CanEdit(typeof(PelriNo.BO.Maint.SystemOptions), null, null, null, null);
                if (allowEdit)
                    settingsView.ViewEditMode = DevExpress.ExpressApp.Editors.ViewEditMode.Edit;
                e.View = settingsView;
                e.Handled = true;
            }
            else if (e.Shortcut.ViewId == "FinancialPeriod_ListView")
            {
                IObjectSpace objectSpace = Application.CreateObjectSpace();
                Session session = ((XPObjectSpace)objectSpace).Session;
                PelriNo.BO.Maint.FinancialPeriod currentObj = new PelriNo.BO.Maint.FinancialPeriod(session);

                DetailView detailView = Application.CreateDetailView(objectSpace, currentObj, true);
                // Only changed options are written and a new database has no fiscal start, which the
                // account tree reads with no default: a save stores the one shown, changed or not.
                objectSpace.Committing += (s, a) =>
                {
                    var period = (PelriNo.BO.Maint.FinancialPeriod)detailView.CurrentObject;
                    PelriNo.BO.Maint.SystemData.SetSystemData(session, "FiscalStartYear", period.FiscalStartYear);
                    PelriNo.BO.Maint.SystemData.SetSystemData(session, "FiscalStartMonth", period.FiscalStartMonth);
                };
                bool allowEdit = DataManipulationRight.CanEdit(typeof(PelriNo.BO.Maint.FinancialPeriod), null, null, null, null);
                if (allowEdit)
                    detailView.ViewEditMode = DevExpress.ExpressApp.Editors.ViewEditMode.Edit;
                e.View = detailView;
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPBaseObject));
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.PersistentBase));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.Project));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Department));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.CostCentre));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.Areas));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.Terms));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.Currencies));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.CurrencyRateByPeriod));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.SystemData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.TransactionCodes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.TransactionCodeDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.TransactionCodeListPopUp));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.GLAccount));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BankAccountSettings));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.SpecialAccounts));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.AccountType));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.DefaultInterfaceAccounts));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.DefaultInterfaceAccountItem));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.DefaultInterfaceAccountMatrix));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.ValidPostingPeriods));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.Descriptions));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.PostingAccountGroups));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.GLAccountTaxCodeLinks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.TaxCodes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.TaxTypes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.TaxCodeChildLinks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Common.IMergable));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.CurrencyLinks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.MeterBillingAccountSetup));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.ServerCredentialSetting));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.ConsolidatedDatabaseSetting));
            this.RequiredModuleTypes.Add(typeof(Xpand.ExpressApp.SystemModule.XpandSystemModule));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.SystemModule.SystemModule));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ConditionalAppearance.ConditionalAppearanceModule));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Validation.ValidationModule));
            this.RequiredModuleTypes.Add(typeof(PelriNo.Base.PelriNoModule));

        }

        #endregion
    }
}
