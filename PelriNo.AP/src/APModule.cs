/*
 * Plugs the accounts-payable business objects, report filters, controllers and reports into a
 * DevExpress XAF application as one module. The constructor fills the extra exported types and
 * required modules. The two Setup overloads then add APBatchKnockoff to the security strategy and
 * attach a shortcut handler to each application. That handler turns two special shortcut ViewIds
 * into prefilled report filter forms. GetModuleUpdaters returns a chain of database and report
 * updaters, all built on the same object space and stored version, and the two explicit
 * IModuleReports members pair document and result types with their filter types for whatever
 * registrar or updater is passed in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.ExpressApp.Validation;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO;
using PelriNo.BO.AR;
using PelriNo.BO.Others;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Interfaces;
using PelriNo.Common;
using PelriNo.GL.Filters;
using PelriNo.BO.Purchase;
using PelriNo.BO.SharedPart;
using PelriNo.BO.Inventory;
using PelriNo.BO.PriceGroup;
using PelriNo.BO.BatchNumber;
using PelriNo.Report;
using PelriNo.Report.DatabaseUpdate;
using PelriNo.BO.GST;
using PelriNo.AP.Filters;
using PelriNo.AP.BO;
using SYSAVEL.ERP.Reports.Creditors.Files.Master;
using SYSAVEL.ERP.Reports.Creditors.Filters;
using SYSAVEL.ERP.Reports.Creditors.Files.Batch;
using PelriNo.AP.DatabaseUpdate;
using PelriNo.Report.Helpers;
using SYSAVEL.ERP.Reports.Creditors.Files.Main;
using PelriNo.BO.Posting;
using Xpand.ExpressApp;
using PelriNo.BO.Base;
using PelriNo.BO.WTax;
using PelriNo.AP.Controllers;
using PelriNo.Base;
using PelriNo.Base.Controllers;
using PelriNo.Sys;

namespace PelriNo.AP
{
    /// <summary>
    /// Sealed, so no derived module can change these lists. IModuleReports is implemented
    /// explicitly, so RegisterReports and AddPredefinedReports can only be called through an
    /// IModuleReports reference, not through a variable typed as APModule.
    /// </summary>
    public sealed class APModule : DevExpress.ExpressApp.ModuleBase, PelriNo.Report.IModuleReports
    {
        /// <summary>
        /// Designer container for components owned by the module. It starts as null, and Dispose
        /// releases it only when it has been set, so leaving it null needs no extra handling.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// All type and dependency lists are filled during construction, so they are already in
        /// place when anything asks this instance for its types, controllers or required modules.
        /// </summary>
        public APModule()
        {
            // No instance method can run on this object until the constructor returns, so
            // AdditionalExportedTypes and RequiredModuleTypes are complete before any override
            // below is reached.
            InitializeComponent();
        }

        /// <summary>
        /// The module declares no regular types of its own; its persistent and report types are
        /// exposed through the exported type lists instead.
        /// </summary>
        protected override IEnumerable<Type> GetRegularTypes()
        {
            // Type.EmptyTypes is the framework's shared zero-length Type array, so nothing is
            // allocated per call. A type that needs regular registration would have to be returned
            // here, because this empty result adds none.
            return Type.EmptyTypes;
        }

        /// <summary>
        /// Only these four types are declared exported. Every other business type this module uses
        /// is added to AdditionalExportedTypes in InitializeComponent.
        /// </summary>
        protected override IEnumerable<Type> GetDeclaredExportedTypes()
        {
            // A new array is built on each call, so a caller that changes the returned array does
            // not change what the next call returns. APBatchKnockoff appears here and is also
            // added as a secured type in the module-manager Setup, so renaming or removing it
            // touches both places.
            return new Type[]{typeof(APBatchKnockoff), typeof(APBatchKnockoffItem)
              , typeof(APReports), typeof(CreditorDepositTransfer)};
        }

        /// <summary>
        /// Controllers listed here are the ones this module contributes. A controller class that is
        /// not listed here is not registered through this module.
        /// </summary>
        protected override IEnumerable<Type> GetDeclaredControllerTypes()
        {
            // The method does not call the base implementation, so the controllers it declares are
            // exactly the ones in this array. A new controller class in the project does not run
            // through this module until it is added here. The order of the entries has no effect
            // inside this method.
            return new Type[]{typeof(CreditorAgingFilterColumCaptionController), typeof(RecalculateAPBalanceViewController)
                , typeof(ZoomInCreditorAgingController), typeof(APKnockoffNavigationViewController)
                , typeof(CreditorRegistrationNoPHController), typeof(MarkAsReceivedController)
                , typeof(OpenPurchaseDNController), typeof(CreditorMaximizeDetailViewController)
                , typeof(OpenPurchaseInvController), typeof(OpenPurchaseReturnController)
                , typeof(SuspendedCreditorController), typeof(APPaymentViewController)
                , typeof(APKnockoffViewController), typeof(APDeleteObjectsViewController)
                , typeof(ARPaymentTotalAmountViewController), typeof(BillDetailDescriptionController)
                , typeof(CreditorDetailViewController), typeof(APCNDetailDescriptionController)
                , typeof(APDNDetailDescriptionController),typeof(DueBillsMoreThanAgeAppearanceController)
                , typeof(APTransactionsUserSettingListViewController), typeof(ZoomInCreditorControlSummaryController)
                , typeof(CreditorPurchasesAndPaymentsController), typeof(ZoomInCreditorPurchasesAndPayments)
                , typeof(CreditorPurchasesAndBudgetController), typeof(ZoomInCreditorPurchasesAndBudgetController)
                , typeof(PaymentCustomCloneController), typeof(APPaymentUpdateBankRecon)
                , typeof(BillDepositViewController), typeof(CreditorDepositRefundListViewController)
                , typeof(CreditorDepositForfeitListViewController), typeof(APPaymentMatchedUpdateController)
                , typeof(APPaymentTotalAmountController), typeof(ReliefImportationViewController)
                , typeof(APPaymentDatePostingValidation)
            };
        }
        
        /// <summary>
        /// This overload runs while the module list is being set up, so it registers
        /// APBatchKnockoff with the security strategy before any application instance exists.
        /// </summary>
        public override void Setup(ApplicationModulesManager moduleManager)
        {
            // The base implementation runs first, then the type is added.
            // SecurityStrategy.AdditionalSecuredTypes is a static collection, so this registration
            // applies to the whole process rather than to one application instance.
            base.Setup(moduleManager);

            // Manage various aspects of the application UI and behavior at the module level.
            SecurityStrategy.AdditionalSecuredTypes.Add(typeof(APBatchKnockoff));
        }
        
        /// <summary>
        /// This overload runs once per XafApplication; the shortcut handler is attached to each
        /// application instance.
        /// </summary>
        public override void Setup(XafApplication application)
        {
            // The handler is attached with +=, so each application that runs this Setup gets its
            // own subscription bound to this module instance. Base setup runs first, so the
            // module's Application reference used inside the handler is already assigned when a
            // shortcut arrives.
            base.Setup(application);
            // Manage various aspects of the application UI and behavior at the module level.
            application.CustomProcessShortcut += new EventHandler<CustomProcessShortcutEventArgs>(Application_CustomProcessShortcut);
        }

        /// <summary>
        /// Handles the two shortcut ViewIds that open a report filter form rather than an ordinary
        /// view. Any other ViewId is left unhandled so the framework processes it normally.
        /// </summary>
        private void Application_CustomProcessShortcut(object sender, CustomProcessShortcutEventArgs e)
        {
            // Shortcut link that opens the supplier ledger report filter, prefilled from the
            // optional Account, DateFrom and DateTo values carried in the link.
            if (e.Shortcut.ViewId == "CreditorLedgerFilter")
            {
                // Marking the shortcut handled stops the framework from also trying to open a view
                // with this ViewId. The flag is set before any parsing, so it stays set even if a
                // later step throws.
                e.Handled = true;
                // A new object space is created for each shortcut and handed to
                // ShowReportFilterForm at the end. The supplier looked up through it and the form
                // that shows the filter therefore work on the same object space.
                IObjectSpace objectSpace = Application.CreateObjectSpace();

                //it will ensure that the dictionary does not throw an exception if the key you are trying to access does not exist in the dictionary.
                e.Shortcut.ReadByNonExistentKeyMode = ReadByNonExistentKeyMode.Ignore;
                // The indexer reads are safe only because ReadByNonExistentKeyMode was set to
                // Ignore just above; with that mode a missing key comes back as null instead of
                // throwing, so these reads must stay after that assignment.
                string account = e.Shortcut["Account"];
                // Each value stays as a raw string until the checks below. A missing key and an
                // empty value are treated alike, because String.IsNullOrEmpty is true for null and
                // for a zero-length string.
                string dateFrom = e.Shortcut["DateFrom"];
                // Example: a link that carries Account and DateFrom but no DateTo gives dateTo as
                // null. Only the supplier range and DateFrom then change, and DateTo keeps
                // whatever the filter constructor set.
                string dateTo = e.Shortcut["DateTo"];
                // The filter gets the report object space provider, while the supplier lookup
                // below uses the application object space created above. The Creditors object
                // assigned to the filter therefore comes from that application object space.
                SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter filter = new SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter(
                    ReportDataProvider.ReportObjectSpaceProvider);
                // An empty or absent Account leaves the filter's supplier range at its defaults.
                // When a code is given, the same Creditors object is set as both ends of the
                // range, so the report covers exactly that one supplier.
                if (!String.IsNullOrEmpty(account))
                    filter.SupplierFrom = filter.SupplierTo = objectSpace.FindObject<PelriNo.BO.AP.Creditors>(new BinaryOperator("CompanyCode", account));
                // DateFrom and DateTo are handled independently, so a link can give one end of the
                // range and leave the other at the filter's default.
                if (!String.IsNullOrEmpty(dateFrom))
                    filter.DateFrom = Convert.ToDateTime(dateFrom);
                // Convert.ToDateTime parses with the current thread culture, so the same text can
                // give different dates under different regional settings. Text it cannot parse
                // raises FormatException, which leaves the handler after e.Handled was already
                // set, so no filter form opens for that link.
                if (!String.IsNullOrEmpty(dateTo))
                    filter.DateTo = Convert.ToDateTime(dateTo);

                // The true argument is passed straight to ShowReportFilterForm; what it controls
                // is defined by that helper.
                ReportServiceHelper.ShowReportFilterForm(objectSpace, filter, true);
            }
            else if (e.Shortcut.ViewId == "PayBillListingReportFilter")
            {
                // Same pattern as the ledger branch: the flag is set first, then the link values
                // are read. The difference is that this filter is filled through its Filters
                // entries by property path rather than through typed properties.
                e.Handled = true;
                // Unlike the ledger branch, this object space is not used for any lookup here; it
                // is only passed on to ShowReportFilterForm.
                IObjectSpace objectSpace = Application.CreateObjectSpace();

                //it will ensure that the dictionary does not throw an exception if the key you are trying to access does not exist in the dictionary.
                e.Shortcut.ReadByNonExistentKeyMode = ReadByNonExistentKeyMode.Ignore;
                // As in the ledger branch, these reads depend on the Ignore mode set on the
                // statement just above.
                string account = e.Shortcut["Account"];
                string dateFrom = e.Shortcut["DateFrom"];
                // Example: a link with Account set to SUP01 and both dates missing puts SUP01 into
                // Value1 and Value2 of the Creditor.CompanyCode entry and leaves both ends of the
                // DocDate entry as the filter built them.
                string dateTo = e.Shortcut["DateTo"];
                // The filter is built on the same report object space provider as the ledger
                // filter. In the chained assignment further down, the value of an assignment
                // expression is the assigned value, so Value1 and Value2 both receive the same
                // account string and the code range covers exactly one code.
                PayBillListingReportFilter filter = new PayBillListingReportFilter(ReportDataProvider.ReportObjectSpaceProvider);
                // This branch matches suppliers by CompanyCode text, with no object lookup, so an
                // unknown code is not rejected here; it simply narrows the listing to a code that
                // has no rows.
                if (!String.IsNullOrEmpty(account))
                    filter.Filters["Creditor.CompanyCode"].Value1 = filter.Filters["Creditor.CompanyCode"].Value2 = account;
                // Filters is indexed by property path. These paths must match the criteria that
                // PayBillListingReportFilter defines, or the lookup will not find them.
                if (!String.IsNullOrEmpty(dateFrom))
                    filter.Filters["DocDate"].Value1 = Convert.ToDateTime(dateFrom);
                // Value1 receives the start date and Value2 the end date, matching how the
                // CompanyCode range is filled above. A link that gives only DateTo changes Value2
                // and leaves Value1 as the filter built it. Unparseable text throws
                // FormatException here just as in the ledger branch.
                if (!String.IsNullOrEmpty(dateTo))
                    filter.Filters["DocDate"].Value2 = Convert.ToDateTime(dateTo);

                // The two ViewId tests use string ==, which is an exact, case-sensitive
                // comparison. A ViewId that differs only in letter case therefore matches neither
                // branch.
                ReportServiceHelper.ShowReportFilterForm(objectSpace, filter, true);
            }
        }
        
        /// <summary>
        /// Returns every updater for this module in one array. The first entry is the module's own
        /// Updater, followed by the data and report updaters. The AssemblyPredefinedReportsUpdater
        /// entry loads reports from the assembly that holds CreditorListing, so predefined reports
        /// in that assembly are picked up from there.
        /// </summary>
        public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB)
        {
            // The module's main updater is built separately and placed first in the returned
            // array.
            ModuleUpdater updater = new PelriNo.AP.DatabaseUpdate.Updater(objectSpace, versionFromDB);
            // Every updater is built with the same objectSpace and versionFromDB, so each one
            // checks against the database version passed into this call. An updater class runs
            // through this module only if it is added to this array.
            return new ModuleUpdater[]{ 
                updater
                ,new PastEntriesObjectTypeUpdater(objectSpace, versionFromDB)
                ,new DNCNUpdater(objectSpace, versionFromDB)
                ,new CreditorUpdater(objectSpace, versionFromDB)
                ,new APDocCodeSizeUpdater(objectSpace, versionFromDB)
                ,new APTaxDateUpdater(objectSpace, versionFromDB)
                ,new APFilterTypesUpdater(objectSpace, versionFromDB)
                ,new APMatchedDataUpdater(objectSpace, versionFromDB)
                ,new CreditorAgingReportUpdater(objectSpace, versionFromDB)
                ,new PelriNo.AP.DatabaseUpdate.APCreditorInvNoUpdater(objectSpace, versionFromDB)
                ,new AssemblyPredefinedReportsUpdater(Application, objectSpace, versionFromDB, typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorListing).Assembly)
                ,new RemittanceAdvicesReportUpdater(objectSpace, versionFromDB)
                ,new CreditorLedgerDetailReportUpdater(objectSpace, versionFromDB)
                ,new UpdateCreditorBranchCode(objectSpace, versionFromDB)
                ,new DueBillsReportUpdater(objectSpace, versionFromDB)
                ,new OutstandingBillsReportUpdater(objectSpace, versionFromDB)
                ,new PurchasesAuditTrailReportUpdater(objectSpace, versionFromDB)
                ,new SupplierDNAuditTrailReportUpdater(objectSpace, versionFromDB)
                ,new SupplierCNAuditTrailReportUpdater(objectSpace, versionFromDB)
                ,new CreditorControlSummaryUpdater(objectSpace, versionFromDB)
                ,new CreditorLedgerReportUpdater(objectSpace, versionFromDB)
                ,new CreditorOpenCreditListingReportUpdater(objectSpace, versionFromDB)
                ,new CreditorMatchingListingReportUpdater(objectSpace, versionFromDB)
                ,new PaymentBankUpdater(objectSpace, versionFromDB)
                ,new ReliefImportationLinkedUpdater(objectSpace, versionFromDB)
            };
        }

        // PelriNo.Report.IModuleReports
        void PelriNo.Report.IModuleReports.RegisterReports(IRegisterReportType reportType)
        {
            // Links each document type to the filter used for its list report. Past document types
            // share the filters of their current counterparts, so a change to one filter changes
            // both reports.
            reportType.RegisterListReport(typeof(Bills), typeof(BillListingReportFilter));
            // APCN and PastAPCN both map to APCNListingReportFilter, so the criteria of that one
            // filter class apply to both document types.
            reportType.RegisterListReport(typeof(APCN), typeof(APCNListingReportFilter));
            reportType.RegisterListReport(typeof(APDN), typeof(APDNListingReportFilter));
            // APPayment's list report uses PayBillListingReportFilter, the same filter class that
            // the PayBillListingReportFilter shortcut fills with Creditor.CompanyCode and DocDate
            // values.
            reportType.RegisterListReport(typeof(APPayment), typeof(PayBillListingReportFilter));
            reportType.RegisterListReport(typeof(PastBills), typeof(BillListingReportFilter));
            reportType.RegisterListReport(typeof(PastAPCN), typeof(APCNListingReportFilter));
            reportType.RegisterListReport(typeof(PastAPDN), typeof(APDNListingReportFilter));
            // PastAPPayment maps to the same filter, so those property paths are used for past
            // payments as well.
            reportType.RegisterListReport(typeof(PastAPPayment), typeof(PayBillListingReportFilter));

            //Batch Report Filter
            reportType.RegisterDetailReport(typeof(Bills), typeof(BillBatchReportFilter));
            // The detail registrations mirror the list registrations above; each document type
            // gets its batch filter in place of its listing filter.
            reportType.RegisterDetailReport(typeof(APCN), typeof(APCNBatchReportFilter));
            reportType.RegisterDetailReport(typeof(APDN), typeof(APDNBatchReportFilter));
            // Payments are the one document pair whose detail filter is PaymentVoucherFilter
            // rather than a batch report filter.
            reportType.RegisterDetailReport(typeof(APPayment), typeof(PaymentVoucherFilter));
            reportType.RegisterDetailReport(typeof(PastBills), typeof(BillBatchReportFilter));
            reportType.RegisterDetailReport(typeof(PastAPCN), typeof(APCNBatchReportFilter));
            reportType.RegisterDetailReport(typeof(PastAPDN), typeof(APDNBatchReportFilter));
            reportType.RegisterDetailReport(typeof(PastAPPayment), typeof(PaymentVoucherFilter));
            // CreditorDeposits gets only a detail report registration; this method registers no
            // list report for it.
            reportType.RegisterDetailReport(typeof(CreditorDeposits), typeof(CreditorDepositFilter));
        }

        //IModuleReports
        void PelriNo.Report.IModuleReports.AddPredefinedReports(DevExpress.ExpressApp.ReportsV2.PredefinedReportsUpdater updater)
        {
            // Each entry pairs a report class with its display name, its data type and its filter
            // type. The display name is the key a predefined report is known by, so renaming a
            // name produces a separate entry rather than a rename. The final flag is false for the
            // master-file listings.
            updater.AddPredefinedReport<CreditorListing>("Supplier Listing",
                typeof(PelriNo.BO.AP.Creditors), typeof(CreditorListingFilter), false);
            // The four supplier listings share the Creditors data type and CreditorListingFilter,
            // so they differ only in the report class that lays them out.
            updater.AddPredefinedReport<CreditorListingDetailA4>("Supplier Listing - A4 Size",
                typeof(PelriNo.BO.AP.Creditors), typeof(CreditorListingFilter), false);
            updater.AddPredefinedReport<CreditorListingDetailLetter>("Supplier Listing - Letter Size",
                typeof(PelriNo.BO.AP.Creditors), typeof(CreditorListingFilter), false);
            updater.AddPredefinedReport<CreditorListingWithGrouping>("Supplier Listing By Area",
                typeof(PelriNo.BO.AP.Creditors), typeof(CreditorListingFilter), false);
            // The categories listing uses CreditorCategory as its data type, with its own filter,
            // unlike the four supplier listings above.
            updater.AddPredefinedReport<CreditorCategoriesListing>("Supplier Categories Listing",
                typeof(PelriNo.BO.AP.CreditorCategory), typeof(CreditorCategoryListingFilter), false);
            // The areas listing takes its data from the Maint Areas type rather than from an AP
            // type, paired with an AP-specific filter.
            updater.AddPredefinedReport<CreditorAreasListing>("Supplier Areas Listing",
                typeof(PelriNo.BO.Maint.Areas), typeof(CreditorAreaListingFilter), false);
            // The purchaser listing is the last call that passes false. Every later call either
            // passes true or uses the overload without the flag.
            updater.AddPredefinedReport<PurchaserListing>("Purchaser Listing",
                typeof(PelriNo.BO.AP.Purchasers), typeof(PurchaserListingFilter), false);

            // Bill listing reports
            updater.AddPredefinedReport<BillsListing>("Bills Listing",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            // All Bills listing variants share Bills and BillListingReportFilter, the same filter
            // that RegisterReports links to the Bills and PastBills list reports.
            updater.AddPredefinedReport<BillsListingByArea>("Bills Listing By Area",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            updater.AddPredefinedReport<BillsListingByCurrency>("Bills Listing By Currency",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            updater.AddPredefinedReport<BillsListingWithDetails>("Bills Listing With Details",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            updater.AddPredefinedReport<BillsListingByCreditor>("Bills Listing By Supplier",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            updater.AddPredefinedReport<BillsListingWithForeignCurrency>("Bills Listing With Foreign Currency",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            updater.AddPredefinedReport<BillsListingByCurrencyWithForeignCurrency>("Bills Listing By Currency With Foreign Currency",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            updater.AddPredefinedReport<BillsListingWithTax>("Bills Listing With Tax",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);
            updater.AddPredefinedReport<BillsListingByCreditorWithTax>("Bills Listing By Supplier With Tax",
                typeof(PelriNo.BO.AP.Bills), typeof(BillListingReportFilter), true);

            // APCN listing reports
            updater.AddPredefinedReport<CreditorCreditNoteListing>("Credit Notes Listing",
                typeof(PelriNo.BO.AP.APCN), typeof(APCNListingReportFilter), true);
            // Each credit note listing uses APCN as its data type; none of these predefined
            // entries names PastAPCN.
            updater.AddPredefinedReport<CreditorCreditNoteListingByArea>("Credit Notes Listing By Area",
                typeof(PelriNo.BO.AP.APCN), typeof(APCNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorCreditNoteListingByCurrency>("Credit Notes Listing By Currency",
                typeof(PelriNo.BO.AP.APCN), typeof(APCNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorCreditNoteListingWithDetails>("Credit Notes Listing With Details",
                typeof(PelriNo.BO.AP.APCN), typeof(APCNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorCreditNoteListingWithForeignCurrency>("Credit Notes Listing With Foreign Currency",
                typeof(PelriNo.BO.AP.APCN), typeof(APCNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorCreditNoteListingWithTax>("Credit Notes Listing With Tax",
                typeof(PelriNo.BO.AP.APCN), typeof(APCNListingReportFilter), true);
            // This matching listing stays on APCN and APCNListingReportFilter, like the other
            // credit note listings.
            updater.AddPredefinedReport<CreditorCreditNoteMatchingListing>("Credit Notes MatchingListing",
                typeof(PelriNo.BO.AP.APCN), typeof(APCNListingReportFilter), true);

            // APDN listing reports
            updater.AddPredefinedReport<CreditorDebitNoteListing>("Debit Notes Listing",
                typeof(PelriNo.BO.AP.APDN), typeof(APDNListingReportFilter), true);
            // The debit note listings follow the same pattern on APDN and APDNListingReportFilter.
            updater.AddPredefinedReport<CreditorDebitNoteListingByArea>("Debit Notes Listing By Area",
                typeof(PelriNo.BO.AP.APDN), typeof(APDNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorDebitNoteListingByCurrency>("Debit Notes Listing By Currency",
                typeof(PelriNo.BO.AP.APDN), typeof(APDNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorDebitNoteListingWithDetails>("Debit Notes Listing With Details",
                typeof(PelriNo.BO.AP.APDN), typeof(APDNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorDebitNoteListingWithForeigCurrency>("Debit Notes Listing With Foreign Currency",
                typeof(PelriNo.BO.AP.APDN), typeof(APDNListingReportFilter), true);
            updater.AddPredefinedReport<CreditorDebitNoteListingWithTax>("Debit Notes Listing With Tax",
                typeof(PelriNo.BO.AP.APDN), typeof(APDNListingReportFilter), true);

            // Payment listing reports
            updater.AddPredefinedReport<PayBillsListing>("Pay Bills Listing",
                typeof(PelriNo.BO.GL.Payment), typeof(PayBillListingReportFilter), true);
            // The pay bills listings take the GL Payment type as their data, while RegisterReports
            // registers APPayment and PastAPPayment with this same filter, so
            // PayBillListingReportFilter is used with all three types.
            updater.AddPredefinedReport<PayBillsListingByArea>("Pay Bills Listing By Area",
                typeof(PelriNo.BO.GL.Payment), typeof(PayBillListingReportFilter), true);
            updater.AddPredefinedReport<PayBillsListingByCurrency>("Pay Bills Listing By Currency",
                typeof(PelriNo.BO.GL.Payment), typeof(PayBillListingReportFilter), true);
            updater.AddPredefinedReport<PayBillsListingWithDetails>("Pay Bills Listing With Details",
                typeof(PelriNo.BO.GL.Payment), typeof(PayBillListingReportFilter), true);
            updater.AddPredefinedReport<PayBillsListingWithForeignCurrency>("Pay Bills Listing With Foreign Currency",
                typeof(PelriNo.BO.GL.Payment), typeof(PayBillListingReportFilter), true);
            updater.AddPredefinedReport<PayBillsMatchingListing>("Pay Bills Matching Listing",
                typeof(PelriNo.BO.GL.Payment), typeof(PayBillListingReportFilter), true);

            // APDeposit listing reports
            updater.AddPredefinedReport<CreditorDepositListing>("Supplier Deposit Listing",
                typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorDepositListingResult), typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorDepositListingFilter), true);
            // The deposit listings draw on CreditorDepositListingResult, a result type, rather
            // than on the CreditorDeposits documents that the deposit batch layouts further down
            // use.
            updater.AddPredefinedReport<CreditorDepositWithOtherDetailsListing>("Supplier Deposit with Other Details Listing",
                typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorDepositListingResult), typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorDepositListingFilter), true);

            // Bill batch reports
            updater.AddPredefinedReport<SYSAVEL.ERP.Reports.Creditors.Files.Batch.Bill>("Bills",
                typeof(PelriNo.BO.AP.Bills), typeof(BillBatchReportFilter), true);
            // The self-billed invoice layout shares the data type and filter of the other Bill
            // batch layouts; only the layout class differs.
            updater.AddPredefinedReport<SelfBilledInvoice>("Tax Invoice (Self Billed)",
                typeof(PelriNo.BO.AP.Bills), typeof(BillBatchReportFilter), true);
            updater.AddPredefinedReport<BillTaxWithMultiCurrency>("Tax Bill With Multi Currency",
                typeof(PelriNo.BO.AP.Bills), typeof(BillBatchReportFilter), true);
            updater.AddPredefinedReport<BillWithJournalDetails>("Bills With Journal Details",
                typeof(PelriNo.BO.AP.Bills), typeof(BillBatchReportFilter), true);
            updater.AddPredefinedReport<BillWithJournalDetailsConsolidated>("Bills With Journal Details (Consolidated)",
                typeof(PelriNo.BO.AP.Bills), typeof(BillBatchReportFilter), true);
            // Although listed with the Bill batch reports, Remittance Advices has its own
            // master-data type and filter. InitializeComponent also adds both of them to the
            // exported types.
            updater.AddPredefinedReport<RemittanceAdvices>("Remittance Advices",
                typeof(SYSAVEL.ERP.Reports.Creditors.BO.RemittanceAdvicesMasterData), typeof(RemittanceAdvicesFilter), true);

            // APCN batch reports
            updater.AddPredefinedReport<CreditorCreditNote>("Credit Notes", typeof(APCN), typeof(APCNBatchReportFilter), true);
            // The credit note batch layouts all use APCN with APCNBatchReportFilter, the filter
            // that RegisterReports links to the APCN and PastAPCN detail reports.
            updater.AddPredefinedReport<CreditorCreditNoteWithMultiCurrency>("Credit Notes With Tax in Multi Currency", typeof(APCN), typeof(APCNBatchReportFilter), true);
            updater.AddPredefinedReport<CreditorCreditNoteWithJournalDetails>("Credit Notes With Journal Details", typeof(APCN), typeof(APCNBatchReportFilter), true);
            updater.AddPredefinedReport<CreditorCreditNoteWithJournalDetailsConsolidated>("Credit Notes With Journal Details (Consolidated)", typeof(APCN), typeof(APCNBatchReportFilter), true);

            // APDN batch reports
            updater.AddPredefinedReport<CreditorDebitNote>("Debit Notes", typeof(APDN), typeof(APDNBatchReportFilter), true);
            // The debit note batch layouts do the same with APDN and APDNBatchReportFilter.
            updater.AddPredefinedReport<CreditorDebitNoteWithMultiCurrency>("Debit Notes With Tax in Multi Currency", typeof(APDN), typeof(APDNBatchReportFilter), true);
            updater.AddPredefinedReport<CreditorDebitNoteWithJournalDetails>("Debit Notes With Journal Details", typeof(APDN), typeof(APDNBatchReportFilter), true);
            updater.AddPredefinedReport<CreditorDebitNoteWithJournalDetailsConsolidated>("Debit Notes With Journal Details (Consolidated)", typeof(APDN), typeof(APDNBatchReportFilter), true);

            // Deposit batch reports
            updater.AddPredefinedReport<CreditorDepositPayment>("Deposit Payment",
                typeof(PelriNo.BO.AP.CreditorDeposits), typeof(CreditorDepositFilter), true);
            // The deposit payment layouts share CreditorDeposits and CreditorDepositFilter, the
            // pair registered for the deposit detail report. They vary only by page size and by
            // which extra details they show.
            updater.AddPredefinedReport<CreditorDepositPaymentFullPage_Letter_>("Deposit Payment - Full Page (Letter)",
                typeof(PelriNo.BO.AP.CreditorDeposits), typeof(CreditorDepositFilter), true);
            updater.AddPredefinedReport<CreditorDepositPaymentHalfPage_A4_>("Deposit Payment - Half Page (A4)",
                typeof(PelriNo.BO.AP.CreditorDeposits), typeof(CreditorDepositFilter), true);
            updater.AddPredefinedReport<CreditorDepositPaymentHalfPage_Letter_>("Deposit Payment - Half Page (Letter)",
                typeof(PelriNo.BO.AP.CreditorDeposits), typeof(CreditorDepositFilter), true);
            updater.AddPredefinedReport<CreditorDepositPaymentWithJournalDetails>("Deposit Payment with Journal Details",
                typeof(PelriNo.BO.AP.CreditorDeposits), typeof(CreditorDepositFilter), true);
            updater.AddPredefinedReport<CreditorDepositPaymentWithMultipaymentDetails>("Deposit Payment with Multipayment Details",
                typeof(PelriNo.BO.AP.CreditorDeposits), typeof(CreditorDepositFilter), true);
            updater.AddPredefinedReport<CreditorDepositPaymentWithOtherDetails>("Deposit Payment with Other Details",
                typeof(PelriNo.BO.AP.CreditorDeposits), typeof(CreditorDepositFilter), true);

            // Main reports
            var creditorAgingResult = typeof(CreditorAgingResult);
            // The aging entries use the three-argument overload with no final flag, so that
            // setting takes whatever value the overload itself supplies.
            updater.AddPredefinedReport<CreditorAging>("Supplier Aging",
                creditorAgingResult, typeof(CreditorAgingFilter));
            updater.AddPredefinedReport<CreditorAgingA3>("Supplier Aging A3 Format",
                creditorAgingResult, typeof(CreditorAgingFilter));
            updater.AddPredefinedReport<CreditorAgingBracket>("Supplier Aging in Bracket",
                creditorAgingResult, typeof(CreditorAgingFilter));
            updater.AddPredefinedReport<CreditorAgingByPurchaser>("Supplier Aging By Purchaser",
                creditorAgingResult, typeof(CreditorAgingFilter));
            updater.AddPredefinedReport<CreditorAgingByArea>("Supplier Aging By Area",
                creditorAgingResult, typeof(CreditorAgingFilter));
            updater.AddPredefinedReport<CreditorAgingByCurrency>("Supplier Aging By Currency",
                creditorAgingResult, typeof(CreditorAgingFilter));
            updater.AddPredefinedReport<CreditorAgingByCategory>("Supplier Aging By Supplier Category",
                creditorAgingResult, typeof(CreditorAgingFilter));
            updater.AddPredefinedReport<CreditorAgingWithLastPayInfo>("Supplier Aging With Last Pay Info",
                creditorAgingResult, typeof(CreditorAgingFilter));
            // The by-project layout is the exception in this group, with its own result and filter
            // types instead of the shared locals.
            updater.AddPredefinedReport<CreditorAgingByProject>("Supplier Aging By Project",
                typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectResult),
                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAgingByProjectFilter));

            // The 12-month aging reports reuse CreditorAgingResult and change only the filter
            // type.
            var creditorAging12MonthsFilter = typeof(CreditorAging12MonthsFilter);
            // Only the filter changes here; the layouts still read CreditorAgingResult through the
            // shared local.
            updater.AddPredefinedReport<CreditorAging12Months>("Supplier Aging 12 months",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsA3>("Supplier Aging 12 months A3 Format",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsBracket>("Supplier Aging 12 months in Bracket",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsByPurchaser>("Supplier Aging 12 months By Purchaser",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsByArea>("Supplier Aging 12 months By Area",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsByCurrency>("Supplier Aging 12 months By Currency",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsByCategory>("Supplier Aging 12 months By Supplier Category",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsWithLastPayInfo>("Supplier Aging 12 months With Last Pay Info",
                creditorAgingResult, creditorAging12MonthsFilter);
            updater.AddPredefinedReport<CreditorAging12MonthsByProject>("Supplier Aging 12 months By Project",
                typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectResult),
                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAging12MonthsByProjectFilter));

            var creditorAgingSummaryResult = typeof(CreditorAgingSummaryResult);
            // The summary group mirrors the aging group. Its variants share
            // CreditorAgingSummaryResult and CreditorAgingSummaryFilter, and the by-project layout
            // has a separate pair.
            updater.AddPredefinedReport<CreditorAgingSummary>("Supplier Aging Summary",
                creditorAgingSummaryResult, typeof(CreditorAgingSummaryFilter));
            updater.AddPredefinedReport<CreditorAgingSummaryA3>("Supplier Aging Summary A3 Format",
                creditorAgingSummaryResult, typeof(CreditorAgingSummaryFilter));
            updater.AddPredefinedReport<CreditorAgingSummaryByPurchaser>("Supplier Aging Summary By Purchaser",
                creditorAgingSummaryResult, typeof(CreditorAgingSummaryFilter));
            updater.AddPredefinedReport<CreditorAgingSummaryByArea>("Supplier Aging Summary By Area",
                creditorAgingSummaryResult, typeof(CreditorAgingSummaryFilter));
            updater.AddPredefinedReport<CreditorAgingSummaryByCurrency>("Supplier Aging Summary By Currency",
                creditorAgingSummaryResult, typeof(CreditorAgingSummaryFilter));
            updater.AddPredefinedReport<CreditorAgingSummaryByCategory>("Supplier Aging Summary By Supplier Category",
                creditorAgingSummaryResult, typeof(CreditorAgingSummaryFilter));
            updater.AddPredefinedReport<CreditorAgingSummaryWithLastPayInfo>("Supplier Aging Summary With Last Pay Info",
                creditorAgingSummaryResult, typeof(CreditorAgingSummaryFilter));
            // The by-project summary uses its own summary result and filter, separate from the
            // by-project detail aging types above.
            updater.AddPredefinedReport<CreditorAgingSummaryByProject>("Supplier Aging Summary By Project",
                typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectSummaryResult),
                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAgingByProjectSummaryFilter));

            // The same pattern applies to the summary reports: the 12-month variants keep
            // CreditorAgingSummaryResult and swap only the filter.
            var creditorAgingSummary12MonthsFilter = typeof(CreditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12Months>("Supplier Aging Summary 12 Months",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsA3>("Supplier Aging Summary 12 Months A3 Format",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsBracket>("Supplier Aging Summary 12 Months in Bracket",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsByPurchaser>("Supplier Aging Summary 12 Months By Purchaser",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsByArea>("Supplier Aging Summary 12 Months By Area",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsByCurrency>("Supplier Aging Summary 12 Months By Currency",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsByCategory>("Supplier Aging Summary 12 Months By Supplier Category",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsWithLastPayInfo>("Supplier Aging Summary 12 Months With Last Pay Info",
                creditorAgingSummaryResult, creditorAgingSummary12MonthsFilter);
            updater.AddPredefinedReport<CreditorAgingSummary12MonthsByProject>("Supplier Aging Summary 12 Months By Project",
                typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectSummaryResult),
                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAging12MonthsByProjectSummaryFilter));

            // The ledger detail reports use CreditorLedgerDetailFilter; the Supplier Ledger uses the
            // CreditorLedgerFilter that the ledger shortcut link and the Reports menu open.
            var creditorLedgerMasterData = typeof(CreditorLedgerMasterData);
            var creditorLedgerDetailFilter = typeof(CreditorLedgerDetailFilter);
            // The four ledger detail layouts share CreditorLedgerMasterData and
            // CreditorLedgerDetailFilter and differ only in how they group rows.
            updater.AddPredefinedReport<CreditorLedgerDetail>("Supplier Ledger Detail", creditorLedgerMasterData, creditorLedgerDetailFilter);
            updater.AddPredefinedReport<CreditorLedgerDetailByArea>("Supplier Ledger Detail By Area", creditorLedgerMasterData, creditorLedgerDetailFilter);
            updater.AddPredefinedReport<CreditorLedgerDetailByCategory>("Supplier Ledger Detail By Category", creditorLedgerMasterData, creditorLedgerDetailFilter);
            updater.AddPredefinedReport<CreditorLedgerDetailByPurchaser>("Supplier Ledger Detail By Purchaser", creditorLedgerMasterData, creditorLedgerDetailFilter);
            updater.AddPredefinedReport<CreditorLedger>("Supplier Ledger", typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorLedgerResult), typeof(CreditorLedgerFilter));

            var dueBillsResult = typeof(SYSAVEL.ERP.Reports.Creditors.BO.DueBillsResults);
            var dueBillsFilter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.DueBillsFilter);
            // Due Bills and the groups after it go back to passing true explicitly, unlike the
            // aging and ledger entries above.
            updater.AddPredefinedReport<DueBills>("Due Bills", dueBillsResult, dueBillsFilter, true);
            updater.AddPredefinedReport<DueBillsByArea>("Due Bills by Area", dueBillsResult, dueBillsFilter, true);
            updater.AddPredefinedReport<DueBillsByCategory>("Due Bills by Category", dueBillsResult, dueBillsFilter, true);
            updater.AddPredefinedReport<DueBillsByCreditor>("Due Bills by Creditor", dueBillsResult, dueBillsFilter, true);
            updater.AddPredefinedReport<DueBillsWithForeignCurrency>("Due Bills with Foreign Currency", dueBillsResult, dueBillsFilter, true);

            var purchasesAuditTrailResults = typeof(SYSAVEL.ERP.Reports.Creditors.BO.PurchasesAuditTrailResults);
            var purchasesAuditTrailFilter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.PurchasesAuditTrailFilter);
            // The purchases audit trail layouts share one result and filter pair through locals,
            // so changing the filter type for this group means editing one line.
            updater.AddPredefinedReport<PurchasesAuditTrail>("Purchases Audit Trail", purchasesAuditTrailResults, purchasesAuditTrailFilter, true);
            updater.AddPredefinedReport<PurchasesAuditTrailByCreditor>("Purchases Audit Trail By Creditor", purchasesAuditTrailResults, purchasesAuditTrailFilter, true);
            updater.AddPredefinedReport<PurchasesAuditTrailWithForeignCurrency>("Purchases Audit Trail With Foreign Currency", purchasesAuditTrailResults, purchasesAuditTrailFilter, true);

            var debitNotesResults = typeof(SYSAVEL.ERP.Reports.Creditors.BO.SupplierDNAuditTrailResults);
            var debitNotesFilter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.SupplierDNAuditTrailFilter);
            // The debit note and credit note audit trails each have their own result and filter
            // types, separate from the APDN and APCN listing filters.
            updater.AddPredefinedReport<CreditorDebitNotesAuditTrail>("Creditor Debit Notes Audit Trail", debitNotesResults, debitNotesFilter, true);
            updater.AddPredefinedReport<CreditorDebitNotesAuditTrailWithForeignCurrency>("Creditor Debit Notes Audit Trail With Foreign Currency", debitNotesResults, debitNotesFilter, true);

            var creditNotesResults = typeof(SYSAVEL.ERP.Reports.Creditors.BO.SupplierCNAuditTrailResults);
            var creditNotesFilter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.SupplierCNAuditTrailFilter);
            updater.AddPredefinedReport<CreditorCreditNotesAuditTrail>("Creditor Credit Notes Audit Trail", creditNotesResults, creditNotesFilter, true);
            updater.AddPredefinedReport<CreditorCreditNotesAuditTrailWithForeignCurrency>("Creditor Credit Notes Audit Trail With Foreign Currency", creditNotesResults, creditNotesFilter, true);

            var outstandingBillsResult = typeof(SYSAVEL.ERP.Reports.Creditors.BO.OutstandingBillsResult);
            var outstandingBillsFilter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.OutstandingBillsFilter);
            // The outstanding bills layouts vary only by grouping and currency; all of them read
            // OutstandingBillsResult through OutstandingBillsFilter.
            updater.AddPredefinedReport<OutstandingBills>("Outstanding Bills", outstandingBillsResult, outstandingBillsFilter, true);
            updater.AddPredefinedReport<OutstandingBillsByArea>("Outstanding Bills by Area", outstandingBillsResult, outstandingBillsFilter, true);
            updater.AddPredefinedReport<OutstandingBillsByCreditor>("Outstanding Bills by Creditor", outstandingBillsResult, outstandingBillsFilter, true);
            updater.AddPredefinedReport<OutstandingBillsByCreditorCategory>("Outstanding Bills by Creditor Category", outstandingBillsResult, outstandingBillsFilter, true);
            updater.AddPredefinedReport<OutstandingBillsByPurchaser>("Outstanding Bills by Purchaser", outstandingBillsResult, outstandingBillsFilter, true);
            updater.AddPredefinedReport<OutstandingBillsByPurchaserByCreditor>("Outstanding Bills by Purchaser by Creditor", outstandingBillsResult, outstandingBillsFilter, true);
            updater.AddPredefinedReport<OutstandingBillsWithForeignCurrency>("Outstanding Bills with Foreign Currency", outstandingBillsResult, outstandingBillsFilter, true);

            // Both control summary layouts read the AP-side CreditorControlSummaryResult through
            // CreditorControlSummaryFilter.
            updater.AddPredefinedReport<CreditorControlSummaryWithGrouping>("Creditor Control Summary by Area",
                typeof(PelriNo.AP.BO.CreditorControlSummaryResult), typeof(CreditorControlSummaryFilter), true);
            updater.AddPredefinedReport<CreditorControlSummary>("Creditor Control Summary",
                typeof(PelriNo.AP.BO.CreditorControlSummaryResult), typeof(CreditorControlSummaryFilter), true);

            var creditorPurchaseAndPayment = typeof(PelriNo.AP.BO.CreditorPurchaseAndPaymentsResults);
            var creditorPurchaseAndPaymentFilter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchaseAndPaymentFilter);
            // The purchases and payments result type comes from the AP business-object namespace,
            // while its filter comes from the report assembly. Every layout in this group uses
            // that pair.
            updater.AddPredefinedReport<CreditorPurchasesAndPaymentsA3>("Creditor Purchases and Payments A3", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);
            updater.AddPredefinedReport<CreditorPurchasesAndPaymentsByArea>("Creditor Purchases and Payments By Area", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);
            updater.AddPredefinedReport<CreditorPurchasesAndPaymentsByAreaA3>("Creditor Purchases and Payments By Area A3", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);
            updater.AddPredefinedReport<CreditorPurchasesAndPaymentsByCategory>("Creditor Purchases and Payments By Category", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);
            updater.AddPredefinedReport<CreditorPurchasesAndPaymentsByCategoryA3>("Creditor Purchases and Payments By Category A3", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);
            updater.AddPredefinedReport<CreditorPurchasesAndPaymentsByPurchaser>("Creditor Purchases and Payments By Purchaser", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);
            updater.AddPredefinedReport<CreditorPurchasesAndPaymentsByPurchaserA3>("Creditor Purchases and Payments By Purchaser A3", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);
            updater.AddPredefinedReport<CreditorPurchasesAndPayments>("Creditor Purchases and Payments", creditorPurchaseAndPayment, creditorPurchaseAndPaymentFilter, true);

            // Locals for the budget group. Each call below passes the result type first and the
            // filter second, the same argument order as every other call in this method.
            var creditorPurchaseAndBudgetFilter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchasesAndBudgetFilter);
            var creditorPurachseAndBudgetResult = typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorPurchasesAndBudgetResult);

            // Each budget layout has an A3 twin with the same result and filter pair, so adding a
            // new grouping usually means adding two calls.
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudget>("Creditor Purchases and Budget", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetA3>("Creditor Purchases and Budget A3", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByArea>("Creditor Purchases and Budget By Area", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByAreaA3>("Creditor Purchases and Budget By Area A3", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByCategory>("Creditor Purchases and Budget By Category", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByCategoryA3>("Creditor Purchases and Budget By Category A3", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByProject>("Creditor Purchases and Budget By Project", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByProjectA3>("Creditor Purchases and Budget By Project A3", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByPurchaser>("Creditor Purchases and Budget By Purchaser", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
            updater.AddPredefinedReport<CreditorActualPurchasesAndBudgetByPurchaserA3>("Creditor Purchases and Budget By Purchaser A3", creditorPurachseAndBudgetResult, creditorPurchaseAndBudgetFilter, true);
        }

        /// <summary>
        /// Releases the designer component container only when called from Dispose and not from the
        /// finalizer, then lets the base module release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // disposing is true when this is reached through Dispose() and false when it comes
            // from a finalizer, where managed objects must not be touched. The null check covers a
            // module whose container was never created.
            if (disposing && (components != null))
            {
                // Disposing the container also disposes the components it holds.
                components.Dispose();
            }
            // The base call sits outside the check, so it runs for both values of disposing and
            // whether or not components was set.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the types exported from other assemblies that this module's views and reports
        /// depend on, and declares the required modules. The module manager loads these required
        /// modules before this one.
        /// </summary>
        private void InitializeComponent()
        {
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPBaseObject));
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.PersistentBase));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.GLAccount));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.CreditorCategory));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.Currencies));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.AccountType));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.SpecialAccounts));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.CurrencyRateByPeriod));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.SalesPersons));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.AgentBudget));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.CostCentre));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.Project));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Department));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Common.Preferences));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Common.UserData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APCN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.PastAPCN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.SharedPart.APDoc));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APCNDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.Creditors));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.Purchasers));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.Areas));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.Terms));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.Debtors));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.DebtorCategory));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.DeliveryOrders));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.GoodsReceivedNotes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseInvoices));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseOrders));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseRequisitions));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.Quotations));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesCN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesDN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesInvoices));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesOrders));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockLocations));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.DeliveryOrderDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.CashPurchaseDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.CashPurchases));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.CashSales));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.CashSalesDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.GoodsReceivedNoteDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseInvoiceDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseOrderDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseRequisitionDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseReturnDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseReturns));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.QuotationDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesCNDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesDNDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesInvoiceDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Sales.SalesOrderDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockAdjustmentDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockAdjustments));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockInDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockIns));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockOB));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockOBDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockOutDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockOuts));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.Stocks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockTransactions));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.UOMs));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockItemTypes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockCategories));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockClasses));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockGroups));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockAccountPresets));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockUOMLinks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseRequisitionApprovals));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.SharedPart.APDocDetail));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APMatchedData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APDN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APDNDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.PastAPDN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.Payment));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.PastAPPayment));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APPayment));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Base.DocBaseObject));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.PaymentDetail));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.Bills));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.BillDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.PastBills));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.PastBills));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorListingFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorCategoryListingFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorAreaListingFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.PurchaserListingFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.BillBatchReportFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.APCNBatchReportFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.APDNBatchReportFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.BillListingReportFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.APCNListingReportFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.APDNListingReportFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.PayBillListingReportFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorAgingFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorAging12MonthsFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorAgingSummaryFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorAgingSummary12MonthsFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorAgingResult));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorAgingSummaryResult));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.ReliefImportation));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.ReliefImportationDetail));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectResult));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAgingByProjectFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAging12MonthsByProjectFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectSummaryResult));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAgingByProjectSummaryFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAging12MonthsByProjectSummaryFilter));
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.BaseObject));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.DueBillsResults));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.PurchasesAuditTrailResults));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.PurchasesAuditTrailFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.SupplierDNAuditTrailResults));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.SupplierDNAuditTrailFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.SupplierCNAuditTrailResults));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.SupplierCNAuditTrailFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.DueBillsFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.OutstandingBillsResult));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.OutstandingBillsFilter));
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPCustomObject));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorLedgerResult));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorLedgerDetailFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorLedgerMasterData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorLedgerDetailData));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorOpenCreditListingFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorOpenCreditListingResult));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorMatchingListingFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorMatchingListingResult));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.RemittanceAdvicesFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.RemittanceAdvicesMasterData));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.RemittanceAdvicesDetailData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorControlSummaryFilter));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorControlSummaryResult));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.BO.CreditorPurchaseAndPaymentsResults));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchaseAndPaymentFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchasesAndBudgetFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorPurchasesAndBudgetResult));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APDeposits));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.CreditorDeposits));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.CreditorDepositLink));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.CreditorDepositItems));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Filters.CreditorDepositFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorDepositListingFilter));
            this.AdditionalExportedTypes.Add(typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorDepositListingResult));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APRefund));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APForfeit));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.ITaxableAccountDoc));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.IAccountDoc));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Interfaces.IBouncedCheque));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.TaxCodes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.TariffCodes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APKnockoff));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.ImportedServiceMatched));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BankAccountSettings));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.PaymentReceiptInfo));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BankCharges));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.K1GoodsRemoved));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.DocumentInfo));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.AttachmentLink));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.UserInfo));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.Attachments));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.AttachmentFileLink));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Common.IMergable));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.CurrencyLinks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.GLAccountTaxCodeLinks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.TaxTypes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.TaxCodeChildLinks));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.CompanyBIRClassification));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.RDOData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Interfaces.ICompany));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.PurchaseCreditControlMatrix));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APPriceHistoryInquiry));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GST.BIRClassification));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.WTax.WTaxCodes));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Maint.PostingAccountGroups));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Inventory.StockPurchasePriceHistory));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.CreditControlMatrix));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.CreditControl));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.CreditLimitInfo));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.CreditControlDetail));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Posting.GLTransaction));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BankReconciliation));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.GSTJournalDetailGLTransactionLink));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.JournalDetail));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.ITaxableAccountDetailItem));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.Journal));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.InvoiceDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARDNDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.PastInvoices));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.PastARDN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARMatchedData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.GLBIRClsInfo));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BadDebtRelief));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BadDebtRecover));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BadDebtReliefDetail));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.SharedPart.ARDocDetail));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.Invoices));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.SharedPart.ARDoc));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Others.State));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.SalesCreditControlMatrix));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Inventory.DeliveryAddresses));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.PriceGroup.PriceGroups));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.PriceHistoryInquiry));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Inventory.StockSalesPriceHistory));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.PriceGroup.DebtorPricingRules));
            this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPLiteObject));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.CommissionRate));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.SalesTargetCommissionRate));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Interfaces.IFurtherDescription));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockCommissionGroups));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.BatchNumber.StockBatchNumbers));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockBundle));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Inventory.StockEntriesPriceHistory));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.DebtorItems));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.CreditorItems));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Stock.StockCommissionRate));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Interfaces.IStockItemCode));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Interfaces.IMatchedData));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARMatchedDataByProject));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARMatchedDataByWTax));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Base.MatchedDataByWTax));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARDN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARCNDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARCN));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AR.ARKnockoff));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Knockoff));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.KnockoffDetailItem));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Common.PayForWTax));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Common.PayForProject));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APMatchedDataByWTax));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APMatchedDataByProject));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.Common.PayForProjectDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.K1GoodsRemovedDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.BadDebtRecoverDetail));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.GL.GLBIRClsValue));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.ImportedServiceMatchedDetails));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APDepositOutstandingItem));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.AP.APDepositItems));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.BO.Purchase.PurchaseBaseObject));
            this.AdditionalExportedTypes.Add(typeof(PelriNo.AP.Controllers.CreditorSearchResultItem));
            this.RequiredModuleTypes.Add(typeof(PelriNo.Base.PelriNoModule));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ConditionalAppearance.ConditionalAppearanceModule));
            this.RequiredModuleTypes.Add(typeof(PelriNo.Accounting.AccountingModule));
            this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Validation.ValidationModule));
            this.RequiredModuleTypes.Add(typeof(Xpand.ExpressApp.SystemModule.XpandSystemModule));
        }
    }
}
