/*
 * Holds accounts payable updaters that XAF runs after each schema update, many of them gated on
 * the database version they find, with every threshold inclusive. Some widen columns or backfill
 * flags, accounts, totals and document links through raw SQL. The report updaters retarget stored
 * report definitions to new filter and data types, strip old view and function prefixes from
 * user-defined layouts, commit those objects through the object space, then retarget security
 * permissions with SQL and finally call the base updater. The APMatched relinking statements and
 * the code-column widening carry no version check and run on every update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.Persistent.BaseImpl;
using PelriNo.BO;
using PelriNo.BO.Report;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.DatabaseUpdate;
using PelriNo.Report.DatabaseUpdate;


namespace PelriNo.AP.DatabaseUpdate
{
    /// <summary>
    /// Widens the supplier invoice number columns and the APCN bill column, then lets the base
    /// updater run after them.
    /// </summary>
    public class APCreditorInvNoUpdater : SYSAVELModuleUpdater
    {
        public APCreditorInvNoUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }


        public override void UpdateDatabaseAfterUpdateSchema()
        {
            // Both thresholds are inclusive and independent: a database at 2016.1.1.0 gets all
            // three statements, while one at 2017.1.0.0 gets only the APCN change.
            if (this.CurrentDBVersion <= new Version("2016.1.1.0"))
            {
                // Passing false turns off XAF's silent mode, so a failing ALTER stops the update
                // instead of being skipped.
                ExecuteNonQueryCommand("ALTER TABLE Bills ALTER COLUMN CreditorInvNo NVARCHAR(30) NULL", false);
                ExecuteNonQueryCommand("ALTER TABLE APDN ALTER COLUMN CreditorInvNo NVARCHAR(30) NULL", false);
            }
            if (this.CurrentDBVersion <= new Version("2017.5.0.0"))
            {
                ExecuteNonQueryCommand("ALTER TABLE APCN ALTER COLUMN Bill NVARCHAR(100) NULL", false);
            }
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }

    /// <summary>
    /// The columns are registered in the constructor so they are in place when the inherited
    /// after-schema step reads them; APMatched contributes two columns, so that table is altered
    /// twice.
    /// </summary>
    public class APDocCodeSizeUpdater : BS.Database.DatabaseUpdate.DocCodeSizeUpdater
    {
        public APDocCodeSizeUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
            AddCodeField("Bills", "BillCode");
            AddCodeField("APCN", "CNCode");
            AddCodeField("APDN", "DNCode");
            AddCodeField("APMatched", "APCode");
            AddCodeField("APMatched", "PayForCode");
        }
    }

    public class ReliefImportationLinkedUpdater : ModuleUpdater
    {
        public ReliefImportationLinkedUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }


        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (CurrentDBVersion <= new Version("2021.1.0.4"))
            {
                // Each statement flags only rows whose Id appears as a ReliefImportation
                // TransactionId with that table's own type code, so a bill whose Id is recorded
                // only under 'PV' stays unflagged.
                ExecuteNonQueryCommand(@"UPDATE T SET T.IsReliefImported = 1 FROM Payments T
                                        JOIN ReliefImportation R ON T.Id = R.TransactionId
                                        WHERE R.TransactionType = 'PV'", false);

                ExecuteNonQueryCommand(@"UPDATE T SET T.IsReliefImported = 1 FROM Bills T
                                        JOIN ReliefImportation R ON T.Id = R.TransactionId
                                        WHERE R.TransactionType = 'BIL'", false);

                ExecuteNonQueryCommand(@"UPDATE T SET T.IsReliefImported = 1 FROM APDN T
                                        JOIN ReliefImportation R ON T.Id = R.TransactionId
                                        WHERE R.TransactionType = 'CDN'", false);
            }
        }
    }

    public class APMatchedDataUpdater : ModuleUpdater
    {
        public APMatchedDataUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            // The three backfills run in order and each touches only rows whose GLAccountId is
            // still null, so a match whose PayForId is a journal detail line takes that line's
            // account and the later bill and debit note statements skip it.
            if (this.CurrentDBVersion <= new Version("2016.0.0.2"))
            {
                // Silent is false for these backfills, so an error here stops the update.
                ExecuteNonQueryCommand("UPDATE M SET M.GLAccountId = JD.GLAccountId FROM dbo.APMatched M JOIN dbo.JournalDetails JD ON JD.Id = M.PayForId WHERE M.GLAccountId Is Null",false);
                ExecuteNonQueryCommand("UPDATE M SET M.GLAccountId = C.GLAccountId FROM dbo.APMatched M JOIN dbo.Bills B ON B.Id = M.PayForId JOIN dbo.Creditors C ON C.Id = B.CreditorId WHERE M.GLAccountId Is Null",false);
                ExecuteNonQueryCommand("UPDATE M SET M.GLAccountId = C.GLAccountId FROM dbo.APMatched M JOIN dbo.APDN DN ON DN.Id = M.PayForId JOIN dbo.Creditors C ON C.Id = DN.CreditorId WHERE M.GLAccountId Is Null",false);
            }

            if (this.CurrentDBVersion <= new Version("2017.5.0.6"))
            {
                // Sums the per-project amounts of each match: rows of 40 and 60 give 100, and a
                // match with no project rows gets 0 through ISNULL; only rows that are null or 0
                // are rewritten.
                ExecuteNonQueryCommand("Update APMatched set PayForProjectTotalAmount = ISNULL((Select SUM(Amount) from APMatchedByProject where APMatchedId = APMatched.Id group by APMatchedId),0) where PayForProjectTotalAmount IS NULL Or PayForProjectTotalAmount = 0", true);
            }

            // These four statements relink matches by document code on every update. The debit
            // note pass runs before the bill pass, so a PayForCode found in both tables normally
            // ends up as 'BIL' with the bill's Id. Rows whose stored Id is NULL fail the != test
            // and are left unchanged.
            ExecuteNonQueryCommand("UPDATE M SET M.PayForType = 'CDN', M.PayForId = A.Id FROM dbo.APMatched M JOIN dbo.APDN A ON A.DNCode =  M.PayForCode WHERE M.PayForId != A.Id ", true);
            ExecuteNonQueryCommand("UPDATE M SET M.PayForType = 'BIL', M.PayForId = B.Id FROM dbo.APMatched M JOIN dbo.Bills B ON B.BillCode =  M.PayForCode WHERE M.PayForId != B.Id ", true);
            // Credit notes are relinked before payments, so an APCode present in both APCN and
            // Payments normally ends up as 'PV'.
            ExecuteNonQueryCommand("UPDATE M SET M.APType = 'CCN', M.APTranId = A.Id FROM dbo.APMatched M JOIN dbo.APCN A ON A.CNCode =  M.APCode WHERE M.APTranId != A.Id ", true);
            ExecuteNonQueryCommand("UPDATE M SET M.APType = 'PV', M.APTranId = P.Id FROM dbo.APMatched M JOIN dbo.Payments P ON P.PaymentCode =  M.APCode WHERE M.APTranId != P.Id ", true);
        }
    }

    public class APTaxDateUpdater : TaxDateUpdater
    {
        public APTaxDateUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        /// <summary>
        /// Builds a new map on each call from each AP document table to the date column handed to
        /// the inherited TaxDateUpdater: bills, credit notes and debit notes.
        /// </summary>
        protected override Dictionary<string, string> GetUpdateFields()
        {
            Dictionary<string, string> updateFields = new Dictionary<string, string>();
            updateFields.Add("Bills", "BillDate");
            updateFields.Add("APCN", "CNDate");
            updateFields.Add("APDN", "DNDate");
            return updateFields;
        }
    }

    public class APFilterTypesUpdater : ReportParametersObjectTypeNameUpdater
    {
        public APFilterTypesUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        /// <summary>
        /// True only for databases at or below 2015.1.4.6.
        /// </summary>
        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2015.1.4.6");
        }
        public override void UpdateDatabaseAfterUpdateSchema()
        {
            // Each call passes the filter type, the report type, a data type and the report type
            // again; the first three calls cover the batch reports and the next four the listings.
            UpdateReportFilterTypeName(typeof(Filters.BillBatchReportFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.Bill), typeof(PelriNo.BO.AR.Invoices), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.Bill));
            UpdateReportFilterTypeName(typeof(Filters.APCNBatchReportFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.CreditorCreditNote), typeof(PelriNo.BO.AR.ARCN), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.CreditorCreditNote));
            UpdateReportFilterTypeName(typeof(Filters.APDNBatchReportFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.CreditorDebitNote), typeof(PelriNo.BO.AR.ARDN), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Batch.CreditorDebitNote));

            UpdateReportFilterTypeName(typeof(Filters.BillListingReportFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.BillsListing), typeof(PelriNo.BO.AR.Invoices), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.BillsListing));
            UpdateReportFilterTypeName(typeof(Filters.APCNListingReportFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorCreditNoteListing), typeof(PelriNo.BO.AR.ARCN), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorCreditNoteListing));
            UpdateReportFilterTypeName(typeof(Filters.APDNListingReportFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorDebitNoteListing), typeof(PelriNo.BO.AR.ARDN), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorDebitNoteListing));
            UpdateReportFilterTypeName(typeof(Filters.PayBillListingReportFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.PayBillsListing), typeof(PelriNo.BO.GL.Receipt), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.PayBillsListing));
            // Runs after all seven retargets.
            base.UpdateDatabaseAfterUpdateSchema();
        }



    }

    public class CreditorAgingReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorAgingReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2016.0.1.4");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            // ShouldUpdate is checked here, and one CommitChanges covers both the aging and the
            // summary passes.
            if (ShouldUpdate())
            {
                UpdateCreditorAging();
                UpdateCreditorAgingSummary();
                ObjectSpace.CommitChanges();
            }
            base.UpdateDatabaseAfterUpdateSchema();
        }

        private void UpdateCreditorAging()
        {
            // The query below runs after this call and selects only user-defined reports, those
            // with no PredefinedReportType, whose ParametersObjectTypeName is the filter's full
            // name.
            UpdateReportFilterTypeName(typeof(Filters.CreditorAgingFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorAging), typeof(AP.BO.CreditorAgingResult), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorAging));

            var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(Filters.CreditorAgingFilter).FullName)));

            foreach (var reportData in reportDatas)
            {
                // Reports with no stored layout are skipped; the rest are loaded, rewritten by
                // UpdateBindings and written back to Content.
                if (reportData.Content != null)
                {
                    var report = new DevExpress.XtraReports.UI.XtraReport();
                    Report.Helpers.ReportLayoutHelper.LoadContent(report, reportData.Content);
                    UpdateBindings(report);
                    SaveReport(reportData, report);
                }
            }
        }

        /// <summary>
        /// Serializes the rewritten layout to a byte array and replaces Content; nothing is saved
        /// until the caller's CommitChanges.
        /// </summary>
        private void SaveReport(SysaVelReportData reportData, DevExpress.XtraReports.UI.XtraReport rootReport)
        {
            using (System.IO.MemoryStream reportMemoryStream = new System.IO.MemoryStream())
            {
                rootReport.SaveLayout(reportMemoryStream);
                reportData.Content = reportMemoryStream.ToArray();
            }
        }

        /// <summary>
        /// Rewrites a report's bindings by round-tripping its layout as text: save it, read it back
        /// as a string, replace the old source names, then load the edited text into the same
        /// report object.
        /// </summary>
        private void UpdateBindings(DevExpress.XtraReports.UI.XtraReport reportSource)
        {
            string reportSchema = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // SaveLayout leaves the stream position at the end of the written bytes, so
                // without the seek ReadToEnd would return an empty string and no replacement would
                // happen.
                reportSource.SaveLayout(ms);
                using (System.IO.StreamReader sr = new System.IO.StreamReader(ms))
                {
                    // Reset the stream.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    reportSchema = sr.ReadToEnd();
                }
            }
            if (reportSchema != null)
            {
                // The dotted prefix is removed before the bare name, so
                // "FN_GetAPOutstanding.Balance" becomes "Balance" rather than ".Balance"; each
                // Replace is case-sensitive and hits every occurrence in the layout text.
                reportSchema = reportSchema.Replace("FN_GetAPOutstanding.", string.Empty);
                reportSchema = reportSchema.Replace("FN_GetAPOutstanding", string.Empty);
                // "MonthValue" and "_calc_Value" both end up as "Value", and "_calc_Month" becomes
                // "MonthName".
                reportSchema = reportSchema.Replace("MonthValue", "Value");
                reportSchema = reportSchema.Replace("_calc_Month", "MonthName");
                reportSchema = reportSchema.Replace("_calc_Value", "Value");
                reportSchema = reportSchema.Replace("VW_PostDatedChequeIssuedListing.", string.Empty);
                reportSchema = reportSchema.Replace("VW_PostDatedChequeIssuedListing", string.Empty);
                // Removes this exact filter expression text from the layout; any other spacing of
                // it is left as written.
                reportSchema = reportSchema.Replace("[CompanyCode] = ?param_CompanyCode", string.Empty);

                // The edited text is encoded as UTF-8 and loaded back into the report that was
                // passed in, so the caller saves the rewritten layout.
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(reportSchema)))
                {
                    // Load the active Report.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    reportSource.LoadLayout(stream);
                }
            }
        }

        private void UpdateCreditorAgingSummary()
        {
            // Same pass as the aging report, but for the summary filter, still passing
            // CreditorAgingResult as the data type.
            UpdateReportFilterTypeName(typeof(Filters.CreditorAgingSummaryFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorAgingSummary), typeof(AP.BO.CreditorAgingResult), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorAgingSummary));

            var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(Filters.CreditorAgingSummaryFilter).FullName)));

            foreach (var reportData in reportDatas)
            {
                if (reportData.Content != null)
                {
                    var report = new DevExpress.XtraReports.UI.XtraReport();
                    Report.Helpers.ReportLayoutHelper.LoadContent(report, reportData.Content);
                    UpdateBindings(report);
                    SaveReport(reportData, report);
                }
            }
        }
    }

    public class CreditorMatchingListingReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorMatchingListingReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2017.5.1.8");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                // Unlike the aging updater, this one edits the stored XmlContent string directly
                // instead of loading a report object.
                UpdateReportFilterTypeName(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorMatchingListingFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorMatchingListing), typeof(AP.BO.CreditorMatchingListingResult), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorMatchingListing));

                var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorMatchingListingFilter).FullName)));

                foreach (var reportData in reportDatas)
                {
                    var xmlContent = reportData.XmlContent;
                    
                    // Empty or null layouts are skipped; SetModified marks each edited row so
                    // CommitChanges writes it.
                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        xmlContent = xmlContent.Replace("VW_CreditorMatchingTransactions.", string.Empty);
                        xmlContent = xmlContent.Replace("VW_CreditorMatchingTransactions", string.Empty);

                        reportData.XmlContent = xmlContent;
                        ObjectSpace.SetModified(reportData);
                    }
                }
                // The commit happens before the raw SQL runs, so the report rows are saved even if
                // the permission statement fails.
                ObjectSpace.CommitChanges();
                // Formatting a Type writes its full name, so permission rows for the report type
                // move to the filter type and also get AllowWrite set to 1.
                ExecuteNonQueryCommand(string.Format("UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'",
                    typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorMatchingListingFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorMatchingListing)), false);
            }
            
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }

    public class CreditorOpenCreditListingReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorOpenCreditListingReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2017.5.1.8");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                // Same pattern as the matching listing: retarget, strip the view prefix from each
                // stored layout, commit, then move permissions and grant write.
                UpdateReportFilterTypeName(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorOpenCreditListingFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorOpenCreditListing), typeof(AP.BO.CreditorOpenCreditListingResult), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorOpenCreditListing));

                var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorOpenCreditListingFilter).FullName)));

                foreach (var reportData in reportDatas)
                {
                    var xmlContent = reportData.XmlContent;


                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        // The dotted form goes first so "VW_CreditorOpenCreditListing.DocDate"
                        // becomes "DocDate" rather than ".DocDate".
                        xmlContent = xmlContent.Replace("VW_CreditorOpenCreditListing.", string.Empty);
                        xmlContent = xmlContent.Replace("VW_CreditorOpenCreditListing", string.Empty);

                        reportData.XmlContent = xmlContent;
                        ObjectSpace.SetModified(reportData);
                    }
                }
                ObjectSpace.CommitChanges();
                ExecuteNonQueryCommand(string.Format("UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'",
                    typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorOpenCreditListingFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorOpenCreditListing)), false);
            }

            base.UpdateDatabaseAfterUpdateSchema();
        }
    }

    public class CreditorControlSummaryUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorControlSummaryUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2017.5.1.2");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                // Retargets the control summary to CreditorControlSummaryResult, then strips the
                // stored procedure name from each user-defined layout.
                UpdateReportFilterTypeName(typeof(Filters.CreditorControlSummaryFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorControlSummary), typeof(AP.BO.CreditorControlSummaryResult), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorControlSummary));

                var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(Filters.CreditorControlSummaryFilter).FullName)));

                foreach (var reportData in reportDatas)
                {
                    var xmlContent = reportData.XmlContent;
                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        // The dotted form is removed before the bare one, so a bound field keeps
                        // its name without a leading dot.
                        xmlContent = xmlContent.Replace("QSP_Report_CreditorControlSummary.", string.Empty);
                        xmlContent = xmlContent.Replace("QSP_Report_CreditorControlSummary", string.Empty);

                        reportData.XmlContent = xmlContent;
                        ObjectSpace.SetModified(reportData);
                    }
                }
                // Saves the edited layouts before the permission statement below runs.
                ObjectSpace.CommitChanges();

                // The filter type name is taken from the type itself. This statement retargets
                // permissions but leaves AllowWrite unchanged.
                ExecuteNonQueryCommand(string.Format("UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}' WHERE TargetType = 'SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorControlSummary'", typeof(Filters.CreditorControlSummaryFilter)), false);
            }
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }

    public class CreditorLedgerReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorLedgerReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2017.5.1.6");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                // Retargets the ledger report to CreditorLedgerResult and strips the ledger
                // function prefixes from each stored layout.
                UpdateReportFilterTypeName(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorLedger), typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorLedgerResult), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorLedger));

                var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter).FullName)));

                foreach (var reportData in reportDatas)
                {
                    var xmlContent = reportData.XmlContent;
                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        // The AP and AR dotted prefixes are both removed, but only the AP name
                        // loses its bare form as well, so a bare FN_GetARLedger stays in the text.
                        xmlContent = xmlContent.Replace("FN_GetAPLedger.", string.Empty);
                        xmlContent = xmlContent.Replace("FN_GetARLedger.", string.Empty);
                        xmlContent = xmlContent.Replace("FN_GetAPLedger", string.Empty);

                        reportData.XmlContent = xmlContent;
                        ObjectSpace.SetModified(reportData);
                    }
                }
                ObjectSpace.CommitChanges();
                // Moves permissions from the ledger report type to the filter type and grants
                // write.
                ExecuteNonQueryCommand(string.Format("UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'", typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorLedger)), false);
            }
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }

    public class CreditorLedgerDetailReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorLedgerDetailReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2017.3.0.2");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                // The ledger detail report is retargeted to CreditorLedgerMasterData as its data
                // type.
                UpdateReportFilterTypeName(typeof(Filters.CreditorLedgerDetailFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorLedgerDetail), typeof(AP.BO.CreditorLedgerMasterData), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorLedgerDetail));

                var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(Filters.CreditorLedgerDetailFilter).FullName)));

                foreach (var reportData in reportDatas)
                {
                    var xmlContent = reportData.XmlContent;
                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        // Dotted form first, as in the other updaters, so fields keep their plain
                        // names.
                        xmlContent = xmlContent.Replace("FN_GetAPLedgerDetail.", string.Empty);
                        xmlContent = xmlContent.Replace("FN_GetAPLedgerDetail", string.Empty);

                        reportData.XmlContent = xmlContent;
                        ObjectSpace.SetModified(reportData);
                    }
                }
                ObjectSpace.CommitChanges();
                ExecuteNonQueryCommand(string.Format("UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'", typeof(Filters.CreditorLedgerDetailFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorLedgerDetail)), false);
            }
            // This check is separate from ShouldUpdate: a database at exactly 2017.3.0.3 skips the
            // block above but still gets AllowWrite set on the filter type's permissions.
            if (this.CurrentDBVersion <= new Version("2017.3.0.3"))
            {
                ExecuteNonQueryCommand(string.Format("UPDATE SecuritySystemTypePermissionsObject SET AllowWrite = 1 WHERE TargetType = '{0}'", typeof(Filters.CreditorLedgerDetailFilter)), false);
            }
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }

    public class CreditorPurchasesAndBudgetUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorPurchasesAndBudgetUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion) { }

        protected override bool ShouldUpdate()
        {
            return CurrentDBVersion <= new Version("2017.5.1.6");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                // Retargets the actual purchases and budget report to the purchases and budget
                // filter and result types.
                UpdateReportFilterTypeName(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchasesAndBudgetFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorActualPurchasesAndBudget), typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorPurchasesAndBudgetResult), typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorActualPurchasesAndBudget));

                var reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"), new BinaryOperator("ParametersObjectTypeName", typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchasesAndBudgetFilter).FullName)));

                foreach (var reportData in reportDatas)
                {
                    var xmlContent = reportData.XmlContent;
                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        // Strips the view prefix, dotted form first, from each user-defined
                        // layout.
                        xmlContent = xmlContent.Replace("VW_CreditorPurchasesAndBudget.", string.Empty);
                        xmlContent = xmlContent.Replace("VW_CreditorPurchasesAndBudget", string.Empty);
                        
                        reportData.XmlContent = xmlContent;
                        ObjectSpace.SetModified(reportData);
                    }
                }
                ObjectSpace.CommitChanges();

                // The type names are written out as literals, and this statement leaves AllowWrite
                // unchanged.
                ExecuteNonQueryCommand(@"UPDATE SecuritySystemTypePermissionsObject SET TargetType = 'SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchasesAndBudgetFilter' 
                                        WHERE TargetType = 'SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorActualPurchasesAndBudget'", false);
            }
            // Runs whether or not the version check above matched.
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
