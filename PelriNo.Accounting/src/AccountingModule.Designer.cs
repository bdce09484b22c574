#pragma warning disable 1591
using System;

namespace PelriNo.Accounting {
    public sealed partial class AccountingModule : DevExpress.ExpressApp.ModuleBase {
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public AccountingModule() {
            InitializeComponent();
        }

        public override System.Collections.Generic.IEnumerable<DevExpress.ExpressApp.Updating.ModuleUpdater> GetModuleUpdaters(DevExpress.ExpressApp.IObjectSpace objectSpace, Version versionFromDB) {
            DevExpress.ExpressApp.Updating.ModuleUpdater updater = new DatabaseUpdate.Updater(objectSpace, versionFromDB); 
            return new DevExpress.ExpressApp.Updating.ModuleUpdater[] { updater, 
            new DatabaseUpdate.GLTransactionUpdater(objectSpace, versionFromDB),
            new DatabaseUpdate.DocumentInfoUpdater(objectSpace, versionFromDB),
            new DatabaseUpdate.DueDateUpdater(objectSpace, versionFromDB)
            };
        }

        protected override System.Collections.Generic.IEnumerable<Type> GetRegularTypes()
        {
            return new Type[0];
        }

        protected override System.Collections.Generic.IEnumerable<Type> GetDeclaredExportedTypes()
        {
            return new Type[]
            {
                typeof(MarkAsBouncedCheque),
                typeof(SetForexGainLossPostingDate),
                typeof(CreditLimitViolation),
                typeof(PelriNo.Security.PermissionVerification),
                typeof(BO.ConfirmationDialog),
                typeof(BO.DocDateObject),
                typeof(BO.ForexGainLossPostingDateParameter),
                typeof(BO.KnockoffParameters),
                typeof(BO.PostingDateObject),
                typeof(BO.WTaxDateObject),
                typeof(BO.OnlinePaymentInfo)
            };
        }

        protected override System.Collections.Generic.IEnumerable<Type> GetDeclaredControllerTypes()
        {
            return new Type[] { typeof(Controllers.AccountJournalListViewController), 
                                typeof(Controllers.DocumentUserInfoController),
                                typeof(Controllers.ModifyPrintedTransactionController),
                                typeof(Controllers.MyCloneObjectController),
                                typeof(Controllers.PriceHistoryInquiryViewController),
                                typeof(Controllers.CreditLimitController),
                                typeof(Controllers.GLPostingDeleteController),
                                typeof(Controllers.APKnockoffDetailViewController),
                                typeof(Controllers.ARKnockoffDetailViewController),
                                typeof(Controllers.AutoMatchKnockoffItemsViewController),
                                typeof(Controllers.MatchedDataController),
                                typeof(Controllers.BatchKnockoffItemListViewController),
                                typeof(Controllers.SetForexGainLossPostingDateController),
                                typeof(Controllers.ShowKnockoffDetailsViewController),
                                typeof(Controllers.MarkAsSingleChoiceController),
                                typeof(Controllers.GLJournalViewController),
                                typeof(Controllers.SetDocModifiedOnSaveDetailViewController),
                                typeof(Controllers.Knockoff.AutoMatchProjectKnockoffItemsViewController),
                                typeof(Controllers.Knockoff.KnockOffObjectValidationController),
                                typeof(Controllers.Knockoff.KnockoffPaymentViewController),
                                typeof(Controllers.Knockoff.PaymentObjectViewController),
                                typeof(Controllers.OnlinePaymentController),
                                typeof(Controllers.DocAdjustOneCentsDiffViewController),
                                typeof(Controllers.DocumentUserInfoListViewController)
            };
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
            // 
            // AccountingModule
            // 
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPBaseObject));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Interfaces.IMatchedData));
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPBaseObject));
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.PersistentBase));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Accounting.BO.CreditControlOutstandingInvoice));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ConditionalAppearance.ConditionalAppearanceModule));

        }
        #endregion
    }
}
#pragma warning restore 1591
