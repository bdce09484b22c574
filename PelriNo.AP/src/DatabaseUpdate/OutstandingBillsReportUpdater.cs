/*
 * Migrates user-made outstanding-bills reports once, for databases at or below 2017.5.0.3. The
 * inherited UpdateReportFilterTypeName runs first with the filter, report and results types. Each
 * matching report then has its stored layout loaded, its serialized text stripped of the
 * FN_GetAPOutstanding prefix, and the result reloaded and saved back into Content. Permission rows
 * are rewritten through SQL, and a single commit follows. The base after-schema step runs in every
 * case.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.XtraReports.UI;
using PelriNo.BO.Report;
using PelriNo.Report.DatabaseUpdate;
using PelriNo.Report.Helpers;
using System;
using System.IO;
using System.Text;

namespace PelriNo.AP.DatabaseUpdate
{
    public class OutstandingBillsReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public OutstandingBillsReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        { }


        protected override bool ShouldUpdate()
        {
            // The test is inclusive: a database at 2017.5.0.3 is migrated, while one at 2017.5.0.4
            // is not.
            return this.CurrentDBVersion <= new System.Version("2017.5.0.3");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (this.ShouldUpdate())
            {
                this.UpdateOutstandingBills();
                // Committing here, after the whole pass, saves every rewritten Content at once.
                this.ObjectSpace.CommitChanges();
            }
            
            base.UpdateDatabaseAfterUpdateSchema();
        }


        private void UpdateOutstandingBills()
        {
            this.UpdateReportFilterTypeName(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.OutstandingBillsFilter),
                                            typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.OutstandingBills),
                                            typeof(SYSAVEL.ERP.Reports.Creditors.BO.OutstandingBillsResult),
                                            typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.OutstandingBills));

            // The criteria select reports with no PredefinedReportType whose
            // ParametersObjectTypeName is the full name of the filter type.
            var reports = this.ObjectSpace.GetObjects<PelriNo.BO.Report.SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"),
                                                                                                                new BinaryOperator("ParametersObjectTypeName",
                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.OutstandingBillsFilter).FullName)));

            foreach (SysaVelReportData reportData in reports)
            {
                // A report without Content has no layout to load, so it is skipped and kept as is.
                if (reportData.Content != null)
                {
                    XtraReport theReport = new XtraReport();
                    ReportLayoutHelper.LoadContent(theReport, reportData.Content);
                    this.UpdateBindings(theReport);

                    this.SaveReport(reportData, theReport);
                }
            }

            this.ExecuteNonQueryCommand(string.Format(@"UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'",
                                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.OutstandingBillsFilter),
                                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.BO.OutstandingBillsResult),
                                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.OutstandingBills)), false);
        }


        /// <summary>
        /// Stores the current layout of the report as bytes in Content; the call order in the loop
        /// means the stripped layout is what gets saved.
        /// </summary>
        private void SaveReport(SysaVelReportData reportData, XtraReport rootReport)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                rootReport.SaveLayout(ms);
                reportData.Content = ms.ToArray();
            }
        }

        /// <summary>
        /// Edits bindings by turning the layout into text, replacing strings, and loading the text
        /// back into the same report.
        /// </summary>
        private void UpdateBindings(XtraReport reportSource)
        {
            string layoutString = null;

            using (MemoryStream ms = new MemoryStream())
            {
                reportSource.SaveLayout(ms);

                using (StreamReader sr = new StreamReader(ms))
                {
                    // SaveLayout leaves the stream at its end, so it is rewound or ReadToEnd would
                    // read nothing.
                    ms.Seek(0, SeekOrigin.Begin);
                    layoutString = sr.ReadToEnd();
                }
            }


            if (layoutString != null)
            {
                // The dotted form is removed before the bare name, so a binding such as
                // FN_GetAPOutstanding.Balance ends up as Balance instead of .Balance.
                layoutString = layoutString.Replace("FN_GetAPOutstanding.", string.Empty);
                layoutString = layoutString.Replace("FN_GetAPOutstanding", string.Empty);

                // The edited text is encoded as UTF-8 and loaded back, replacing the existing
                // layout.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(layoutString)))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    reportSource.LoadLayout(ms);
                }

                // Set after LoadLayout, because loading would otherwise restore the DataMember
                // written in the layout text.
                reportSource.DataMember = string.Empty;
            }
        }
    }
}
