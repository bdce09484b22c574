/*
 * Drives the general-ledger account features. A test gets an object space from Start, builds
 * accounts with Account and the shared type and local fields, then works XAF views, WinForms forms
 * and controllers as a user would: it sets editor values, executes actions and reaches non-public
 * members through reflection. AnsweringMessaging stands in for the user: Messages collects what
 * was shown and Answer is the reply to questions. Results are read back through a new Session or
 * object space, so only committed data is checked. Drop plays a drag-and-drop on a tree list, and
 * window holds the window whose controllers a test runs.
 */
using System;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.GL.BusinessObjects;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using System.Data;
using System.Linq;
using PelriNo.Win;
using PelriNo.Interfaces;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Editors;
using Xunit;

namespace PelriNo.Tests
{
    public class GLAccountJobsTests : ProgramTests
    {
        [Fact]
        public void ANewDatabaseHasTheAccountTypesAndSpecialAccountsThatAUserPicksByTheirText()
        {
            IObjectSpace os = Start();
            os.CommitChanges();
            GLAccount bank = os.CreateObject<GLAccount>();
            bank.GLAccountCode = "320-000"; bank.Description = "Bank";
            DetailView view = OpenDetailView(os, bank);
            // The detail view's control is put on a shown form so its look-up editors are created
            // and can be picked from by their display text.
            using (var form = new System.Windows.Forms.Form())
            {
                form.Controls.Add((System.Windows.Forms.Control)view.Control);
                form.Show();
                // All three look-ups start out null on a new account, so the values checked after
                // saving can only come from the two picks.
                Assert.Null(bank.AccountType ?? bank.SpecialAccount ?? (object)bank.SubAccount);
                Pick(view, "AccountType", "CURRENT ASSETS");
                Pick(view, "SpecialAccount", "BAC");
                // Executing the Save action of the window opened by OpenDetailView commits the
                // view's object space, as the toolbar button would.
                window.GetController<DevExpress.ExpressApp.SystemModule.ModificationsController>().SaveAction.DoExecute();

                // The list shows the saved account's type and special account by the same text.
                ListView list = application.CreateListView(os, typeof(GLAccount), true);
                list.CreateControls();
                form.Controls.Clear();
                form.Controls.Add((System.Windows.Forms.Control)list.Control);
                // The list is hosted on the same form and its grid is read by display text, so the
                // check is on what a user sees rather than on stored keys.
                var grid = ((DevExpress.ExpressApp.Win.Editors.GridListEditor)list.Editor).GridView;
                // Row 0 is read, so this holds while the new account is the first row the list
                // shows.
                Assert.Equal("CURRENT ASSETS BAC", grid.GetRowCellDisplayText(0, "AccountType") + " " + grid.GetRowCellDisplayText(0, "SpecialAccount"));
            }
            // A new Session reads the committed row: the picked text CURRENT ASSETS maps to the
            // account type with code BCA on the DR side, and BAC becomes SACode SAType.BAC.
            GLAccount saved = new Session().GetObjectByKey<GLAccount>(bank.Id);
            Assert.Equal("BCA DR", saved.AccountType.AccountCode + " " + saved.AccountType.DRCR);
            Assert.Equal(SAType.BAC, saved.SACode);
        }

        [Fact]
        public void EditAccountNeedsCodeAndDescriptionAUniqueCodeAndOneAccumulatedProfitAndLoss()
        {
            IObjectSpace os = Start();
            // The first account is saved as the accumulated profit and loss account, so the
            // uniqueness checks below have one to clash with.
            GLAccount first = Account(os, "300-000", "Account");
            first.SACode = SAType.APLAC;
            os.CommitChanges();

            GLAccount edited = Account(os, "", "");
            // An empty code and description fail validation, and the failed commit leaves edited
            // pending for the next tries.
            Assert.Throws<ValidationException>(() => os.CommitChanges());
            edited.GLAccountCode = "300-000"; edited.Description = "Second";
            // A code equal to the first account's 300-000 is refused as a duplicate, even with a
            // description given.
            Assert.Throws<ValidationException>(() => os.CommitChanges());
            edited.GLAccountCode = "310-000";
            os.CommitChanges();
            // ValidateAPLAC is called directly, with the second claim never committed: it is true
            // for the one holder of APLAC and false once a second account also claims it.
            Assert.True(first.ValidateAPLAC());
            edited.SACode = SAType.APLAC;
            Assert.False(edited.ValidateAPLAC());
        }
    
        [Fact]
        public void TheAccountEditFormSetsAnAccumulatedProfitAndLossAccountCreditAndRefusesASecondOne()
        {
            IObjectSpace os = Start();
            // The shared type is replaced by the account type whose AccountCode is AccType.BEQ, so
            // the look-up below is given its Id and the DR/CR radio follows it.
            type = os.FindObject<AccountType>(new BinaryOperator("AccountCode", nameof(AccType.BEQ)));
            // Special account rows are keyed by the SAType value cast to int; the first account
            // here takes APLAC before the form opens.
            SpecialAccounts apl = os.GetObjectByKey<SpecialAccounts>((int)SAType.APLAC);
            Account(os, "100-000", "Retained profit").SpecialAccount = apl;
            GLAccount second = Account(os, "110-000", "Reserve");
            os.CommitChanges();
            // The form loads the committed second account by its Id.
            using (var form = new SYSAVEL.ERP.Win.Forms.GL.GLAccountEdit(second.Id))
            {
                // The form's look-up lists read through a database connection (see README): that failure ends its Load and is kept from the message box.
                System.Threading.ThreadExceptionEventHandler handler = (o, e) => { };
                // The handler is attached only around Show, so exceptions raised later in the test
                // still surface.
                System.Windows.Forms.Application.ThreadException += handler;
                form.Show();
                System.Windows.Forms.Application.ThreadException -= handler;
                // Editor searches the whole control tree for a name and demands exactly one
                // control of type T, so a renamed or duplicated editor fails here.
                T Editor<T>(string name) => form.Controls.Find(name, true).OfType<T>().Single();
                Editor<DevExpress.XtraEditors.TextEdit>("GLAccountCodeTextEdit").Text = "110-000";
                Editor<DevExpress.XtraEditors.TextEdit>("DescriptionTextEdit").Text = "Reserve";
                Editor<DevExpress.XtraEditors.LookUpEdit>("AccountIdLookUpEdit").EditValue = type.Id;
                Editor<DevExpress.XtraEditors.LookUpEdit>("specialAccountId_le").EditValue = (int)SAType.APLAC;
                // Picking the BEQ type alone has moved the DR/CR radio to index 1, the credit side
                // named by the test.
                Assert.Equal(1, Editor<DevExpress.XtraEditors.RadioGroup>("DRCRRadioGroup").SelectedIndex);
                // Cleared so that Single sees only what Save reports.
                AnsweringMessaging.Instance.Messages.Clear();
                form.Save();
                Assert.Equal("You can only have one Accumulated Profit & Loss Account!", AnsweringMessaging.Instance.Messages.Single());
            }
            // A fresh object space shows that the refused save left second without a special
            // account.
            Assert.Null(application.CreateObjectSpace().GetObjectByKey<GLAccount>(second.Id).SpecialAccount);
        }

        [Fact]
        public void ANewAccountSavedFromTheEditFormKeepsTheNotesTypedBeforeItsFirstSave()
        {
            Start();
            Guid id;
            // Guid.Empty opens the form for an account not yet stored, with the shared type.Id, DR
            // and 0 as its other arguments.
            using (var form = new SYSAVEL.ERP.Win.Forms.GL.GLAccountEdit(Guid.Empty, type.Id, "DR", 0))
            {
                System.Threading.ThreadExceptionEventHandler handler = (o, e) => { };
                System.Windows.Forms.Application.ThreadException += handler;
                form.Show();
                System.Windows.Forms.Application.ThreadException -= handler;
                form.Controls.Find("GLAccountCodeTextEdit", true).OfType<DevExpress.XtraEditors.TextEdit>().Single().Text = "120-000";
                form.Controls.Find("DescriptionTextEdit", true).OfType<DevExpress.XtraEditors.TextEdit>().Single().Text = "Petty cash";
                // The notes are typed into the TextBox inside the sysaVelNotes1 control before the
                // account exists in the database.
                form.Controls.Find("sysaVelNotes1", true).Single().Controls.OfType<System.Windows.Forms.TextBox>().Single().Text = "Kept in the office safe";
                form.Save();
                // The id is read from the form's GLAccount after Save, once the new account has
                // been written.
                id = form.GLAccount.Id;
            }
            // Notes are looked up with the account's Id as key; ?. turns a missing notes row into
            // a failed equality instead of a NullReferenceException.
            Assert.Equal("Kept in the office safe", application.CreateObjectSpace().GetObjectByKey<PelriNo.BO.Notes>(id)?.Notes1);
        }

        [Fact]
        public void ChartOfAccountsDeletesALeafWithItsBankSettingsAndTaxLinksAndRefusesAParentOrUsedAccount()
        {
            IObjectSpace os = Start();
            // used takes no part in the tree; it only becomes the local currency's
            // ForexGainAccount, which counts as in use.
            GLAccount parent = Account(os, "300-000", "Account"), used = Account(os, "530-000", "Account");
            local.ForexGainAccount = used;
            GLAccount leaf = Account(os, "300-100", "Account");
            // Setting ParentId makes parent a non-leaf, and leaf carries one bank setting and one
            // tax-code link that must go with it.
            leaf.ParentId = parent.Id;
            os.CreateObject<BankAccountSettings>().GLAccount = leaf;
            os.CreateObject<GLAccountTaxCodeLinks>().GLAccount = leaf;
            os.CommitChanges();

            // The tree rows: the parent has a child row, so the form's leaf-only guard refuses it.
            DataTable table = ChartOfAccountObjects.CreateTable(new Session(), "GLAccount");
            Assert.Contains(table.Rows.Cast<DataRow>(), r => r["ParentId"].Equals(parent.Id));
            string message = string.Empty;
            // IsGLAccountInUse returns its reason through the ref message; the same variable is
            // reused for leaf, where only the false result is checked.
            Assert.True(ChartOfAccountObjects.IsGLAccountInUse(used.Id, ref message));
            Assert.Equal("This account is being used as Foreign Gain/Loss account.", message);
            Assert.False(ChartOfAccountObjects.IsGLAccountInUse(leaf.Id, ref message));

            // The leaf goes in one commit with its bank settings and tax-code links, as the form deletes it.
            IObjectSpace del = application.CreateObjectSpace();
            del.Delete(del.FindObject<BankAccountSettings>(new BinaryOperator("GLAccount", leaf.Id)));
            del.Delete(del.GetObjects<GLAccountTaxCodeLinks>(new BinaryOperator("GLAccount", leaf.Id)));
            del.Delete(del.GetObjectByKey<GLAccount>(leaf.Id));
            del.CommitChanges();
            Session session = new Session();
            Assert.Null(session.GetObjectByKey<GLAccount>(leaf.Id));
            // leaf was the only account given settings or links, so both tables end up empty while
            // parent stays.
            Assert.Empty(new XPQuery<BankAccountSettings>(session).ToList());
            Assert.Empty(new XPQuery<GLAccountTaxCodeLinks>(session).ToList());
            Assert.NotNull(session.GetObjectByKey<GLAccount>(parent.Id));
        }
    
        [Fact]
        public void BankChargesEditorRefusesAPostedDocumentAndSwitchingToPostToAPResetsIt()
        {
            IObjectSpace os = Start();
            os.CommitChanges();
            var doc = os.CreateObject<PelriNo.BO.Purchase.CashPurchases>();
            doc.IsPostToAP = false;
            // The view is set into a window and its controls are created without a form, which is
            // enough for the editor to exist and react to property changes.
            DetailView view = application.CreateDetailView(os, doc, true);
            Window window = application.CreateWindow(TemplateContext.View, null, false);
            window.SetView(view);
            view.CreateControls();
            var editor = (PelriNo.GL.Win.Editors.BankChargesPropertyEditorEx)view.FindItem("BankChargesAmount");
            var edit = (PelriNo.Base.Win.Editors.ButtonEditEx)editor.Control;

            // Worked case: the editor holds 5, and switching IsPostToAP to true resets it to 0.
            edit.EditValue = 5m;
            doc.IsPostToAP = true;
            Assert.Equal(0m, edit.EditValue);
            // OpenCurrentObject is non-public and takes the edit control; on the document now
            // posting to AP it leaves BankCharges null, with no bank charges object opened.
            typeof(PelriNo.GL.Win.Editors.BankChargesPropertyEditorEx).GetMethod("OpenCurrentObject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { edit });
            Assert.Null(((ISupportBankCharges)doc).BankCharges);
        }
    
        [Fact]
        public void BadDebtReliefTakenAmountIsCappedByTheDocumentAndTheItem()
        {
            IObjectSpace os = Start();
            os.CommitChanges();
            var bill = os.CreateObject<PelriNo.BO.AP.Bills>();
            // Both rows belong to the same bill and are built with 100 and 80; other already takes
            // 70.
            var item = new AccountOutstandingItem(bill, (ITaxableAccountDetailItem)null, 100m, 80m);
            var other = new AccountOutstandingItem(bill, (ITaxableAccountDetailItem)null, 100m, 80m) { TakenAmt = 70m };
            var grid = new DevExpress.XtraGrid.GridControl();
            var view = new DevExpress.XtraGrid.Views.Grid.GridView(grid);
            grid.MainView = view;
            // The GridView needs a BindingContext to bind its list while it is not placed on a
            // form.
            grid.BindingContext = new System.Windows.Forms.BindingContext();
            grid.DataSource = new System.Collections.Generic.List<AccountOutstandingItem> { item, other };
            // Setup attaches the controller's cell handling to this view, so the value set below
            // goes through its limits.
            new PelriNo.GST.Win.Controllers.AccountOutstandingItemListViewController().Setup(view);

            // Worked case: 90 is asked for and 30 is kept, which is 100 less the 70 of the other
            // row and lies below both the 90 typed and the row's 80; taking an amount also ticks
            // Checked.
            view.SetRowCellValue(0, "TakenAmt", 90m);
            Assert.Equal(30m, item.TakenAmt);
            Assert.True(item.Checked);
        }
    
        class FilePayrollImport : PelriNo.GL.Win.Controllers.WinImportFromSysaVelPayrollController
        {
            /// <summary>
            /// Set by the test before the action runs.
            /// </summary>
            public string FileName;
            /// <summary>
            /// Gives the XML payroll import a stream over FileName, so it runs on the file this
            /// test writes.
            /// </summary>
            protected override System.IO.Stream GetFileStream() => System.IO.File.OpenRead(FileName);
        }

        class FileCloudPayrollImport : PelriNo.GL.Win.Controllers.WinImportFromCloudPayrollController
        {
            public string FileName;
            /// <summary>
            /// Gives the JSON payroll import the text of FileName as its content.
            /// </summary>
            protected override string GetContent() => System.IO.File.ReadAllText(FileName);
        }

        [Fact]
        public void PayrollJournalFileBecomesANewGeneralJournalWithItsLines()
        {
            IObjectSpace os = Start();
            Account(os, "900-100", "Salaries"); Account(os, "300-100", "Bank");
            os.CommitChanges();
            // ShowViewStrategyBase keeps each shown window in Windows, so the journal that each
            // import opens is read back with Windows.Last().
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            window = application.CreateWindow(TemplateContext.View, null, true);
            // The Journal list view gives the registered import controllers a view to be active
            // on.
            window.SetView(application.CreateListView(os, typeof(Journal), true));
            // One random temp name serves both files, told apart by the .xml and .json extensions.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var xml = new FilePayrollImport { FileName = file + ".xml" };
            var json = new FileCloudPayrollImport { FileName = file + ".json" };
            System.IO.File.WriteAllText(xml.FileName, "<PayrollJournal Date=\"2026-03-31\" Description=\"March payroll\">" +
                "<Line Account=\"900-100\" Description=\"Salaries\" Debit=\"5000\"/><Line Account=\"300-100\" Description=\"Net pay\" Credit=\"5000\"/></PayrollJournal>");
            System.IO.File.WriteAllText(json.FileName, "{\"Date\": \"2026-03-31\", \"Description\": \"March payroll\", \"Lines\": [" +
                "{\"Account\": \"900-100\", \"Description\": \"Salaries\", \"Debit\": 5000}, {\"Account\": \"300-100\", \"Description\": \"Net pay\", \"Credit\": 5000}]}");
            window.RegisterControllers(new ViewController[] { xml, json });

            // Each controller is paired with the Id of its action; both files hold the same
            // journal, so one set of asserts covers both formats.
            foreach (var (import, action) in new[] { ((ViewController)xml, "ImportFromSysaVelPayroll"), (json, "ImportFromCloudPayroll") })
            {
                Assert.True(((DevExpress.ExpressApp.Actions.SimpleAction)import.Actions[action]).DoExecute());
                Journal journal = (Journal)application.ShowViewStrategy.Windows.Last().View.CurrentObject;
                Assert.Equal(new DateTime(2026, 3, 31), journal.DocDate);
                Assert.Equal("March payroll", journal.Description);
                // Each line is written as code:debit:credit in foreign currency, so the Debit line
                // of 5000 gives 900-100:5000:0 and the Credit line gives 300-100:0:5000, in file
                // order.
                Assert.Equal(new[] { "900-100:5000:0", "300-100:0:5000" }, journal.Details.Select(d => d.GLAccount.GLAccountCode + ":" + d.DebitForeign.ToString("0") + ":" + d.CreditForeign.ToString("0")).ToArray());
            }
            System.IO.File.Delete(xml.FileName);
            System.IO.File.Delete(json.FileName);
        }

        [Fact]
        public void AccountCodeMaskRateOptionPaymentInfoAndStockValueEditorsWork()
        {
            IObjectSpace os = Start();
            var session = ((XPObjectSpace)os).Session;
            // The account code format is stored before any view opens, so the code editor has it
            // to take its mask from when created.
            SystemData.SetSystemData(session, "AccountCodeFormat", "000-000");
            PaymentReceiptInfo info = os.CreateObject<PaymentReceiptInfo>();
            info.Description = "Ace Supplies";
            // info is committed so the payment editor's list can find its description.
            os.CommitChanges();

            // The account code takes the mask of the system options.
            var code = (DevExpress.XtraEditors.BaseEdit)((PropertyEditor)OpenDetailView(os, Account(os, "300-000", "Account")).FindItem("GLAccountCode")).Control;
            Assert.Equal("000-000", ((DevExpress.XtraEditors.Repository.RepositoryItemTextEdit)code.Properties).Mask.EditMask);

            // The rate option offers every rate type but NONE as a radio button and writes the choice at once.
            var option = os.CreateObject<JournalCurrencyRateOption>();
            var rate = (PelriNo.GL.Win.Editors.JournalCurrencyRateOptionRadioGroupPropertyEditor)OpenDetailView(os, option).FindItem("RateType");
            // Four rate types in this order, with NONE left out.
            Assert.Equal(new object[] { RateType.Purchase, RateType.Sales, RateType.PurchaseDate, RateType.SalesDate },
                rate.Control.Properties.Items.Cast<DevExpress.XtraEditors.Controls.RadioGroupItem>().Select(i => i.Value).ToArray());
            // Setting EditValue writes RateType at once, without the editor losing focus.
            rate.Control.EditValue = RateType.Sales;
            Assert.Equal(RateType.Sales, option.RateType);

            // The payment info lists the saved descriptions; a name typed as one of them links it.
            var payment = os.CreateObject<Payment>();
            var name = (PelriNo.GL.Win.Controls.PaymentReceiptInfoEdit)((PropertyEditor)OpenDetailView(os, payment).FindItem("CreditorName")).Control;
            // The items are checked right after control creation; OnCreateControl is protected, so
            // reflection calls it on an edit that is never shown.
            typeof(System.Windows.Forms.Control).GetMethod("OnCreateControl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(name, null); // as when the form shows
            Assert.Equal(new object[] { "Ace Supplies" }, name.Properties.Items.Cast<object>().ToArray());
            // The editor takes the text and the property is set as binding would; a CreditorName
            // equal to a saved description links payment to that PaymentReceiptInfo.
            name.EditValue = "Ace Supplies";
            payment.CreditorName = "Ace Supplies";
            Assert.Equal(info.Id, payment.PaymentReceiptInfo.Id);

            // The month-end stock value button asks first; its balance comes from a server function.
            var link = os.CreateObject<StockAccountLink>();
            link.StockYear = 2026;
            // The row at index 2 of MonthlyStockValueCollection is taken as the third month.
            MonthlyStockValueDataItem march = link.MonthlyStockValueCollection[2];
            var stock = (PelriNo.Base.Win.Editors.ButtonEditEx)((PropertyEditor)OpenDetailView(os, march).FindItem("StockValue")).Control;
            AnsweringMessaging.Instance.Messages.Clear();
            // The question is answered No, and Yes is put back straight after the click so later
            // questions get Yes.
            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.No;
            stock.PerformClick(stock.Properties.Buttons[0]);
            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.Yes;
            // The one question names the row's month and year in square brackets.
            Assert.Contains("[March 2026]", AnsweringMessaging.Instance.Messages.Single());
            // Declining leaves StockValue at 0.
            Assert.Equal(0m, march.StockValue);
        }

        [Fact]
        public void CashFlowForecastAdvisorInquiryLaysOutItsRowsAndNamesTheColumnsAfterThePeriods()
        {
            IObjectSpace os = Start();
            var advisor = os.CreateObject<CashFlowForecastAdvisor>();
            // Weekly frequency with three columns: the forecast covers three periods starting at
            // the advisor's date.
            advisor.Date = new DateTime(2026, 3, 2); advisor.Frequency = PelriNo.Enums.ForecastFrequency.Weekly; advisor.ColumnNumber = 3;
            os.CommitChanges();
            DetailView view = OpenDetailView(os, advisor);

            // Executing the inquiry action fills InquiryData and sets the captions of its list
            // columns.
            Assert.True(((DevExpress.ExpressApp.Actions.SimpleAction)window.GetController<PelriNo.GL.Win.Controllers.CashFlowForecastAdvisorInquiryMasterColumnCaptionViewController>().Actions["CashFlowForecastAdvisorInquiry"]).DoExecute());

            // Six rows in a fixed order: balance brought forward, inflows, expenses, cash
            // available, outflows and balance carried forward.
            Assert.Equal(new[] { "CASH BALANCE B/F", "CASH INFLOWS", "EXPENSES", "CASH AVAILABLE", "CASH OUTFLOWS", "CASH BALANCE C/F" }, advisor.InquiryData.Select(d => d.ForecastType).ToArray());
            var columns = ((ListView)((ListPropertyEditor)view.FindItem("InquiryData")).Frame.View).Model.Columns;
            // The first column is captioned Current and the next two with the dates one and two
            // weeks after the advisor's date, in dd-MMM-yy form.
            Assert.Equal(new[] { "Current", "09-Mar-26", "16-Mar-26" }, new[] { "Amount1", "Amount2", "Amount3" }.Select(c => columns[c].Caption).ToArray());
            // Index -1 hides Amount4, since ColumnNumber is 3.
            Assert.Equal(-1, columns["Amount4"].Index);
        }

        [Fact]
        public void ChartOfAccountsTreeMovesADroppedAccountAndRefusesARootAUsedAccountOrADifferentType()
        {
            IObjectSpace os = Start();
            GLAccount parent = Account(os, "300-000", "Cash"), leaf = Account(os, "300-100", "Petty cash"), other = Account(os, "310-000", "Deposits"), bank = Account(os, "320-000", "Bank");
            // The account type is itself a tree node: three accounts hang directly under type.Id,
            // and leaf hangs under parent.
            parent.ParentId = other.ParentId = bank.ParentId = type.Id;
            leaf.ParentId = parent.Id;
            // bank is marked as the bank special account, the different kind that the last drop
            // runs into.
            bank.SACode = SAType.BAC;
            os.CommitChanges();

            // PopulateNodes builds AllNodes from the object space, and a non-persistent collection
            // source hands them to the list view found through the model.
            var chart = new ChartOfAccountTree();
            chart.PopulateNodes(os);
            var source = new NonPersistentCollectionSource(os, typeof(ChartOfAccountTreeDataItem));
            source.SetSource(chart.AllNodes);
            ListView view = application.CreateListView(application.GetListViewId(typeof(ChartOfAccountTreeDataItem)), source, true);
            window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(view);
            view.CreateControls();
            // The TreeListEditor's tree is taken out and put on a sized, shown form so its nodes
            // get screen bounds for Drop.
            var tree = ((DevExpress.ExpressApp.TreeListEditors.Win.TreeListEditor)view.Editor).TreeList;
            using (var form = new System.Windows.Forms.Form { Width = 600, Height = 400 })
            {
                form.Controls.Add(tree);
                form.Show();
                // The account type node CURRENT ASSETS cannot be dragged.
                Assert.Equal("You cannot move CURRENT ASSETS because it is a system default GLAccount", Drop(tree, "Name", "CURRENT ASSETS", "Deposits"));
                // The move question is answered Yes, and a new Session then sees leaf under other.
                Assert.Equal("Are you sure you want to move Petty cash to Deposits", Drop(tree, "Name", "Petty cash", "Deposits"));
                Assert.Equal(other.Id, new Session().GetObjectByKey<GLAccount>(leaf.Id).ParentId);

                // Making leaf the forex gain account puts it in use, so dragging it is refused.
                local.ForexGainAccount = leaf;
                os.CommitChanges();
                Assert.Equal("This account is being used as Foreign Gain/Loss account.", Drop(tree, "Name", "Petty cash", "Cash"));
                // A parent whose account is in use below it goes only under an account of its own kind.
                Assert.StartsWith("Can not hook a GL Account", Drop(tree, "Name", "Deposits", "Bank"));
                // The refused drop left other under the account type.
                Assert.Equal(type.Id, new Session().GetObjectByKey<GLAccount>(other.Id).ParentId);
            }
        }

        [Fact]
        public void TrialBalanceSumsTheMonthsAndZoomsIntoTheLedgerOfTheRowUnderTheMouse()
        {
            IObjectSpace os = Start();
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "CountryCode", "MY");
            GLAccount cash = Account(os, "300-000", "Cash"), sales = Account(os, "500-000", "Sales");
            // All postings are dated from the global working date, one of them a year earlier.
            DateTime working = PelriNo.Sys.GlobalData.AccountDate.CurrentWorkingDate.Date;
            // Worked case: cash has 100 debit and sales 100 credit in the working month; the 40
            // credit a year back lies outside the year, so year-to-date sales stays 0/100.
            foreach (var (account, debit, credit, date) in new[] { (cash, 100m, 0m, working), (sales, 0m, 100m, working), (sales, 0m, 40m, working.AddYears(-1)) })
            {
                var posting = os.CreateObject<PelriNo.BO.Posting.GLTransaction>();
                posting.GLAccount = account; posting.Currency = local; posting.PostingDate = date;
                posting.DocumentId = posting.SourceKey = Guid.NewGuid(); posting.DebitLocal = debit; posting.CreditLocal = credit;
            }
            os.CommitChanges();

            var monthly = new SYSAVEL.ERP.Reports.GL.Filters.MonthlyTrialBalanceFilter { Year = working.Year };
            monthly.Inquiry();
            // The month name is formatted with the invariant culture to match the Category text of
            // the monthly rows.
            string month = working.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);
            // One row per account for the working month, then one year-to-date row per account.
            Assert.Equal(new[] { "300-000 " + month + " 100/0", "500-000 " + month + " 0/100", "300-000 YEAR-TO-DATE 100/0", "500-000 YEAR-TO-DATE 0/100" },
                monthly.InquiryResult.Select(r => r.AccountCode + " " + r.Category + " " + r.Debit.ToString("0") + "/" + r.Credit.ToString("0")).ToArray());

            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            var source = new NonPersistentCollectionSource(os, typeof(SYSAVEL.ERP.Reports.GL.BO.TrialBalanceResults));
            source.SetSource(new[] { "300-000", "500-000" }.Select(c => new SYSAVEL.ERP.Reports.GL.BO.TrialBalanceResults { GLAccountCode = c }).ToList());
            ListView view = application.CreateListView(application.GetListViewId(typeof(SYSAVEL.ERP.Reports.GL.BO.TrialBalanceResults)), source, true);
            window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(view);
            view.CreateControls();
            var grid = ((DevExpress.ExpressApp.Win.Editors.GridListEditor)view.Editor).Grid;
            using (var form = new System.Windows.Forms.Form { Width = 600, Height = 400 })
            {
                form.Controls.Add(grid);
                form.Show();
                // Column 0 of row 1 is the 500-000 row; the cursor is put at the middle of that
                // cell because the zoom takes the row under the mouse.
                var cell = grid.GetCellDisplayRectangle(0, 1, false);
                System.Windows.Forms.Cursor.Position = grid.PointToScreen(new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));

                Assert.True(window.GetController<PelriNo.GL.Win.Controllers.ZoomInTrialBalanceController>().ZoomInTrialBalance.DoExecute());
            }

            // Windows[0] holds the general ledger filter: it starts on the first day of the
            // working month and its AccountFrom is the sales account.
            var ledgerFilter = (SYSAVEL.ERP.Reports.GL.Filters.GeneralLedgerFilter)application.ShowViewStrategy.Windows[0].View.CurrentObject;
            Assert.Equal(new DateTime(working.Year, working.Month, 1), ledgerFilter.DateFrom);
            Assert.Equal(sales.Id, ledgerFilter.AccountFrom.Id);
            var ledger = (ListView)application.ShowViewStrategy.Windows[1].View;
            // The ledger shows the one sales posting of the working month, credit 100, and not the
            // 40 from a year earlier.
            Assert.Equal(new[] { 100m }, ledger.CollectionSource.List.Cast<PelriNo.BO.Posting.GLTransaction>().Select(t => t.CreditLocal).ToArray());
        }

        [Fact]
        public void ChartOfAccountImportWizardCreatesAnAccountPerSpreadsheetRow()
        {
            IObjectSpace os = Start();
            os.CommitChanges();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new DevExpress.Spreadsheet.Workbook();
            var rows = new DataTable();
            // A header row plus two data rows; the Currency column is imported but not asserted.
            rows.Columns.Add("GLAccountCode"); rows.Columns.Add("Description"); rows.Columns.Add("AccountType"); rows.Columns.Add("Currency");
            rows.Rows.Add("400-100", "Sales", "BCA", "MYR"); rows.Rows.Add("400-200", "Sales returns", "BCA", "MYR");
            // Worksheet.Import with addHeader true writes the column names into the first row and
            // the data below it, starting at cell A1.
            book.Worksheets[0].Import(rows, true, 0, 0);
            book.SaveDocument(file);

            // The controller shows this wizard as a dialog; here the file is typed in and Import pressed.
            using (var wizard = new PelriNo.ImportExport.Win.Wizard.ExcelmportWizard((XPObjectSpace)application.CreateObjectSpace(typeof(GLAccount)), DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(typeof(GLAccount)), application, null))
            {
                wizard.Show();
                // The wizard's top-level controls hold one TextBox for the file path and one
                // button captioned Import.
                wizard.Controls.OfType<System.Windows.Forms.TextBox>().Single().Text = file;
                wizard.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "Import").PerformClick();
            }
            System.IO.File.Delete(file);

            // Each spreadsheet row becomes one account, with its AccountType found by the BCA code
            // in the row.
            Assert.Equal(new[] { "400-100 Sales BCA", "400-200 Sales returns BCA" }, new XPQuery<GLAccount>(new Session()).OrderBy(a => a.GLAccountCode).Select(a => a.GLAccountCode + " " + a.Description + " " + a.AccountType.AccountCode).ToArray());
        }

        [Fact]
        public void BudgetFormSavesAYearByMonthAndExportsAndImportsIt()
        {
            IObjectSpace os = Start();
            var session = ((XPObjectSpace)os).Session;
            // A fiscal year starting in the first month, stored before the form opens.
            SystemData.SetSystemData(session, "FiscalStartYear", 2026);
            SystemData.SetSystemData(session, "FiscalStartMonth", 1);
            GLAccount sales = Account(os, "500-000", "Sales");
            // sales is hung under the account type, and the form then lists a row for 500-000.
            sales.ParentId = type.Id;
            os.CommitChanges();
            // OpenForm opens the budget form through MonthlyBudget_ListView; the form is then
            // found among OpenForms.
            OpenForm(application, "MonthlyBudget_ListView");
            using (var form = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.BudgetForm>().Single())
            {
                // The bound data sits in the private _dataSource field, so rows are edited
                // directly in its DataTable instead of through the grid.
                var budgets = (SYSAVEL.ERP.BusinessObjects.GL.MonthlyBudgetObjects)typeof(SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.BudgetForm).GetField("_dataSource", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                DataRow row = budgets.Source.Cast<DataRowView>().Single(r => "500-000".Equals(r["GLAccountCode"])).Row;
                row["Jan"] = 1000m; row["Feb"] = 1200m;
                AnsweringMessaging.Instance.Messages.Clear();
                form.Save();
                Assert.Equal("Budget has been updated successfully.", AnsweringMessaging.Instance.Messages.Single());
                // The amounts are stored under the working year that the form's year editor shows.
                Assert.Equal(new[] { "1:1000", "2:1200" }, new XPQuery<MonthlyBudget>(new Session()).Where(b => b.BudgetYear == DateTime.Today.Year).OrderBy(b => b.BudgetMonth).Select(b => b.BudgetMonth + ":" + b.BudgetValue.ToString("0")).ToArray());

                // What is exported comes back on import, over the months cleared since.
                foreach (var (export, import, extension) in new[] { ("ExportXml", "ImportXml", ".xml"), ("ExportExcel", "ImportExcel", ".xlsx") })
                {
                    // Each round writes the budget with the export method, alters the row, then
                    // reads the file back; both methods are private and take the file path.
                    string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
                    typeof(SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.BudgetForm).GetMethod(export, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { file });
                    // Worked case: with Jan cleared and Feb changed to 5, the import puts Jan back
                    // to 1000 while Feb, still holding a value, keeps its 5.
                    row["Jan"] = DBNull.Value; row["Feb"] = 5m;
                    // The second argument is false here; the project test passes true.
                    typeof(SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.BudgetForm).GetMethod(import, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { file, false });
                    System.IO.File.Delete(file);
                    Assert.Equal(new[] { 1000m, 5m }, new[] { Convert.ToDecimal(row["Jan"]), Convert.ToDecimal(row["Feb"]) });
                    // Feb is put back to 1200 so the Excel round starts from the values the XML
                    // round started from.
                    row["Feb"] = 1200m;
                }
                form.Close();
            }
        }

        [Fact]
        public void BudgetFormWithoutAProjectFilterImportsNoRowOfAProjectFromAnXmlFile()
        {
            IObjectSpace os = Start();
            GLAccount sales = Account(os, "500-000", "Sales");
            sales.ParentId = type.Id;
            os.CommitChanges();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // A file exported from the budget of project P1.
            var rows = new System.Collections.Generic.List<SYSAVEL.ERP.BusinessObjects.GL.MonthlyBudgetMapping> { new SYSAVEL.ERP.BusinessObjects.GL.MonthlyBudgetMapping { GLAccount = "500-000", Year = DateTime.Today.Year.ToString(), Project = "P1", Jan = "700" } };
            using (var stream = System.IO.File.Create(file))
                new System.Xml.Serialization.XmlSerializer(rows.GetType()).Serialize(stream, rows);
            OpenForm(application, "MonthlyBudget_ListView");
            using (var form = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.BudgetForm>().Single())
            {
                var budgets = (SYSAVEL.ERP.BusinessObjects.GL.MonthlyBudgetObjects)typeof(SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.BudgetForm).GetField("_dataSource", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                DataRow row = budgets.Source.Cast<DataRowView>().Single(r => "500-000".Equals(r["GLAccountCode"])).Row;
                // Jan holds 1000 before the import, so a row taken from the file would show as
                // 700.
                row["Jan"] = 1000m;

                // Called with true as its second argument, unlike the export round trip.
                typeof(SYSAVEL.ERP.Win.Forms.GL.Forms.Maintenance.BudgetForm).GetMethod("ImportXml", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { file, true });
                System.IO.File.Delete(file);
                // The form has no project filter, so the P1 row is passed over and Jan keeps 1000.
                Assert.Equal(1000m, Convert.ToDecimal(row["Jan"]));
                form.Close();
            }
        }

        [Fact]
        public void ChartOfAccountsFormMovesADroppedAccountAndRefusesARootAUsedTargetOrADifferentType()
        {
            IObjectSpace os = Start();
            var session = ((XPObjectSpace)os).Session;
            SystemData.SetSystemData(session, "FiscalStartYear", 2026);
            SystemData.SetSystemData(session, "FiscalStartMonth", 1);
            os.CommitChanges();
            // cash, deposits and bank hang under the account type and petty under cash; bank is
            // the bank special account and petty the forex gain account, so each refusal below has
            // its cause.
            GLAccount cash = Account(os, "300-000", "Cash"), petty = Account(os, "300-100", "Petty cash"), deposits = Account(os, "310-000", "Deposits"), bank = Account(os, "320-000", "Bank");
            cash.ParentId = deposits.ParentId = bank.ParentId = type.Id;
            petty.ParentId = cash.Id;
            bank.SACode = SAType.BAC;
            local.ForexGainAccount = petty;
            os.CommitChanges();

            // The chart of accounts form is opened through its list view and found among
            // OpenForms; its nodes are matched by Description.
            OpenForm(application, "ChartOfAccountTreeDataItem_ListView");
            using (var form = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.ChartOfAccounts>().Single())
            {
                var tree = form.Controls.Find("GLAccounts_tree", true).OfType<DevExpress.XtraTreeList.TreeList>().Single();
                // The account type node cannot be moved.
                Assert.Equal("You cannot move CURRENT ASSETS because it is a system default GLAccount", Drop(tree, "Description", "CURRENT ASSETS", "Cash"));
                // Answered Yes, the move is committed: a new Session sees deposits under cash.
                Assert.Equal("Are you sure you want to move Deposits to Cash", Drop(tree, "Description", "Deposits", "Cash"));
                Assert.Equal(cash.Id, new Session().GetObjectByKey<GLAccount>(deposits.Id).ParentId);
                // Dropping onto Petty cash is refused because the target is the forex gain
                // account.
                Assert.Equal("This account is being used as Foreign Gain/Loss account.", Drop(tree, "Description", "Bank", "Petty cash"));
                // cash, now a parent, cannot go under bank, the bank special account, and a new
                // Session shows it still under the account type.
                Assert.StartsWith("Can not hook a GL Account", Drop(tree, "Description", "Cash", "Bank"));
                Assert.Equal(type.Id, new Session().GetObjectByKey<GLAccount>(cash.Id).ParentId);
                form.Close();
            }
        }

        /// <summary>
        /// Returns the messages raised by the drop joined with |, or an empty string when there
        /// were none.
        /// </summary>
        static string Drop(DevExpress.XtraTreeList.TreeList tree, string column, string dragged, string target)
        {
            // Node searches roots, their children and grandchildren only, matching the value of
            // the given column; Single throws when the name is missing or repeated.
            DevExpress.XtraTreeList.Nodes.TreeListNode Node(string name) => tree.Nodes.SelectMany(r => new[] { r }.Concat(r.Nodes.SelectMany(n => new[] { n }.Concat(n.Nodes)))).Single(n => name.Equals(n.GetValue(column)));
            AnsweringMessaging.Instance.Messages.Clear();
            // Nodes are expanded so nested targets have bounds to aim at.
            tree.ExpandAll();
            var bounds = Node(target).Bounds;
            // The cursor goes 5 pixels in from the target row's left edge at its vertical middle,
            // because the drop target is taken from the cursor.
            System.Windows.Forms.Cursor.Position = tree.PointToScreen(new System.Drawing.Point(bounds.X + 5, bounds.Y + bounds.Height / 2));
            var data = new System.Windows.Forms.DataObject();
            // The node is stored under TreeListNode and under its runtime type, so a handler
            // asking by either type gets it.
            data.SetData(typeof(DevExpress.XtraTreeList.Nodes.TreeListNode), Node(dragged));
            data.SetData(Node(dragged).GetType(), Node(dragged));
            // OnDragDrop is protected and is called through reflection with a Move effect; the
            // event's own coordinates are left at zero and the cursor carries the position.
            typeof(System.Windows.Forms.Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { new System.Windows.Forms.DragEventArgs(data, 0, 0, 0, System.Windows.Forms.DragDropEffects.Move, System.Windows.Forms.DragDropEffects.Move) });
            return string.Join("|", AnsweringMessaging.Instance.Messages);
        }

        [Fact]
        public void CIMBStatementFileClearsTheReconLinesWhoseReferenceAndAmountMatch()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "300-100", "Bank");
            // Two cheques on the credit side and one deposit on the debit side, all on the bank
            // account.
            foreach (var (refNo, debit, credit) in new[] { ("CHQ1", 0m, 100m), ("CHQ2", 0m, 250m), ("DEP1", 80m, 0m) })
            {
                var line = os.CreateObject<BankReconciliation>();
                line.GLAccount = bank; line.EntryDate = new DateTime(2026, 3, 10); line.DocumentCode = line.ReferenceNo = refNo;
                line.DebitLocal = debit; line.CreditLocal = credit;
            }
            os.CommitChanges();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new DevExpress.Spreadsheet.Workbook();
            var rows = new DataTable();
            rows.Columns.Add("DocRefNo"); rows.Columns.Add("TranType"); rows.Columns.Add("TranAmt");
            // Worked case: CHQ1 at 100 matches its credit of 100 and clears; CHQ2 reads 205
            // against 250 and is InvalidAmount; DEP1 at 80 matches the debit; CHQ9 has no recon
            // line and is OutOfSync.
            rows.Rows.Add("CHQ1", "Debit", "100.00"); rows.Rows.Add("CHQ2", "Debit", "205.00"); rows.Rows.Add("DEP1", "Credit", "80.00"); rows.Rows.Add("CHQ9", "Debit", "5.00");
            book.Worksheets[0].Import(rows, true, 0, 0);
            book.SaveDocument(file);

            // The country code is set on the global provider for this run and put back to null in
            // finally.
            var provider = (GlobalDataProvider)PelriNo.Sys.GlobalData.Instance;
            provider.CountryCode = "MY";
            // The file dialog (Mono's own) is answered with the statement file as soon as it shows.
            EventHandler pick = (s, e) =>
            {
                // Idle runs while the dialog's message loop waits; the dialog is found by its type
                // name and AcceptButton, and on other idle ticks nothing is found.
                var dialog = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.AcceptButton != null && f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm");
                if (dialog == null) return;
                // The dialog form's owner is the FileDialog; the file path goes into its private
                // fileNameComboBox before the accept button is clicked.
                var owner = dialog.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                ((System.Windows.Forms.Control)typeof(System.Windows.Forms.FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).Text = file;
                dialog.AcceptButton.PerformClick();
            };
            System.Windows.Forms.Application.Idle += pick;
            try
            {
                application.ShowViewStrategy = new ShowViewStrategyBase(application);
                var recon = os.CreateObject<PelriNo.GL.BO.BankRecon>();
                recon.GLAccount = bank; recon.StatementDate = new DateTime(2026, 3, 31);
                // Opening the recon sets window, whose actions include BankReconInquiry.
                OpenDetailView(os, recon);
                ((DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "BankReconInquiry")).DoExecute();
                var autoRecon = window.GetController<PelriNo.GL.Win.Controllers.WinAutoReconController>().AutoRecon;
                // AutoRecon has exactly one item, and DoExecute reports true for it.
                Assert.True(autoRecon.DoExecute(autoRecon.Items.Single()));
                var shown = ((ListView)application.ShowViewStrategy.Windows.Last().View).CollectionSource.List.Cast<PelriNo.GL.BO.CIMBBizChannelDataItem>();
                // Statuses come back in file order.
                Assert.Equal("Cleared InvalidAmount Cleared OutOfSync", string.Join(" ", shown.Select(i => i.Status)));
                os.CommitChanges(); // saving clears the ticked lines on the statement date
            }
            finally
            {
                System.Windows.Forms.Application.Idle -= pick;
                provider.CountryCode = null;
                System.IO.File.Delete(file);
            }
            // After saving, CHQ1 and DEP1 carry the statement date as ClearDate and CHQ2 has none,
            // so its text after the colon is empty.
            Assert.Equal(new[] { "CHQ1:2026-03-31", "CHQ2:", "DEP1:2026-03-31" }, application.CreateObjectSpace().GetObjects<BankReconciliation>().OrderBy(l => l.ReferenceNo).Select(l => l.ReferenceNo + ":" + l.ClearDate?.ToString("yyyy-MM-dd")).ToArray());
        }

        [Fact]
        public void OpeningBalanceFormShowsTheDifferenceAndSavesTheBalances()
        {
            IObjectSpace os = Start();
            var session = ((XPObjectSpace)os).Session;
            SystemData.SetSystemData(session, "FiscalStartYear", 2026);
            SystemData.SetSystemData(session, "FiscalStartMonth", 1);
            Account(os, "300-000", "Cash").ParentId = type.Id;
            Account(os, "100-000", "Capital").ParentId = type.Id;
            // One opening-balance posting and one general-journal posting, so the Journals list
            // below can show that it keeps only the OB type.
            foreach (var (code, tranxType) in new[] { ("OB-1", PelriNo.Common.TranxType.OB), ("JV-1", PelriNo.Common.TranxType.GL) })
            {
                var posting = os.CreateObject<PelriNo.BO.Posting.GLTransaction>();
                posting.DocumentCode = code; posting.TransactionType = tranxType; posting.Currency = local; posting.SourceKey = posting.DocumentId = Guid.NewGuid();
            }
            os.CommitChanges();
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            OpenForm(application, "GLOpeningBalance_ListView");
            using (var form = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.OpeningBalance>().Single())
            {
                var tree = form.Controls.Find("GLAccounts_tree", true).OfType<DevExpress.XtraTreeList.TreeList>().Single();
                // Enter focuses the account's node under the account type by AccountCode, opens
                // the column's in-place editor, types into its TextBox and posts the value into
                // the node.
                void Enter(string code, string column, string amount)
                {
                    tree.FocusedNode = tree.FindNodeByKeyID(type.Id).Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(n => code.Equals(n.GetValue("AccountCode")));
                    tree.FocusedColumn = tree.Columns[column];
                    tree.ShowEditor();
                    tree.Controls.OfType<System.Windows.Forms.TextBox>().Single().Text = amount;
                    tree.PostEditor();
                }
                Enter("300-000", "Debit", "1000");
                Enter("100-000", "Credit", "600");
                // The summary under AccountCode shows the difference: 1000 debit less 600 credit
                // gives 400.
                Assert.Equal(400m, tree.GetSummaryValue(tree.Columns["AccountCode"]));
                AnsweringMessaging.Instance.Messages.Clear();
                form.Save();
                Assert.Equal("Opening Balance has been saved successfully!", AnsweringMessaging.Instance.Messages.Single());
                // Journals lists the opening-balance GL transactions.
                var navBar = form.Controls.Find("navBar", true).OfType<SYSAVEL.ERP.Win.UserControls.GenericNavBar>().Single();
                // The Journals button of the nav bar runs its Action directly, with empty event
                // arguments.
                navBar.NavButtons.Single(b => b.BarItem.Caption == "Journals").Action.Execute(null, new SYSAVEL.ERP.Sys.Utils.Interfaces.ActionExecuteEventArgs());
                var journals = ((ListView)application.ShowViewStrategy.Windows.Last().View).CollectionSource.List.Cast<PelriNo.BO.Posting.GLTransaction>();
                // Only OB-1 is listed; JV-1, of type GL, is left out.
                Assert.Equal("OB-1", journals.Single().DocumentCode);
                form.Close();
            }
            // The two entered amounts are saved as GLOpeningBalance rows, read in code order.
            Assert.Equal(new[] { "100-000:0:600", "300-000:1000:0" }, application.CreateObjectSpace().GetObjects<GLOpeningBalance>().OrderBy(b => b.GLAccount.GLAccountCode)
                .Select(b => b.GLAccount.GLAccountCode + ":" + b.DebitLocal.ToString("0") + ":" + b.CreditLocal.ToString("0")).ToArray());
        }

        [Fact]
        public void ChartOfAccountsEditOpensTheEditFormOverTheFocusedAccount()
        {
            IObjectSpace os = Start();
            var session = ((XPObjectSpace)os).Session;
            SystemData.SetSystemData(session, "FiscalStartYear", 2026);
            SystemData.SetSystemData(session, "FiscalStartMonth", 1);
            Account(os, "300-000", "Cash").ParentId = type.Id;
            Account(os, "310-000", "Deposits").ParentId = type.Id;
            os.CommitChanges();
            // The look-up lists (of the tree and the edit form) read through a database connection (see README): that failure is kept from the message box.
            System.Threading.ThreadExceptionEventHandler handler = (o, e) => { };
            // The handler stays attached for the whole test and is removed in finally.
            System.Windows.Forms.Application.ThreadException += handler;
            string shown = null;
            // The edit form is a dialog: what it shows is noted and it is closed.
            EventHandler close = (s, e) =>
            {
                // Ticks with no edit form open do nothing.
                var edit = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.GLAccountEdit>().FirstOrDefault();
                if (edit == null) return;
                shown = edit.GLAccount.GLAccountCode + " " + edit.GLAccount.Description;
                edit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            };
            System.Windows.Forms.Application.Idle += close;
            try
            {
                // Processing the shortcut opens the chart of accounts form as navigation would.
                application.ProcessShortcut(new ViewShortcut("ChartOfAccountTreeDataItem_ListView", null));
                using (var form = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.ChartOfAccounts>().Single())
                {
                    var tree = form.Controls.Find("GLAccounts_tree", true).OfType<DevExpress.XtraTreeList.TreeList>().Single();
                    tree.ExpandAll();
                    // Deposits is focused rather than Cash, so the check shows that Edit follows
                    // the focused node.
                    tree.FocusedNode = tree.FindNodeByKeyID(type.Id).Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(n => "Deposits".Equals(n.GetValue("Description")));
                    form.Edit();
                    form.Close();
                }
            }
            finally
            {
                System.Windows.Forms.Application.Idle -= close;
                System.Windows.Forms.Application.ThreadException -= handler;
            }
            Assert.Equal("310-000 Deposits", shown);
        }

        /// <summary>
        /// The window of the view a test is working in, set by OpenDetailView and by tests that
        /// create their own; tests reach its controllers and actions through it.
        /// </summary>
        Window window;

        /// <summary>
        /// Opens obj in a detail view through the base OpenDetailView with false as its last
        /// argument, keeps the window in window and returns the view.
        /// </summary>
        DetailView OpenDetailView(IObjectSpace os, object obj)
        {
            window = OpenDetailView(application, os, obj, false);
            return (DetailView)window.View;
        }
    }
}
