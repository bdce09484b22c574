/*
 * Applies data and column fixes to GLTransactions and BankReconciliation after the schema update,
 * each guarded by a version. A block runs when the stored database version is at or below its
 * threshold, so an old database goes through every later block in order.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using PelriNo.BO;
using PelriNo.Sys;
using System;

namespace PelriNo.Accounting.DatabaseUpdate
{
    public class GLTransactionUpdater : ModuleUpdater
    {
        public GLTransactionUpdater(IObjectSpace objectSpace, Version currentDBVersion) :
			base(objectSpace, currentDBVersion) {
		}
		
		public override void UpdateDatabaseAfterUpdateSchema() {
            if(CurrentDBVersion <= new Version("2014.6.3.0")) {
                string sql1 = @"DELETE FROM BankReconciliation WHERE DocumentId = '00000000-0000-0000-0000-000000000000'";
                base.ExecuteNonQueryCommand(sql1,false);
                string sql2 = @"DELETE FROM GLTransactions WHERE DocumentId = '00000000-0000-0000-0000-000000000000'";
                base.ExecuteNonQueryCommand(sql2,false);
            }

            if (CurrentDBVersion <= new Version("2014.6.6.0"))
            {
                // Null posting dates are first copied from TransactionDate. The next statement
                // makes the column NOT NULL, which would fail while any nulls remain.
                string sql1 = @"UPDATE GLTransactions SET PostingDate = TransactionDate WHERE PostingDate IS null";
                base.ExecuteNonQueryCommand(sql1, false);
                string sql2 = @"ALTER TABLE GLTransactions ALTER COLUMN PostingDate Date Not Null";
                base.ExecuteNonQueryCommand(sql2, false);
            }

            if (CurrentDBVersion <= new Version("2015.1.1.4"))
            {
                // Sets each GL row's TransactionId to the Id of the journal detail that matches it
                // on document, account, amounts, description, reference, project, department and
                // cost centre. Only rows whose TransactionId still equals their DocumentId or is
                // unset are changed. Equality joins never match NULL, so a row with a null in any
                // compared column is left alone.
                string sql1 = @"UPDATE GLT
SET glt.TransactionId = dtl.Id
FROM dbo.GLTransactions 
GLT
JOIN dbo.JournalDetails DTL ON DTL.JournalId = GLT.DocumentId 
AND DTL.GLAccountId = GLT.GLAccountId 
AND GLT.DebitForeign = DTL.Debit 
AND GLT.CreditForeign = DTL.Credit
AND GLT.Description = DTL.Description 
AND GLT.ReferenceNo = DTL.ReferenceNo 
AND DTL.ProjectId = GLT.ProjectId 
AND DTL.DepartmentId = GLT.DepartmentId 
AND DTL.CostCentreId = GLT.CostCentreId
WHERE GLT.DocumentId = GLT.TransactionId OR GLT.TransactionId = '00000000-0000-0000-0000-000000000000'";
                base.ExecuteNonQueryCommand(sql1, false);
            }

            if(CurrentDBVersion <= new Version("2021.1.0.3"))
            {
                // Sets Description to NVARCHAR(1000) and allows nulls.
                string sql1 = @"ALTER TABLE GLTransactions ALTER COLUMN Description NVARCHAR(1000) NULL";
                base.ExecuteNonQueryCommand(sql1, false);
            }

            base.UpdateDatabaseAfterUpdateSchema();
		}
    }
}
