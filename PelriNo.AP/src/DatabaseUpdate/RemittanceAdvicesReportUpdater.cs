/*
 * Migrates remittance advice reports in two version steps. At version 2017.3.0.2 or older, it
 * renames the filter and result types through the base updater. It then strips function and view
 * names from the XML of each report that has no PredefinedReportType and uses the filter type,
 * commits, and moves security permissions from the report type to the filter type with write
 * allowed. At 2017.3.0.3 or older, it sets write permission on the filter type again, so a
 * database at exactly 2017.3.0.3 gets only that step.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Updating;
using PelriNo.Report.DatabaseUpdate;
using PelriNo.BO.Report;
using PelriNo.AP.Controllers;
using PelriNo.AP.Filters;
using SYSAVEL.ERP.Reports.Creditors.BO;
using SYSAVEL.ERP.Reports.Creditors.Files.Batch;

namespace PelriNo.AP.DatabaseUpdate
{
    public class RemittanceAdvicesReportUpdater : ReportParametersObjectTypeNameUpdater
    {
        public RemittanceAdvicesReportUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        protected override Boolean ShouldUpdate()
        {
            return (CurrentDBVersion <= new Version("2017.3.0.2"));
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (ShouldUpdate())
            {
                UpdateReportFilterTypeName(typeof(RemittanceAdvicesFilter),
                    typeof(RemittanceAdvices),
                    typeof(RemittanceAdvicesMasterData),
                    typeof(RemittanceAdvices));

                var data = ObjectSpace.GetObjects<SysaVelReportData>(
                    CriteriaOperator.And(new NullOperator("PredefinedReportType"),
                    new BinaryOperator("ParametersObjectTypeName", typeof(RemittanceAdvicesFilter).FullName)));

                foreach (SysaVelReportData reportData in data)
                {
                    // Empty or missing XML content is skipped.
                    string reportTemplate = reportData.XmlContent;
                    if (!String.IsNullOrEmpty(reportTemplate))
                    {
                        // Each dotted prefix is removed before its bare name. For example,
                        // "FN_GetAPStatement.Balance" becomes "Balance"; the reverse order would
                        // leave ".Balance".
                        reportTemplate = reportTemplate.Replace("FN_GetAPStatement.", string.Empty);
                        reportTemplate = reportTemplate.Replace("FN_GetAPStatement", string.Empty);
                        reportTemplate = reportTemplate.Replace("VW_PostDatedChequeIssuedListing.", string.Empty);
                        reportTemplate = reportTemplate.Replace("VW_PostDatedChequeIssuedListing", string.Empty);
                        reportTemplate = reportTemplate.Replace("FN_GetAPAgeingSummary12Months.", string.Empty);
                        reportTemplate = reportTemplate.Replace("FN_GetAPAgeingSummary12Months", string.Empty);
                        reportData.XmlContent = reportTemplate;
                        // Marks the record as changed so the commit below writes the new XML.
                        ObjectSpace.SetModified(reportData);
                    }
                }

                // Commits the report changes before the permission SQL runs.
                ObjectSpace.CommitChanges();

                ExecuteNonQueryCommand(
                    String.Format("UPDATE SecuritySystemTypePermissionsObject SET TargetType = '{0}', AllowWrite = 1 WHERE TargetType = '{1}'",
                            typeof(RemittanceAdvicesFilter),
                            typeof(RemittanceAdvices)),
                        false);
            }

            if (CurrentDBVersion <= new Version("2017.3.0.3"))
            {
                ExecuteNonQueryCommand(
                String.Format("UPDATE SecuritySystemTypePermissionsObject SET AllowWrite = 1 WHERE TargetType = '{0}'",
                        typeof(RemittanceAdvicesFilter)), false);
            }
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
