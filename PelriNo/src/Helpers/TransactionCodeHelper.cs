/*
 * Builds and parses document numbers from format strings. A format mixes literal text, date and
 * user tokens in braces, and one {nN} running-number slot of width N. GetTransactionCode fills all
 * of these. GetSqlKeyword and GetRegExpression reuse it with the running number left as wildcards,
 * producing a LIKE pattern or a regex, and ParseRunningNo uses the regex to read the number back
 * out of an existing code. Other methods fetch stored TransactionCodes formats through XPO,
 * mapping alias table types onto the type their formats are stored under, and suggest a default
 * format per table type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Common;

namespace PelriNo.Helpers
{
    public static class TransactionCodeHelper
    {
        /// <summary>
        /// Builds a new table on every read, listing the brace tokens that GetTransactionCode walks
        /// through; a token listed here without a case in that switch is left untouched in the
        /// code.
        /// </summary>
        public static DataTable CustomFormatSpecifier
        {
            get
            {
                DataTable table = new DataTable();
                table.Columns.Add("Code");
                table.Columns.Add("Description");

                table.Rows.Add("{d}", "The day of the month(1-31)");
                table.Rows.Add("{dd}", "The day of the month(01-31)");
                table.Rows.Add("{m}", "The day of the month(1-12)"); 
                table.Rows.Add("{mm}", "The day of the month(01-12)");
                table.Rows.Add("{yy}", "The day of the month(00-99)");
                table.Rows.Add("{yyyy}", "The day of the month(0000-9999)");                
                table.Rows.Add("{un}", "Login user name");               
                table.Rows.Add("{uc}", "Login user code");
                
                return table;
            }
        }

        public static string GetTransactionCode(string format, int? runningNumber, string suffix, DateTime date, string runningNumberEmbraceLeft = "", string runningNumberEmbraceRight = "")
        {
            string code = string.Empty;

            if (!string.IsNullOrEmpty(format))
            {
                code = format;
                                
                // Each token includes its braces, so {d} never matches inside {dd} and {yy} never
                // inside {yyyy}, and the loop order does not change the result.
                foreach (DataRow row in CustomFormatSpecifier.Rows)
                {
                    string key = row["Code"].ToString();
                    switch (key)
                    {
                        case "{d}":
                            code = code.Replace(key, date.Day.ToString());
                            break;
                        case "{dd}":
                            code = code.Replace(key, date.ToString("dd"));
                            break;
                        case "{m}":
                            code = code.Replace(key, date.Month.ToString());
                            break;
                        case "{mm}":
                            code = code.Replace(key, date.ToString("MM"));
                            break;
                        case "{yy}":
                            code = code.Replace(key, date.ToString("yy"));
                            break;
                        case "{yyyy}":
                            code = code.Replace(key, date.ToString("yyyy"));
                            break;                     
                        case "{un}":
                            code = code.Replace(key, "UserName");
                            break;
                        case "{uc}":
                            code = code.Replace(key, "UserCode");
                            break;                       
                    }
                }

                // Width N of the first {nN} slot, read from the raw format; 0 when there is no
                // slot.
                int suffixLenght = GetSuffixLenght(format);
                
                // A null running number becomes a single ?, which the pattern helpers turn into a
                // wildcard. Padding prepends suffix until the text is at least N long, so 7 with
                // suffix 0 and N 3 gives 007, while a number already longer than N is kept whole.
                string nextRunningNumber = runningNumber == null ? "?" : runningNumber.ToString();
                if (!string.IsNullOrEmpty(suffix)) 
                    while (nextRunningNumber.Length < suffixLenght) 
                        nextRunningNumber = suffix + nextRunningNumber;

                // The embrace strings wrap only the number, which is how GetRegExpression puts it
                // in a capture group.
                nextRunningNumber = runningNumberEmbraceLeft + nextRunningNumber + runningNumberEmbraceRight;
                // Only the slot spelled as {n plus the parsed width plus } is replaced, so a
                // format containing {n} with no digits keeps that text.
                code = code.Replace("{n" + suffixLenght.ToString() + "}", nextRunningNumber);
            }

            return code;
        }

        public static string GetSqlKeyword(string format, DateTime date)
        {
            // For format INV{yy}{mm}/{n3}, the running number becomes __? and then ___, giving
            // INV, the two-digit year and month, and /___, where each _ matches one character in a
            // SQL LIKE.
            string sql = GetTransactionCode(format, null, "_", date).Replace("?", "_");
            return sql;
        }

        public static string GetRegExpression(string format, DateTime date)
        {
            // With . as padding and parentheses around it, {n3} becomes (..?) and then (...), a
            // capture group of three characters; date tokens are filled from date, so they only
            // match that date's values.
            string sql = GetTransactionCode(format, null, ".", date, "(", ")").Replace("?", ".");
            return sql;            
        }

        /// <summary>
        /// Reads the text between the first {n and the next }, so {n3} gives 3; no {n, no closing
        /// brace, or text that is not a number all give 0.
        /// </summary>
        public static int GetSuffixLenght(string format)
        {
            int lenght = 0;

            if (format.Contains("{n"))
            {                
                int startOfIndex = format.IndexOf("{n") + 2;
                int endOfIndex = format.IndexOf("}", startOfIndex);
                if (endOfIndex < 0) return lenght;
                int numLength = endOfIndex - startOfIndex;
                int.TryParse(format.Substring(startOfIndex, numLength), out lenght);
            }

            return lenght;
        }

        /// <summary>
        /// APPayments and ARReceipts are looked up under Payments and Receipts. Returns the first
        /// TransactionCodes flagged as default for that type, in the order the query returns them,
        /// or null when there is none.
        /// </summary>
        public static TransactionCodes GetDefaultFormat(Session session, TableType transactionTable)
        {
            switch (transactionTable)
            {
                case TableType.APPayments:
                    transactionTable = TableType.Payments;
                    break;
                    case TableType.ARReceipts:
                    transactionTable = TableType.Receipts;
                    break;
            }

            int tableId = (int)transactionTable;
            List<TransactionCodes> transactionCodeserList = new XPQuery<TransactionCodes>(session).Where(o => o.CodeType == (TableType)tableId && o.IsDefault == true).ToList<TransactionCodes>();
            if (transactionCodeserList.Count > 0)
                return transactionCodeserList[0];
            else
                return null;
        }

        #region Generate Format

        /// <summary>
        /// Joins the table's prefix with {yy}{mm}/ and a three-digit slot, so Invoices gives
        /// INV{yy}{mm}/{n3}; a type with no prefix gives just {yy}{mm}/{n3}.
        /// </summary>
        public static string GetSuggestFormat(TableType tableType)
        {
            string prefix = GetTableDefaultPrefix(tableType);
            
            string suffixFormat = null;            
            int defaultRunningNumberLength = 3;            
            suffixFormat = string.Format("{0}{1}{2}", prefix, "{yy}{mm}/", "{n" + defaultRunningNumberLength.ToString() + "}");

            return suffixFormat;
        }

        public static List<TransactionCodes> GetFormatList(Session session, string tableName)
        {
            TableType tableType = TableType.None;
            // tableName is parsed as a TableType name; if parsing fails, TryParse sets the zero
            // value of TableType, overwriting the None set above.
            Enum.TryParse(tableName, out tableType);
            int tableId = (int)tableType;
            if (tableType == TableType.ARReceipts) tableId = (int)TableType.Receipts;
            if (tableType == TableType.APPayments) tableId = (int)TableType.Payments;

            // Sales and purchase aliases are mapped onto the base type their formats are stored
            // under, for example SalesInvoices onto Invoices and PurchaseReturns onto APCN.
            switch (tableType)
            {
                case TableType.ARReceipts:
                    tableId = (int)TableType.Receipts;
                    break;
                case TableType.APPayments:
                    tableId = (int)TableType.Payments;
                    break;
                case TableType.SalesCN:
                    tableId = (int)TableType.ARCN;
                    break;
                case TableType.SalesDN:
                    tableId = (int)TableType.ARDN;
                    break;
                case TableType.SalesInvoices:
                    tableId = (int)TableType.Invoices;
                    break;
                case TableType.PurchaseInvoices:
                    tableId = (int)TableType.Bills;
                    break;
                case TableType.PurchaseReturns:
                    tableId = (int)TableType.APCN;
                    break;
            }
                        
            // Returns every format for the type, default or not, compared by its integer value.
            List<TransactionCodes> transactionCodeserList = new XPQuery<TransactionCodes>(session).Where(o => (int)o.CodeType == tableId).ToList<TransactionCodes>();
            return transactionCodeserList;
        }

        #endregion
        #region Check Running Number

        /// <summary>
        /// Builds the regex for format and date and reads its first group as the number.
        /// INV{yy}{mm}/{n3} matched against that month's code ending /042 yields 42. No match, a
        /// non-numeric capture, or a format without a slot (and so with no group) gives 0.
        /// </summary>
        public static int ParseRunningNo(string format, DateTime date, string code)
        {
            string regExp = GetRegExpression(format, date);

            // IgnoreCase lets a prefix in a different letter case still match.
            Regex regex = new Regex(regExp, RegexOptions.IgnoreCase);
            Match match = regex.Match(code);

            int runningNo = 0;
            if (match.Groups.Count > 1)
                int.TryParse(match.Groups[1].Value, out runningNo);

            return runningNo;            
        }

        #endregion

        /// <summary>
        /// Alias types share their base type's prefix, so SalesInvoices and Invoices both give INV;
        /// any type not listed gives an empty prefix.
        /// </summary>
        private static string GetTableDefaultPrefix(TableType table)
        {
            switch (table)
            {
                case TableType.Journals:
                case TableType.ForeignAccAdjustment:
                    return "JV";
                case TableType.Payments:
                case PelriNo.Common.TableType.APPayments:
                    return "PV";
                case TableType.Receipts:
                case PelriNo.Common.TableType.ARReceipts:
                    return "OR";
                case TableType.Invoices:
                case TableType.SalesInvoices:
                    return "INV";
                case TableType.APCN:
                case TableType.PurchaseReturns:
                    return "CCN";
                case TableType.APDN:
                    return "CDN";
                case TableType.ARCN:
                case TableType.SalesCN:
                    return "CN";
                case TableType.ARDN:
                case TableType.SalesDN:
                    return "DN";
                case TableType.Bills:
                case PelriNo.Common.TableType.PurchaseInvoices:
                    return "BIL";
                case TableType.Quotations:
                    return "QT";
                case TableType.SalesOrders:
                    return "SO";
                case TableType.DeliveryOrders:
                    return "DO";
                case TableType.CashSales:
                    return "CS";
                case TableType.PurchaseRequisitions:
                    return "PR";
                case TableType.PurchaseOrders:
                    return "PO";
                case TableType.GoodsReceivedNotes:
                    return "GRN";
                case TableType.CashPurchases:
                    return "CP";
                case TableType.StockAdjustments:
                    return "SA";
                case TableType.StockIns:
                    return "SIN";
                case TableType.StockOuts:
                    return "SOUT";
                case TableType.StockTransfers:
                    return "STT";
                case TableType.StockAssemblyOrder:
                    return "SAO";
                case TableType.StockAssembly:
                    return "SAM";
                case TableType.StockDisassembly:
                    return "SDAM";
                case TableType.BOMs:
                    return "BOM";
                case TableType.POSFullTaxInvoice:
                    return "FTI";
                case TableType.DebtorDeposits:
                case TableType.CreditorDeposits:
                    return "DP";
                case TableType.PointAdjustment:
                    return "PMA";
                case TableType.PointRedemption:
                    return "PMR";
                case TableType.FinishedGoodsProduces:
                    return "FGP";
                case TableType.Maybank2eDataExport:
                    return "MBCB";
                case TableType.JomPayDataExport:
                    return "JP";
                case TableType.StatementOfAccount:
                    return "SOA";
            }

            return string.Empty;
        }

        public static void UpdateMonthlyRunningNoNextNumber()
        { 
        
        }
    }
}
