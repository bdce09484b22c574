/*
 * Tells the application framework which types this Windows GST module brings. The property editors
 * are returned as regular types, the GST business objects as exported types, and the window and
 * view controllers as controller types. The constructor makes the base Windows module a required
 * module, so both are loaded together. Each method returns a new array on every call.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using PelriNo.GST.Win.Controllers;
using PelriNo.GST.Win.Editors;

namespace PelriNo.GST.Win
{
    /// <summary>
    /// Registers the GST/SST Windows controllers and property editors; the GST objects they work on
    /// are exported from here too.
    /// </summary>
    public sealed class GSTWinModule : ModuleBase
    {
        public GSTWinModule()
        {
            // Requiring the base Windows module makes the framework load it with this one, so what
            // it provides is there for the editors and controllers listed below.
            RequiredModuleTypes.Add(typeof(PelriNo.Base.Win.PelriNoWinModule));
        }

        protected override IEnumerable<Type> GetRegularTypes()
        {
            // These editors are among the types the framework examines for this module. An editor
            // class left out of this array is not offered from here.
            return new Type[] { typeof(SysaVelMarginSchemeEditorEditor), typeof(StatusPropertyEditor),
                typeof(RadioButtonGroupPropertyEditor), typeof(TaxReturnLinkPropertyEditor) };
        }

        protected override IEnumerable<Type> GetDeclaredExportedTypes()
        {
            // Several of these, such as GSTAccount, GSTAdvisor and GenerateBIRDAT, are
            // non-persistent objects used as dialog data. Exporting them lets the framework build
            // views for them.
            return new Type[] { typeof(BO.TaxReturns), typeof(BO.SSTReturns), typeof(BO.GSTAdvisor), typeof(BO.SSTAdvisor),
                typeof(BO.TaxCodeAdvisor), typeof(BO.GenerateGAF), typeof(BO.GenerateBIRDAT), typeof(BO.GSTAccount),
                typeof(BO.AssignGSTAccount), typeof(BO.TapReturnFile), typeof(BO.MarginSchemePurchaseHistory),
                typeof(BO.MarginSchemePurchaseHistoryItem), typeof(BO.GSTTaxDetailItem) };
        }

        protected override IEnumerable<Type> GetDeclaredControllerTypes()
        {
            // The framework creates controllers from this array, so a new controller class for
            // this module needs an entry here.
            return new Type[] { typeof(ShowTaxCodeUpdateWizardController), typeof(WinGenerateGAFViewController),
                typeof(GSTGroupViewController), typeof(WinVATDeclarationDetailViewController), typeof(WinBadDebtRecoveryService),
                typeof(SSTAccountOutstandingItemListViewController), typeof(GSTCompanyInfoCompanyNameController),
                typeof(GSTTaxCodeAdvisorController), typeof(SSTBadDebtPaymentRecoverListViewController),
                typeof(WinTaxReturnViewController), typeof(WinTaxReturnGenerateTxtFileController),
                typeof(MarginSchemePurchaseHistoryViewController), typeof(WinTaxableDetailItemViewController),
                typeof(WinImportedServicePostingViewController), typeof(WinGenerateBIRDATController),
                typeof(AssignGSTAccountListViewController), typeof(AccountOutstandingItemListViewController),
                typeof(GSTAccountListViewController), typeof(GSTRemindersController), typeof(MarginSchemeController),
                typeof(RecoverBadDebtKnockoffItemsViewControllerV2), typeof(SSTUpdaterTaxCodeItemsListViewController),
                typeof(GSTWizardController), typeof(SSTWizardController) };
        }
    }
}
