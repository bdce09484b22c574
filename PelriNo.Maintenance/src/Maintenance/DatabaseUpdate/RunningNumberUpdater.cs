/*
 * Brings the TransactionCodes table of an existing database up to the current release after XAF
 * has updated the schema. It does this through a series of version-gated SQL steps run in source
 * order: backfilling ModuleType, inserting missing default numbering rows, dropping a column,
 * making ResetMonthly nullable, and filling Philippine document remarks. Each step runs only while
 * the stored database version is at or below the version in its condition, so newer databases skip
 * it. Most steps first check with a scalar query so that a rerun changes nothing. GetModuleType
 * supplies the module text for the backfill, and IsColumnExists guards the steps that touch
 * optional columns.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Updating;
using DevExpress.Xpo.DB;
using Xpand.ExpressApp.ModelDifference;
using PelriNo.Common;

namespace PelriNo.Maintenance.DatabaseUpdate 
{
    /// <summary>
    /// Registered with the module's other updaters, so it runs against the same object space and
    /// stored database version as they do.
    /// </summary>
    public class RunningNumberUpdater : ModuleUpdater
    {
        public RunningNumberUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        /// <summary>
        /// Runs after the schema update, so the columns of the current persistent classes, such as
        /// Remarks1 and Remarks2, may already exist when the later steps check for them.
        /// </summary>
        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();

            // Fills ModuleType for every existing TransactionCodes row whose TableId matches a
            // TableType value; types with no row are skipped.
            if (CurrentDBVersion <= new Version("2016.1.0.2"))
            {
                // Enum.GetValues returns every declared TableType value, so the loop covers each
                // document type without a hand-kept list.
                TableType[] ttArray = Enum.GetValues(typeof(TableType)).OfType<TableType>().ToArray();

                foreach (TableType tt in ttArray)
                {
                    // The row is only tested for existence here; the UPDATE that follows filters
                    // on the TableId column instead, so both must hold the same enum number for
                    // the backfill to reach the row.
                    var obj = ObjectSpace.FindObject<TransactionCodes>(new BinaryOperator("CodeType", (int)tt));
                    // Example: for TableType.Journal this writes 'General Ledger' into every row
                    // whose TableId equals (int)TableType.Journal. A type that GetModuleType does
                    // not list gets an empty string.
                    if (obj != null)
                        ExecuteNonQueryCommand(string.Format("UPDATE TransactionCodes set ModuleType = '{0}'  where TableId = {1}", GetModuleType(tt), (int)tt), false);
                }
            }

            if (CurrentDBVersion <= new Version("2017.3.0.1"))
            {
                // ExecuteScalarCommand returns the first column of the first row, or null when the
                // query finds no row, so a null result means no code exists for this TableId.
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.StockTake), true);
                // Inserts a default code only when no row for that TableId exists, so rerunning
                // the step never creates a duplicate.
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (124,'Stock Take','ST{yy}{mm}/{n3}','0',0,1,0,1,0,'Stocks')", true);

                // The literal TableId in each INSERT below must equal the enum value used in its
                // check, here 126 for StockTakeAdjustment; otherwise the check never finds the
                // inserted row and every rerun adds another.
                object checkRowAdj = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.StockTakeAdjustment), true);
                if (checkRowAdj == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (126,'Stock Take Adjustment','STA{yy}{mm}/{n3}','0',0,1,0,1,0,'Stocks')", true);
            }

            // The column check lets this run on databases where the column was never created or
            // was already dropped.
            if (CurrentDBVersion <= new Version("2017.5.0.2") && IsColumnExists("TransactionCodes", "BankGLAccountId"))
            {
                // Index and foreign key go first, because SQL Server will not drop a column that
                // they still reference.
                DropIndex("TransactionCodes", "iBankGLAccountId_TransactionCodes");
                // The second argument of these base-class helpers is the silent flag: with true, a
                // failing command is suppressed instead of stopping the update, which covers a
                // database where the index or constraint is already gone.
                DropConstraint("TransactionCodes", "FK_TransactionCodes_BankGLAccountId");
                DropColumn("TransactionCodes", "BankGLAccountId");
            }

            // Packing Lists is inserted with ResetMonthly 0, unlike the stock take codes above,
            // which use 1.
            if (CurrentDBVersion <= new Version("2017.5.1.6"))
            {
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.PackingLists), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (129,'Packing Lists','PKL{yy}{mm}/{n3}','0',0,1,0,0,0,'Packing Lists')", true);
            }

            // Property Management Billing is also inserted with ResetMonthly 0, and its ModuleType
            // text is its own name.
            if (CurrentDBVersion <= new Version("2018.1.1.8"))
            {
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.PropertyManagementBilling), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (130,'Property Management Billing','PMS{yy}{mm}/{n3}','0',0,1,0,0,0,'Property Management Billing')", true);
            }

            //fix ResetMonthly has been mistakenly set to not null
            if (CurrentDBVersion <= new Version("2019.1.0.5"))
            {
                // The default constraint is dropped first, then the column is made nullable, then
                // the same default of 0 is added back; without the first step the ALTER COLUMN
                // fails.
                ExecuteNonQueryCommand("ALTER TABLE TransactionCodes DROP CONSTRAINT DF_TransactionCodes_ResetMonthly", true);
                // Only the nullability changes; the column stays int, so existing values are kept.
                ExecuteNonQueryCommand("ALTER TABLE TransactionCodes ALTER COLUMN ResetMonthly int null", true);
                // This command is not silent, so if the constraint cannot be added again, the
                // error stops the update instead of leaving the column without its default.
                ExecuteNonQueryCommand("ALTER TABLE TransactionCodes ADD CONSTRAINT DF_TransactionCodes_ResetMonthly DEFAULT ((0)) FOR ResetMonthly", false);
            }

            // One version gate adds both deposit codes; the checkRow variable is reused for the
            // second check and is overwritten before it is read again.
            if (CurrentDBVersion <= new Version("2019.1.0.9"))
            {
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.DebtorDeposits), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (131,'Customer Deposits','DP{yy}{mm}/{n3}','0',0,1,0,1,0,'Sales')", true);
                checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.CreditorDeposits), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (132,'Supplier Deposits','CDP{yy}{mm}/{n3}','0',0,1,0,1,0,'Purchases')", true);
            }

            // Both point codes share the 'Point Management' ModuleType, which matches the text
            // GetModuleType returns for PointAdjustment and PointRedemption.
            if (CurrentDBVersion <= new Version("2019.1.1.4"))
            {
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.PointAdjustment), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (137,'Point Adjustment','PMA{yy}{mm}/{n3}','0',0,1,0,1,0,'Point Management')", true);
                checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.PointRedemption), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (139,'Point Redemption','PMR{yy}{mm}/{n3}','0',0,1,0,1,0,'Point Management')", true);
            }

            // 2019.1.1.5
            if (CurrentDBVersion <= new Version("2019.1.1.5"))
            {
                // FinishedGoodsProduces goes under 'Stocks', like the stock take codes, but it has
                // no case in GetModuleType.
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.FinishedGoodsProduces), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (141,'Finished Goods Produce','FGP{yy}{mm}/{n3}','0',0,1,0,1,0,'Stocks')", true);

            }

            //v2019.1.1.7
            if (CurrentDBVersion <= new Version("2019.1.1.7"))
            {
                // This block and the next have the same version condition, so both run together;
                // they are separate only in source order.
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.Maybank2eDataExport), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (147,'Customer Batch','MBCB{yy}{mm}/{n3}','0',0,1,0,1,0,'Maybank2e')", true);

            }

            //v2019.1.1.7
            if (CurrentDBVersion <= new Version("2019.1.1.7"))
            {
                // The JomPay export row is filed under the same 'Maybank2e' ModuleType as the
                // customer batch row above.
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.JomPayDataExport), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (148,'Customer Batch - JomPay','JP{yy}{mm}/{n3}','0',0,1,0,1,0,'Maybank2e')", true);

            }

            //2021.1.0.1
            if (CurrentDBVersion <= new Version("2021.1.0.1"))
            {
                // Inserted with ResetMonthly 1 like most codes, even though its format has no
                // month part.
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.FinanceCharge), true);
                // Unlike the other codes, this format has no year or month part, and it uses four
                // digits.
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (149,'Finance Charge','FC {n4}','0',0,1,0,1,0,'Finance Charge')", true);

            }

            //2021.1.0.3
            if (CurrentDBVersion <= new Version("2021.1.0.3"))
            {
                // Statement of Account uses the same year-month-number layout as most of the other
                // inserted codes.
                object checkRow = ExecuteScalarCommand(string.Format("SELECT * FROM TransactionCodes WHERE TableId = {0}", (int)TableType.StatementOfAccount), true);
                if (checkRow == null)
                    ExecuteNonQueryCommand("INSERT INTO TransactionCodes(TableId,Name,Format,SuffixFillChar,NextNumber,IsDefault,DateType,ResetMonthly,UseProjectCode,ModuleType) VALUES (150,'Statement of Account','SOA{yy}{mm}/{n3}','0',0,1,0,1,0,'Statement of Account')", true);

            }

            //2021.1.0.4
            if (CurrentDBVersion <= new Version("2021.1.0.4"))
            {
                // The cast requires an XPObjectSpace; any other object space implementation throws
                // InvalidCastException here.
                Session uow = ((XPObjectSpace)ObjectSpace).Session;
                // Falls back to "MY" when no CountryCode is stored, so the remarks are only
                // written for a stored PH setting.
                string country = PelriNo.BO.Maint.SystemData.GetSystemData<string>(uow, "CountryCode", "MY");
                // Only the exact upper-case string "PH" matches; any other stored value, including
                // the "MY" fallback, skips both remark updates.
                if (country == "PH")
                {
                    // Sets Remarks1 by document type: TableId 7 gets the invoice text, 3 the
                    // receipt text, and every other type the general text.
                    if (IsColumnExists(nameof(TransactionCodes), nameof(TransactionCodes.Remarks1)))
                        ExecuteNonQueryCommand(@"UPDATE TransactionCodes SET Remarks1 = 
                                                CASE WHEN TableId = 7 THEN '“THIS INVOICE SHALL BE VALID FOR FIVE (5) YEARS FROM THE DATE OF ACKNOWLEDGEMENT RECEIPT”' 
                                                ELSE CASE WHEN TableId = 3 THEN '“THIS RECEIPT SHALL BE VALID FOR FIVE (5) YEARS FROM THE DATE OF ACKNOWLEDGEMENT RECEIPT”' 
                                                ELSE '“THIS DOCUMENT SHALL BE VALID FOR FIVE (5) YEARS FROM THE DATE OF ACKNOWLEDGEMENT RECEIPT”' END END
                                                WHERE Remarks1 is null OR Remarks1 = ''", true);
                    // Like the Remarks1 update, this fills only null or empty rows, so text that
                    // users have already entered is kept and a rerun overwrites nothing.
                    if (IsColumnExists(nameof(TransactionCodes), nameof(TransactionCodes.Remarks2)))
                        ExecuteNonQueryCommand(@"UPDATE TransactionCodes SET Remarks2 = '“THIS DOCUMENT IS NOT VALID FOR CLAIM OF INPUT TAX”'
                                                WHERE Remarks2 is null OR Remarks2 = ''", true);
                }
            }
        }

        /// <summary>
        /// Maps a document type to the ModuleType text stored with its numbering code; the strings
        /// must match the ones used in the INSERT statements above.
        /// </summary>
        private string GetModuleType(TableType codeType)
        {
            // Several cases fall through to one shared return, so a document type is placed in a
            // module by adding its case label to the right group.
            switch (codeType)
            {
                case TableType.Journal:
                case TableType.PostDatedChequeJournal:
                case TableType.AutoRecurringJournal:
                    return "General Ledger";
                case TableType.CustomerInvoice:
                case TableType.SalesOrder:
                case TableType.SalesQuotation:
                case TableType.CustomerCreditNote:
                case TableType.MemberType:
                case TableType.DeliveryOrder:
                case TableType.CashSales:
                case TableType.CustomerRefund:
                case TableType.EquityProject:
                case TableType.MeterReading:
                case TableType.MeterBilling:
                case TableType.DebtorDeposits:
                    return "Sales";

                case TableType.SupplierInvoice:
                case TableType.PurchaseOrder:
                case TableType.PurchaseRequest:
                case TableType.SupplierDebitNote:
                case TableType.Refund:
                case TableType.PurchaseReceival:
                case TableType.PurchaseReturn:
                case TableType.SupplierRefund:
                case TableType.CreditorDeposits:
                    return "Purchases";
                case TableType.StockAdjustment:
                case TableType.InterTransfer:
                case TableType.Production:
                case TableType.Dismantle:
                case TableType.Assembly1:
                case TableType.StockIssue:
                case TableType.StockReceive:
                case TableType.StockTransferOut:
                case TableType.StockTake:
                case TableType.StockTakeAdjustment:
                case TableType.StockTransferIn:
                    return "Stocks";
                // Bank Account Setting is the only type that gets its own module text without
                // sharing a group.
                case TableType.BankAccountSetting:
                    return "Bank Account Setting";
                case TableType.PointAdjustment:
                case TableType.PointRedemption:
                    return "Point Management";
                case TableType.Maybank2eDataExport:
                case TableType.JomPayDataExport:
                    return "Maybank2e";
                case TableType.FinanceCharge:
                    return "Finance Charge";
                case TableType.StatementOfAccount:
                    return "Statement of Account";
                // An unlisted type gets an empty string instead of an exception, so the update
                // loop keeps going.
                default:
                    return string.Empty;
            }

        }

        /// <summary>
        /// Looks the column up in sys.columns by table name only, ignoring schema; any matching row
        /// counts as present.
        /// </summary>
        private bool IsColumnExists(string tableName, string columnName)
        {
            // The names are placed into the query text as Unicode literals and matched through
            // OBJECT_NAME(object_id); a table with the same name in any schema satisfies the
            // match.
            var sqlCode = string.Format("SELECT name FROM sys.columns WHERE OBJECT_NAME(object_id) = N'{0}' AND name= N'{1}'", tableName, columnName);
            var columnExists = ExecuteScalarCommand(sqlCode, true);
            // A returned column name means the column is present, and null means no row matched;
            // for example, IsColumnExists("TransactionCodes", "Remarks1") returns true once that
            // column has been created.
            return columnExists != null ? true : false;
        }
    }
}
