/*
 * Tests that build the application through Program.CreateApplication and check that the accounting
 * and supplier modules load, that their updaters seed bank rows, and how bill and invoice views
 * react: a prompt on a suspended creditor, the delete action's state, the online payment action
 * and the mark-as choice. Each test opens a detail view on a new object through OpenDetailView so
 * that the view controllers activate. Prompts go to the shared AnsweringMessaging instance, whose
 * Answer and Messages the tests set and read around the step that raises them.
 */
using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.Others;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class AccountingAndSupplierJobsTests : ProgramTests
    {
        [Fact]
        public void StartLoadsAccountingAndSupplierModulesAndTheirUpdatersSeedMalaysianBanks()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            Assert.Contains(application.Modules, m => m is PelriNo.Accounting.AccountingModule);
            Assert.Contains(application.Modules, m => m is PelriNo.AP.APModule);
            IObjectSpace os = application.CreateObjectSpace();
            // The bank row exists only if the modules' updaters ran while the application was
            // created; name and code are compared exactly as stored.
            Assert.Contains(os.GetObjects<PaymentBanks>(), b => b.BankName == "AFFIN BANK BERHAD" && b.BankCode == "PHBMMYKL");
        }

        [Fact]
        public void SuspendedSupplierOnABillAsksAndNoLeavesItCleared()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            Creditors creditor = os.CreateObject<Creditors>();
            creditor.CompanyName = "Suspended Supplier";
            creditor.Status = CreditorStatus.SUSPENDED;
            Bills bill = os.CreateObject<Bills>();
            OpenDetailView(application, os, bill);
            // No is the answer the prompt gets while the creditor is assigned, and Messages is
            // cleared so that the single-message assertion below sees only this prompt.
            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.No;
            AnsweringMessaging.Instance.Messages.Clear();

            bill.Creditor = creditor;

            // Restored to Yes right after the step, so prompts raised later through the shared
            // instance are accepted.
            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.Yes;
            Assert.Equal("This creditor was suspended. Do you still want to continue?", AnsweringMessaging.Instance.Messages.Single());
            // Answering No must leave the bill with no creditor.
            Assert.Null(bill.Creditor);
        }
    
        [Fact]
        public void DeleteIsAllowedOnABillOnlyWhenItCameFromNoPurchaseDocument()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            Bills bill = os.CreateObject<Bills>();
            Window window = OpenDetailView(application, os, bill);
            var delete = window.GetController<DevExpress.ExpressApp.SystemModule.DeleteObjectsViewController>().DeleteAction;
            Assert.True(delete.Enabled["TargetObjectsCriteria"]);

            bill.FromDocType = "PurchaseInvoice";
            // UpdateActions re-reads the action's enabled state for the bill whose FromDocType has
            // just changed.
            window.UpdateActions();

            Assert.False(delete.Enabled["TargetObjectsCriteria"]);
        }

        [Fact]
        public void OnlinePaymentLinkStaysOffWhileTheLicenceCheckRefuses()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            Window window = OpenDetailView(application, os, os.CreateObject<PelriNo.BO.AR.Invoices>());
            var controller = window.GetController<PelriNo.Accounting.Controllers.OnlinePaymentController>();

            // The controller itself is active on the invoice view, yet the action stays off under
            // the module key while the company registration is not confirmed.
            Assert.True(controller.Active.ResultValue);
            Assert.False(controller.ShowOnlinePaymentAction.Active["OnlinePaymentModule"]);
            Assert.False(PelriNo.Sys.GlobalData.CompanyRegInfo?.IsRegistered == true);
        }
    
        [Fact]
        public void MarkAsCancelledOnABillTogglesItsFlag()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            Bills bill = os.CreateObject<Bills>();
            Window window = OpenDetailView(application, os, bill);
            var markAs = window.GetController<PelriNo.Accounting.Controllers.MarkAsSingleChoiceController>().ActionMarkAs;
            // The choice is found by its Data; Single fails the test if no item, or more than one,
            // carries it.
            var cancelled = markAs.Items.Single(i => (string)i.Data == "IsCancelled");

            Assert.True(markAs.Active.ResultValue && cancelled.Active.ResultValue);
            markAs.DoExecute(cancelled);

            Assert.True(bill.IsCancelled);
        }
    }
}
