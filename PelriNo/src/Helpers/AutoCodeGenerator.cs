/*
 * Builds document codes from format templates made of literal text, brace-wrapped date tokens and
 * one {nK} running-number slot, and finds the next running number by querying existing codes
 * through an XPO Session. GetTransactionCode fills in real date values, GetKeywordPattern turns
 * every date token into LIKE wildcards, and GetFrequencyResetKeywordPattern fixes or wildcards
 * them by reset frequency; the '?' left in the slot is then turned into the SQL LIKE class [0-9].
 * GetNextSequence runs T-SQL that cuts the numeric slice out of matching codes and picks a number,
 * and falls back to the MAX code parsed by a regex from ParseRunningNo. The GenerateNextDocCode
 * overloads add project, location or counter prefixes, call GetNextSequence and render the final
 * code. GenerateNextAccCode and GenerateNextStockCode build GL account and stock codes from 'A',
 * 'B' and '0' templates, and GetTableCodeField maps a table type to its code column.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.AdvanceCurrency;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Common;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Persistent.Base;
using PelriNo.BO.Others;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Holds no fields of its own; apart from WorkingDate, which reads GlobalData, every member
    /// works only from its arguments, the Session it is given and the database behind that Session.
    /// </summary>
    public static class AutoCodeGenerator
    {
        #region Fields & Properties

        /// <summary>
        /// Reads the account-date working date from GlobalData each time it is accessed; nothing is
        /// cached here.
        /// </summary>
        public static DateTime WorkingDate => GlobalData.AccountDate.CurrentWorkingDate;

        /// <summary>
        /// Lists the date tokens a format may contain, each with a text description. The Code
        /// column drives the replacement loops in the pattern builders, so a token added here
        /// without a matching switch case is left unchanged in the output.
        /// </summary>
        public static DataTable CustomFormatSpecifier
        {
            get
            {
                // A new table is built on every get, so each expansion loop iterates its own copy
                // and no caller can change the token list seen by others.
                var dt = new DataTable();
                dt.Columns.Add("Code");
                dt.Columns.Add("Description");

                // Every token is wrapped in braces, so none is a substring of another: {d} never
                // occurs inside {dd}, and {yy} never occurs inside {yyyy}. Because of this, the
                // order in which the rows are replaced does not change the result.
                dt.Rows.Add(new string[] { "{d}", "The day of the month(1-31)" });
                dt.Rows.Add(new string[] { "{dd}", "The day of the month(01-31)" });
                dt.Rows.Add(new string[] { "{m}", "The day of the month(1-12)" });
                dt.Rows.Add(new string[] { "{mm}", "The day of the month(01-12)" });
                dt.Rows.Add(new string[] { "{yy}", "The day of the month(00-99)" });
                dt.Rows.Add(new string[] { "{yyyy}", "The day of the month(0000-9999)" });

                return dt;
            }
        }

        #endregion Fields & Properties

        #region Methods

        /// <summary>
        /// Renders a complete code. Date tokens are replaced with the values of date, then the {nK}
        /// slot gets the running number padded on the left to K characters. For "INV{yy}{mm}{n4}"
        /// with year 15, month 12, number 12 and spaceHolder "0", the date step gives "INV1512{n4}"
        /// and the slot step gives "INV15120012". A null runningNumber leaves '?' characters in the
        /// slot; the pattern builders rely on this.
        /// </summary>
        public static string GetTransactionCode(string format, int? runningNumber, string spaceHolder, DateTime date, string runningNumberEmbraceLeft = "", string runningNumberEmbraceRight = "")
        {
            string str = string.Empty;

            // A null or empty format yields an empty string, not an exception.
            if (!string.IsNullOrEmpty(format))
            {
                str = format;

                // The switch covers every row of CustomFormatSpecifier; each replacement is
                // global, so a token that appears twice gets the same value in both places.
                foreach (DataRow row in CustomFormatSpecifier.Rows)
                {
                    string formatCode = row["Code"].ToString();
                    switch (formatCode)
                    {
                        case "{d}":
                            str = str.Replace(formatCode, date.Day.ToString());
                            break;

                        case "{dd}":
                            str = str.Replace(formatCode, date.ToString("dd"));
                            break;

                        case "{m}":
                            str = str.Replace(formatCode, date.Month.ToString());
                            break;

                        case "{mm}":
                            str = str.Replace(formatCode, date.ToString("MM"));
                            break;

                        case "{yy}":
                            str = str.Replace(formatCode, date.ToString("yy"));
                            break;

                        case "{yyyy}":
                            str = str.Replace(formatCode, date.ToString("yyyy"));
                            break;
                    }
                }

                // The slot width is read from the untouched format. Date tokens never contain
                // "{n", so replacing them first does not move or hide the slot.
                int prefixLenght = GetPrefixLenght(format);

                // With no running number the slot starts as a single '?' that the loop below
                // widens. GetSqlKeyword passes "?" as the spaceHolder too, so all K characters end
                // up as '?'.
                string prefix = !runningNumber.HasValue ? "?" : runningNumber.ToString();

                // Pads on the left with spaceHolder until the width is reached, so 12 in {n4} with
                // "0" becomes "0012". A number already as wide or wider, such as 12345, is kept
                // whole and never cut.
                while (prefix.Length < prefixLenght)
                {
                    prefix = spaceHolder + prefix;
                }

                // The wrappers enclose only the padded number. GetRegExpression passes "(" and ")"
                // here, which turns the slot into a regex capture group.
                prefix = runningNumberEmbraceLeft + prefix + runningNumberEmbraceRight;


                // The token is rebuilt from the parsed integer, so only the spelling {n} followed
                // by that number, such as {n4}, is replaced. Every occurrence of it gets the same
                // value.
                string formatword = string.Format("{{n{0}}}", prefixLenght);

                str = str.Replace(formatword, prefix);
            }

            return str;
        }



        /// <summary>
        /// Builds a SQL LIKE pattern for codes issued under one exact date: date tokens get real
        /// values, and each slot character becomes the class [0-9]. For "PO{yy}{mm}{n3}" with year
        /// 15 and month 12, the text "PO1512???" becomes "PO1512[0-9][0-9][0-9]". Any literal '?'
        /// already in the format is turned into [0-9] as well.
        /// </summary>
        public static string GetSqlKeyword(string format, DateTime date)
        {
            string sqlKeyword = GetTransactionCode(format, null, "?", date);
            sqlKeyword = sqlKeyword.Replace("?", "[0-9]");

            return sqlKeyword;
        }

        /// <summary>
        /// Same as GetSqlKeyword, except every date token is replaced by LIKE single-character
        /// wildcards, so the pattern matches codes from any date. "PO{yy}{mm}{n3}" gives
        /// "PO____[0-9][0-9][0-9]". GetNextSequence uses this when the running number never resets.
        /// </summary>
        public static string GetSqlKeywordPattern(string format)
        {
            string sqlKeywordPattern = GetKeywordPattern(format, null, "?");
            sqlKeywordPattern = sqlKeywordPattern.Replace("?", "[0-9]");

            return sqlKeywordPattern;
        }

        /// <summary>
        /// Two-step wrapper: the overload below fixes or wildcards the date tokens according to the
        /// reset frequency and fills the slot with '?', and each '?' is then replaced by [0-9].
        /// </summary>
        public static string GetFrequencyResetKeywordPattern(string format, DateTime date, ResetRunningNumber resetMonthly)
        {
            string sqlKeywordPattern = GetFrequencyResetKeywordPattern(format, null, "?", date, resetMonthly);
            sqlKeywordPattern = sqlKeywordPattern.Replace("?", "[0-9]");

            return sqlKeywordPattern;
        }

        //Supports resetting the running number on a monthly or daily basis
        public static string GetFrequencyResetKeywordPattern(string format, int? runningNumber, string spaceHolder, DateTime date, ResetRunningNumber resetMonthly, string runningNumberEmbraceLeft = "", string runningNumberEmbraceRight = "")
        {
            // Expands date tokens according to the reset frequency. Daily ties every token to the
            // date. Monthly wildcards only the day tokens, so every code of that month matches.
            // Any other value leaves the date tokens in the text as they are. GetNextSequence
            // calls this only with Monthly or Daily. The slot handling afterwards matches
            // GetTransactionCode.
            string str = string.Empty;

            if (!string.IsNullOrEmpty(format))
            {
                str = format;

                // Daily fixes day, month and year to the given date, giving the same date text
                // that GetTransactionCode would produce.
                if (resetMonthly == ResetRunningNumber.Daily)
                {
                    foreach (DataRow row in CustomFormatSpecifier.Rows)
                    {
                        string formatCode = row["Code"].ToString();
                        switch (formatCode)
                        {
                            case "{d}":
                                // Day and month are fixed to the date so numbering restarts each day.
                                str = str.Replace(formatCode, date.Day.ToString());
                                break;

                            case "{dd}":
                                str = str.Replace(formatCode, date.ToString("dd"));
                                break;

                            case "{m}":
                                str = str.Replace(formatCode, date.Month.ToString());
                                break;

                            case "{mm}":
                                str = str.Replace(formatCode, date.ToString("MM"));
                                break;

                            case "{yy}":
                                str = str.Replace(formatCode, date.ToString("yy"));
                                break;

                            case "{yyyy}":
                                str = str.Replace(formatCode, date.ToString("yyyy"));
                                break;
                        }
                    }
                }
                else if (resetMonthly == ResetRunningNumber.Monthly)
                {
                    // Monthly turns {d} into one '_' and {dd} into two, while month and year stay
                    // fixed. "PO{yy}{mm}{dd}{n3}" with year 15 and month 12 gives "PO1512__???"
                    // here, which the wrapper turns into "PO1512__[0-9][0-9][0-9]".
                    foreach (DataRow row in CustomFormatSpecifier.Rows)
                    {
                        string formatCode = row["Code"].ToString();
                        switch (formatCode)
                        {
                            case "{d}":
                                str = str.Replace(formatCode, "_");
                                break;

                            case "{dd}":
                                str = str.Replace(formatCode, "__");
                                break;

                            case "{m}":
                                str = str.Replace(formatCode, date.Month.ToString());
                                break;

                            case "{mm}":
                                str = str.Replace(formatCode, date.ToString("MM"));
                                break;

                            case "{yy}":
                                str = str.Replace(formatCode, date.ToString("yy"));
                                break;

                            case "{yyyy}":
                                str = str.Replace(formatCode, date.ToString("yyyy"));
                                break;
                        }
                    }
                }

                // Slot handling repeats GetTransactionCode: width from the original format, '?' or
                // the number, left padding, then the optional wrappers.
                int prefixLenght = GetPrefixLenght(format);

                string prefix = !runningNumber.HasValue ? "?" : runningNumber.ToString();

                while (prefix.Length < prefixLenght)
                {
                    prefix = spaceHolder + prefix;
                }

                prefix = runningNumberEmbraceLeft + prefix + runningNumberEmbraceRight;

                string formatword = string.Format("{{n{0}}}", prefixLenght);

                str = str.Replace(formatword, prefix);
            }

            return str;
        }

        /// <summary>
        /// Produces a date-independent template. Each date token is replaced by as many LIKE '_'
        /// wildcards as its fixed-width form has characters: four for {yyyy}, two for {yy}, {mm}
        /// and {dd}, one for {d} and {m}. The slot is then filled as in GetTransactionCode.
        /// </summary>
        public static string GetKeywordPattern(string format, int? runningNumber, string spaceHolder, string runningNumberEmbraceLeft = "", string runningNumberEmbraceRight = "")
        {
            string str = string.Empty;

            if (!string.IsNullOrEmpty(format))
            {
                str = format;

                foreach (DataRow row in CustomFormatSpecifier.Rows)
                {
                    string formatCode = row["Code"].ToString();
                    switch (formatCode)
                    {
                        case "{d}":
                            str = str.Replace(formatCode, "_");
                            break;

                        case "{dd}":
                            str = str.Replace(formatCode, "__");
                            break;

                        case "{m}":
                            str = str.Replace(formatCode, "_");
                            break;

                        case "{mm}":
                            str = str.Replace(formatCode, "__");
                            break;

                        case "{yy}":
                            str = str.Replace(formatCode, "__");
                            break;

                        case "{yyyy}":
                            str = str.Replace(formatCode, "____");
                            break;
                    }
                }

                // The width again comes from the original format, so wildcarding the date tokens
                // has no effect on the slot.
                int prefixLenght = GetPrefixLenght(format);

                string prefix = !runningNumber.HasValue ? "?" : runningNumber.ToString();

                while (prefix.Length < prefixLenght)
                {
                    prefix = spaceHolder + prefix;
                }

                prefix = runningNumberEmbraceLeft + prefix + runningNumberEmbraceRight;

                string formatword = string.Format("{{n{0}}}", prefixLenght);

                str = str.Replace(formatword, prefix);
            }

            return str;
        }

        /// <summary>
        /// Reads K from the first {nK} in the format, taking the digits between "{n" and the next
        /// "}". For "INV{yy}{n4}" the start index lands just after "{n", the brace follows one
        /// character later, and "4" parses to 4. A format without "{n", or with a non-numeric
        /// width, gives 0; padding is then skipped and the token looked for becomes "{n0}".
        /// </summary>
        private static int GetPrefixLenght(string format)
        {
            int prefixLenght = 0;

            if (format.Contains("{n"))
            {
                int startindex = format.IndexOf("{n") + 2;
                int nextindex = format.IndexOf("}", startindex);
                int length = nextindex - startindex;
                int.TryParse(format.Substring(startindex, length), out prefixLenght);
            }

            return prefixLenght;
        }

        /// <summary>
        /// Returns the TransactionCodes row marked IsDefault for the table type; if there is none,
        /// any row of that type; if there is none of those, null. When several rows qualify, the
        /// query's FirstOrDefault decides which one is returned.
        /// </summary>
        public static TransactionCodes GetDefaultFormat(Session session, TableType tableType)
        {
            var transactionCode = session.Query<TransactionCodes>().Where(o => o.IsDefault && o.CodeType == tableType).FirstOrDefault();

            if (transactionCode == null)
                transactionCode = session.Query<TransactionCodes>().Where(o => o.CodeType == tableType).FirstOrDefault();

            return transactionCode;
        }

        /// <summary>
        /// Recovers the running number from an existing code by matching it against a regex built
        /// from the same format and date. For format "INV{yy}{mm}{n4}", year 15 and month 12, the
        /// regex is "INV1512(....)", so "INV15120012" yields group "0012" and the result 12.
        /// </summary>
        public static int ParseRunningNo(string format, DateTime date, string code)
        {
            try
            {
                string rgEx = GetRegExpression(format, date);

                Regex rg = new Regex(rgEx);
                Match match = rg.Match(code);

                int runningNo = 0;

                // Without a successful match there is no usable group 1 value, so runningNo stays
                // 0. A code from another date, or one not shaped like the format, therefore parses
                // to 0, and callers adding one get 1.
                if (match.Groups.Count > 1)
                    int.TryParse(match.Groups[1].Value, out runningNo);

                return runningNo;
            }
            catch (Exception ex)
            {
                // Errors from building or running the regex are logged under a fresh Guid and then
                // rethrown unchanged, so callers still receive the exception.
                Tracing.LogError(System.Guid.NewGuid(), ex);
                throw;
            }
        }


        /// <summary>
        /// Turns the format into a regex. The slot is filled with '.' padding around a '?' and
        /// wrapped in parentheses, and the '?' also becomes '.', so {n4} becomes "(....)", a
        /// capture of exactly four characters. Date values and literal text are used as regex text
        /// as they stand, and the pattern is not anchored.
        /// </summary>
        private static string GetRegExpression(string format, DateTime date)
        {
            string str = GetTransactionCode(format, null, ".", date, "(", ")").Replace('?', '.');
            return str;
        }


        /// <summary>
        /// Cheque numbering: takes format, reset frequency, project flag, start number and fill
        /// character from the TransactionCodes row, but uses the table named by the caller and the
        /// row's unique field as the code column. No current code is passed, so the next number
        /// always comes from a database lookup.
        /// </summary>
        public static string GenerateNextChequeNo(TransactionCodes codeFormat, string tableName, DateTime docDate, string projectCode = null)
        {
            return GenerateNextDocCode(codeFormat.Session, codeFormat.Format, codeFormat.ResetMonthly,
                codeFormat.UseProjectCode, projectCode, tableName, codeFormat.GetUniqueFieldName(), docDate,
                codeFormat.NextNumber, codeFormat.SuffixFillChar);
        }

        /// <summary>
        /// Like GenerateNextChequeNo, but the table name also comes from the row. A supplied
        /// currentDocCode makes the result that code's number plus one instead of a lookup.
        /// </summary>
        public static string GenerateNextDocCode(TransactionCodes codeFormat, DateTime docDate, string projectCode = null, string currentDocCode = null)
        {
            return GenerateNextDocCode(codeFormat.Session, codeFormat.Format, codeFormat.ResetMonthly, codeFormat.UseProjectCode, projectCode, codeFormat.GetTableName(), codeFormat.GetUniqueFieldName(), docDate, codeFormat.NextNumber, codeFormat.SuffixFillChar, currentDocCode);
        }


        //Generates the next running number, honouring the configured reset frequency
        public static string GenerateNextDocCode(Session session, string formatString, ResetRunningNumber resetMonthly, bool useProjectCode, string projectCode,
            string tableName, string docCodeField, DateTime date, int startSequence = 1, string spaceHolder = "0", string currentDocCode = null)
        {


            // The project code becomes a literal prefix of the format. Project "P01" with
            // "INV{n4}" gives "P01-INV{n4}", and because the LIKE patterns then include "P01-",
            // each project is numbered separately.
            if (useProjectCode && !string.IsNullOrEmpty(projectCode))
                formatString = string.Format("{0}-{1}", projectCode, formatString);

            // Gets the next number for the possibly prefixed format; GetNextSequence decides from
            // the reset frequency which existing codes count.
            int nextSequence = GetNextSequence(session, formatString, tableName, docCodeField,
                date, startSequence, currentDocCode, resetMonthly);

            // Renders the candidate with the chosen number, padded with spaceHolder to the slot
            // width.
            string possibleCode = GetTransactionCode(formatString, nextSequence, spaceHolder, date);

            //To cater for foreign account adjustment
            if (tableName == "Journals")
            {
                //To handle foreign account adjustment
                //Which is part of journal but actually is a separete doc
                //As this is the only link, the docode change cause the doccode out of sync with
                //Some actual PDC docs
                int matched = session.Query<ForeignAccountAdjustment>().Where(a => a.DocCode == possibleCode).Count();
                // Repeats until the code is free in both the adjustment table and Journals.
                while (matched > 0)
                {
                    //increase 1 and regenerate the possible code as the DocCode has been taken by another foreign account adjustment
                    nextSequence = Math.Max(nextSequence + 1, GetNextSequence(session, formatString, "ForeignAccAdjustment", "DocCode",
                                 date, startSequence, currentDocCode, resetMonthly));

                    // The new number is the larger of the current one plus one and the next number
                    // in the adjustment table's DocCode column. If candidate 5 is taken and
                    // adjustments already run up to 8, GetNextSequence there returns 9, so the
                    // next candidate uses 9.
                    possibleCode = GetTransactionCode(formatString, nextSequence, spaceHolder, date);
                    // The retry is checked against both the adjustment table and the Journals
                    // table itself, because the raised number came partly from another table and
                    // may already be used in Journals. The loop ends only when both counts are
                    // zero.
                    matched = session.Query<ForeignAccountAdjustment>().Where(a => a.DocCode == possibleCode).Count()
                        + Convert.ToInt32(session.ExecuteScalar(string.Format("Select Count(*) From {0} Where {1} = @p0", tableName, docCodeField),
                            new QueryParameterCollection(new OperandValue(possibleCode))));
                }


            }

            // The code is returned without being written anywhere; it becomes taken only when the
            // caller saves a record that carries it.
            return possibleCode;
        }

        //To generate next number with Counter Code in front
        public static string GenerateNextDocCode(Session session, string formatString, ResetRunningNumber resetMonthly, bool useCounterCode, string locationCode, string counterCode,
                                              string tableName, string docCodeField, DateTime date, int startSequence = 1, string spaceHolder = "0", string currentDocCode = null)

        {

            // Prefixes with location and counter joined together, or with whichever one is
            // present, followed by a dash. Location "KL", counter "C1" and format "CS{n5}" give
            // "KLC1-CS{n5}"; location alone gives "KL-CS{n5}". With useCounterCode false the
            // format is used unchanged.
            if (useCounterCode && !string.IsNullOrEmpty(locationCode) && !string.IsNullOrEmpty(counterCode))
                formatString = string.Format("{0}{1}-{2}", locationCode, counterCode, formatString);
            else if (useCounterCode && !string.IsNullOrEmpty(locationCode))
                formatString = string.Format("{0}-{1}", locationCode, formatString);
            else if (useCounterCode && !string.IsNullOrEmpty(counterCode))
                formatString = string.Format("{0}-{1}", counterCode, formatString);

            //SQL purchase invoice ,cash purchse, delivery order ,sales invoice, sales should always use jst format.
            //Customer may not set format properly. 
            TransactionCodes setting = GetDefaultFormat(session, TableType.CashSales);

            // Passes the stored CashSales default format as the old format, so numbering can
            // continue from codes written before the prefix was added. That format is used exactly
            // as stored, without the location or counter prefix. When no CashSales row exists, it
            // is null and adds only an empty pattern.
            int nextSequence = GetNextSequence(session, formatString, setting?.Format, tableName, docCodeField,
                           date, startSequence, currentDocCode, resetMonthly);

            // Unlike the project overload, this one has no Journals collision loop; the first
            // candidate is returned.
            string possibleCode = GetTransactionCode(formatString, nextSequence, spaceHolder, date);



            return possibleCode;
        }


        /// <summary>
        /// Finds the first persistent member carrying AutoDocCodeAttribute. If no member has one,
        /// both values stay null, and the next overload's argument guard rejects the null
        /// attribute.
        /// </summary>
        public static string GenerateNextDocCode(Session session, XPClassInfo classInfo, DateTime asOfDate, Project project = null)
        {
            XPMemberInfo memberInfo = null;
            AutoDocCodeAttribute codeAttribute = null;
            foreach (XPMemberInfo member in classInfo.Members)
            {
                codeAttribute = member.FindAttributeInfo(typeof(AutoDocCodeAttribute)) as AutoDocCodeAttribute;
                if (codeAttribute != null)
                {
                    memberInfo = member;
                    break;
                }
            }
            return GenerateNextDocCode(session, classInfo, memberInfo, codeAttribute, asOfDate, project);
        }

        public static string GenerateNextDocCode(Session session, XPClassInfo classInfo, XPMemberInfo member, AutoDocCodeAttribute codeAttribute, DateTime asOfDate, Project project)
        {
            DevExpress.Utils.Guard.ArgumentNotNull(codeAttribute, nameof(codeAttribute));
            // The attribute's TableName and CodeField take priority when set; otherwise the
            // class's mapped table and the member's mapped column are used.
            string targetTable = string.IsNullOrEmpty(codeAttribute.TableName) ? classInfo.TableName : codeAttribute.TableName;
            string targetCodeField = string.IsNullOrEmpty(codeAttribute.CodeField) ? member.MappingField : codeAttribute.CodeField;
            // Fallback settings when no default TransactionCodes row exists: a four-digit
            // zero-padded number with no date part, starting at 1, never reset, without project
            // prefix.
            string docFormat = "{n4}";
            string suffixFillChar = "0";
            int startingNumber = 1;
            ResetRunningNumber resetRunningNumber = ResetRunningNumber.Never;
            bool useProjectCode = false;

            TableType tableType = codeAttribute.FormatTableType;
            // With no table type on the attribute, the table name is parsed as a TableType name.
            // If parsing fails, TryParse leaves the enum at its default value and the lookup below
            // runs for that value.
            if (tableType == TableType.None)
            {
                Enum.TryParse(targetTable, out tableType);
            }

            //Example of how to perform linq projection query
            var codeFormat = session.Query<TransactionCodes>().Where(o => o.CodeType == tableType && o.IsDefault)
                                    .Select(o => new { Format = o.Format, SuffixFillChar = o.SuffixFillChar, NextNumber = o.NextNumber, ResetMonthly = o.ResetMonthly, UseProjectCode = o.UseProjectCode }).FirstOrDefault();
            // Only a row marked IsDefault is used here; unlike GetDefaultFormat, no other row of
            // the type is tried.
            if (codeFormat != null)
            {
                docFormat = codeFormat.Format;
                suffixFillChar = codeFormat.SuffixFillChar;
                startingNumber = codeFormat.NextNumber;
                resetRunningNumber = codeFormat.ResetMonthly;
                useProjectCode = codeFormat.UseProjectCode;
            }

            // The project code is used only when the format asks for it and a project is supplied;
            // otherwise an empty string disables the prefix.
            var projectCode = string.Empty;
            if (useProjectCode && project != null)
                projectCode = project.ProjectCode;

            // No current code is passed, so the number always comes from the database.
            return GenerateNextDocCode(session, docFormat, resetRunningNumber, useProjectCode, projectCode, targetTable, targetCodeField,
                asOfDate, startingNumber, suffixFillChar);
        }


        //Generates the next running number, honouring the configured reset frequency
        private static int GetNextSequence(Session session, string formatString, string tableName, string docCodeField,
            DateTime date, int startSequence, string currentDocCode, ResetRunningNumber resetMonthly)
        {

            // Picks the next running number. A supplied code gives its own number plus one.
            // Otherwise a T-SQL batch reads the numeric slices of matching codes. If that yields
            // nothing, the lexically highest matching code is parsed and one is added. The result
            // is at least 1 and at least startSequence.
            int result = 0;

            string assignedCodeManually = currentDocCode;

            // A manually supplied code skips the database entirely, so "INV15120012" under
            // "INV{yy}{mm}{n4}" with the same year and month gives 13.
            if (string.IsNullOrWhiteSpace(assignedCodeManually))
            {
                //EXM: INV151231[0-9][0-9][0-9]
                string sqlKeyword = GetSqlKeyword(formatString, date);

                //EXM: WHERE InvoiceCode LIKE 'INV151231[0-9][0-9][0-9]'
                int prefixLenght = GetPrefixLenght(formatString);

                // A negative startSequence skips the batch and goes straight to the MAX fallback
                // below.
                if (startSequence >= 0)
                {
                    string likePattern = sqlKeyword;
                    // Default batch, kept when the frequency is none of the three handled below.
                    // The SUBSTRING start is the 1-based position of the first [0-9] in the
                    // date-specific keyword: for "INV151231[0-9][0-9][0-9]" that is 10 with length
                    // 3, so "INV151231007" yields 7. @Start becomes a number at or above
                    // startSequence minus one. If it exceeds startSequence, startSequence itself
                    // is returned; otherwise the result is the highest number plus one. With start
                    // 1, numbers 1,2,3 give 4, and numbers 5,6 give 1.
                    string sql = string.Format(
                        "DECLARE @Start INT\r\n" +
                        "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                        "                            INSERT INTO @Numbers\r\n" +
                        "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0}\r\n" +
                        "                            SELECT TOP 1 @Start = Number - 1 FROM @Numbers WHERE Number >= {5}\r\n" +
                        "                            IF @START > {5}\r\n" +
                        "                            SELECT {5}\r\n" +
                        "                            ELSE\r\n" +
                        "                            BEGIN\r\n" +
                        "                            SELECT TOP 1 Number + 1 FROM @Numbers order by Number desc\r\n" +
                        "                            END"
                        , docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeyword, startSequence);

                    object value;
                    // Never reset: the LIKE pattern wildcards every date token, so codes from all
                    // dates share one sequence.
                    if (resetMonthly == ResetRunningNumber.Never)
                    {
                        string sqlKeywordPattern = GetSqlKeywordPattern(formatString);
                        likePattern = sqlKeywordPattern;

                        // The CTE numbers rows from the highest down and adds @Start, which is the
                        // highest number, so the k-th highest row gets RowID max+k, always greater
                        // than its own number. Every row passes the filter. Numbers 7,5,2 give
                        // RowIDs 8,9,10, and reading the top row yields 8. With no matching codes
                        // @Start is null, no row is returned, and the fallback runs.
                        sql = string.Format(
                        "DECLARE @Start INT\r\n" +
                        "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                        "                            INSERT INTO @Numbers\r\n" +
                        "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0} desc\r\n" +
                        "                            SELECT TOP 1 @Start = Number FROM @Numbers WHERE Number >= {5} ORDER BY Number desc                           \r\n" +
                        "                            ;WITH CTE AS (SELECT Number, ROW_NUMBER() OVER(ORDER BY Number desc) + @Start AS RowID\r\n" +
                        "                            FROM @Numbers WHERE Number >= {5})\r\n" +
                        "                            SELECT TOP 1 ROWID FROM CTE WHERE ROWID != Number"
                        , docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeywordPattern, startSequence);
                    }
                    else if (resetMonthly == ResetRunningNumber.Monthly)
                    {
                        // Monthly reuses the default batch but matches only codes of this month
                        // and year with any day, so numbering starts again when the month changes.
                        var sqlKeywordPattern = GetFrequencyResetKeywordPattern(formatString, date, resetMonthly);
                        likePattern = sqlKeywordPattern;

                        sql = string.Format(
                              "DECLARE @Start INT\r\n" +
                              "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                              "                            INSERT INTO @Numbers\r\n" +
                              "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0}\r\n" +
                              "                            SELECT TOP 1 @Start = Number - 1 FROM @Numbers WHERE Number >= {5}\r\n" +
                              "                            IF @START > {5}\r\n" +
                              "                            SELECT {5}\r\n" +
                              "                            ELSE\r\n" +
                              "                            BEGIN\r\n" +
                              "                            SELECT TOP 1 Number + 1 FROM @Numbers order by Number desc\r\n" +
                              "                            END", docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeywordPattern, startSequence);
                    }
                    else if (resetMonthly == ResetRunningNumber.Daily)
                    {
                        // Daily matches only codes of this exact date, so numbering starts again
                        // every day.
                        var sqlKeywordPattern = GetFrequencyResetKeywordPattern(formatString, date, resetMonthly);
                        likePattern = sqlKeywordPattern;

                        sql = string.Format(
                              "DECLARE @Start INT\r\n" +
                              "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                              "                            INSERT INTO @Numbers\r\n" +
                              "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0}\r\n" +
                              "                            SELECT TOP 1 @Start = Number - 1 FROM @Numbers WHERE Number >= {5}\r\n" +
                              "                            IF @START > {5}\r\n" +
                              "                            SELECT {5}\r\n" +
                              "                            ELSE\r\n" +
                              "                            BEGIN\r\n" +
                              "                            SELECT TOP 1 Number + 1 FROM @Numbers order by Number desc\r\n" +
                              "                            END", docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeywordPattern, startSequence);
                    }

                    // The pattern is passed as parameter @p0. A null result or a non-numeric value
                    // leaves result at 0, which triggers the fallback.
                    value = session.ExecuteScalar(sql, new QueryParameterCollection(new OperandValue(likePattern)));
                    if (value != null)
                    {
                        int.TryParse(value.ToString(), out result);
                    }
                }


                // The fallback always uses the date-specific keyword, whatever the reset
                // frequency. MAX compares strings, which orders zero-padded numbers of equal width
                // correctly. The same format and date are used to parse the code, so the regex
                // lines up with it.
                if (result == 0)
                {
                    //SELECT Max(InvoiceCode) FROM Invoices WHERE InvoiceCode LIKE 'INV151231[0-9][0-9][0-9]'
                    string sqlText = string.Format("Select Max({0}) From {1} Where {0} Like @p0", docCodeField, tableName);
                    var docCode = session.ExecuteScalar(sqlText, new QueryParameterCollection(new OperandValue(sqlKeyword))) as string;

                    if (docCode != null)
                        result = ParseRunningNo(formatString, date, docCode) + 1;
                }
            }
            else
                result = ParseRunningNo(formatString, date, assignedCodeManually) + 1;


            // Nothing found gives 1; then startSequence acts as a floor. With start 100 and
            // highest existing 42, the 43 found is raised to 100.
            if (result == 0) result = 1;
            result = Math.Max(result, startSequence);

            return result;
        }

        private static int GetNextSequence(Session session, string newformatString, string oldFormatString, string tableName, string docCodeField,
                                     DateTime date, int startSequence, string currentDocCode, ResetRunningNumber resetMonthly)
        {

            // Variant that also honours an older format. Its SQL always returns the highest
            // matching number plus one, and its fallback reads codes written under either format,
            // taking the larger parsed number.
            int result = 0;

            string assignedCodeManually = currentDocCode;

            if (string.IsNullOrWhiteSpace(assignedCodeManually))
            {
                //ONLY used to extract running no
                string sqlKeyword = GetSqlKeyword(newformatString, date);
                // The old format only feeds the fallback; a null old format gives an empty
                // keyword.
                string oldSqlKeyword = GetSqlKeyword(oldFormatString, date);


                //EXM: WHERE InvoiceCode LIKE 'INV151231[0-9][0-9][0-9]'
                int prefixLenght = GetPrefixLenght(newformatString);

                if (startSequence >= 0)
                {
                    string likePattern = sqlKeyword;

                    // The IF branch that returned startSequence is inside a SQL comment here, so
                    // the batch always ends with the highest number plus one, or nothing when no
                    // code matches.
                    string sql = string.Format(
                        "DECLARE @Start INT\r\n" +
                        "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                        "                            INSERT INTO @Numbers\r\n" +
                        "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0}\r\n" +
                        "                            SELECT TOP 1 @Start = Number - 1 FROM @Numbers WHERE Number >= {5}\r\n" +
                        "                            /*IF @START > {5}\r\n" +
                        "                            SELECT {5}\r\n" +
                        "                            ELSE*/\r\n" +
                        "                            BEGIN\r\n" +
                        "                            SELECT TOP 1 Number + 1 FROM @Numbers order by Number desc\r\n" +
                        "                            END"
                        , docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeyword, startSequence);

                    object value;
                    // The Never, Monthly and Daily branches change only the LIKE pattern, plus the
                    // CTE query for Never, exactly as in the overload above.
                    if (resetMonthly == ResetRunningNumber.Never)
                    {
                        string sqlKeywordPattern = GetSqlKeywordPattern(newformatString);
                        likePattern = sqlKeywordPattern;

                        sql = string.Format(
                        "DECLARE @Start INT\r\n" +
                        "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                        "                            INSERT INTO @Numbers\r\n" +
                        "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0} desc\r\n" +
                        "                            SELECT TOP 1 @Start = Number FROM @Numbers WHERE Number >= {5} ORDER BY Number desc                           \r\n" +
                        "                            ;WITH CTE AS (SELECT Number, ROW_NUMBER() OVER(ORDER BY Number desc) + @Start AS RowID\r\n" +
                        "                            FROM @Numbers WHERE Number >= {5})\r\n" +
                        "                            SELECT TOP 1 ROWID FROM CTE WHERE ROWID != Number"
                        , docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeywordPattern, startSequence);
                    }
                    else if (resetMonthly == ResetRunningNumber.Monthly)
                    {
                        var sqlKeywordPattern = GetFrequencyResetKeywordPattern(newformatString, date, resetMonthly);
                        likePattern = sqlKeywordPattern;

                        sql = string.Format(
                              "DECLARE @Start INT\r\n" +
                              "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                              "                            INSERT INTO @Numbers\r\n" +
                              "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0}\r\n" +
                              "                            SELECT TOP 1 @Start = Number - 1 FROM @Numbers WHERE Number >= {5}\r\n" +
                              "                            /*IF @START > {5}\r\n" +
                              "                            SELECT {5}\r\n" +
                              "                            ELSE*/\r\n" +
                              "                            BEGIN\r\n" +
                              "                            SELECT TOP 1 Number + 1 FROM @Numbers order by Number desc\r\n" +
                              "                            END", docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeywordPattern, startSequence);

                    }
                    else if (resetMonthly == ResetRunningNumber.Daily)
                    {
                        var sqlKeywordPattern = GetFrequencyResetKeywordPattern(newformatString, date, resetMonthly);
                        likePattern = sqlKeywordPattern;

                        sql = string.Format(
                              "DECLARE @Start INT\r\n" +
                              "                            DECLARE @Numbers TABLE(Number INT)\r\n" +
                              "                            INSERT INTO @Numbers\r\n" +
                              "                            SELECT CAST(SUBSTRING({0}, {1}, {2}) AS BIGINT) FROM {3} WHERE {0} LIKE @p0 ORDER BY {0}\r\n" +
                              "                            SELECT TOP 1 @Start = Number - 1 FROM @Numbers WHERE Number >= {5}\r\n" +
                              "                            /*IF @START > {5}\r\n" +
                              "                            SELECT {5}\r\n" +
                              "                            ELSE*/\r\n" +
                              "                            BEGIN\r\n" +
                              "                            SELECT TOP 1 Number + 1 FROM @Numbers order by Number desc\r\n" +
                              "                            END", docCodeField, sqlKeyword.IndexOf("[0-9]") + 1, prefixLenght, tableName, sqlKeywordPattern, startSequence);
                    }

                    // A null or non-numeric result leaves 0 and sends control to the two-format
                    // fallback.
                    value = session.ExecuteScalar(sql, new QueryParameterCollection(new OperandValue(likePattern)));

                    if (value != null)
                    {
                        int.TryParse(value.ToString(), out result);
                    }
                }


                if (result == 0)
                {
                    //SELECT Max(InvoiceCode) FROM Invoices WHERE InvoiceCode LIKE 'INV151231[0-9][0-9][0-9]'
                    string sqlText = string.Format("Select Max({0}) From {1} Where {0} Like @p0 Or {0} Like @p1", docCodeField, tableName);
                    // MAX is taken across codes matching either keyword, comparing text, so the
                    // single code returned is the greatest string of the two groups.
                    var docCode = session.ExecuteScalar(sqlText, new QueryParameterCollection(new OperandValue(sqlKeyword), new OperandValue(oldSqlKeyword))) as string;

                    if (docCode != null)
                    {
                        // That code is parsed under both formats and the larger result is kept.
                        // New "KL-CS{n5}" with old "CS{n5}" and code "CS00042": the new regex
                        // finds no match and gives 0+1, the old one gives 42+1, so the result is
                        // 43.
                        result = ParseRunningNo(newformatString, date, docCode) + 1;
                        int oldrunNum = ParseRunningNo(oldFormatString, date, docCode) + 1;
                        if (oldrunNum > result)
                        {
                            result = oldrunNum;
                        }
                    }
                }
            }
            else
                result = ParseRunningNo(newformatString, date, assignedCodeManually) + 1;


            // Same floor as above: at least 1 and at least startSequence.
            if (result == 0) result = 1;
            result = Math.Max(result, startSequence);

            return result;
        }

        public static string Generate(Session session, string formatString, string tableName, string docCodeField,
            int sequenceStart = 1, string spaceHolder = "0", string currentDocCode = null)
        {

            // Shortcut with no reset and no prefix. The date is DateTime.Now, so any date tokens
            // take the current clock's values, not WorkingDate.
            return GenerateNextDocCode(session, formatString, ResetRunningNumber.Never, false, string.Empty, tableName, docCodeField,
              DateTime.Now, sequenceStart, spaceHolder, currentDocCode);

        }

        /// <summary>
        /// GenerateNextAccCode generates the next GL account code.
        /// Each 'A' in the format copies the parent account code's character at that position,
        /// each 'B' takes the next character of the account name, or 0 when it is not alphanumeric.
        /// The remaining digits of the format give the width of the running number.
        /// This method doesn't validate name,
        /// so it values are validated by caller.
        /// </summary>
        /// <param name="format">Defaults to "AAA-B000"</param>
        public static string GenerateNextAccCode(Session session, string format, string parentAccountCode, string accountName)
        {
            // Leading blanks are dropped first so that 'B' positions take real letters; a name
            // that is empty after trimming gives null.
            accountName = accountName.TrimStart();
            if (string.IsNullOrEmpty(accountName))
                return null;

            // A blank format falls back to the default shown in the summary.
            if (string.IsNullOrWhiteSpace(format))
                format = "AAA-B000";

            string formatText = string.Empty;

            //To take note of which character is different
            for (int i = 0; i < format.Length; i++)
            {
                // The template prefix ends at the first '0'; the remaining characters only set the
                // number's width.
                if (format[i] == '0')
                {
                    break;
                }
                else if (format[i] == 'A') //begin with A to Z, copy from parent's account code
                {
                    // 'A' takes the parent code's character at the same index, so the parent code
                    // must reach every 'A' position.
                    formatText += parentAccountCode[i].ToString().ToUpper();
                }
                else if (format[i] == 'B')
                {
                    // 'B' uses the next remaining name character, upper-cased, if it is a letter,
                    // digit, whitespace or comma, and '0' otherwise; that character is then
                    // removed so the next 'B' reads the one after it.
                    formatText += new Regex("^[a-zA-Z0-9\\s,]*$").IsMatch(accountName[0].ToString()) ? accountName[0].ToString().ToUpper() : "0";
                    accountName = accountName.Remove(0, 1);
                }
                else formatText += format[i].ToString();
            }

            ulong num = 0;
            string lastSequence = string.Empty;

            // Finds the existing code starting with the prefix whose tail, from the first
            // character after the prefix for up to 10 characters, is numeric, and orders by that
            // tail as a number. With format "AAA-B000", parent "400-0000" and name "Bank", the
            // prefix is "400-B", so "400-B012" is a candidate.
            string lastStockQry = string.Format("SELECT TOP 1 GLAccountCode FROM GLAccounts WHERE GLAccountCode LIKE @p0 + '%' AND ISNUMERIC(SUBSTRING(GLAccountCode,{1},10)) = 1 ORDER BY CAST(SUBSTRING(GLAccountCode,{1},10) AS BIGINT) DESC", formatText, formatText.Length + 1);
            lastSequence = session.ExecuteScalar(lastStockQry, new QueryParameterCollection(new OperandValue(formatText))) as string;

            // Locates where the number starts in the found code. The start moves past every
            // non-digit and every digit equal to the prefix character at the same position; digits
            // beyond the prefix are skipped. For "400-B012" against "400-B" the start ends at 5
            // with length 3, giving "012".
            if (!string.IsNullOrWhiteSpace(lastSequence))
            {
                int sequenceStartAt = 0;
                int sequenceLenght = lastSequence.Length;
                for (int i = 0; i < lastSequence.Length; i++)
                {
                    if (char.IsNumber(lastSequence[i]))
                    {
                        if (formatText.Length >= i + 1)
                        {
                            if (lastSequence[i] != formatText[i])
                            {
                                continue;
                            }
                        }
                        else
                            continue;


                    }
                    if (lastSequence.Length > i + 1)
                    {
                        sequenceStartAt = i + 1;
                        sequenceLenght = lastSequence.Length - sequenceStartAt;
                    }
                    else
                        sequenceLenght = lastSequence.Length - sequenceStartAt - 1;
                }
                // The number is parsed as ulong, so long numeric tails fit.
                num = ulong.Parse(lastSequence.Substring(sequenceStartAt, sequenceLenght));
            }

            num += 1;

            // The rest of the format after the prefix, "000" in the default, is used as a custom
            // numeric format: 13 becomes "013", so the result is "400-B013". Wider numbers are not
            // cut, and a format without '0' gives no padding.
            string digit = format.Substring(formatText.Length);
            string newGSTCode = formatText + num.ToString(digit);
            return newGSTCode;

        }

        //Code generator for the stock master
        public static string GenerateNextStockCode(Session session, string format, string codeToCopy)
        {
            // A null or empty code to copy yields null.
            if (string.IsNullOrEmpty(codeToCopy))
                return null;

            if (string.IsNullOrWhiteSpace(format))
                format = "A-000";

            string formatText = string.Empty;

            //To take note of which character is different
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] == '0')
                {
                    break;
                }
                else if (format[i] == 'A') //copy the given code
                {
                    // Each 'A' inserts the whole code to copy in upper case, not just one
                    // character.
                    formatText += codeToCopy.ToUpper();
                }
                else formatText += format[i].ToString();
            }

            // Replacing 'A' with the code makes the format line up with formatText, so the
            // Substring below starts at the zero mask. For "A-000" with code "abc", formatText is
            // "ABC-" and format becomes "abc-000".
            format = format.Replace("A", codeToCopy);

            ulong num = 0;
            string lastSequence = string.Empty;

            // Same search as for GL accounts, on Stocks.StockCode, with a numeric tail of up to 20
            // characters.
            string lastStockQry = string.Format("SELECT TOP 1 StockCode FROM Stocks WHERE StockCode LIKE @p0 + '%' AND ISNUMERIC(SUBSTRING(StockCode,{1},20)) = 1 ORDER BY CAST(SUBSTRING(StockCode,{1},20) AS BIGINT) DESC", formatText, formatText.Length + 1);
            lastSequence = session.ExecuteScalar(lastStockQry, new QueryParameterCollection(new OperandValue(formatText))) as string;

            // The start-finding loop works as in GenerateNextAccCode. "ABC-041" against "ABC-"
            // starts at 4 with length 3, giving 41.
            if (!string.IsNullOrWhiteSpace(lastSequence))
            {
                int sequenceStartAt = 0;
                int sequenceLenght = lastSequence.Length;
                for (int i = 0; i < lastSequence.Length; i++)
                {
                    if (char.IsNumber(lastSequence[i]))
                    {
                        if (formatText.Length >= i + 1)
                        {
                            if (lastSequence[i] != formatText[i])
                            {
                                continue;
                            }
                        }
                        else
                            continue;
                    }

                    if (lastSequence.Length > i + 1)
                    {
                        sequenceStartAt = i + 1;
                        sequenceLenght = lastSequence.Length - sequenceStartAt;
                    }
                    else
                        sequenceLenght = lastSequence.Length - sequenceStartAt - 1;
                }
                num = ulong.Parse(lastSequence.Substring(sequenceStartAt, sequenceLenght));
            }

            // No existing code leaves num at 0, so the first code gets 1.
            num += 1;

            // With the aligned format, "000" pads 42 to "042", giving "ABC-042".
            string digit = format.Substring(formatText.Length);
            string newCode = formatText + num.ToString(digit);
            return newCode;
        }


        //e.g. for Invoices -> InvoiceCode, for Bills -> BillCode
        public static string GetTableCodeField(TableType table)
        {
            // Returns the column that holds the code for a table type. Several types share one
            // column name: debtors and creditors both map to "CompanyCode", and the DN types all
            // map to "DNCode".
            switch (table)
            {
                case TableType.Journals:
                    return "JournalCode";
                case TableType.Payments:
                case TableType.APPayments:
                    return "PaymentCode";
                case TableType.Receipts:
                case TableType.ARReceipts:
                    return "ReceiptCode";
                case TableType.APDN:
                case TableType.ARDN:
                case TableType.SalesDN:
                    return "DNCode";
                case TableType.APCN:
                case TableType.ARCN:
                case TableType.SalesCN:
                    return "CNCode";
                case TableType.Creditors:
                case TableType.Debtors:
                    return "CompanyCode";
                case TableType.BankReconciliation:
                    return "DocumentCode";
                case TableType.CreditorCategory:
                case TableType.DebtorCategory:
                    return "CategoryCode";
                case TableType.Purchasers:
                case TableType.SalesPersons:
                    return "StaffCode";
                case TableType.Terms:
                    return "Term";

                case TableType.Invoices:
                case TableType.FinanceCharge:
                    return "InvoiceCode";
                case TableType.Bills:
                    return "BillCode";
                case TableType.APKnockOff:
                case TableType.ARKnockOff:
                    return "TranCode";
                case TableType.DeliveryOrders:
                    return "DeliveryOrderCode";
                case TableType.SalesInvoices:
                    return "SalesInvoiceCode";
                case TableType.CashSales:
                case TableType.POS:
                    return "CashSalesCode";
                case TableType.GoodsReceivedNotes:
                    return "GoodsReceivedNoteCode";
                case TableType.PurchaseInvoices:
                    return "PurchaseInvoiceCode";
                case TableType.CashPurchases:
                    return "CashPurchaseCode";
                case TableType.PurchaseReturns:
                    return "PurchaseReturnCode";

                case TableType.StockAdjustments:
                    return "StockAdjustmentCode";
                case TableType.StockIns:
                    return "StockInCode";
                case TableType.StockOuts:
                    return "StockOutCode";

                case TableType.StockAssembly:
                    return "AssemblyCode";
                case TableType.StockAssemblyOrder:
                    return "AssemblyOrderCode";
                case TableType.StockDisassembly:
                    return "DisassemblyCode";

                case TableType.BOMs:
                    return "BOMCode";

                case TableType.StockOB:
                    return "StockOBCode";
                case TableType.Quotations:
                    return "QuotationCode";

                case TableType.PurchaseRequisitions:
                    return "PurchaseRequisitionCode";
                case TableType.PurchaseOrders:
                    return "PurchaseOrderCode";

                case TableType.StockTransfers:
                    return "TransferCode";

                case TableType.ForeignAccAdjustment:
                    return "DocCode";

                case TableType.PointAdjustment:
                    return "DocCode";

                case TableType.PointRedemption:
                    return "DocCode";
                // Each type that only breaks, such as the detail tables, ends with null from the
                // method's last line.
                case TableType.None:
                    break;
                case TableType.JournalDetails:
                    break;
                case TableType.PaymentDetails:
                    break;
                case TableType.ReceiptDetails:
                    break;
                case TableType.InvoiceDetails:
                    break;
                case TableType.APCNDetails:
                    break;
                case TableType.APDNDetails:
                    break;
                case TableType.ARCNDetails:
                    break;
                case TableType.ARDNDetails:
                    break;
                case TableType.BillDetails:
                    break;
                case TableType.GoodsReceivedNoteDetails:
                    break;
                case TableType.Accounts:
                    return "AccountCode";
                case TableType.BankAccountSettings:
                    break;
                case TableType.ChartOfAccount:
                    break;
                case TableType.OpeningBalance:
                    break;
                case TableType.SpecialAccounts:
                    break;
                case TableType.TransactionCodes:
                    break;
                case TableType.GLAccounts:
                    return "GLAccountCode";
                case TableType.GLTransaction:
                    break;
                case TableType.DefaultInterfaceAccounts:
                    break;
                case TableType.Currencies:
                    return "CurrencyCode";
                case TableType.CurrencyRateByPeriod:
                    break;
                case TableType.SystemUserGroups:
                    return "GroupCode";
                case TableType.Projects:
                    return "ProjectCode";
                case TableType.Departments:
                    return "DepartmentCode";
                case TableType.Areas:
                    return "AreaCode";
                case TableType.GSTTypes:
                    break;
                case TableType.Status:
                    break;
                case TableType.DeliveryAddresses:
                    break;
                case TableType.StatementCycles:
                    break;
                case TableType.StatementTypes:
                    break;
                case TableType.BillingCycles:
                    break;
                case TableType.AgentBudget:
                    break;
                case TableType.ADAccountLinks:
                    break;
                case TableType.CommissionRate:
                    break;
                case TableType.MonthlyBudgets:
                    break;
                case TableType.Division:
                    break;
                case TableType.StockAccountLinks:
                    break;
                case TableType.QuotationDetails:
                    break;
                case TableType.SalesOrders:
                    return "SalesOrderCode";
                case TableType.SalesOrderDetails:
                    break;
                case TableType.DeliveryOrderDetails:
                    break;
                case TableType.SalesInvoiceDetails:
                    break;
                case TableType.SalesCNDetails:
                    break;
                case TableType.SalesDNDetails:
                    break;
                case TableType.PurchaseRequisitionDetails:
                    break;
                case TableType.PurchaseOrderDetails:
                    break;
                case TableType.PurchaseInvoiceDetails:
                    break;
                case TableType.PurchaseReturnDetails:
                    break;
                case TableType.PurchaseRequisitionApprovals:
                    break;
                case TableType.CostCentre:
                    return "CostCentreCode";
                case TableType.SystemUsers:
                    return "UserCode";
                case TableType.CashSalesDetails:
                    break;
                case TableType.CashPurchaseDetails:
                    break;
                case TableType.StockAdjustmentDetails:
                    break;
                case TableType.StockInDetails:
                    break;
                case TableType.StockOutDetails:
                    break;
                case TableType.StockOBDetails:
                    break;
                case TableType.PRApprovers:
                    break;
                case TableType.PRApproverDetails:
                    break;
                case TableType.TransactionCodesCheque:
                    return "ReferenceNo";
                case TableType.TransactionCodesPV:
                    break;
                case TableType.TransactionCodesOR:
                    break;
                case TableType.StockTransferDetails:
                    break;
                case TableType.ForeignAccAdjustmentDetail:
                    break;
                case TableType.Stocks:
                    return "StockCode";
                case TableType.StockCategories:
                    return "CategoryCode";
                case TableType.StockClasses:
                    return "ClassCode";
                case TableType.StockGroups:
                    return "GroupCode";
                case TableType.StockLocations:
                    return "LocationCode";
                case TableType.StockAccountPresets:
                    break;

                case TableType.PointAdjustmentDetail:
                    break;

                case TableType.PointRedemptionDetail:
                    break;

                case TableType.Maybank2eDataExport:
                case TableType.JomPayDataExport:
                    return "CustomerBatchID";

                case TableType.StatementOfAccount:
                    return "DocCode";
                default:
                    break;
            }

            // Null means this type has no code column defined here; callers need to handle it.
            return null;
        }
        #endregion Methods
    }
}
