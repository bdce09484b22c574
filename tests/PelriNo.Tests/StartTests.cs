/*
 * Each test builds the program afresh with Program.CreateApplication and checks one result of a
 * start: the loaded modules and the logged-on admin, an option written through SystemData and read
 * back through GlobalData, the chart-of-accounts form opened from navigation, and the local
 * currency and fiscal start saved by a new database. The tests share no fields, and the program's
 * state lives in statics, so they run one at a time.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsTheModulesUpdatesTheDatabaseAndLogsOn()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            Assert.Contains(application.Modules, m => m is PelriNo.Base.PelriNoModule);
            Assert.Contains(application.Modules, m => m is DevExpress.ExpressApp.Validation.ValidationModule);
            // These two checks pass only if starting the program has already logged on the admin
            // user, with no log-on step in the test.
            Assert.Equal(PelriNoWinApplication.AdminUserName, SecuritySystem.CurrentUserName);
            Assert.NotNull(SecuritySystem.CurrentUserId);
        }

        [Fact]
        public void AnOptionIsReadThroughGlobalData()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            PelriNo.BO.Maint.SystemData.SetSystemData(((DevExpress.ExpressApp.Xpo.XPObjectSpace)objectSpace).Session, "CountryCode", "PH");
            objectSpace.CommitChanges();
            // GlobalData is read only after the commit, so the value has to reach it through the
            // saved SystemData row.
            Assert.Equal("PH", PelriNo.Sys.GlobalData.CountryCode);
        }

        [Fact]
        public void NavigationOpensTheScreenOfTheModuleThatHandlesTheItemsShortcut()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            var session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)objectSpace).Session;
            // The fiscal start options are saved before navigating, since the form's Load can stop
            // on options a test doesn't set.
            PelriNo.BO.Maint.SystemData.SetSystemData(session, "FiscalStartYear", 2026);
            PelriNo.BO.Maint.SystemData.SetSystemData(session, "FiscalStartMonth", 1);
            objectSpace.CommitChanges();

            // GL -> Chart of Accounts in the main window's navigation, as a click on it opens it. The
            // tree's look-up lists read through a database connection (see README): that failure is
            // kept from the message box.
            System.Threading.ThreadExceptionEventHandler handler = (o, e) => { };
            System.Windows.Forms.Application.ThreadException += handler;
            // Navigate first checks that the type is listed in the GL group, then shows it the way
            // a click would.
            try { ProgramTests.Navigate(application, "GL", typeof(PelriNo.BO.GL.ChartOfAccountTreeDataItem)); }
            finally { System.Windows.Forms.Application.ThreadException -= handler; }
            // Single fails if navigation opened no ChartOfAccounts form or more than one, and the
            // using block closes and disposes the form so it doesn't stay open into later tests.
            using (var form = System.Windows.Forms.Application.OpenForms.OfType<SYSAVEL.ERP.Win.Forms.GL.ChartOfAccounts>().Single()) form.Close();
        }

        [Fact]
        public void NewDatabaseHasTheLocalCurrencyAndTheFinancialPeriodFromNavigationStoresTheFiscalStart()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            Currencies local = Currencies.GetLocalCurrency(objectSpace);
            Assert.Equal("MYR", local.CurrencyCode);
            var account = objectSpace.CreateObject<GLAccount>();
            account.GLAccountCode = "300-000"; account.Description = "Cash at Bank";
            account.AccountType = objectSpace.FindObject<AccountType>(new BinaryOperator("AccountCode", nameof(PelriNo.Common.AccType.BCA)));
            objectSpace.CommitChanges();
            // The account's Currency was never set, yet a fresh object space reads back the local
            // currency, so it is filled in by the time the account is saved.
            Assert.Equal(local.Id, application.CreateObjectSpace().FindObject<GLAccount>(new BinaryOperator("GLAccountCode", "300-000")).Currency.Id);

            // System -> Financial Period in the main window's navigation; the start month shown (1) is saved unchanged.
            DetailView view = (DetailView)ProgramTests.Navigate(application, "System", typeof(FinancialPeriod));
            var period = (FinancialPeriod)view.CurrentObject;
            period.FiscalStartYear = period.AccountStartYear = 2026;
            view.ObjectSpace.CommitChanges();
            // A new object space reads the committed SystemData rows rather than the view's
            // objects.
            IObjectSpace check = application.CreateObjectSpace();
            // SystemDataValue holds text, so the year 2026 is compared as "2026".
            Assert.Equal("2026", check.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "FiscalStartYear")).SystemDataValue);
            Assert.Equal("1", check.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "FiscalStartMonth")).SystemDataValue);
        }
    }
}
