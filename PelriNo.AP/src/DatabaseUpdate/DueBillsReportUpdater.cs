/*
 * Migrates user-made due-bills reports once, for databases at or below 2017.5.0.2. It calls the
 * inherited UpdateReportFilterTypeName with the filter, report and results types. It then loads
 * the stored layout of each matching report into an XtraReport, strips the FN_GetAPOutstanding
 * prefix from its serialized text, reloads it and writes it back to Content. Permission rows are
 * rewritten through SQL, and the object space is committed afterwards. The base after-schema step
 * always runs.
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
    public class DueBillsReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public DueBillsReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        { }


        protected override bool ShouldUpdate()
        {
            return this.CurrentDBVersion <= new System.Version("2017.5.0.2");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (this.ShouldUpdate())
            {
                this.UpdateDueBills();
                // The commit comes after UpdateDueBills returns, so every Content assignment made
                // in its loop is saved together.
                this.ObjectSpace.CommitChanges();
            }
            
            base.UpdateDatabaseAfterUpdateSchema();
        }


        private void UpdateDueBills()
        {
            this.UpdateReportFilterTypeName(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.DueBillsFilter),
                                            typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.DueBills),
                                            typeof(SYSAVEL.ERP.Reports.Creditors.BO.DueBillsResults),
                                            typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.DueBills));

            var reports = this.ObjectSpace.GetObjects<PelriNo.BO.Report.SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"),
                                                                                                                new BinaryOperator("ParametersObjectTypeName",
                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.DueBillsFilter).FullName)));

            foreach (SysaVelReportData reportData in reports)
            {
                // Reports with null Content have no layout to rewrite and are left as they are.
                if (reportData.Content != null)
                {
                    XtraReport theReport = new XtraReport();
                    ReportLayoutHelper.LoadContent(theReport, reportData.Content);
                    this.UpdateBindings(theReport);

                    this.SaveReport(reportData, theReport);
                }
            }

            this.ExecuteNonQueryCommand(string.Format(@"UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'",
                                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.DueBillsFilter),
                                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.BO.DueBillsResults),
                                                                                                                                typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.DueBills)), false);
        }


        /// <summary>
        /// Serializes the whole layout to a byte array and replaces Content; it must run after
        /// UpdateBindings so that the stripped names are what gets stored.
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
        /// Rewrites the layout by round-tripping it through its serialized text, because the prefix
        /// can only be removed as a string.
        /// </summary>
        private void UpdateBindings(XtraReport reportSource)
        {
            string layoutString = null;

            using (MemoryStream ms = new MemoryStream())
            {
                reportSource.SaveLayout(ms);

                using (StreamReader sr = new StreamReader(ms))
                {
                    // SaveLayout leaves the position at the end of the written data; without
                    // rewinding, ReadToEnd would return an empty string.
                    ms.Seek(0, SeekOrigin.Begin);
                    layoutString = sr.ReadToEnd();
                }
            }


            if (layoutString != null)
            {
                // The dotted prefix goes first, so FN_GetAPOutstanding.Amount becomes Amount;
                // stripping the bare name first would leave .Amount.
                layoutString = layoutString.Replace("FN_GetAPOutstanding.", string.Empty);
                layoutString = layoutString.Replace("FN_GetAPOutstanding", string.Empty);

                // The edited text is reloaded from UTF-8 bytes and replaces the layout of the same
                // report object in place.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(layoutString)))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    reportSource.LoadLayout(ms);
                }

                // Cleared after LoadLayout so that the value read back from the layout text does
                // not survive.
                reportSource.DataMember = string.Empty;
            }
        }
    }
}
