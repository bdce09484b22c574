/*
 * Migrates stored purchases audit trail reports when the database is at version 2017.5.0.9 or
 * older. It renames the report's filter and result types through the base updater. It then loads
 * each report layout that has no PredefinedReportType and uses the filter type, strips view-name
 * prefixes from its bindings, saves the layout back and commits. Finally it moves security type
 * permissions from the old report type to the filter type and allows write.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Updating;
using PelriNo.Report.DatabaseUpdate;
using PelriNo.BO.Report;
using PelriNo.Report.Helpers;
using DevExpress.XtraReports.UI;
using System.Linq.Expressions;
using SYSAVEL.ERP.Reports.Creditors.Filters;
using SYSAVEL.ERP.Reports.Creditors.Files.Main;
using SYSAVEL.ERP.Reports.Creditors.BO;

namespace PelriNo.AP.DatabaseUpdate
{
    public class PurchasesAuditTrailReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public PurchasesAuditTrailReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        protected override Boolean ShouldUpdate()
        {
            return (CurrentDBVersion <= new Version("2017.5.0.9"));
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                UpdatePurchaseAuditTrail();
                ObjectSpace.CommitChanges();
            }
            // The base update runs whether or not this migration ran.
            base.UpdateDatabaseAfterUpdateSchema();
        }

        private void UpdatePurchaseAuditTrail()
        {
            UpdateReportFilterTypeName(typeof(PurchasesAuditTrailFilter),
                typeof(PurchasesAuditTrail),
                typeof(PurchasesAuditTrailResults),
                typeof(PurchasesAuditTrail));
            // Runs after UpdateReportFilterTypeName and selects records by the filter's full type
            // name.
            IList<SysaVelReportData> reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(
                CriteriaOperator.And(new NullOperator("PredefinedReportType"),
                new BinaryOperator("ParametersObjectTypeName", typeof(PurchasesAuditTrailFilter).FullName)));
            foreach (SysaVelReportData reportData in reportDatas)
            {
                // Reports with no stored layout are left unchanged.
                if (reportData.Content != null)
                {
                    XtraReport report = new XtraReport();
                    ReportLayoutHelper.LoadContent(report, reportData.Content);
                    UpdateBindings(report);
                    SaveReport(reportData, report);
                }
            }
            // The type arguments format as full type names inside the SQL text.
            ExecuteNonQueryCommand(
                String.Format("UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'",
                        typeof(PurchasesAuditTrailFilter),
                        typeof(PurchasesAuditTrail)),
                    false);
        }

        private void SaveReport(SysaVelReportData reportData, XtraReport rootReport)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                rootReport.SaveLayout(ms);
                reportData.Content = ms.ToArray();
            }
        }

        private void UpdateBindings(XtraReport reportSource)
        {
            string result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                // Component storage is cleared so that the saved layout carries no stored
                // components.
                reportSource.ComponentStorage.Clear();
                reportSource.SaveLayout(ms);
                using (StreamReader streamReader = new StreamReader(ms))
                {
                    // SaveLayout leaves the position at the end of the stream, so it must be
                    // rewound before reading, or ReadToEnd returns nothing.
                    ms.Seek(0L, SeekOrigin.Begin);
                    result = streamReader.ReadToEnd();
                }
            }
            if (result != null)
            {
                // Removes view prefixes from binding paths; for example,
                // "VW_PurchaseAuditTrail.Amount" becomes "Amount".
                result = result.Replace("VW_PurchaseAuditTrail.", string.Empty);
                result = result.Replace("VW_CreditorDebitNotesAuditTrail.", string.Empty);
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(result)))
                {
                    ms.Seek(0L, SeekOrigin.Begin);
                    reportSource.LoadLayout(ms);
                }
                // With the prefixes removed, the bindings name fields directly, so the data member
                // is blanked.
                reportSource.DataMember = String.Empty;
            }
        }
    }
}
