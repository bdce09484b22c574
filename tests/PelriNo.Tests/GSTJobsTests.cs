/*
 * Drives the GST and BIR tax features end to end through the WinForms application. Each test seeds
 * company, account, tax code and journal data in an object space, commits it, opens a view and
 * executes an action by its Id, then checks the messages shown and the files written. Message
 * boxes take AnsweringMessaging.Instance.Answer, which is set before the action and put back to
 * Yes afterwards. File and folder dialogs are answered by AnswerNextDialog, which must be called
 * before the action because it only waits on Application.Idle for the dialog to appear. Each
 * output goes to a fresh temporary folder so its files can be listed and counted.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using ListView = DevExpress.ExpressApp.ListView;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.GST.BO;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    /// <summary>
    /// Helpers used below without a local definition (Start, Account, Customer, Line,
    /// OpenDetailView, Navigate, application, local) come from ProgramTests.
    /// </summary>
    public class GSTJobsTests : ProgramTests
    {
        /// <summary>
        /// Creates an empty folder under the temp path, made unique by a GUID in "N" form (32 hex
        /// digits, no hyphens), so a test can assert the exact set of files an action wrote there.
        /// </summary>
        static string TempFolder()
        {
            // Nothing is deleted afterwards; each call gives a new folder, so runs do not see each
            // other's files.
            string folder = Path.Combine(Path.GetTempPath(), "gst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // The user's answer to the next file or folder dialog: the offered file name typed into a
        // save dialog with the folder before it, or the folder chosen, then OK, as a person would.
        static void AnswerNextDialog(string folder)
        {
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Idle fires repeatedly while the action runs; each time, this looks for the most
                // recent visible form whose type is declared inside CommonDialog, and does nothing
                // until such a form exists.
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().DeclaringType == typeof(CommonDialog));
                if (form == null) return;
                // Unsubscribing on the first hit means one call answers exactly one dialog; a test
                // that expects two dialogs must call AnswerNextDialog again before the second
                // action, as the GAF tests do.
                Application.Idle -= idle;
                // The dialog form keeps its CommonDialog in the private "owner" field; that
                // instance tells whether this is a file dialog or a folder browser.
                var dialog = (CommonDialog)form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                // A file dialog is answered by typing the folder joined with the name the dialog
                // already offers, e.g. folder + "GST03.txt", so the action picks the file name and
                // the test only picks where it goes.
                if (dialog is FileDialog)
                {
                    // The combo box and button are private fields declared on FileDialog itself,
                    // hence the explicit declaring type passed to Field.
                    Field<ComboBox>(typeof(FileDialog), dialog, "fileNameComboBox").Text = Path.Combine(folder, ((FileDialog)dialog).FileName);
                    Field<Button>(typeof(FileDialog), dialog, "openSaveButton").PerformClick();
                }
                else
                {
                    // A folder browser gets its private selected path set and its form closed with
                    // OK, which the action then reads as the chosen folder.
                    typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, folder);
                    form.DialogResult = DialogResult.OK;
                }
            };
            Application.Idle += idle;
        }

        /// <summary>
        /// Reads a non-public instance field by name. The type is passed explicitly because
        /// GetField does not return private fields declared on a base class when asked on a derived
        /// type such as SaveFileDialog.
        /// </summary>
        static T Field<T>(Type type, object obj, string name) => (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);

        /// <summary>
        /// Runs once per transaction type; the letter is both the file name's type part and the
        /// first field after "H" or "D".
        /// </summary>
        [Theory]
        [InlineData(TransactionType.Importation, "I")]
        [InlineData(TransactionType.VATSales, "S")]
        [InlineData(TransactionType.VATPurchases, "P")]
        public void BIRDATFileHasItsHeaderAndDetailAndIsNamedFromTINTypeMonthAndYear(TransactionType type, string letter)
        {
            // The company profile has key 1; its RegNo loses its hyphens in the file name, so
            // "123-456-789" becomes "123456789".
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var profile = os.GetObjectByKey<CompanyProfile>(1);
            profile.CompanyName = "Sample Trading"; profile.RegNo = "123-456-789";
            os.CommitChanges();
            // GST -> the BIR .DAT entry in the main window's navigation opens the working month's settings.
            var dat = (GenerateBIRDAT)Navigate(application, "GST", typeof(GenerateBIRDAT)).CurrentObject;
            Window window = application.MainWindow;
            DateTime month = PelriNo.Sys.GlobalData.AccountDate.CurrentWorkingDate;
            // The settings object opens on the working date's month and year, and the file name is
            // built from those.
            Assert.Equal(new[] { month.Month, month.Year }, new[] { dat.TaxableMonth, dat.TaxableYear });
            dat.TransactionType = type;
            string folder = TempFolder();
            // Registered before the action, because the save dialog opens inside DoExecute and
            // blocks until answered.
            AnswerNextDialog(folder);
            // Any message box during the action is answered No. Clearing the recorded messages
            // first leaves only this action's messages for the Single assertion below.
            AnsweringMessaging.Instance.Answer = DialogResult.No;
            AnsweringMessaging.Instance.Messages.Clear();

            ((DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "GenerateBIRDAT")).DoExecute();

            // Put back to Yes right after the action, as every test here leaves it.
            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            Assert.StartsWith("DAT file has been generated successfully!", AnsweringMessaging.Instance.Messages.Single());
            // With nothing taxable in the month, the header is followed by one NONE detail line.
            string[] lines = File.ReadAllLines(Path.Combine(folder, "123456789" + letter + month.ToString("MMyyyy") + ".DAT"));
            // Exactly a header line and one detail line.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("H," + letter + ",", lines[0]);
            Assert.StartsWith("D," + letter + ",", lines[1]);
            Assert.Contains("NONE", lines[1]);
        }

        [Fact]
        public void GST03TextFileIsWrittenFromTheReturnThroughItsSaveDialog()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            IObjectSpace os = application.CreateObjectSpace();
            var profile = os.GetObjectByKey<CompanyProfile>(1);
            profile.CompanyName = "Sample Trading"; profile.GSTRegNo = "001122334455";
            // A new return in Inquiry status covering the first quarter of 2026.
            var taxReturn = os.CreateObject<TaxReturns>();
            taxReturn.Status = TaxReturnStatus.Inquiry;
            taxReturn.TaxableStartDate = new DateTime(2026, 1, 1); taxReturn.TaxableEndDate = new DateTime(2026, 3, 31);
            // The text file's last field is output less input tax: 600.00 - 250.50 = 349.50.
            taxReturn.OutputTax = 600m; taxReturn.InputTax = 250.5m;
            os.CommitChanges();
            // Opening the return's detail view puts the TaxReturnGenerateTxtFile action on its
            // window's action list.
            Window window = OpenDetailView(application, os, taxReturn, false);
            ((DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "TaxReturnGenerateTxtFile")).DoExecute();
            // With the non-modal strategy the action's dialog stays as the last window, holding a
            // TapReturnFile object.
            var dialog = application.ShowViewStrategy.Windows.Last();
            Assert.IsType<TapReturnFile>(dialog.View.CurrentObject);
            string folder = TempFolder();
            AnswerNextDialog(folder);
            AnsweringMessaging.Instance.Answer = DialogResult.No;
            AnsweringMessaging.Instance.Messages.Clear();

            // Accepting the dialog is what writes the file, so the save dialog answer and the
            // message answer are set up before this line.
            dialog.GetController<DevExpress.ExpressApp.SystemModule.DialogController>().AcceptAction.DoExecute();

            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            Assert.StartsWith("GST TAP Return file has been generated successfully!", AnsweringMessaging.Instance.Messages.Single());
            // Fields are pipe-separated with dates as ddMMyyyy and amounts with two decimals, and
            // no line break follows.
            Assert.Equal("001122334455|01012026|31032026|600.00|250.50|349.50", File.ReadAllText(Path.Combine(folder, "GST03.txt")));
        }

        [Fact]
        public void GAFFilesAreWrittenOnePerMonthOrOneCombinedNamedAfterTheirMonth()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var profile = os.GetObjectByKey<CompanyProfile>(1);
            profile.CompanyName = "Sample Trading"; profile.GSTRegNo = "001122334455";
            os.CommitChanges();
            // Built directly with an empty key and shown through its own detail view, not through
            // navigation.
            var gaf = new GenerateGAF(Guid.Empty);
            Window window = OpenDetailView(application, os, gaf, false);
            // gaf.Month is the count of months starting at FromDate; e.g. a FromDate of 1 Jan with
            // Month 3 gives 1 Jan, 1 Feb and 1 Mar.
            var months = Enumerable.Range(0, gaf.Month).Select(m => gaf.FromDate.AddMonths(m)).ToArray();
            // The company name is taken from the profile committed above.
            Assert.Equal("Sample Trading", gaf.CompanyName);
            var xml = (DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "GenerateGAFXML");
            AnsweringMessaging.Instance.Answer = DialogResult.No;
            AnsweringMessaging.Instance.Messages.Clear();

            // First run: PrintInOneFile is still unset, so one XML file per month is expected in
            // this folder.
            string perMonth = TempFolder();
            AnswerNextDialog(perMonth);
            xml.DoExecute();
            // Second and third runs write into one shared folder, one combined XML and one TXT,
            // each named after the first month.
            gaf.PrintInOneFile = true;
            string combined = TempFolder();
            AnswerNextDialog(combined);
            xml.DoExecute();
            // A fresh answer is needed for the TXT action because each AnswerNextDialog call
            // handles only one dialog.
            AnswerNextDialog(combined);
            ((DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "GenerateGAFTXT")).DoExecute();

            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            // One success message for each of the three runs.
            Assert.Equal(3, AnsweringMessaging.Instance.Messages.Count(m => m.StartsWith("GAF file(s) has been generated successfully!")));
            // Names follow "GAF - {month:MMM, yyyy}.xml" in the current culture, e.g. "GAF - Jan,
            // 2026.xml"; both sides are sorted so only the set of names matters.
            Assert.Equal(months.Select(m => string.Format("GAF - {0:MMM, yyyy}.xml", m)).OrderBy(n => n), Directory.GetFiles(perMonth).Select(Path.GetFileName).OrderBy(n => n));
            string name = Path.Combine(combined, string.Format("GAF - {0:MMM, yyyy}", months[0]));
            // The combined folder holds exactly these two files; sorting puts ".txt" before
            // ".xml".
            Assert.Equal(new[] { name + ".txt", name + ".xml" }, Directory.GetFiles(combined).OrderBy(n => n));
            Assert.Contains("Sample Trading", File.ReadAllText(name + ".xml"));
            // The text file: the company line first and the footer of counts and sums last.
            string[] lines = File.ReadAllLines(name + ".txt");
            Assert.StartsWith("C|Sample Trading|", lines.First());
            // With no transactions, the footer's first count is 0.
            Assert.StartsWith("F|0|", lines.Last());
        }

        // A code of 6% posted to its own tax account.
        TaxCodes SixPercent(IObjectSpace os, string code, bool output, TaxTypes standard, GLAccount account)
        {
            // The rate is a fraction, 0.06 for 6%; callers may overwrite it, and account may be
            // null when nothing is posted.
            TaxCodes tax = os.CreateObject<TaxCodes>();
            tax.TaxCode = code; tax.Description = code; tax.TaxType = standard;
            tax.TaxRate = 0.06m; tax.IsOutputTax = output; tax.GLAccount = account;
            return tax;
        }

        [Fact]
        public void TaxDetailTakesEachTaxableLineWithItsPostedTaxAndItsDocumentsCustomerOrSupplier()
        {
            // Start returns the object space and leaves the application set up, which later lines
            // use as application.
            IObjectSpace os = Start();
            var profile = os.GetObjectByKey<CompanyProfile>(1);
            profile.CompanyName = "Sample Trading"; profile.RegNo = "123-456-789";
            TaxTypes standard = os.GetObjectByKey<TaxTypes>(TaxTypes.StandardRatedKey);
            // SR is an output tax code posting to 400-100, TX an input tax code posting to
            // 300-200.
            TaxCodes sr = SixPercent(os, "SR", true, standard, Account(os, "400-100")), tx = SixPercent(os, "TX", false, standard, Account(os, "300-200"));
            var debtor = Customer(os, Account(os, "300-100"));
            debtor.RegistrationNo = "111-222-333"; debtor.Address1 = "1 Jalan Satu";
            var creditor = os.CreateObject<PelriNo.BO.AP.Creditors>();
            creditor.CompanyName = "First Supplier"; creditor.RegistrationNo = "444-555-666";
            // The supplier reuses the customer's term; the currency comes from the base class's
            // local.
            creditor.ControlAccount = Account(os, "400-000"); creditor.Currency = local; creditor.Term = debtor.Term;
            GLAccount sales = Account(os, "500-000", "Sales Hardware"), purchases = Account(os, "610-000");
            os.CommitChanges();
            var gaf = new GenerateGAF(Guid.Empty);
            Window gafWindow = OpenDetailView(application, os, gaf, false);
            // The day after FromDate, so both journals fall in the first month covered by GAF, the
            // draft return and the BIR file.
            DateTime day = gaf.FromDate.AddDays(1);
            // A sale: customer Dr 1,060, sales Cr 1,000 SR; a purchase: purchases Dr 400 TX, supplier Cr 424.
            Journal sale = os.CreateObject<Journal>(), purchase = os.CreateObject<Journal>();
            sale.DocDate = purchase.DocDate = day;
            Line(os, sale, debtor.GLAccount, 1060m, 0m);
            // Taxable lines are created with zero amounts and get their foreign amount after the
            // tax code is set. At 6%, 1,000 of sales gives 60 output tax and 400 of purchases
            // gives 24 input tax.
            JournalDetail line = Line(os, sale, sales, 0m, 0m);
            line.TaxCode = sr; line.CreditForeign = 1000m;
            line = Line(os, purchase, purchases, 0m, 0m);
            line.TaxCode = tx; line.DebitForeign = 400m;
            Line(os, purchase, creditor.GLAccount, 0m, 424m);
            var draft = os.CreateObject<TaxReturns>();
            // The draft covers FromDate's whole month, e.g. 1 Jan to 31 Jan.
            draft.TaxableStartDate = gaf.FromDate; draft.TaxableEndDate = gaf.FromDate.AddMonths(1).AddDays(-1);
            var dat = os.CreateObject<GenerateBIRDAT>();
            // A VAT sales file for that same month, so only the sale should appear in it.
            dat.TaxableMonth = day.Month; dat.TaxableYear = day.Year; dat.TransactionType = TransactionType.VATSales;
            os.CommitChanges();
            string folder = TempFolder();
            AnsweringMessaging.Instance.Answer = DialogResult.No;

            // The draft's view is opened before generating; its taxes are asserted at the end as
            // 60 output and 24 input.
            OpenDetailView(application, os, draft, false);
            gaf.PrintInOneFile = true;
            // Only the TXT action runs here, and with PrintInOneFile set it writes a single GAF
            // text file.
            AnswerNextDialog(folder);
            ((DevExpress.ExpressApp.Actions.SimpleAction)gafWindow.Actions.Single(a => a.Id == "GenerateGAFTXT")).DoExecute();
            Window datWindow = OpenDetailView(application, os, dat, false);
            // A fresh dialog answer for the DAT action, into the same folder, so each file type is
            // found there by pattern.
            AnswerNextDialog(folder);
            ((DevExpress.ExpressApp.Actions.SimpleAction)datWindow.Actions.Single(a => a.Id == "GenerateBIRDAT")).DoExecute();

            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            Assert.Equal(new[] { 60m, 24m }, new[] { draft.OutputTax, draft.InputTax });
            // Single proves the GAF run wrote exactly one text file.
            string[] gafLines = File.ReadAllLines(Directory.GetFiles(folder, "GAF*.txt").Single());
            // Only purchase (P) and sale (S) lines are kept, cut to their first three fields:
            // type, party name and registration number, in file order.
            Assert.Equal(new[] { "P|First Supplier|444-555-666", "S|First Customer|111-222-333" }, gafLines.Where(l => l[0] == 'P' || l[0] == 'S').Select(l => string.Join("|", l.Split('|').Take(3))));
            // Taxable amount, tax and tax code appear in the line: 400.00 and 24.00 under TX for
            // the purchase.
            Assert.Contains("|400.00|24.00|TX|", gafLines.Single(l => l[0] == 'P'));
            Assert.Contains("|1000.00|60.00|SR|", gafLines.Single(l => l[0] == 'S'));
            string[] dats = File.ReadAllLines(Directory.GetFiles(folder, "*.DAT").Single());
            // One detail line: the customer's TIN, name and address, its sales and output tax.
            Assert.Equal(2, dats.Length);
            // Fields of the single detail line.
            string[] detail = dats[1].Split(',');
            // Field 2 is the customer's TIN with hyphens removed, field 3 its name, field 7 its
            // first address line.
            Assert.Equal(new[] { "111222333", "First Customer", "1 Jalan Satu" }, new[] { detail[2], detail[3], detail[7] });
            // Fields 11 and 12 are the sales amount and output tax, parsed with the invariant
            // culture.
            Assert.Equal(new[] { 1000m, 60m }, new[] { 11, 12 }.Select(f => decimal.Parse(detail[f], System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void ANewTaxReturnsOutputTaxIsALinkThatListsTheSalesTaxableLines()
        {
            IObjectSpace os = Start();
            TaxTypes standard = os.GetObjectByKey<TaxTypes>(TaxTypes.StandardRatedKey);
            TaxCodes sr = SixPercent(os, "SR", true, standard, Account(os, "400-100"));
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-000", "Sales Hardware");
            os.CommitChanges();
            // The wizard's period is read from the same session the journal is saved in, and the
            // sale is dated on its first day.
            GSTSetting.GetTaxablePeriod(((DevExpress.ExpressApp.Xpo.XPObjectSpace)os).Session, out DateTime from, out DateTime to);
            // The sale in the wizard's period: bank Dr 1,060, sales Cr 1,000 SR.
            Journal sale = os.CreateObject<Journal>();
            sale.DocDate = from;
            Line(os, sale, bank, 1060m, 0m);
            JournalDetail line = Line(os, sale, sales, 0m, 0m);
            line.TaxCode = sr; line.CreditForeign = 1000m;
            os.CommitChanges();
            // No extra wizard action for a GST return; the advisor is discarded and only the shown
            // return's window is kept.
            var (_, shown) = NewReturnThroughTheWizard(application, typeof(TaxReturns), null);
            var view = (DetailView)shown.View;
            // Controls must exist before the property editors can be checked and their text read.
            view.CreateControls();
            // Both tax fields use the link editor; the output one shows 60, which is 6% of 1,000,
            // formatted as N2.
            var link = Assert.IsType<PelriNo.GST.Win.Editors.TaxReturnLinkPropertyEditor>(view.FindItem(nameof(TaxReturns.OutputTax)));
            Assert.IsType<PelriNo.GST.Win.Editors.TaxReturnLinkPropertyEditor>(view.FindItem(nameof(TaxReturns.InputTax)));
            Assert.Equal(60m.ToString("N2"), link.Control.Text);

            // Double-clicking the link opens its lines.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link.Control, new object[] { EventArgs.Empty });

            // The link opens a list view as the last window; it holds exactly one tax detail item,
            // for the single taxable line.
            var item = (GSTTaxDetailItem)((ListView)application.ShowViewStrategy.Windows.Last().View).CollectionSource.List.Cast<object>().Single();
            Assert.Equal(new[] { 1000m, 60m }, new[] { item.TaxableAmountLocal, item.TaxAmountLocal });
            // The item points back to the journal it came from.
            Assert.Equal(sale.Id, item.DocumentId);
        }

        [Fact]
        public void SavingAJournalWithAnImportedServiceLineAsksWhetherToPostItsEntry()
        {
            IObjectSpace os = Start();
            GLAccount[] accounts = { Account(os, "900-000"), Account(os, "310-000") };
            os.CommitChanges();
            var jv = os.CreateObject<Journal>();
            // A 100 debit tagged as an imported service, balanced by a 100 credit on the next
            // line.
            Line(os, jv, accounts[0], 100m, 0m).TaxClass = PelriNo.Common.TaxClass.ImportedServices;
            Line(os, jv, accounts[1], 0m, 100m);
            OpenDetailView(application, os, jv, false);
            AnsweringMessaging.Instance.Messages.Clear();

            // Cancel stops the save; Yes marks the entry to be posted and saves.
            AnsweringMessaging.Instance.Answer = DialogResult.Cancel;
            os.CommitChanges();
            // Still modified, so the Cancel answer stopped the save.
            Assert.True(os.IsModified);
            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            os.CommitChanges();

            Assert.False(os.IsModified);
            Assert.True(jv.IsImportedServicePosted);
            // The question was asked on both saves, the cancelled one and the accepted one.
            Assert.Equal(2, AnsweringMessaging.Instance.Messages.Count(m => m.StartsWith("Transaction consists imported service item(s).")));
        }

        [Fact]
        public void AConsolidatedTaxCodesRateIsTheSumOfItsChildrenAsTheirCodesArePickedOrCleared()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            TaxTypes standard = os.GetObjectByKey<TaxTypes>(TaxTypes.StandardRatedKey);
            // Both children start from the helper's 6% and get their own rates next: 8% and 2.5%.
            TaxCodes vat = SixPercent(os, "VAT", true, standard, null), nbt = SixPercent(os, "NBT", true, standard, null);
            vat.TaxRate = 0.08m; nbt.TaxRate = 0.025m;
            // The consolidated code's own 6% is not expected to survive; its rate is recomputed
            // from its children.
            TaxCodes both = SixPercent(os, "VAT+NBT", true, os.GetObjectByKey<TaxTypes>(TaxTypes.ConsolidatedKey), null);
            // Two new child rows; the second one's code is picked first.
            TaxCodeChildLinks first = os.CreateObject<TaxCodeChildLinks>(), second = os.CreateObject<TaxCodeChildLinks>();
            // Both rows are added while their codes are still empty.
            both.TaxCodeChildLinksCollection.Add(first); both.TaxCodeChildLinksCollection.Add(second);

            second.TaxCode = nbt;
            first.TaxCode = vat;
            // 0.08 + 0.025 = 0.105, whichever row was filled first.
            Assert.Equal(0.105m, both.TaxRate);
            first.TaxCode = null;
            // Clearing a child's code takes its rate out of the sum, leaving 0.025.
            Assert.Equal(0.025m, both.TaxRate);
        }

        [Fact]
        public void AZeroRatedExportLineCaptionsItsTaxClassColumnsAsCountryAndK2()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var zda = os.CreateObject<TaxCodes>();
            // A zero-rated export code, marked by its ZDA tax description.
            zda.TaxCode = "ZDA"; zda.Description = "Zero-rated export"; zda.TaxDescription = PelriNo.Common.TaxDescription.ZDA;
            var line = os.CreateObject<JournalDetail>();
            // The line is put in a journal's details before it is shown.
            os.CreateObject<Journal>().Details.Add(line);
            // A non-persistent collection source holding just this one line feeds the list view.
            var source = new NonPersistentCollectionSource(os, typeof(JournalDetail));
            source.Add(line);
            ListView view = application.CreateListView(application.GetListViewId(typeof(JournalDetail)), source, true);
            Window window = application.CreateWindow(TemplateContext.View, null, false);
            window.SetView(view);
            view.CreateControls();
            var grid = ((DevExpress.ExpressApp.Win.Editors.GridListEditor)view.Editor).GridView;
            // The grid is hosted on a shown form before its columns are checked.
            using (var form = new Form())
            {
                form.Controls.Add((Control)view.Control);
                form.Show();
                // The tax class column is hidden until the line has a code that needs it.
                Assert.False(grid.Columns["TaxClassValue"].Visible);

                // Picking the export code relabels both tax class columns and shows them.
                line.TaxCode = zda;

                Assert.Equal("Country", grid.Columns["TaxClassValue"].Caption);
                Assert.Equal("K2/Export Declaration #", grid.Columns["TaxClassValueRef"].Caption);
                Assert.True(grid.Columns["TaxClassValue"].Visible && grid.Columns["TaxClassValueRef"].Visible);
                // The line stays the focused row after the change.
                Assert.Same(line, grid.GetFocusedRow());
            }
        }

        // New on a list view of returns, the bank reconciliation question answered OK: the wizard's
        // window (shown, not modal here) and the new return's.
        static (GSTAdvisor, Window) NewReturnThroughTheWizard(PelriNoWinApplication application, Type returnType, string wizardAction)
        {
            // The same non-modal strategy as the tests use, so the wizard and the new return stay
            // in the Windows list.
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            ListView list = application.CreateListView(application.CreateObjectSpace(), returnType, true);
            Window window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(list);
            // Null for GST returns; an SST return first runs the named wizard action on the list
            // window.
            if (wizardAction != null)
                ((DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == wizardAction)).DoExecute();
            // The bank reconciliation question is answered OK so the wizard goes ahead.
            AnsweringMessaging.Instance.Answer = DialogResult.OK;
            AnsweringMessaging.Instance.Messages.Clear();
            var newAction = window.GetController<DevExpress.ExpressApp.SystemModule.NewObjectViewController>().NewObjectAction;

            // The New action has exactly one item, the list's own type.
            newAction.DoExecute(newAction.Items.Single());

            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            // Exactly one message is shown: the bank reconciliation question.
            Assert.StartsWith("Have you done the bank reconciliation", AnsweringMessaging.Instance.Messages.Single());
            // The wizard's window is found by its current object; the new return's window is the
            // last one.
            var advisor = (GSTAdvisor)application.ShowViewStrategy.Windows.Single(w => w.View?.CurrentObject is GSTAdvisor).View.CurrentObject;
            return (advisor, application.ShowViewStrategy.Windows.Last());
        }

        [Fact]
        public void NewGSTReturnRunsTheWizardAndStartsAsAnInquiryOfItsPeriod()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            var (advisor, shown) = NewReturnThroughTheWizard(application, typeof(TaxReturns), null);

            var created = Assert.IsType<TaxReturns>(shown.View.CurrentObject);
            // The wizard period is set, and the new return's start and end dates are copied from
            // it.
            Assert.NotEqual(DateTime.MinValue, advisor.DateFrom);
            Assert.Equal(advisor.DateFrom, created.TaxableStartDate);
            Assert.Equal(advisor.DateTo, created.TaxableEndDate);
            // A new GST return starts in Inquiry status.
            Assert.Equal(TaxReturnStatus.Inquiry, created.Status);
        }

        [Fact]
        public void NewSSTReturnTakesItsWizardsPeriodAndStartsAsADraft()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            var (advisor, shown) = NewReturnThroughTheWizard(application, typeof(SSTReturns), "SST Wizard");

            var created = Assert.IsType<SSTReturns>(shown.View.CurrentObject);
            Assert.IsType<SSTAdvisor>(advisor);
            Assert.Equal(advisor.DateFrom, created.TaxableStartDate);
            Assert.Equal(advisor.DateTo, created.TaxableEndDate);
            // A new SST return starts in Draft status, unlike the GST one.
            Assert.Equal(TaxReturnStatus.Draft, created.Status);
        }

        [Fact]
        public void AReceiptKnockingOffABadDebtReliefIsRefusedOnSaving()
        {
            IObjectSpace os = Start();
            GLAccount[] accounts = { Account(os, "300-100"), Account(os, "900-000"), Account(os, "310-000") };
            var debtor = Customer(os, accounts[0]);
            os.CommitChanges();
            var relief = os.CreateObject<Journal>();
            // A journal flagged as bad debt relief writing 100 off the customer's account.
            relief.IsBadDebtRelief = true;
            // The customer line is kept so the receipt can pick it out among its knock-off items.
            JournalDetail written = Line(os, relief, debtor.GLAccount, 100m, 0m);
            Line(os, relief, accounts[1], 0m, 100m);
            os.CommitChanges();
            var receipt = os.CreateObject<PelriNo.BO.AR.ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = accounts[2]; receipt.Amount = 100m;
            OpenDetailView(application, os, receipt.ARMatch, false);

            // Paying the full 100 against the written-off line is what makes the save fail.
            receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == written).Payment = 100m;

            var refused = Assert.Throws<UserFriendlyException>(() => os.CommitChanges());
            // The refusal message points to a bad debt recovery instead.
            Assert.Contains("post it as a bad debt recovery", refused.Message);
        }

        [Fact]
        public void GSTGroupRefusesANewReturnWhileACompanysDatabaseVersionDiffers()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            IObjectSpace os = application.CreateObjectSpace();
            var group = os.CreateObject<GSTGroupProfile>();
            group.CompanyName = "Sample Group"; group.GSTRegNo = "001122334455";
            // A company with no connection string keeps the version it has; the current
            // database's version is read through its own connection, which the in-memory store
            // has not, so it reads as none.
            var company = os.CreateObject<GSTDbItem>();
            // The stored version 20.1 differs from the current one, which reads as none, so the
            // new return is refused.
            company.CompanyName = "Sample Trading"; company.DbVersion = "20.1";
            group.Companies.Add(company);
            os.CommitChanges();
            Window window = OpenDetailView(application, os, group, false);
            var controller = window.GetController<PelriNo.GST.Win.Controllers.GSTGroupViewController>();

            var refused = Assert.Throws<UserFriendlyException>(() => controller.ActionGSTReturn.DoExecute());
            // The message names the company and its version as "Sample Trading::20.1".
            Assert.StartsWith("Database [Sample Trading::20.1] is not consistent with current database version", refused.Message);

            // With no version on either side they agree, and the same action goes ahead.
            company.DbVersion = null;
            controller.ActionGSTReturn.DoExecute();
            var created = Assert.IsType<TaxReturns>(application.ShowViewStrategy.Windows.Last().View.CurrentObject);
            // The new return belongs to the group it was started from.
            Assert.Equal(group.Id, created.GSTGroup.Id);
        }

        [Fact]
        public void DecliningTheBankReconciliationQuestionCreatesNoReturnAndOpensNoWizard()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            ListView list = application.CreateListView(application.CreateObjectSpace(), typeof(TaxReturns), true);
            Window window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(list);
            var newAction = window.GetController<DevExpress.ExpressApp.SystemModule.NewObjectViewController>().NewObjectAction;
            // Cancel declines the bank reconciliation question.
            AnsweringMessaging.Instance.Answer = DialogResult.Cancel;

            newAction.DoExecute(newAction.Items.Single());

            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            // Neither a return nor a wizard window may be open afterwards.
            Assert.DoesNotContain(application.ShowViewStrategy.Windows, w => w.View?.CurrentObject is TaxReturns || w.View?.CurrentObject is GSTAdvisor);
        }

        [Fact]
        public void AJournalWithNoImportedServiceLineIsSavedUnpostedWithoutAsking()
        {
            IObjectSpace os = Start();
            GLAccount[] accounts = { Account(os, "900-000"), Account(os, "310-000") };
            os.CommitChanges();
            var jv = os.CreateObject<Journal>();
            // Set on purpose, to show that saving clears it when no line is an imported service.
            jv.IsImportedServicePosted = true;
            Line(os, jv, accounts[0], 100m, 0m);
            Line(os, jv, accounts[1], 0m, 100m);
            OpenDetailView(application, os, jv, false);
            AnsweringMessaging.Instance.Messages.Clear();

            os.CommitChanges();

            Assert.False(jv.IsImportedServicePosted);
            // No question was asked, since no line is tagged as an imported service.
            Assert.Empty(AnsweringMessaging.Instance.Messages);
        }

        [Fact]
        public void BIRImportationNetsAMatchedCreditNoteIntoItsImportAndLeavesTheCreditNoteOut()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var profile = os.GetObjectByKey<CompanyProfile>(1);
            profile.CompanyName = "Sample Trading"; profile.RegNo = "123-456-789";
            Guid invoiceId = Guid.NewGuid(), creditNoteId = Guid.NewGuid();
            var imported = os.CreateObject<PelriNo.AP.BO.ReliefImportation>();
            // The import: a purchase invoice released 10 March 2026 with landed cost 1,000 and VAT
            // 120.
            imported.TransactionType = "PI"; imported.TransactionId = invoiceId; imported.TaxMonth = imported.ReleaseDate = new DateTime(2026, 3, 10);
            imported.SellerName = "Overseas Seller"; imported.TotalLandedCost = 1000m; imported.Exempt = 0m; imported.VAT = 120m;
            os.CommitChanges(); // each entry takes the next free sequence number, its key
            var returned = os.CreateObject<PelriNo.AP.BO.ReliefImportation>();
            // A credit note of 200 with 24 VAT, later matched to the import.
            returned.TransactionType = "CCN"; returned.TransactionId = creditNoteId; returned.TaxMonth = returned.ReleaseDate = new DateTime(2026, 3, 20);
            returned.SellerName = "Overseas Seller"; returned.TotalLandedCost = 200m; returned.Exempt = 0m; returned.VAT = 24m;
            os.CommitChanges();
            // A second credit note matched to the same import is netted too.
            Guid secondCreditNoteId = Guid.NewGuid();
            var returnedAgain = os.CreateObject<PelriNo.AP.BO.ReliefImportation>();
            returnedAgain.TransactionType = "CCN"; returnedAgain.TransactionId = secondCreditNoteId; returnedAgain.TaxMonth = returnedAgain.ReleaseDate = new DateTime(2026, 3, 22);
            returnedAgain.SellerName = "Overseas Seller"; returnedAgain.TotalLandedCost = 100m; returnedAgain.Exempt = 0m; returnedAgain.VAT = 12m;
            os.CommitChanges();
            // A credit note from another seller, never matched to anything.
            var unmatched = os.CreateObject<PelriNo.AP.BO.ReliefImportation>();
            unmatched.TransactionType = "CCN"; unmatched.TransactionId = Guid.NewGuid(); unmatched.TaxMonth = unmatched.ReleaseDate = new DateTime(2026, 3, 25);
            unmatched.SellerName = "Another Seller"; unmatched.TotalLandedCost = 50m; unmatched.Exempt = 0m; unmatched.VAT = 6m;
            // Each match ties a credit note (CCN, as payment) to the import's invoice (PI, as the
            // item paid for) by their transaction ids.
            var match = os.CreateObject<PelriNo.BO.AP.APMatchedData>();
            match.PaymentId = creditNoteId; match.PaymentType = "CCN"; match.PayForId = invoiceId; match.PayForType = "PI";
            var secondMatch = os.CreateObject<PelriNo.BO.AP.APMatchedData>();
            secondMatch.PaymentId = secondCreditNoteId; secondMatch.PaymentType = "CCN"; secondMatch.PayForId = invoiceId; secondMatch.PayForType = "PI";
            os.CommitChanges();
            var dat = os.CreateObject<GenerateBIRDAT>();
            // March 2026 importations; the file name becomes "123456789I032026.DAT".
            dat.TaxableMonth = 3; dat.TaxableYear = 2026; dat.TransactionType = TransactionType.Importation;
            Window window = OpenDetailView(application, os, dat, false);
            string folder = TempFolder();
            AnswerNextDialog(folder);
            AnsweringMessaging.Instance.Answer = DialogResult.No;

            ((DevExpress.ExpressApp.Actions.SimpleAction)window.Actions.Single(a => a.Id == "GenerateBIRDAT")).DoExecute();

            AnsweringMessaging.Instance.Answer = DialogResult.Yes;
            string[] lines = File.ReadAllLines(Path.Combine(folder, "123456789I032026.DAT"));
            // The header and two detail lines: the unmatched credit note and the netted import.
            // The matched credit notes get no line of their own.
            Assert.Equal(3, lines.Length);
            // Parses a comma-separated field of a given line with the invariant culture.
            Func<int, int, decimal> value = (line, field) => decimal.Parse(lines[line].Split(',')[field], System.Globalization.CultureInfo.InvariantCulture);
            // Dutiable value, charges and VAT: an unmatched credit note's as negative amounts; the
            // import's less its matched credit notes' (1,000 - 200 - 100 and 120 - 24 - 12).
            Assert.Equal(new[] { "Another Seller", "Overseas Seller" }, lines.Skip(1).Select(l => l.Split(',')[4]));
            // Fields 10, 11 and 14 of the unmatched credit note: its 50 and 6 VAT as negatives,
            // with no charges.
            Assert.Equal(new[] { -50m, 0m, -6m }, new[] { 10, 11, 14 }.Select(f => value(1, f)));
            // The import after netting: 700 dutiable value, no charges, 84 VAT.
            Assert.Equal(new[] { 700m, 0m, 84m }, new[] { 10, 11, 14 }.Select(f => value(2, f)));
        }
    }
}
