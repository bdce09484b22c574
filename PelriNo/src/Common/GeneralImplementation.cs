/*
 * Supplies concrete audit and accounting-date objects for the plugin interfaces. AuditHeader
 * records an action on a document and stamps it with the current security user and a machine name
 * shared by every instance. It collects AuditDetail rows holding field-level old and new values.
 * AccountDateObject keeps a working date and derives month, quarter and year boundaries from it by
 * plain date arithmetic. Its financial-period and cutoff lookups open a short-lived object space
 * from the XafApplication passed to the constructor and query the database through that space's
 * XPO session.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Sys.Common;

namespace PelriNo.Common
{
    public class AuditHeader : IAuditHeader
    {
        /// <summary>
        /// Static, so one value is shared by all AuditHeader instances, and setting ComputerName on
        /// any header changes it for every other header too.
        /// </summary>
        private static string _computerName = string.Empty;
        public string ComputerName {
            get => _computerName;
            set => _computerName = value;
        }

        /// <summary>
        /// Runs once, before the type is first used, and seeds the shared name from the local
        /// machine name.
        /// </summary>
        static AuditHeader()
        {
            _computerName = System.Environment.MachineName;
        }
        private List<IAuditDetail> _details = new List<IAuditDetail>();

        public AuditHeader(string eventAction, string docType, string docCode)
        {
            EventAction = eventAction;
            DocType = docType;
            DocCode = docCode;
            // UserCode is captured when the header is built, so a later change of the current user
            // does not alter it.
            UserCode = SecuritySystem.CurrentUserName;
        }

        /// <summary>
        /// Exposes the live list, so callers add details to it directly.
        /// </summary>
        public List<IAuditDetail> AuditDetails => _details;

        public string EventAction { get; set; }
        public string DocCode { get; set; }
        public string DocType { get; set; }
        public string Remarks { get; set; }
        public string UserCode { get; set; }
    }

    public class AuditDetail : IAuditDetail
    {
        public AuditDetail(string tableName, string fieldName, object oldValue = null, object newValue = null)
        {
            TableName = tableName;
            FieldName = fieldName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string TableName { get; set; }
        public string FieldName { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }
        public string RowState { get; set; }
    }

    public class AccountDateObject : IAccountDateObject
    {
        private readonly XafApplication _application = null;

        public AccountDateObject(XafApplication application)
        {
            _application = application;
        }

        /// <summary>
        /// Starts as DateTime.Now including the time of day; only values assigned through the
        /// setter are cut to midnight.
        /// </summary>
        private System.DateTime _currentWorkingDate = DateTime.Now;
        public System.DateTime CurrentWorkingDate
        {
            get => _currentWorkingDate;
            set => _currentWorkingDate = new DateTime(value.Year, value.Month, value.Day);
        }

        /// <summary>
        /// First day of the working month in the working year, e.g. a working date in mid-May gives
        /// the 1st of May.
        /// </summary>
        public DateTime StartDateRange => new DateTime(this.CurrentWorkingYear, _currentWorkingDate.Month, 1);

        public DateTime FirstDayOfCurrentMonth(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        /// <summary>
        /// Moves to the 1st, adds a month, then steps back a day, so a mid-February date in a leap
        /// year yields the 29th, and a December date rolls into January of the next year before
        /// stepping back to the 31st.
        /// </summary>
        public DateTime EndDateOfCurrentMonth(DateTime dateTime)
        {
            var newDate = new DateTime(dateTime.Year, dateTime.Month, 1);
            newDate = newDate.AddMonths(1);

            return newDate.AddDays(-1);
        }

        public DateTime FirstDayOfLastMonth(DateTime dateTime)
        {
            // Going to the 1st before subtracting a month avoids invalid day numbers; a January
            // input yields the 1st of December of the previous year.
            return new DateTime(dateTime.Year, dateTime.Month, 1).AddMonths(-1);
        }

        public DateTime EndDayOfLastMonth(DateTime dateTime)
        {
            // The day before the 1st of the given month, so AddDays takes care of month lengths
            // and year changes.
            return new DateTime(dateTime.Year, dateTime.Month, 1).AddDays(-1);
        }

        public System.DateTime FirstDayOfCurrentWorkingYear => new DateTime(_currentWorkingDate.Year, 1, 1);

        public int CurrentWorkingMonth => (_currentWorkingDate.Month);

        public int CurrentWorkingYear => (_currentWorkingDate.Year);

        public System.DateTime[] FirstQuarter => this.GetQuarterDates(1);

        public System.DateTime[] SecondQuarter => this.GetQuarterDates(2);

        public System.DateTime[] ThirdQuarter => this.GetQuarterDates(3);

        public System.DateTime[] FourthQuarter => this.GetQuarterDates(4);

        /// <summary>
        /// Returns a two-element array holding the quarter's start and end in the working year; a
        /// qtr value outside 1 to 4 gives an empty array.
        /// </summary>
        public DateTime[] GetQuarterDates(int qtr)
        {
            List<DateTime> list = new List<DateTime>();
            switch (qtr)
            {
                case 1:
                    list.Add(new DateTime(_currentWorkingDate.Year, 1, 1));
                    list.Add(new DateTime(_currentWorkingDate.Year, 3, System.DateTime.DaysInMonth(this.CurrentWorkingYear, 3)));
                    break;

                case 2:
                    list.Add(new DateTime(_currentWorkingDate.Year, 4, 1));
                    list.Add(new DateTime(_currentWorkingDate.Year, 6, System.DateTime.DaysInMonth(this.CurrentWorkingYear, 6)));
                    break;

                case 3:
                    list.Add(new DateTime(_currentWorkingDate.Year, 7, 1));
                    list.Add(new DateTime(_currentWorkingDate.Year, 9, System.DateTime.DaysInMonth(this.CurrentWorkingYear, 9)));
                    break;

                case 4:
                    list.Add(new DateTime(_currentWorkingDate.Year, 10, 1));
                    list.Add(new DateTime(_currentWorkingDate.Year, 12, System.DateTime.DaysInMonth(this.CurrentWorkingYear, 12)));
                    break;
            }
            return list.ToArray();
        }

        public DateTime GetFinancialPeriodFirstDate()
        {
            // The object space is disposed at the end of each call, so no session is kept between
            // lookups.
            using (IObjectSpace os = _application.CreateObjectSpace(typeof(BO.Maint.SystemData)))
            {
                DevExpress.Xpo.Session session = (os as XPObjectSpace).Session;
                // The database function receives the working date, and its scalar result is parsed
                // back through its string form, so the parse follows the current culture's date
                // format.
                object _result = session.ExecuteScalar("Select dbo.[FN_GetCurentFinancialPeriodFirstDate](@date)", new string[] { "@date" }, new object[] { this._currentWorkingDate });

                return DateTime.Parse(_result.ToString());
            }
        }

        public DateTime GetCutoffDate()
        {
            using (IObjectSpace os = _application.CreateObjectSpace(typeof(BO.Maint.SystemData)))
            {
                DevExpress.Xpo.Session session = (os as XPObjectSpace).Session;
                return BO.Maint.SystemData.GetCutoffDate(session);
            }
                
        }
    }
}
