/*
 * Drives the maintenance screens and helpers through a real application object, one fresh
 * application per test for all but the report-column test. A test opens a view by shortcut, or
 * builds a list or detail view and sets it into a window so its controllers take part. It then
 * edits business objects, commits, and reads the outcome back through a new object space or
 * through SystemData. OpenShortcut, LocalAccount and ReportFormat hold the repeated setup. Some
 * tests replace process-wide state before acting: a trace listener, the security instance, or the
 * show-view strategy. The last group calls calculators, a report property provider and the
 * SystemData period helpers directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Report;
using PelriNo.Common;
using PelriNo.Maintenance;
using PelriNo.Maintenance.Controllers;
using PelriNo.Maintenance.Win.Controllers;
using PelriNo.Security.BO;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Base;
using SYSAVEL.ERP.Sys.Security;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    /// <summary>
    /// Holds no instance state; the helpers are static and each test creates whatever application
    /// and object spaces it needs.
    /// </summary>
    public class MaintenanceJobsTests
    {
        /// <summary>
        /// Opens a view id as a root view and hosts it in a new view window, so window-level
        /// controllers are created for it. The cast throws if the shortcut resolves to anything but
        /// a DetailView. Callers therefore pass ids that yield a single-object detail view even
        /// when the id ends in _ListView.
        /// </summary>
        static DetailView OpenShortcut(PelriNoWinApplication application, string viewId)
        {
            // A null object key asks the shortcut for the view alone, with no particular object to
            // open.
            View view = application.ProcessShortcut(new ViewShortcut(viewId, null));
            application.CreateWindow(TemplateContext.View, null, true).SetView(view);
            return (DetailView)view;
        }

        /// <summary>A GL account in the local currency (a new account's).</summary>
        static GLAccount LocalAccount(IObjectSpace objectSpace, string code)
        {
            // Only created in the given object space, not committed; callers commit it together
            // with whatever refers to it.
            var account = objectSpace.CreateObject<GLAccount>();
            account.GLAccountCode = code;
            account.Description = "Account " + code;
            // Looks the account type up by the code named by AccType.BCA. If no such row has been
            // seeded, FindObject gives null and the account has no type.
            account.AccountType = objectSpace.FindObject<AccountType>(new BinaryOperator("AccountCode", nameof(AccType.BCA)));
            return account;
        }

        [Fact]
        public void SystemOptionsPanelChangeIsStoredAndAudited()
        {
            // Fails early if the maintenance module is not registered, since the views below would
            // then not exist.
            PelriNoWinApplication application = Program.CreateApplication();
            Assert.Contains(application.Modules, m => m is MaintModule);
            // The audit text goes to Trace, so a listener writing into a StringWriter captures it
            // for the assertion after the try block.
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                DetailView view = OpenShortcut(application, "SystemOptions_ListView");
                Assert.NotNull(view.FindItem("GeneralOptions"));
                // Precondition for the next line: the panel can only be expected to be absent
                // while this module is reported as not enabled.
                Assert.False(SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.PackingUOM));
                Assert.Null(view.FindItem("PackingUOMOptions")); // its panel's licence check refuses
                ((SystemOptions)view.CurrentObject).GeneralOptions.AllowModifyAfterKnockOff = true;
                // Committing is what stores the option and writes the audit line. The Flush that
                // follows pushes any buffered text into the writer before the finally block
                // detaches the listener.
                view.ObjectSpace.CommitChanges();
                listener.Flush();
            }
            finally { Trace.Listeners.Remove(listener); }

            // A new object space reads the value from storage rather than from the view's own
            // object space, which still holds the edited object.
            IObjectSpace objectSpace = application.CreateObjectSpace();
            Assert.True(SystemData.GetSystemData<bool>(((XPObjectSpace)objectSpace).Session, "AllowModifyAfterKnockOff"));
            // The expected text records the old and the new value, False then True, for the
            // changed option.
            Assert.Contains("AllowModifyAfterKnockOff: False -> True", trace.ToString());
        }

        [Fact]
        public void FinancialPeriodIsStoredRefusesAStartAfterCutOffAndLocksOnceGLTransactionsExist()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            DetailView view = OpenShortcut(application, "FinancialPeriod_ListView");
            var period = (FinancialPeriod)view.CurrentObject;
            // A fiscal start of month 1 with an accounting start of month 3 in the same year is
            // accepted, and the first commit stores the year.
            period.FiscalStartYear = 2024;
            period.FiscalStartMonth = 1;
            period.AccountStartYear = 2024;
            period.AccountStartMonth = 3;
            view.ObjectSpace.CommitChanges();
            Assert.Equal(2024, SystemData.GetSystemData<int>(((XPObjectSpace)application.CreateObjectSpace()).Session, "FiscalStartYear"));

            // Moving the fiscal start to month 6 places it after the accounting start of month 3,
            // so the next commit must fail validation.
            period.FiscalStartMonth = 6;
            Assert.Throws<ValidationException>(() => view.ObjectSpace.CommitChanges());

            ((XPObjectSpace)application.CreateObjectSpace()).Session.ExecuteNonQuery("INSERT INTO GLTransactions (Description) VALUES (@p0)", "Opening balance");
            // The raw INSERT above writes a GL transaction row without going through a business
            // object. A view opened afterwards is expected to lock the fiscal start year because
            // such rows now exist.
            view = OpenShortcut(application, "FinancialPeriod_ListView");
            Assert.False(((PropertyEditor)view.FindItem("FiscalStartYear")).Enabled);
        }

        [Fact]
        public void CashRoundingDefaultIsPutOnANewDocumentAndTheLastChoiceIsRemembered()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace setup = application.CreateObjectSpace();
            // Three local accounts: a bank account for the receipt header, an income account for
            // its line, and the rounding adjustment account. The default interface account row is
            // keyed by the integer value of its DIAType.
            GLAccount bank = LocalAccount(setup, "310-000"), income = LocalAccount(setup, "510-000");
            setup.GetObjectByKey<DefaultInterfaceAccounts>((int)DIAType.RoundingAdjustment).GLAccount = LocalAccount(setup, "590-000");
            // Committed before the receipt view opens, so the view's object space can fetch these
            // accounts with GetObject.
            setup.CommitChanges();

            DetailView view = OpenShortcut(application, "Receipt_DetailView");
            var receipt = (Receipt)view.CurrentObject;
            Assert.False(receipt.IsRounding); // no rounding options, no choice saved yet
            // Objects from the setup space cannot be assigned directly into the view's object
            // space; GetObject gives the view's own copy.
            receipt.GLAccount = view.ObjectSpace.GetObject(bank);
            ReceiptDetail line = view.ObjectSpace.CreateObject<ReceiptDetail>();
            receipt.Details.Add(line);
            line.GLAccount = view.ObjectSpace.GetObject(income);
            line.Amount = 10.03m;
            // Turning rounding on and committing is the choice that should be remembered for the
            // next new receipt.
            receipt.IsRounding = true;
            view.ObjectSpace.CommitChanges();

            // A second, newly opened receipt view must start with IsRounding already true, taken
            // from the saved choice.
            Assert.True(((Receipt)OpenShortcut(application, "Receipt_DetailView").CurrentObject).IsRounding);
        }

        [Fact]
        public void SavingADefaultTransactionCodeClearsTheOtherDefaultsOfItsType()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            // Takes the first seeded default code; the new code copies its type, so two defaults
            // of one type exist until the commit.
            TransactionCodes seeded = objectSpace.GetObjects<TransactionCodes>().First(c => c.IsDefault);
            TransactionCodes code = objectSpace.CreateObject<TransactionCodes>();
            code.CodeType = seeded.CodeType;
            code.Name = "Second";
            code.Format = "X<000000>";
            code.IsDefault = true;
            // The view is put into a window before the commit, so view controllers can react to
            // the save and clear the other defaults.
            application.CreateWindow(TemplateContext.View, null, true).SetView(application.CreateDetailView(objectSpace, code));
            objectSpace.CommitChanges();

            IObjectSpace check = application.CreateObjectSpace();
            // Read through a new object space after the commit. The seeded code must have lost its
            // default and the new one kept it; the new code's Id is read only after the commit.
            Assert.False(check.GetObjectByKey<TransactionCodes>(seeded.Id).IsDefault);
            Assert.True(check.GetObjectByKey<TransactionCodes>(code.Id).IsDefault);
        }

        [Fact]
        public void UserAndRoleDefaultSettingsActionsStayHiddenWhileUserManagementIsNotLicensed()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            // Precondition: the user-management module is reported off, which is the case in which
            // both actions must stay inactive.
            Assert.False(SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.UserManagement, ModuleType.ModuleValue2));
            IObjectSpace objectSpace = application.CreateObjectSpace();
            Window users = application.CreateWindow(TemplateContext.View, null, true);
            users.SetView(application.CreateListView(objectSpace, typeof(SysaVelUser), true));
            // Checks one activation key rather than the whole Active state, so only the reason the
            // test is about is tested.
            Assert.False(users.GetController<UserSettingsController>().ActionUserSetting.Active["UserRoleSetting"]);
            // the program's role class is not in the first commit: the stored roles under the view id it names
            Window roles = application.CreateWindow(TemplateContext.View, null, true);
            roles.SetView(application.CreateListView("SysaVelUserRole_ListView", application.CreateCollectionSource(objectSpace, typeof(SecuritySystemRole), "SysaVelUserRole_ListView"), true));
            Assert.False(roles.GetController<UserRoleSettingsController>().ActionUserRoleSetting.Active["UserRoleSetting"]);
        }

        [Fact]
        public void ServerCredentialSettingEncryptsThePasswordAndWritesTheThreeValues()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // the plain host: no dialog on screen
            Window main = application.CreateWindow(TemplateContext.ApplicationWindow, null, true);
            // Single() also checks that this controller offers exactly one action.
            PopupWindowShowAction action = (PopupWindowShowAction)main.GetController<ServerCredentialViewController>().Actions.Single();
            // DoExecute returns true only when the action actually ran, and it builds the popup
            // window used below.
            Assert.True(action.DoExecute());
            var setting = (ServerCredentialSetting)action.PopupWindow.View.CurrentObject;
            setting.Domain = "upgrade.example";
            setting.UserName = "maint";
            setting.DPassword = "s3cret";
            // Accepting the dialog is what writes the domain, user name and password into
            // SystemData.
            action.PopupWindow.GetController<DialogController>().AcceptAction.DoExecute();

            var session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
            Assert.Equal("upgrade.example", SystemData.GetSystemData<string>(session, "UPGRADE_SERVER_DOMAIN"));
            Assert.Equal("maint", SystemData.GetSystemData<string>(session, "UPGRADE_SERVER_USERNAME"));
            string stored = SystemData.GetSystemData<string>(session, "UPGRADE_SERVER_PASSWORD");
            // The stored password must differ from the plain text yet decrypt back to it, so it is
            // kept encrypted and can be reversed.
            Assert.NotEqual("s3cret", stored);
            Assert.Equal("s3cret", RijndaelCryptography.Decrypt(stored));
        }

        [Fact]
        public void DefaultInterfaceAccountsMatrixListsTheTypesAndSavesAnEditedAccount()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            DetailView view = OpenShortcut(application, "DefaultInterfaceAccountMatrix_ListView");
            var matrix = (DefaultInterfaceAccountMatrix)view.CurrentObject;
            var types = matrix.MatrixItems.Select(i => i.DIAType).ToList();
            // The count equals the distinct count only when no DIAType appears twice in the
            // matrix.
            Assert.Equal(types.Count, types.Distinct().Count());
            Assert.Contains(DIAType.BankCharges, types);
            Assert.DoesNotContain(DIAType.AccruedAccountsPayable, types); // its licence check refuses

            // The new account is made in the view's own object space, so one commit saves both the
            // account and the matrix row.
            matrix.MatrixItems.Single(i => i.DIAType == DIAType.BankCharges).GLAccount = LocalAccount(view.ObjectSpace, "910-000");
            view.ObjectSpace.CommitChanges();

            // GetDIA reads the saved row back by its type through a fresh session.
            Assert.Equal("910-000", DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, ((XPObjectSpace)application.CreateObjectSpace()).Session).GLAccountCode);
        }

        [Fact]
        public void EditingADefaultInterfaceAccountInItsDialogShowsTheSavedAccountInTheList()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            // With the plain strategy, the dialog that the action opens is recorded in
            // ShowViewStrategy.Windows instead of being shown.
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            IObjectSpace listSpace = application.CreateObjectSpace();
            ListView list = application.CreateListView(listSpace, typeof(DefaultInterfaceAccounts), true);
            Window window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(list);
            // The row is fetched from the list's own object space, so the final check shows
            // whether that space sees the dialog's saved change.
            var row = listSpace.GetObjectByKey<DefaultInterfaceAccounts>((int)DIAType.BankCharges);
            list.CurrentObject = row;

            Assert.True(window.GetController<DIACustomProcessController>().Actions.OfType<SimpleAction>().Single(a => a.Id == "EditDIAAccount").DoExecute());
            // The last recorded window is the dialog the edit action has just opened.
            Window dialog = application.ShowViewStrategy.Windows.Last();
            ((DefaultInterfaceAccounts)dialog.View.CurrentObject).GLAccount = LocalAccount(dialog.View.ObjectSpace, "910-000");
            // Accepting commits the dialog's separate object space; the list row must then reflect
            // the new account.
            dialog.GetController<DialogController>().AcceptAction.DoExecute();

            // The null-conditional turns a missing account into a plain failed assertion instead
            // of an exception.
            Assert.Equal("910-000", row.GLAccount?.GLAccountCode);
        }

        /// <summary>
        /// Builds one report-format row for a form and report, holding a single detail that marks
        /// the given user's choice as default. GetObject lets callers pass objects from another
        /// object space; nothing is committed here.
        /// </summary>
        static UserDefaultReportFormats ReportFormat(IObjectSpace objectSpace, ReportForm form, SysaVelReportData report, SysaVelUser user)
        {
            var format = objectSpace.CreateObject<UserDefaultReportFormats>();
            format.ReportFormList = objectSpace.GetObject(form);
            format.Report = objectSpace.GetObject(report);
            var detail = objectSpace.CreateObject<UserDefaultReportFormatDetails>();
            detail.User = objectSpace.GetObject(user);
            detail.IsDefault = true;
            format.UserDefaultReportFormatDetailsCollection.Add(detail);
            return format;
        }

        [Fact]
        public void SavingAUserDefaultReportFormatMakesItTheDefaultAndClearsTheOthers()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace setup = application.CreateObjectSpace();
            var clerk = setup.CreateObject<SysaVelUser>();
            clerk.UserName = "Clerk";
            var form = setup.CreateObject<ReportForm>();
            form.DisplayName = "Financial period listing";
            // Both reports share FinancialPeriod as their parameters type, so choosing one as
            // default has to displace the other.
            SysaVelReportData first = setup.CreateObject<SysaVelReportData>(), second = setup.CreateObject<SysaVelReportData>();
            first.DisplayName = "Plain";
            second.DisplayName = "Detailed";
            first.ParametersObjectType = second.ParametersObjectType = typeof(FinancialPeriod);
            // The older format, for the second report, is committed first and starts out as the
            // clerk's default.
            UserDefaultReportFormats older = ReportFormat(setup, form, second, clerk);
            setup.CommitChanges();
            // Makes the clerk the current user seen through SecuritySystem, so code that asks for
            // the current user finds the clerk.
            SecuritySystem.SetInstance(new SecurityStrategy { User = clerk, UserId = clerk.Oid, UserName = clerk.UserName });

            IObjectSpace editing = application.CreateObjectSpace();
            UserDefaultReportFormats format = ReportFormat(editing, form, first, clerk);
            application.CreateWindow(TemplateContext.View, null, true).SetView(application.CreateDetailView(editing, format));
            editing.CommitChanges();

            IObjectSpace check = application.CreateObjectSpace();
            // The default report's id is stored in SystemData under the full name of the
            // parameters type, here the first report's id.
            Assert.Equal(first.Id.ToString(), SystemData.GetSystemData<string>(((XPObjectSpace)check).Session, typeof(FinancialPeriod).FullName));
            // The older format's only detail must now be non-default, while the newly saved one
            // stays default.
            Assert.False(check.GetObjectByKey<UserDefaultReportFormats>(older.Id).UserDefaultReportFormatDetailsCollection.Single().IsDefault);
            Assert.True(check.GetObjectByKey<UserDefaultReportFormats>(format.Id).UserDefaultReportFormatDetailsCollection.Single().IsDefault);
        }

        [Fact]
        public void FinanceChargeItemsAreEnabledOnlyWithLatePaymentCharges()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            // Built straight on the session rather than through CreateObject, then shown in a
            // detail view hosted in a window.
            var options = new FinanceChargeOptions(((XPObjectSpace)objectSpace).Session);
            DetailView view = application.CreateDetailView(objectSpace, options);
            application.CreateWindow(TemplateContext.View, null, true).SetView(view);
            // Setting true and then false makes sure a real change to false is raised, whatever
            // the initial value was, so the editors are switched off.
            options.LatePaymentCharges = true;
            options.LatePaymentCharges = false;
            Assert.False(((PropertyEditor)view.FindItem("AnnualInterestRate")).Enabled);
            // the choice of date to charge from is a radio group that the program's controller switches
            var calculateFrom = (DevExpress.XtraEditors.RadioGroup)((PropertyEditor)view.FindItem("CalculateLatePaymentChargesFrom")).Control;
            Assert.False(calculateFrom.Enabled);
            options.LatePaymentCharges = true;
            // Turning the option back on must enable both the rate editor and the radio group.
            Assert.True(((PropertyEditor)view.FindItem("AnnualInterestRate")).Enabled);
            Assert.True(calculateFrom.Enabled);
        }

        [Fact]
        public void UpdatersSeedANewDatabase()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            var session = ((XPObjectSpace)objectSpace).Session;

            // SystemData keeps its values as text, so the seeded flag is compared as the string
            // True.
            Assert.Equal("True", objectSpace.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "ShowCancelledWatermark")).SystemDataValue);
            Assert.Equal("Footer", SystemData.GetSystemData<string>(session, "ReportDateTimeStampLocation")); // its INSERT names no columns
            Assert.NotEmpty(objectSpace.GetObjects<TransactionCodes>());
            // Checks that a seeded description row exists for the cash sales title.
            Assert.Equal("SALES", objectSpace.FindObject<Descriptions>(new BinaryOperator("OwnerCode", "CashSales.Title")).Description);
            Assert.NotNull(objectSpace.FindObject<ValidPostingPeriods>(new BinaryOperator("UserName", "~ DEFAULT POSTING PERIOD")));
            // One fewer row than DIAType has values, so one enum member gets no seeded account
            // row.
            Assert.Equal(Enum.GetValues(typeof(DIAType)).Length - 1, objectSpace.GetObjects<DefaultInterfaceAccounts>().Count);
            // no country is set, so no rounding options are made
            Assert.Null(RoundingOptions.GetInstance(objectSpace));
        }

        [Fact]
        public void TheSSTBadDebtRecoverAccountIsStoredApartFromTheSSTBadDebtAccount()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            var setting = objectSpace.CreateObject<GSTSetting>();
            // Two different account codes, so a mix-up between the two fields would show in the
            // assertions.
            setting.SSTBadDebt = LocalAccount(objectSpace, "260-000");
            setting.SSTBadDebtRecover = LocalAccount(objectSpace, "520-000");
            objectSpace.CommitChanges();

            var session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
            // The two values are read by different paths: the bad-debt account through the
            // preset-account lookup, the recover account through the setting instance.
            Assert.Equal("260-000", GSTSetting.GetPresetAccount(session, GSTPresetAccountType.SSTBadDebt).GLAccountCode);
            Assert.Equal("520-000", GSTSetting.GetInstance(session).SSTBadDebtRecover.GLAccountCode);
        }

        [Fact]
        public void NewCurrencyRatesByPeriodTakeTheKeysTheDatabaseGenerates()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            CurrencyRateByPeriod first = objectSpace.CreateObject<CurrencyRateByPeriod>(), second = objectSpace.CreateObject<CurrencyRateByPeriod>();
            first.DateFrom = new DateTime(2026, 1, 1);
            second.DateFrom = new DateTime(2026, 2, 1);
            // The two rates are saved in one commit with no keys set by the test.
            objectSpace.CommitChanges();

            // The ids must come out as 1 and 2, the keys the database assigns in a fresh table.
            Assert.Equal(new[] { 1, 2 }, application.CreateObjectSpace().GetObjects<CurrencyRateByPeriod>().Select(r => r.Id).OrderBy(i => i));
        }

        [Fact]
        public void TheTotalCashAndChequeAmountsOfAReceiptSumOnlyTheirOwnLines()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            var receipt = objectSpace.CreateObject<ARReceipt>();
            // One payment line of 30 paid in cash and one of 70 paid by cheque, each with its own
            // new payment method.
            foreach (var (method, amount) in new[] { ("Cash", 30m), ("Cheque", 70m) })
            {
                var line = objectSpace.CreateObject<GLARPaymentMethod>();
                line.PaymentMethodMaintenance = objectSpace.CreateObject<PaymentMethodMaintenance>();
                line.PaymentMethodMaintenance.MethodCode = method;
                line.Amount = amount;
                receipt.MultiPayments.Add(line);
            }
            var calculator = new PelriNo.Calculators.MasterCalculators.TotalChequeAmountCalculator();
            ITypeInfo info = XafTypesInfo.Instance.FindTypeInfo(typeof(ARReceipt));
            ((PelriNo.Sys.Interfaces.ISetupEvaluateExpression)calculator).Setup(info, info.FindMember(nameof(Receipt.TotalChequeAmount)), null);
            // Only the cheque line counts, so the total is 70 and not 100.
            Assert.Equal(70m, calculator.GetValue(receipt));
            var cashCalculator = new PelriNo.Calculators.MasterCalculators.TotalCashAmountCalculator();
            ((PelriNo.Sys.Interfaces.ISetupEvaluateExpression)cashCalculator).Setup(info, info.FindMember(nameof(Receipt.TotalCashAmount)), null);
            // Likewise the cash total takes only the cash line, 30.
            Assert.Equal(30m, cashCalculator.GetValue(receipt));
        }

        [Fact]
        public void EachReportColumnOfAViewPropertyDescriptorProviderGivesItsOwnFieldOfTheRow()
        {
            var properties = new DevExpress.Persistent.Base.ReportsV2.ViewPropertiesCollection();
            // Columns are declared in order: Code first, then Name.
            properties.Add(new DevExpress.Persistent.Base.ReportsV2.ViewProperty { DisplayName = "Code" });
            properties.Add(new DevExpress.Persistent.Base.ReportsV2.ViewProperty { DisplayName = "Name" });
            var provider = new PelriNo.Components.ViewPropertyDescriptorProvider("Rows", properties);
            var row = new object[] { "C001", "First Customer" };
            provider.Add(row);
            // Columns are found by display name and map to array positions in declaration order:
            // Code reads index 0, giving C001, and Name reads index 1.
            var columns = provider.GetItemProperties(null);
            Assert.Equal("C001", columns["Code"].GetValue(row));
            Assert.Equal("First Customer", columns["Name"].GetValue(row));
        }

        [Fact]
        public void ADateBeforeTheFiscalStartMonthFallsInItsFiscalQuarter()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            var session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
            // A fiscal year starting in month 4 gives quarters of months 4–6, 7–9, 10–12 and 1–3.
            SystemData.SetSystemData(session, SystemData.SDC_FiscalStartMonth, 4);
            // The 15th of month 2 lies in the months 1–3 quarter, expected to run from the 1st of
            // month 1 to the 31st of month 3 of the same year.
            SystemData.SetPeriodQuarterly(session, new DateTime(2024, 2, 15), out DateTime from, out DateTime to);
            Assert.Equal((new DateTime(2024, 1, 1), new DateTime(2024, 3, 31)), (from, to));
        }

        [Fact]
        public void ADateTimeOnTheLastDayOfAMonthOrQuarterFallsInThatPeriod()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            var session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
            // The input carries a time of 15:30, but the exact comparison expects the end to be
            // the bare day at midnight, not a moment before that time.
            SystemData.SetPeriodMonthly(session, new DateTime(2024, 1, 31, 15, 30, 0), out DateTime from, out DateTime to);
            Assert.Equal((new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)), (from, to));
            // The last day of month 6, at 15:30, must still fall in the quarter of months 4–6
            // under the seeded fiscal start.
            SystemData.SetPeriodQuarterly(session, new DateTime(2024, 6, 30, 15, 30, 0), out from, out to);
            Assert.Equal((new DateTime(2024, 4, 1), new DateTime(2024, 6, 30)), (from, to));
        }

        [Fact]
        public void TheFinancialPeriodOfALaterDateStartsAtTheFiscalStartMonth()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            var session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
            // Accounting and fiscal years both start in month 4 of the same year.
            SystemData.SetSystemData(session, SystemData.SDC_AccountStartYear, 2023);
            SystemData.SetSystemData(session, SystemData.SDC_AccountStartMonth, 4);
            SystemData.SetSystemData(session, SystemData.SDC_FiscalStartYear, 2023);
            SystemData.SetSystemData(session, SystemData.SDC_FiscalStartMonth, 4);
            // For the 10th of month 2 the current fiscal year began in month 4 of the year before,
            // so the result runs from the 1st of that month to the given day itself.
            Assert.Equal(new[] { new DateTime(2024, 4, 1), new DateTime(2025, 2, 10) }, SystemData.GetFinancialPeriod(session, new DateTime(2025, 2, 10)));
        }

        [Fact]
        public void AZeroAccountStartYearAndMonthCountAsUnsetForAPastInvoicesDate()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            var session = ((XPObjectSpace)objectSpace).Session;
            // A year and month of zero are stored values, yet a new past invoice must still treat
            // them as not set.
            SystemData.SetSystemData(session, SystemData.SDC_AccountStartYear, 0);
            SystemData.SetSystemData(session, SystemData.SDC_AccountStartMonth, 0);
            var invoice = objectSpace.CreateObject<PelriNo.BO.AR.PastInvoices>();
            invoice.Description = "Opening";
            // With nothing set, the new invoice's default date is the last day of 1999.
            Assert.Equal(new DateTime(1999, 12, 31), invoice.DocDate);
        }

        [Fact]
        public void ClearingACashiersPasswordKeepsTheStoredOne()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            var cashier = objectSpace.CreateObject<BS.BO.POS.POSCashier>();
            cashier.CashierCode = "C01";
            cashier.Name = "First Cashier";
            cashier.DPassword = "s3cret";
            // The first commit stores the password.
            objectSpace.CommitChanges();
            // Assigning an empty string and committing must leave the stored password unchanged.
            cashier.DPassword = "";
            objectSpace.CommitChanges();

            // Read through a new object space, the cashier still gives back the first password.
            Assert.Equal("s3cret", application.CreateObjectSpace().GetObjectByKey<BS.BO.POS.POSCashier>(cashier.Id).DPassword);
        }
    }
}
