/*
 * Loads the transaction-code numbering settings for one table type through raw SQL on an XPO
 * session and maps the first returned row into this settings object. GetDefaultFormatByUser runs
 * QuerySql with the table type and the current user's id, then Parse reads the row's values by
 * position. The SELECT column order and the index used for each property must therefore stay
 * aligned.
 */
using PelriNo.Common;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Sys.Common;
using System;
using Newtonsoft.Json;

namespace PelriNo.Helpers
{
    public class TransactionCodeFormat
    {
        /// <summary>
        /// The left join plus ordering puts a row saved by the current user ahead of the default; rows
        /// saved by other users or with no detail sort after it, so the default wins only when no user row
        /// matches.
        /// </summary>
        internal const string QuerySql = @"SELECT TOP 1 TC.TableId ,TC.Format ,TC.SuffixFillChar ,TC.DateType ,TC.ResetMonthly ,
TC.UseProjectCode ,TC.UseCounterCode, TC.NextNumber FROM dbo.TransactionCodes TC LEFT JOIN dbo.TransactionCodeDetails TCD ON TCD.TransactionCodeId = TC.Id
WHERE TC.TableId = @p0 AND (TCD.LastSavedUserId = @p1 OR TC.IsDefault = 1)
ORDER BY CASE WHEN TCD.LastSavedUserId = @p1 THEN 0 ELSE 1 END, TC.IsDefault DESC";
        public PelriNo.Common.TableType TableId { get; set; }
        public string Format { get; set; }
        public string SuffixFillChar { get; set; }
        public DateType DateType { get; set; }
        public ResetRunningNumber ResetMonthly { get; set; }
        public bool UseProjectCode { get; set; }
        public bool UseCounterCode { get; set; }
        public int NextNumber { get; set; }

        public static TransactionCodeFormat GetDefaultFormatByUser(Session session, TableType tableType)
        {
            // The table type is sent as its integer value for @p0, and the user id as a string for
            // @p1.
            var result = session.ExecuteQuery(QuerySql, new object[] { (int)tableType, SecuritySystem.CurrentUserId.ToString() });
            if (result.ResultSet.Length > 0 && result.ResultSet[0].Rows.Length > 0)
                return Parse(result.ResultSet[0].Rows[0]);
            // Returns null when the query yields no row, so callers must handle the missing-format
            // case.
            return default(TransactionCodeFormat);
        }

        static TransactionCodeFormat Parse(SelectStatementResultRow row)
        {
            // Indexes follow the SELECT list: 0 is TableId through 7 is NextNumber.
            var values = row.Values;
            return new TransactionCodeFormat()
            {
                TableId = (TableType)Convert.ToInt32(values[0]),
                Format = values[1] as string,
                SuffixFillChar = values[2] as string,
                DateType = (DateType)Convert.ToInt32(values[3]),
                ResetMonthly = (ResetRunningNumber)Convert.ToInt32(values[4]),
                UseProjectCode = ToBool(values[5]),
                UseCounterCode = ToBool(values[6]),
                NextNumber = (int)values[7]
            };
        }

        /// <summary>
        /// A null reference maps to false; any other value must be a boxed bool.
        /// </summary>
        static bool ToBool(object value)
        {
            return value == null ? false : (bool)value;
        }
    }
}
