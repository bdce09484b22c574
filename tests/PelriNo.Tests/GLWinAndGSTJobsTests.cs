/*
 * Tests that build the Windows application with Program.CreateApplication and drive its GL and GST
 * features end to end: module loading, image lookup caching, tax code comparison and update, view
 * controllers, custom property editors, forms and popups. Most tests open an object space on a
 * newly created application and seed the records or system settings they need. They then open a
 * view or form, run an action or click a button, and check both the controls and the saved
 * objects. Some tests read private static fields by reflection, or find forms through the WinForms
 * open-forms collection, to reach state the public API does not expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.GST.BO;
using PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels;
using PelriNo.Images;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    /// <summary>
    /// The application field and the Start, Account, OpenDetailView and OpenForm helpers used below
    /// come from the ProgramTests base class.
    /// </summary>
    public class GLWinAndGSTJobsTests : ProgramTests
    {
        [Fact]
        public void StartLoadsTheGLAndGSTWindowsModules()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            Assert.Contains(application.Modules, m => m is PelriNo.GL.Win.GLWinModule);
            Assert.Contains(application.Modules, m => m is PelriNo.GST.Win.GSTWinModule);
            // Besides the two module types, a specific GST controller type must appear in the
            // application's registered controller types.
            Assert.Contains(typeof(PelriNo.GST.Win.Controllers.RecoverBadDebtKnockoffItemsViewControllerV2), application.ControllerTypes);
        }

        [Fact]
        public void ImageWithNoPictureComesBackEmptyAndIsSearchedOnce()
        {
            Program.CreateApplication();
            // The private static field names must match exactly: if GetField finds nothing it
            // returns null, and the GetValue call then throws instead of failing an assertion.
            var sources = (List<ImageSource>)typeof(ImageHelper).GetField("_imageSources", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var found = (Dictionary<string, ImageInfo>)typeof(ImageHelper).GetField("cachedImages", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(3, sources.OfType<SysaVelAssemblyResourceImageSource>().Count());
            // A random GUID suffix makes the name unique, so no earlier lookup in the same process
            // can already have cached it.
            string name = "NoSuchPicture" + Guid.NewGuid().ToString("N");

            Assert.Null(ImageHelper.GetImage(name));

            // Both names asked for (sized, then plain) are kept with their empty answer, so the
            // next lookup does not search the sources again.
            Assert.True(found[name + "_16x16"].IsEmpty);
            Assert.True(found[name].IsEmpty);
            // This second lookup should be answered from the two cached empty entries checked
            // above.
            Assert.Null(ImageHelper.GetImage(name));
        }

        [Fact]
        public void TaxCodeCheckerComparesWithTheOfficialListAndUpdates()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            TaxCodes sr = os.CreateObject<TaxCodes>();
            sr.TaxCode = "SR-T"; sr.Description = "Old text"; sr.IsActive = true;
            sr.TaxType = os.GetObjectByKey<TaxTypes>(TaxTypes.StandardRatedKey);
            // The commit is needed because the checker is given a SQL connection string rather
            // than this object space, so it only sees saved rows.
            os.CommitChanges();
            // SR-T exists in the database with a different description and NEW-T does not exist at
            // all, so the assertion expects an UpdateDescription action followed by a Create
            // action, in the official list's order.
            var official = new TaxCodeData
            {
                TaxCodes = new[]
                {
                    new TaxCodeViewModel { TaxCode = "SR-T", Description = "Standard rated", IsActive = true },
                    new TaxCodeViewModel { TaxCode = "NEW-T", Description = "New code", IsActive = true },
                }
            };

            List<SSTTaxCodePageViewModel> outdated = new TaxCodeChecker(official).GetOutDatedTaxCodes(PelriNo.Xpo.ConnectionHelper.GetSqlConnectionString(os));

            Assert.Equal(new[] { PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels.TaxCodeUpdateAction.UpdateDescription, PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels.TaxCodeUpdateAction.Create }, outdated.Select(o => o.UpdateAction).ToArray());
            outdated.ForEach(o => o.Update());
            // Running the checker again with the same list must find nothing, which shows that
            // each Update call wrote its change to the database.
            Assert.Empty(new TaxCodeChecker(official).GetOutDatedTaxCodes(PelriNo.Xpo.ConnectionHelper.GetSqlConnectionString(os)));
        }

        [Fact]
        public void TaxCodeUpdateWizardListsTheCodesThatDifferFromTheShippedListAndUpdatesThem()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)os).Session;
            PelriNo.BO.Maint.SystemData.SetSystemData(session, "CountryCode", "MY");
            // The country and tax settings are written to system data before the wizard opens,
            // because the wizard's list depends on them.
            PelriNo.BO.Maint.SystemData.SetSystemData(session, "CountryTax", "GST");
            // The company's SR at a wrong rate; every other official code is missing.
            TaxCodes sr = os.CreateObject<TaxCodes>();
            sr.TaxCode = "SR"; sr.Description = "Standard-rated supplies with GST charged"; sr.IsOutputTax = true; sr.TaxRate = 0.05m;
            sr.TaxType = os.GetObjectByKey<TaxTypes>(TaxTypes.StandardRatedKey);
            // SR is the only tax code saved, at a rate the wizard should report as needing a rate
            // update.
            os.CommitChanges();
            ListView list = application.CreateListView(os, typeof(TaxCodes), true);
            Window window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(list);

            ((DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "Tax Codes Update Wizard")).DoExecute();

            // The wizard is found through Application.OpenForms; Single fails if no wizard form or
            // more than one is open. The using block disposes the form even when an assertion
            // throws.
            using (var form = System.Windows.Forms.Application.OpenForms.OfType<PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.TaxCodeUpdateWizardForm>().Single())
            {
                var rows = form.Controls.OfType<System.Windows.Forms.ListView>().Single().Items;
                Assert.Equal(23, rows.Count);
                // Sub-item 2 of each row holds the update action's name, and the row text holds
                // the tax code.
                Assert.Equal("UpdateRate", rows.Cast<System.Windows.Forms.ListViewItem>().Single(r => r.Text == "SR").SubItems[2].Text);
                Assert.Equal("Create", rows.Cast<System.Windows.Forms.ListViewItem>().Single(r => r.Text == "TX").SubItems[2].Text);

                form.Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "Update").PerformClick();

                // After the Update click, every listed row is removed.
                Assert.Empty(rows);
                // A new object space rereads the saved data, so the rate and count reflect what
                // the wizard wrote rather than objects cached in os.
                IObjectSpace after = application.CreateObjectSpace();
                Assert.Equal(0.06m, after.GetObjectByKey<TaxCodes>(sr.Id).TaxRate);
                // The expected count is the same as the number of rows the wizard listed: every
                // listed code now exists.
                Assert.Equal(23, after.GetObjects<TaxCodes>().Count);
                form.Close();
            }
        }

        [Fact]
        public void MarginSchemeCostColumnStaysHiddenWhileTheLicenceCheckRefuses()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            // This precondition confirms that the module check refuses, which is the state the
            // test name describes.
            Assert.False(PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue.MarginScheme, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.Dev));
            IObjectSpace os = application.CreateObjectSpace();
            ListView view = application.CreateListView(os, typeof(PelriNo.BO.Sales.SalesInvoiceDetails), true);
            Window window = application.CreateWindow(TemplateContext.View, null, false);
            window.SetView(view);
            view.CreateControls();

            Assert.True(window.GetController<PelriNo.GST.Win.Controllers.MarginSchemeController>().Active.ResultValue);
            var column = ((GridListEditor)view.Editor).GridView.Columns["MSUnitCost"];
            // The column may be missing from the grid or only hidden; either result passes.
            Assert.True(column == null || !column.Visible);
        }
    
        /// <summary>
        /// Builds a property editor outside any detail view. It looks up the detail view model for
        /// the object's type, then uses Activator to call T's constructor that takes the object
        /// type and the model item for the member. The current object is set before CreateControl
        /// so the new control starts with the member's value.
        /// </summary>
        private static T CreateEditor<T>(XafApplication application, object obj, string member) where T : DevExpress.ExpressApp.Editors.PropertyEditor
        {
            var model = (DevExpress.ExpressApp.Model.IModelDetailView)application.FindModelView(application.GetDetailViewId(obj.GetType()));
            var editor = (T)Activator.CreateInstance(typeof(T), obj.GetType(), model.Items[member]);
            editor.CurrentObject = obj;
            editor.CreateControl();
            return editor;
        }

        [Fact]
        public void StatusAndLinkEditorsShowTheirValues()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var taxReturn = os.CreateObject<TaxReturns>();
            taxReturn.OutputTax = 1500m;
            var sstReturn = os.CreateObject<SSTReturns>();
            sstReturn.SstBadDebtOnly = true;

            var link = CreateEditor<PelriNo.GST.Win.Editors.TaxReturnLinkPropertyEditor>(application, taxReturn, nameof(TaxReturns.OutputTax));
            var status = CreateEditor<PelriNo.GST.Win.Editors.StatusPropertyEditor>(application, sstReturn, nameof(SSTReturns.SstBadDebtOnly));

            Assert.Equal(1500m, link.ControlValue);
            // The link editor shows its value formatted with N2 and is read-only.
            Assert.Equal(1500m.ToString("N2"), link.Control.Text);
            Assert.True(link.Control.Properties.ReadOnly);
            // The status editor passes the boolean through unchanged as its control value.
            Assert.Equal(true, status.ControlValue);
        }
    
        [Fact]
        public void GAFFormOpensOverTheStartsApplication()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            using (var form = new PelriNo.GST.Win.GAFForm())
            {
                Exception failure = null;
                // Exceptions thrown while WinForms handles messages go to
                // Application.ThreadException instead of the test, so this handler records them.
                System.Threading.ThreadExceptionEventHandler handler = (o, e) => failure = e.Exception;
                System.Windows.Forms.Application.ThreadException += handler;
                try { form.Show(); }
                finally { System.Windows.Forms.Application.ThreadException -= handler; }
                // Comparing the exception's ToString to null makes a failure report the full
                // exception text.
                Assert.Null(failure?.ToString());
                Assert.True(form.Visible);
                form.Close();
            }
        }
    
        [Fact]
        public void CIMBAutoReconIsOfferedForMalaysiaOnly()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            // The cast to the concrete provider gives access to CountryCode, which the finally
            // block resets to null.
            var provider = (PelriNo.Common.GlobalDataProvider)PelriNo.Sys.GlobalData.Instance;
            try
            {
                provider.CountryCode = "SG";
                // A new controller is created after each country change rather than reusing the
                // earlier one.
                Assert.False(application.CreateController<PelriNo.GL.Win.Controllers.WinAutoReconController>().AutoRecon.Active["AvailableCountry"]);

                provider.CountryCode = "MY";
                var controller = application.CreateController<PelriNo.GL.Win.Controllers.WinAutoReconController>();
                Assert.True(controller.AutoRecon.Active["AvailableCountry"]);
                // For the allowed country, the action offers exactly one item, and its data is the
                // value asserted here.
                Assert.Equal("CIMB", controller.AutoRecon.Items.Single().Data);
            }
            finally { provider.CountryCode = null; }
        }
    
        [Fact]
        public void ReconLineWithNoSourceDocumentOpensANewOpeningItem()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            // The new reconciliation line has no source document, which is the case under test.
            var line = new PelriNo.GL.BO.BankReconDataItem(os.CreateObject<PelriNo.BO.GL.BankReconciliation>());
            ListView view = application.CreateListView(os, typeof(PelriNo.GL.BO.BankReconDataItem), true);
            Window window = application.CreateWindow(TemplateContext.View, null, false);
            window.SetView(view);
            view.CurrentObject = line;

            var open = (DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "BankReconOpenSource");
            open.DoExecute();

            // The last entry in the strategy's window list is the window the action just opened.
            View shown = application.ShowViewStrategy.Windows.Last().View;
            Assert.IsType<PelriNo.BO.GL.BankReconciliationOB>(shown.CurrentObject);
            // The opening item is shown in its own object space, not the one holding the
            // reconciliation line.
            Assert.NotSame(os, shown.ObjectSpace);
        }
    
        [Fact]
        public void GSTAccountListShowsCreateOrSelectHintsInTheEmptyAccountCell()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)os).Session;
            var source = new NonPersistentCollectionSource(os, typeof(GSTAccount));
            // The row with Create set should show the create hint in its empty account cell, and
            // the row without it the select hint.
            source.Add(new GSTAccount(session) { AccountCode = "GST-100", Create = true });
            source.Add(new GSTAccount(session) { AccountCode = "GST-200" });
            ListView view = application.CreateListView(application.GetListViewId(typeof(GSTAccount)), source, true);
            Window window = application.CreateWindow(TemplateContext.View, null, false);
            window.SetView(view);
            view.CreateControls();
            using (var form = new System.Windows.Forms.Form())
            {
                form.Controls.Add((System.Windows.Forms.Control)view.Control);
                // The grid is placed in a shown form so that it is laid out and can produce
                // display text for its cells.
                form.Show();

                var grid = ((GridListEditor)view.Editor).GridView;
                var column = grid.Columns["GLAccount"];
                // The expected display texts are the null-text keys as they stand.
                Assert.Equal("CreateGSTAccountNullText", grid.GetRowCellDisplayText(0, column));
                Assert.Equal("SelectGSTAccountNullText", grid.GetRowCellDisplayText(1, column));
            }
        }
    
        [Fact]
        public void VATDeclarationViewFillsADraftReturnsFiguresForItsPeriod()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var draft = os.CreateObject<TaxReturns>();
            draft.TaxableStartDate = new DateTime(2026, 1, 1);
            draft.TaxableEndDate = new DateTime(2026, 1, 31);
            // The draft starts with nonzero figures. The assertions expect zero, so they show that
            // the view's controller overwrote these values.
            draft.OutputTax = 99m;
            draft.InputTax = 11m;

            Window window = OpenDetailView(application, os, draft, false);

            Assert.True(window.GetController<PelriNo.GST.Win.Controllers.WinVATDeclarationDetailViewController>().Active.ResultValue);
            Assert.Equal(0m, draft.OutputTax);
            Assert.Equal(0m, draft.InputTax);
        }

        [Fact]
        public void BankChargesEnteredInTheirPopupAreWrittenBackIntoTheCashPurchase()
        {
            IObjectSpace os = Start();
            // ShowViewStrategyBase replaces the application's strategy, so each popup is added to
            // its Windows list, which the loop reads.
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            GLAccount charges = Account(os, "920-000", "Bank charges");
            os.CommitChanges();
            var purchase = os.CreateObject<PelriNo.BO.Purchase.CashPurchases>();
            Window window = OpenDetailView(application, os, purchase);
            var editor = ((DetailView)window.View).GetItems<PelriNo.GL.Win.Editors.BankChargesPropertyEditorEx>().Single();

            // Two rounds run, and the second amount replaces the first: after 12.50 and then 7.25,
            // the editor and the purchase hold 7.25, not 19.75.
            foreach (decimal amount in new[] { 12.50m, 7.25m })
            {
                editor.Control.PerformClick(editor.Control.Properties.Buttons[0]);
                Window popup = application.ShowViewStrategy.Windows.Last();
                var popupCharges = (PelriNo.BO.GL.BankCharges)popup.View.CurrentObject;
                // GetObject brings the account into the popup's object space; the popup's object
                // must not reference an object from os.
                popupCharges.GLAccount = popup.View.ObjectSpace.GetObject(charges); popupCharges.Amount = amount;
                // Accepting the dialog is the step that writes the popup's amount back into the
                // editor and the purchase.
                popup.GetController<DevExpress.ExpressApp.SystemModule.DialogController>().AcceptAction.DoExecute();

                Assert.Equal(amount, editor.Control.EditValue);
                Assert.Equal(amount, purchase.BankChargesAmount);
            }
        }

        [Fact]
        public void ChartOfAccountsShortcutOpensTheFormWithItsTree()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)os).Session;
            PelriNo.BO.Maint.SystemData.SetSystemData(session, "FiscalStartYear", 2026);
            PelriNo.BO.Maint.SystemData.SetSystemData(session, "FiscalStartMonth", 1);
            // The account type is looked up by its code, using the name of the BCA value from
            // AccType.
            var type = os.FindObject<PelriNo.BO.GL.AccountType>(new DevExpress.Data.Filtering.BinaryOperator("AccountCode", nameof(PelriNo.Common.AccType.BCA)));
            // ParentId is set to the account type's Id, which places the new account under that
            // type's node in the tree.
            var cash = new PelriNo.BO.GL.GLAccount(session) { GLAccountCode = "300-000", Description = "Cash at Bank", AccountType = type, ParentId = type.Id };
            os.CommitChanges();

            OpenForm(application, "ChartOfAccountTreeDataItem_ListView");

            using (var form = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.ChartOfAccounts>().Single())
            {
                var tree = form.Controls.Find("GLAccounts_tree", true).OfType<DevExpress.XtraTreeList.TreeList>().Single();
                // The account types are the roots, in chart order.
                Assert.Equal(new[] { "SALES", "SALES ADJUSTMENT", "LESS: COST OF SALES" }, tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Take(3).Select(n => n.GetValue("Description")).ToArray());
                // The type's node is found by its key, and the new account is expected as its
                // first child.
                Assert.Equal("Cash at Bank", tree.FindNodeByKeyID(type.Id).Nodes[0].GetValue("Description"));
                form.Close();
            }
        }
    }
}
