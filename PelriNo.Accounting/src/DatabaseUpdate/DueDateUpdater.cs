/*
 * After the schema update, databases at version 2016.0.1.0 or below get the DueDate recalculated
 * in ten document tables. Each table is paired with its own date column, and one SQL template is
 * filled in and run once for each pair.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using PelriNo.BO;
using PelriNo.Sys;
using System;
using System.Collections.Generic;

namespace PelriNo.Accounting.DatabaseUpdate
{
    public class DueDateUpdater : ModuleUpdater
    {
        public DueDateUpdater(IObjectSpace objectSpace, Version currentDBVersion) :
			base(objectSpace, currentDBVersion) {
		}
		
        /// <summary>
        /// For rows whose term has TermType 1 and TermMonths 0, DueDate becomes the last day of the
        /// document date's month. {0} is the date column and {1} is the table, matching the Format
        /// call. Example: for a date on the 10th of a 30-day month, counting months from day 0,
        /// adding one and rebuilding gives the 1st of the next month, and minus one day gives the
        /// 30th.
        /// </summary>
        private const string sqlTemplate = @"UPDATE T1 SET T1.DueDate = DATEADD(DAY,-1, DATEADD(MONTH, DATEDIFF(MONTH,0, T1.{0}) + 1,0))
FROM {1} T1 JOIN Terms T2 ON T1.TermId = T2.Id WHERE T2.TermType = 1 AND T2.TermMonths = 0";

        public override void UpdateDatabaseAfterUpdateSchema() {
            
			if (CurrentDBVersion <= new Version("2016.0.1.0"))
            {
                Dictionary<string, string> docTables = new Dictionary<string, string>();
                docTables.Add("ARDN", "DNDate");
                docTables.Add("Invoices", "InvoiceDate");
                docTables.Add("SalesInvoices", "SalesInvoiceDate");
                docTables.Add("GoodsReceivedNotes", "GoodsReceivedNoteDate");
                docTables.Add("PurchaseDN", "PostingDate");
                docTables.Add("PurchaseInvoices", "PostingDate");
                docTables.Add("PurchaseOrders", "PurchaseOrderDate");
                docTables.Add("PurchaseRequisitions", "PurchaseRequisitionDate");
                docTables.Add("APDN", "PostDate");
                docTables.Add("Bills", "PostDate");
                
                var tableKeys = docTables.Keys;
                foreach (var tableName in tableKeys)
                {
                    var columnName = docTables[tableName];
                    var sql = string.Format(sqlTemplate, columnName, tableName);
                    ExecuteNonQueryCommand(sql, false);
                }
            }
		}
    }
}
