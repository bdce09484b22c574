/*
 * Builds the supplier report menu, choosing which report groups and entries appear from the
 * edition and the enabled modules. GetReportNevigationItems is the entry point. It picks a
 * free-edition list, a set based on the creditor modules, or a starter-pack set, and wraps each
 * ReportItemCollection in a navigation item. Each collection is named with one of the group ids
 * "MasterReports", "BatchReports" or "Reports", the same ids GetReportList maps to the three
 * backing lists. CreditorAgingGroup nests the aging reports under one entry and adds project
 * variants when the Project module is enabled.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using PelriNo.GL.Filters;
using PelriNo.Report.BO;
using PelriNo.Sys;
using System.Collections.Generic;
using System.Linq;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.AP
{
    [DomainComponent]
    [XafDisplayName("Supplier Reports")]
    [ImageName("BO_Report")]
    public class APReports : ModuleReport
    {
        /// <summary>
        /// Backing lists for the three report groups, each exposed through its matching property
        /// and through GetReportList.
        /// </summary>
        private List<ReportGroup> _BatchReports = new List<ReportGroup>();
        private List<ReportGroup> _MasterReports = new List<ReportGroup>();
        private List<ReportGroup> _Reports = new List<ReportGroup>();

        public APReports() : base(ReportCategory.AP)
        {
        }

        /// <summary>
        /// Returns the same list instance that GetReportList gives for "MasterReports", so a change
        /// through either path reaches the same list.
        /// </summary>
        [AppearanceReportListEmpty("MasterReports")]
        public override ICollection<ReportGroup> MasterReports
        {
            get { return _MasterReports; }
        }

        [AppearanceReportListEmpty("BatchReports")]
        public override ICollection<ReportGroup> BatchReports
        {
            get { return _BatchReports; }
        }

        [AppearanceReportListEmpty("Reports")]
        public override ICollection<ReportGroup> Reports
        {
            get { return _Reports; }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so any other id, including null, "Reports"
        /// or "masterreports", falls through to _Reports.
        /// </summary>
        protected override IList<ReportGroup> GetReportList(string groupId)
        {
            if (groupId == "MasterReports")
            {
                return _MasterReports;
            }
            else if (groupId == "BatchReports")
            {
                return _BatchReports;
            }

            return _Reports;
        }

        protected override IEnumerable<ReportGroupNavigationItem> GetReportNevigationItems()
        {
            List<ReportGroupNavigationItem> list = new List<ReportGroupNavigationItem>();
            //在这里判断，如果是Free版本则加上一些基本报表
            if (SysaVelModuleHelper.IsFreeEdition())
            {
                // The free edition is checked first, so when it applies no module flags are read
                // and only the single free "Reports" group is offered.
                list.Add(new ReportGroupNavigationItem(GetFreeEditionReports()));
            }
            else
            {
                // Both flags are read once here to choose which groups are built; GetMasterReports
                // reads them again on its own.
                bool ccEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Creditors, ModuleType.Standard);
                bool cc_plus_SR_Enabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.CreditorsPlus, ModuleType.Standard);
                // With only CreditorsPlus enabled, only the master group is added; with Creditors
                // enabled, master, batch and generic groups are added in that order.
                if (ccEnabled || cc_plus_SR_Enabled)
                {
                    // With only CreditorsPlus enabled, GetMasterReports returns just the four
                    // listing entries, because its transaction listings need Creditors.
                    list.Add(new ReportGroupNavigationItem(GetMasterReports()));

                    if (ccEnabled)
                    {
                        list.Add(new ReportGroupNavigationItem(GetBatchReports()));
                        list.Add(new ReportGroupNavigationItem(GetGenericReports()));
                    }

                }
                else if (SysaVelModuleHelper.IsStarterPack())
                {
                    // Reached only when neither creditor module is enabled; if this is not a
                    // starter pack either, the list stays empty and an empty array is returned.
                    GetStarterPackReports(list);
                }
            }

            // Navigation items come out in the order they were added, and the menu appears to
            // follow that order.
            return list.ToArray();
        }

        /// <summary>
        /// Builds the starter-pack menu directly into the caller's list: a fixed master group, the
        /// batch group and a one-entry "Reports" group.
        /// </summary>
        private void GetStarterPackReports(List<ReportGroupNavigationItem> menuList)
        {
            //Add Default Reports
            //Add Master Reports
            ReportItemCollection _MasterReports = new ReportItemCollection("MasterReports");
            // Unlike GetMasterReports, these ten master entries are added with no module checks,
            // and the deposit listing is never included.
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.CreditorListingFilter), 1));
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.CreditorAreaListingFilter), 1));
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.CreditorCategoryListingFilter), 1));
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.PurchaserListingFilter), 1));
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.BillListingReportFilter), 2));
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.PayBillListingReportFilter), 2));
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.APCNListingReportFilter), 2));
            _MasterReports.Add(new SysaVelReportItem(typeof(Filters.APDNListingReportFilter), 2));
            _MasterReports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorOpenCreditListingFilter), 2));
            _MasterReports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorMatchingListingFilter), 2));

            // The local collection shadows the field of the same name, so the field list is not
            // changed here.
            menuList.Add(new ReportGroupNavigationItem(_MasterReports));

            //Add Batch Reports
            menuList.Add(new ReportGroupNavigationItem(GetBatchReports()));

            //Add Ruler Reports
            ReportItemCollection _Reports = new ReportItemCollection("Reports");
            // The starter pack's "Reports" group holds only the creditor ledger, not the full
            // generic set.
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter), 1));

            menuList.Add(new ReportGroupNavigationItem(_Reports));
        }

        /// <summary>
        /// The free edition gets one "Reports" group with the creditor ledger and remittance
        /// advices, and no master or batch group.
        /// </summary>
        private ReportItemCollection GetFreeEditionReports()
        {
            ReportItemCollection _Reports = new ReportItemCollection("Reports");
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter), 1));
            _Reports.Add(new SysaVelReportItem(typeof(Filters.RemittanceAdvicesFilter), 1));
            return _Reports;
        }

        /// <summary>
        /// Re-reads the module flags, so the entries returned depend on them even when a caller has
        /// already checked them.
        /// </summary>
        private ReportItemCollection GetMasterReports()
        {
            ReportItemCollection _Reports = new ReportItemCollection("MasterReports");
            bool ccEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Creditors, ModuleType.Standard);
            bool cc_plus_SR_Enabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.CreditorsPlus, ModuleType.Standard);

            // The four reference listings need either creditor module; from
            // GetReportNevigationItems this branch is always taken.
            if (ccEnabled || cc_plus_SR_Enabled)
            {
                _Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorListingFilter), 1));
                _Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorAreaListingFilter), 1));
                _Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorCategoryListingFilter), 1));
                _Reports.Add(new SysaVelReportItem(typeof(Filters.PurchaserListingFilter), 1));
            }
            // The transaction listings need the full Creditors module. For example, with only
            // CreditorsPlus the group holds four entries; with Creditors and CreditorDeposit it
            // holds eleven.
            if (ccEnabled)
            {
                _Reports.Add(new SysaVelReportItem(typeof(Filters.BillListingReportFilter), 2));
                _Reports.Add(new SysaVelReportItem(typeof(Filters.PayBillListingReportFilter), 2));
                _Reports.Add(new SysaVelReportItem(typeof(Filters.APCNListingReportFilter), 2));
                _Reports.Add(new SysaVelReportItem(typeof(Filters.APDNListingReportFilter), 2));
                _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorOpenCreditListingFilter), 2));
                _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorMatchingListingFilter), 2));
                // The deposit listing needs both Creditors and CreditorDeposit.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.CreditorDeposit, ModuleType.Standard))
                    _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorDepositListingFilter), 2));
            }
            return _Reports;
        }

        /// <summary>
        /// Builds the "BatchReports" group: seven fixed entries plus the deposit filter, which is
        /// appended last only when CreditorDeposit is enabled.
        /// </summary>
        private ReportItemCollection GetBatchReports()
        {
            ReportItemCollection _BatchReports = new ReportItemCollection("BatchReports");
            _BatchReports.Add(new SysaVelReportItem(typeof(Filters.BillBatchReportFilter), 1));
            _BatchReports.Add(new SysaVelReportItem(typeof(PaymentVoucherFilter), 1));
            _BatchReports.Add(new SysaVelReportItem(typeof(Filters.APCNBatchReportFilter), 1));
            _BatchReports.Add(new SysaVelReportItem(typeof(Filters.APDNBatchReportFilter), 1));
            _BatchReports.Add(new SysaVelReportItem(typeof(Filters.RemittanceAdvicesFilter), 1));
            _BatchReports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.CreditorMailMerge), 1));
            _BatchReports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.CreditorMailingLabels), 1));
            bool CCDeposit = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.CreditorDeposit, ModuleType.Standard);
            if (CCDeposit)
                _BatchReports.Add(new SysaVelReportItem(typeof(PelriNo.AP.Filters.CreditorDepositFilter), 1));
            return _BatchReports;
        }

        /// <summary>
        /// Builds the generic "Reports" group, offered only when the Creditors module is enabled.
        /// </summary>
        private ReportItemCollection GetGenericReports()
        {
            ReportItemCollection _Reports = new ReportItemCollection("Reports");

            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.PurchasesAuditTrailFilter), 1));
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.SupplierDNAuditTrailFilter), 1));
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.SupplierCNAuditTrailFilter), 1));
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.OutstandingBillsFilter), 2));

            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter), 2));
            _Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorLedgerDetailFilter), 2));
            // Adds the whole CreditorAgingGroup as a single nested entry instead of one filter
            // type, so its sub-reports appear under one heading.
            _Reports.Add(new SysaVelReportItem(typeof(CreditorAgingGroup), 2));
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.DueBillsFilter), 2));

            _Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorControlSummaryFilter), 3));
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchaseAndPaymentFilter), 3));
            _Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchasesAndBudgetFilter), 3));
            return _Reports;
        }
    }

    /// <summary>
    /// Groups the supplier aging reports under one named entry, with its contents fixed when it is
    /// constructed.
    /// </summary>
    internal class CreditorAgingGroup : ReportItemGroup
    {
        public CreditorAgingGroup()
        {
            Name = "Supplier Aging";
            // Name must be set before this line, because the collection takes its name from it.
            Reports = new ReportItemCollection(Name);
            Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorAgingFilter), 1));
            Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorAging12MonthsFilter), 1));
            Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorAgingSummaryFilter), 1));
            Reports.Add(new SysaVelReportItem(typeof(Filters.CreditorAgingSummary12MonthsFilter), 1));

            // The four by-project aging variants are added only when the Project module, read
            // through ModuleValue2, is enabled; otherwise the group holds the four base aging
            // reports.
            if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Project, ModuleType.Standard))
            {
                Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAgingByProjectFilter), 2));
                Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAging12MonthsByProjectFilter), 2));
                Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAgingByProjectSummaryFilter), 2));
                Reports.Add(new SysaVelReportItem(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorAging12MonthsByProjectSummaryFilter), 2));
            }
        }
    }
}
