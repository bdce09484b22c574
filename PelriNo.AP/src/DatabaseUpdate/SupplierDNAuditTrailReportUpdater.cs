/*
 * Migrates stored supplier debit note audit trail reports when the database is at version
 * 2017.5.0.9 or older. It renames the filter and result types through the base updater. It then
 * rewrites each report layout that has no PredefinedReportType and uses the filter type, removing
 * the view-name prefix from its bindings, and commits. Last, it moves security type permissions
 * from the debit notes audit trail report type to the filter type and allows write.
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
    public class SupplierDNAuditTrailReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public SupplierDNAuditTrailReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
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
                UpdateSupplierDNAuditTrail();
                ObjectSpace.CommitChanges();
            }
            // The base update runs whether or not this migration ran.
            base.UpdateDatabaseAfterUpdateSchema();
        }

        private void UpdateSupplierDNAuditTrail()
        {
            UpdateReportFilterTypeName(typeof(SupplierDNAuditTrailFilter),
                typeof(CreditorDebitNotesAuditTrail),
                typeof(SupplierDNAuditTrailResults),
                typeof(CreditorDebitNotesAuditTrail));
            // Runs after UpdateReportFilterTypeName and selects records by the filter's full type
            // name.
            IList<SysaVelReportData> reportDatas = ObjectSpace.GetObjects<SysaVelReportData>(
                CriteriaOperator.And(new NullOperator("PredefinedReportType"),
                new BinaryOperator("ParametersObjectTypeName", typeof(SupplierDNAuditTrailFilter).FullName)));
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
                        typeof(SupplierDNAuditTrailFilter),
                        typeof(CreditorDebitNotesAuditTrail)),
                    false);
        }

        /// <summary>
        /// Serializes the changed layout back into the record's Content bytes; the caller commits.
        /// </summary>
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
                    // The stream must be rewound after SaveLayout, or ReadToEnd returns nothing.
                    ms.Seek(0L, SeekOrigin.Begin);
                    result = streamReader.ReadToEnd();
                }
            }
            if (result != null)
            {
                // Only the debit note view prefix is removed here; for example,
                // "VW_CreditorDebitNotesAuditTrail.DocNo" becomes "DocNo".
                result = result.Replace("VW_CreditorDebitNotesAuditTrail.", string.Empty);
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(result)))
                {
                    ms.Seek(0L, SeekOrigin.Begin);
                    reportSource.LoadLayout(ms);
                }
                // With the prefix removed, the bindings name fields directly, so the data member
                // is blanked.
                reportSource.DataMember = String.Empty;
            }
        }
    }
}
