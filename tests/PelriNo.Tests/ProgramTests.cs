using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Win;

namespace PelriNo.Tests
{
    /// <summary>The setup the job tests share: the program started, the current assets account type and the local currency.</summary>
    public abstract class ProgramTests
    {
        protected PelriNoWinApplication application;
        protected AccountType type;
        protected Currencies local;

        /// <summary>Starts the program and finds the current assets account type and the local currency of the new database.</summary>
        protected virtual IObjectSpace Start()
        {
            application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            type = os.FindObject<AccountType>(new BinaryOperator("AccountCode", nameof(PelriNo.Common.AccType.BCA)));
            local = Currencies.GetLocalCurrency(os);
            return os;
        }

        protected GLAccount Account(IObjectSpace os, string code, string description = null)
        {
            GLAccount account = os.CreateObject<GLAccount>();
            account.Currency = local; account.AccountType = type;
            account.GLAccountCode = code; account.Description = description ?? "Account " + code;
            return account;
        }

        protected Debtors Customer(IObjectSpace os, GLAccount control)
        {
            Terms term = os.CreateObject<Terms>();
            term.Term = "C.O.D."; term.Description = "Cash on delivery";
            Debtors debtor = os.CreateObject<Debtors>();
            debtor.CompanyName = "First Customer";
            debtor.ControlAccount = control; debtor.Currency = local; debtor.Term = term;
            return debtor;
        }

        protected static Invoices Invoice(IObjectSpace os, Debtors debtor, GLAccount sales, decimal amount)
        {
            Invoices invoice = os.CreateObject<Invoices>();
            invoice.Debtor = debtor;
            InvoiceDetails line = os.CreateObject<InvoiceDetails>();
            invoice.Details.Add(line);
            line.GLAccount = sales; line.Amount = amount;
            return invoice;
        }

        // A line is added to the journal first and then filled in, as in the journal's detail grid.
        protected static JournalDetail Line(IObjectSpace os, Journal jv, GLAccount account, decimal debit, decimal credit)
        {
            JournalDetail line = os.CreateObject<JournalDetail>();
            jv.Details.Add(line);
            line.GLAccount = account; line.DebitForeign = debit; line.CreditForeign = credit;
            return line;
        }

        /// <summary>Picks in a detail view's look-up editor the item that shows the text, as a user does.</summary>
        protected static void Pick(DetailView view, string member, string text)
        {
            var edit = (DevExpress.XtraEditors.LookUpEdit)((DevExpress.ExpressApp.Editors.PropertyEditor)view.FindItem(member)).Control;
            edit.SelectedIndex = Enumerable.Range(0, edit.Items.Count).Single(i => edit.GetItemText(edit.Items[i]) == text);
        }

        protected static Window OpenDetailView(XafApplication application, IObjectSpace os, object obj, bool isMain = true)
        {
            DetailView view = application.CreateDetailView(os, obj, true);
            Window window = application.CreateWindow(TemplateContext.View, null, isMain);
            window.SetView(view);
            view.CreateControls();
            return window;
        }

        /// <summary>Opens the form of a view's shortcut. Its look-up lists read through a database connection (see README), and its Load
        /// can stop on options a test doesn't set: such a failure is kept from the message box and from Mono's own handling of it, which
        /// calls Application.Exit and leaves a quit message in the queue that ends a later dialog at once.</summary>
        protected static void OpenForm(XafApplication application, string viewId)
        {
            System.Threading.ThreadExceptionEventHandler handler = (o, e) => { };
            System.Windows.Forms.Application.ThreadException += handler;
            try { application.ProcessShortcut(new ViewShortcut(viewId, null)); }
            finally { System.Windows.Forms.Application.ThreadException -= handler; }
        }

        /// <summary>Clicks the class's entry in the main window's navigation group, as a user does, and gives the main window's view.</summary>
        internal static View Navigate(DevExpress.ExpressApp.Win.WinApplication application, string group, System.Type type)
        {
            const BindingFlags navigation = BindingFlags.Instance | BindingFlags.NonPublic;
            var groups = (IEnumerable<IGrouping<string, System.Type>>)typeof(DevExpress.ExpressApp.Win.WinApplication).GetMethod("NavigationItems", navigation).Invoke(application, null);
            Xunit.Assert.Contains(type, groups.Single(g => g.Key == group));
            typeof(XafApplication).GetProperty(nameof(XafApplication.MainWindow)).SetValue(application, application.CreateWindow(TemplateContext.ApplicationWindow, null, true));
            typeof(DevExpress.ExpressApp.Win.WinApplication).GetMethod("ShowNavigationItem", navigation).Invoke(application, new object[] { type });
            return application.MainWindow.View;
        }
    }
}
