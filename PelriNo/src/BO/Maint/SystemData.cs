/*
 * Stores system options as rows of code and string value, with static helpers that read and write
 * them through the GlobalData option cache and convert the text to the caller's type. The date
 * helpers build on these options: the cutoff date and financial period come from the stored
 * account start and fiscal start settings, and the quarterly and monthly helpers split a year into
 * date ranges and find the range that holds a given date. SetSystemData only changes objects in
 * the given session, so the caller commits, while the cache is updated at once. AboutInfos is a
 * separate non-persistent component that shows a fixed version line.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using PelriNo.Sys.Interfaces;
using System.Drawing;
using System.Windows.Forms;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo.Metadata;
using Xpand.Persistent.Base;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.ObjectPermissions;
using DevExpress.Persistent.Base;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.Persistent.Validation;
using System.Data;
using DevExpress.ExpressApp.Security.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using System.Linq;

namespace PelriNo.BO.Maint {
    /// <summary>
    /// One row per option: SystemDataCode is the key and SystemDataValue holds the value as text of
    /// at most 600 characters.
    /// </summary>
    [DefaultPermissions("Read")]
    [NonAuditable]
    public class SystemData : XPBaseObject, IAuditObjectDisplayText {

        /// <summary>
        /// The SDC_ constants are the codes stored in SystemDataCode. Their string values, not
        /// their names, reach the database, and a few differ, e.g. SDC_PackingPrecisionInSales is
        /// stored as PackingDecimalPointInSales, so changing a value stops it finding rows saved
        /// under the old one.
        /// </summary>
        public const String SDC_DatabaseCompatibilityCheck = "DatabaseCompatibilityCheck";

        public const String SDC_MultiPaymentMultiGLPosting = "MultiPaymentMultiGLPosting";

        public const String SDC_AccountCodeFormat = "AccountCodeFormat";
        public const String SDC_AccountStartMonth = "AccountStartMonth";
        public const String SDC_AccountStartYear = "AccountStartYear";
        public const String SDC_FiscalStartMonth = "FiscalStartMonth";
        public const String SDC_FiscalStartYear = "FiscalStartYear";
        public const String SDC_FirstFinancialPeriodLength = "FirstFinancialPeriodLength";

        public const String SDC_DateFormat = "DateFormat";
        public const String SDC_ReportDateTimeStamp = "ReportDateTimeStamp";
        public const String SDC_ReportDateTimeStampLocation = "ReportDateTimeStampLocation";
        public const String SDC_DateTimeStampInTransactionReports = "DateTimeStampInTransactionReports";
        public const String SDC_DateTimeStampInOtherReports = "DateTimeStampInOtherReports";

        public const String SDC_RestrictMultiLogin = "RestrictMultiLogin";

        public const String SDC_UpdateGRNUnitCost = "UpdateGRNUnitCost";
        public const String SDC_UpdateDOUnitPrice = "UpdateDOUnitPrice";

        public const String SDC_SalesQtyPrecision = "SalesQtyPrecision";
        public const String SDC_PurchaseQtyPrecision = "PurchaseQtyPrecision";
        public const String SDC_StockQtyPrecision = "StockQtyPrecision";
        public const String SDC_AgentCommissionRatePrecision = "AgentCommissionRatePrecision";
        public const String SDC_SalesPricePrecision = "SalesPricePrecision";
        public const String SDC_PurchasePricePrecision = "PurchasePricePrecision";
        public const String SDC_StockPricePrecision = "StockPricePrecision";
        public const String SDC_StockValuePrecision = "StockValuePrecision";
        public const String SDC_StockWeightPrecision = "StockWeightPrecision";
        public const String SDC_StockVolumnPrecision = "StockVolumnPrecision";

        /// <summary>
        /// Fallback that GetDateFormat uses when no date format is stored.
        /// </summary>
        public const String SDV_DEFAULT_DATE_FORMAT = "dd/MM/yyyy";

        public const String SDC_ShowDashboardView = "ShowDashboardView";
        public const String SDC_PromptDocumentCodeModificationReminder = "PromptDocumentCodeModificationReminder";
        public const String SDC_PreferredSellingPrice = "PreferredSellingPrice";
        public const String SDC_GetHighestSellingPriceFrom = "GetHighestSellingPriceFrom";
        public const String SDC_GetLowestSellingPriceFrom = "GetLowestSellingPriceFrom";
        public const String SDC_UseMergeDebtorPricingRules = "UseMergeDebtorPricingRules";
        public const String SDC_UseMultiUOMToFollowBaseUOMPricingRule = "UseMultiUOMToFollowBaseUOMPricingRule";

        public const String SDC_SecretCode = "SecretCode";
        public const String SDC_CountryCode = "CountryCode";

        public const String SDC_UseMPERS = "UseMPERS";

        public const String SDC_EnableInvoiceTaxType = "EnableInvoiceTaxType";

        public const string SDC_UsePackingUOMInSales = "UsePackingUOMInSales";
        public const string SDC_UsePackingUOMInPurchase = "UsePackingUOMInPurchase";
        public const string SDC_UsePackingUOMInStock = "UsePackingUOMInStock";

        public const String SDC_PackingPrecisionInSales = "PackingDecimalPointInSales";
        public const String SDC_PackingPrecisionInPurchase = "PackingDecimalPointInPurchase";
        public const String SDC_PackingPrecisionInStock = "PackingDecimalPointInStock";

        public const String SDC_PackingQtyPrecisionInSales = "PackingQtyDecimalPointInSales";
        public const String SDC_PackingQtyPrecisionInPurchase = "PackingQtyDecimalPointInPurchase";
        public const String SDC_PackingQtyPrecisionInStock = "PackingQtyDecimalPointInStock";

        public const string SDC_AutoRecalculatePackingSales = "AutoRecalculatePackingSales";
        public const string SDC_AutoRecalculatePackingPurchase = "AutoRecalculatePackingPurchase";
        public const string SDC_AutoRecalculatePackingStock = "AutoRecalculatePackingStock";

        public const String SDC_ShowStockSubcodes = "ShowStockSubcodes";

        public const String SDC_AllowedMultipleRowTransfers = "AllowedMultipleRowTransfers";

        public const String SDC_CountryTax = "CountryTax";

        public const String SDC_UPGRADE_SERVER_DOMAIN = "UPGRADE_SERVER_DOMAIN";
        public const String SDC_UPGRADE_SERVER_USERNAME = "UPGRADE_SERVER_USERNAME";
        public const String SDC_UPGRADE_SERVER_PASSWORD = "UPGRADE_SERVER_PASSWORD";
        public const String SDC_SendReportViaWhatsAppType = "SendReportViaWhatsAppType";

        public SystemData(Session session) : base(session) { }
        [Key]
        [Size(500)]
        public string SystemDataCode {
            get { return GetPropertyValue<string>(nameof(SystemDataCode)); }
            set { SetPropertyValue<string>(nameof(SystemDataCode), value); }
        }
        [Size(600)]
        public string SystemDataValue {
            get { return GetPropertyValue<string>(nameof(SystemDataValue)); }
            set { SetPropertyValue<string>(nameof(SystemDataValue), value); }
        }

        /// <summary>
        /// Audit entries for every option show this same fixed text rather than the option code.
        /// </summary>
        string IAuditObjectDisplayText.GetDisplayText() {
            return "System Options";
        }

        /// <summary>
        /// Converts the value to text, strings as they are and anything else with ToString, and
        /// stores it. A null value only writes a debug line and changes neither the row nor the
        /// cache. With createNew false a missing row is not created, yet the cache still receives
        /// the text.
        /// </summary>
        public static void SetSystemData(Session session, string systemDataCode, object value, bool createNew = true) {

            String text = null;
            if (value == null) {
                System.Diagnostics.Debug.WriteLine("SetSystemData: value = null");
            } else {
                text = value is String ? (String)value : value.ToString();
            }

            if (text != null) {
                // Get from database
                var systemData = session.QueryInTransaction<SystemData>().FirstOrDefault(o => o.SystemDataCode == systemDataCode);

                if (systemData == null && createNew) {
                    systemData = new SystemData(session) { SystemDataCode = systemDataCode };
                }

                if (systemData != null) systemData.SystemDataValue = text;

                // The cache is written before any commit, so later GetSystemData calls see the new
                // text even if the session's changes are never saved.
                var options = GlobalData.Instance?.SystemOptions;
                if (options != null) options[systemDataCode] = text;
            }
        }

        /// <summary>
        /// Reads an option from the cache when present, else from the database, then converts it.
        /// Blank or whitespace text, a missing row, a null session with no cached entry, or a
        /// failed query all give defaultValue. Enums are parsed by name or number with Enum.Parse;
        /// other types go through Convert.ChangeType with the current culture, so text that does
        /// not fit T, such as abc for int, throws. Example: stored 3 read as int gives 3; an empty
        /// value read with default 12 gives 12.
        /// </summary>
        public static T GetSystemData<T>(Session session, string systemDataCode, T defaultValue = default(T)) {

            String text = null;
            var options = GlobalData.Instance?.SystemOptions;
            if (options != null && options.Contains(systemDataCode))
                text = options[systemDataCode]; // Get from cache
            else if (session != null) {
                // Get from database
                try {
                    text = session.Query<SystemData>().Where(o => o.SystemDataCode == systemDataCode)
                        .Select(o => o.SystemDataValue).FirstOrDefault();
                    // The database result, null included, is written to the cache under this code.
                    if(options != null) options[systemDataCode] = text; // Save in cache
                } catch { }
            }

            T tmp;

            if (!String.IsNullOrWhiteSpace(text)) {
                if (typeof(T).IsEnum) {
                    tmp = (T)Enum.Parse(typeof(T), text);
                } else {
                    tmp = (T)Convert.ChangeType(text, typeof(T));
                }
            } else {
                tmp = defaultValue;
            }

            return tmp;
        }

        /// <summary>
        /// Zero stands for "unset" here, so year 0 becomes 2000 and month 0 becomes 1, as in the
        /// static overload below.
        /// </summary>
        public DateTime GetCutoffDate() {
            var year = GetSystemData<int>(this.Session, SystemData.SDC_AccountStartYear, 0);
            var month = GetSystemData<int>(Session, SystemData.SDC_AccountStartMonth, 0);

            if (year == 0) year = 2000;
            if (month == 0) month = 1;

            // A stored month outside 1 to 12, or a year outside the DateTime range, makes this
            // constructor throw ArgumentOutOfRangeException. Example: year 2019 with no month
            // stored gives 1 Jan 2019.
            return new DateTime(year, month, 1);
        }

        /// <summary>
        /// A null, empty or whitespace-only stored format falls back to dd/MM/yyyy.
        /// </summary>
        public string GetDateFormat() {
            var format = GetSystemData<string>(this.Session, SDC_DateFormat);
            if (String.IsNullOrWhiteSpace(format))
                format = SDV_DEFAULT_DATE_FORMAT;
            return format;
        }

        /// <summary>
        /// The defaults cover a missing or blank option, and the zero checks also catch a stored 0,
        /// so both cases end at 2000 and January.
        /// </summary>
        public static DateTime GetCutoffDate(Session session) {
            var year = GetSystemData<int>(session, SystemData.SDC_AccountStartYear, 2000);
            var month = GetSystemData<int>(session, SystemData.SDC_AccountStartMonth, 1);

            if (year == 0) year = 2000;
            if (month == 0) month = 1;

            return new DateTime(year, month, 1);
        }

        /// <summary>
        /// Opens a fresh Session on XPO's default data layer for the lookup and disposes it
        /// afterwards.
        /// </summary>
        public static DateTime[] GetFinancialPeriod(DateTime asOfDate) {
            using (var session = new Session()) {
                return GetFinancialPeriod(session, asOfDate);
            }
        }

        /// <summary>
        /// Returns a two-element array, [0] the period start and [1] its end. The first period
        /// starts at the fiscal start month and runs FirstFinancialPeriodLength months; later
        /// periods are 12 months each. Example with all defaults and 15 Mar 2013: the first period
        /// is 1 Jan to 31 Dec 2011, the loop steps through 2012 to 1 Jan to 31 Dec 2013, and the
        /// end is cut to 15 Mar 2013. A date inside the first period returns that whole period,
        /// neither cut at the date nor moved to the account start.
        /// </summary>
        public static DateTime[] GetFinancialPeriod(Session session, DateTime asOfDate) {
            int startYear = GetSystemData<int>(session, SystemData.SDC_AccountStartYear, 2011);
            int startMonth = GetSystemData<int>(session, SystemData.SDC_AccountStartMonth, 1);
            DateTime accountStartDate = new DateTime(startYear, startMonth, 1);

            // Drops the time of day; otherwise a date on a period's last day with a time after
            // midnight compares greater than the period end and lands in the next period.
            asOfDate = new DateTime(asOfDate.Year, asOfDate.Month, asOfDate.Day);

            if (asOfDate < accountStartDate)
                throw new Exception("No financial period is available before financial start date!");

            DateTime[] period = new DateTime[2];

            int fiscalStartYear = GetSystemData<int>(session, SystemData.SDC_FiscalStartYear, 2011);
            int fiscalStartMonth = GetSystemData<int>(session, SystemData.SDC_FiscalStartMonth, 1);
            int firstFinancialPeriodLength = GetSystemData<int>(session, SDC_FirstFinancialPeriodLength, 12);

            DateTime fromDate = new DateTime(fiscalStartYear, fiscalStartMonth, 1);
            DateTime endDate = fromDate.AddMonths(firstFinancialPeriodLength).AddDays(-1);

            DateTime periodFrom = fromDate;
            DateTime periodTo = endDate;

            // Each step starts a period the day after the previous one ended and adds 12 months to
            // the end. The period found is cut at asOfDate, and its start is raised to the account
            // start date if it began earlier.
            if (asOfDate > periodTo) {
                while (asOfDate > periodTo) {
                    periodFrom = periodTo.AddDays(1);
                    periodTo = periodTo.AddMonths(12);
                }

                if (asOfDate < periodTo)
                    periodTo = asOfDate;

                if (periodFrom < accountStartDate)
                    periodFrom = accountStartDate;
            }

            period[0] = periodFrom;
            period[1] = periodTo;

            return period;
        }

        /// <summary>
        /// Returns four rows of [start, end] for the fiscal year that begins in the fiscal start
        /// month of the given year. Example with fiscal start April and year 2023: 1 Apr to 30 Jun,
        /// 1 Jul to 30 Sep, 1 Oct to 31 Dec 2023, and 1 Jan to 31 Mar 2024.
        /// </summary>
        public static DateTime[,] GetQuarterlyPeriod(Session session, int year) {
            var fiscalStartMonth = GetSystemData<int>(session, SDC_FiscalStartMonth, 1);
            var fromDate = new DateTime(year, fiscalStartMonth, 1);
            var periodFrom = fromDate;
            var periods = new DateTime[4, 2]; //Quarterly 4 cycles x 2 params
            for (int i = 0; i < 4; i++) {
                periods[i, 0] = periodFrom;
                periodFrom = periodFrom.AddMonths(3);
            }

            //set end date of the period
            for (var i = 0; i < 4; i++) {
                // For the last quarter periods[i + 1, 0] is out of range and throws; the catch
                // then ends it the day before periodFrom, which after the first loop is the start
                // of the next fiscal year.
                try {
                    periods[i, 1] = periods[i + 1, 0].AddDays(-1);
                } catch {
                    periods[i, 1] = periodFrom.AddDays(-1);
                }
            }

            return periods;
        }

        /// <summary>
        /// A date before the fiscal start month falls in the quarters of the fiscal year that began
        /// the calendar year before. The time part of the date is ignored.
        /// </summary>
        public static void SetPeriodQuarterly(Session session, DateTime date, out DateTime periodFrom, out DateTime periodTo) {
            // Example with fiscal start April: 15 Feb 2024 has month 2, below 4, so the 2023
            // fiscal year is built and its fourth quarter, 1 Jan to 31 Mar 2024, is returned.
            var cycleDate = SystemData.GetQuarterlyPeriod(session, date.Month < GetSystemData<int>(session, SDC_FiscalStartMonth, 1) ? date.Year - 1 : date.Year);     //Quarterly 4 cycles x 2 params
            for (int i = 0; i < 4; i++) {
                if (date >= cycleDate[i, 0] && date.Date <= cycleDate[i, 1]) {
                    periodFrom = cycleDate[i, 0];
                    periodTo = cycleDate[i, 1];
                    return;
                }
            }

            // 防止日期沒有被涵蓋（直接抓日期）
            periodFrom = periodTo = date;
        }

        /// <summary>
        /// Splits the calendar year, not the fiscal year, into twelve months; the fiscal start
        /// option is not read here. December's end comes from the catch below as the day before 1
        /// Jan of the next year.
        /// </summary>
        public static DateTime[,] GetMonthlyPeriod(Session session, int year) {
            var fromDate = new DateTime(year, 1, 1);
            var periodFrom = fromDate;
            var periods = new DateTime[12, 2]; //Monthly 12 cycles x 2 params
            for (int i = 0; i < 12; i++) {
                periods[i, 0] = periodFrom;
                periodFrom = periodFrom.AddMonths(1);
            }

            //set end date of the period
            for (var i = 0; i < 12; i++) {
                try {
                    periods[i, 1] = periods[i + 1, 0].AddDays(-1);
                } catch {
                    periods[i, 1] = periodFrom.AddDays(-1);
                }
            }

            return periods;
        }

        /// <summary>
        /// Every date in the year falls in one of the twelve months; the time part of the date is
        /// ignored.
        /// </summary>
        public static void SetPeriodMonthly(Session session, DateTime date, out DateTime periodFrom, out DateTime periodTo) {
            // Example: 15 Feb 2024 10:30 gives 1 Feb 2024 to 29 Feb 2024; comparing date.Date with
            // the end keeps a time on a month's last day inside that month.
            var cycleDate = SystemData.GetMonthlyPeriod(session, date.Year);
            for (int i = 0; i < 12; i++) {
                if (date >= cycleDate[i, 0] && date.Date <= cycleDate[i, 1]) {
                    periodFrom = cycleDate[i, 0];
                    periodTo = cycleDate[i, 1];
                    return;
                }
            }

            // 防止日期沒有被涵蓋（直接抓日期）
            periodFrom = periodTo = date;
        }
    }


    /// <summary>
    /// Non-persistent component for an about screen: every item is shown bold and the previous and
    /// next object actions are hidden.
    /// </summary>
    [DomainComponent]
    [Appearance("AboutInfo", TargetItems = "*", FontStyle = FontStyle.Bold)]
    [Appearance("HideActions", AppearanceItemType = "Action", TargetItems = "PreviousObject,NextObject", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
    public class AboutInfos {

        /// <summary>
        /// Built from fixed text rather than read from the assembly; the literal is parsed by
        /// Version and formatted back, so a malformed literal throws here.
        /// </summary>
        public String Version {
            get {
                return String.Format("SYSAVEL Business Solution {0} © 2015", new Version("2021.1.0.6"));
            }
        }
    }
}
