/*
 * Migrates saved creditor purchase-and-payment reports once, for databases at or below 2017.5.1.2,
 * so that they take the filter type as their parameters type. After the schema update it calls the
 * inherited UpdateReportFilterTypeName with the filter, report and results types. It then strips
 * the old query prefix from the XML of user reports, commits, and repoints permission rows through
 * SQL. The base after-schema step runs whether or not the migration did.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using SYSAVEL.ERP.Reports.Creditors.Files.Main;
using PelriNo.Report.DatabaseUpdate;
using System;

namespace PelriNo.AP.DatabaseUpdate
{
    public class CreditorPurchasesAndPaymentsUpdater : ReportParametersObjectTypeNameUpdater
    {
        public CreditorPurchasesAndPaymentsUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        /// <summary>
        /// The test is inclusive: a database recorded at exactly 2017.5.1.2 still runs the
        /// migration, while one at 2017.5.1.3 does not.
        /// </summary>
        protected override bool ShouldUpdate()
        {
            return this.CurrentDBVersion <= new System.Version("2017.5.1.2");
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            if (this.ShouldUpdate())
            {
                this.UpdateReportFilterTypeName(typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchaseAndPaymentFilter),
                                                typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorPurchasesAndPayments),
                                                typeof(BO.CreditorPurchaseAndPaymentsResults),
                                                typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorPurchasesAndPayments));

                // Only user-made reports are touched: PredefinedReportType must be null and
                // ParametersObjectTypeName must equal the full name of the filter type.
                var reports = this.ObjectSpace.GetObjects<PelriNo.BO.Report.SysaVelReportData>(CriteriaOperator.And(new NullOperator("PredefinedReportType"),
                                                                                                                    new BinaryOperator("ParametersObjectTypeName",
                                                                                                                    typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchaseAndPaymentFilter).FullName)));

                foreach (var r in reports)
                {
                    var xml = r.XmlContent;

                    if (!string.IsNullOrEmpty(xml))
                    {
                        // The dotted form goes first, so a field such as
                        // QSP_Report_PurchaseAndPayments.X becomes X; stripping the bare name
                        // first would leave .X behind.
                        xml = xml.Replace("QSP_Report_PurchaseAndPayments.", string.Empty);
                        xml = xml.Replace("QSP_Report_PurchaseAndPayments", string.Empty);

                        r.XmlContent = xml;
                        // SetModified marks the report as changed so that the CommitChanges below
                        // writes the new XML.
                        this.ObjectSpace.SetModified(r);
                    }
                }

                this.ObjectSpace.CommitChanges();
                // Runs after the commit and rewrites permissions that targeted the old report type
                // so that they now target the filter type.
                this.ExecuteNonQueryCommand("UPDATE SecuritySystemTypePermissionsObject SET TargetType = 'SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchaseAndPaymentFilter' WHERE TargetType = 'SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorPurchasesAndPayments'", false);
            }

            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
