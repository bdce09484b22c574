/*
 * Gives the accounting cutoff date and the current working date, taking both from GlobalData's
 * account date object when one is set. Otherwise the cutoff date is built from the start year and
 * month stored as system data, and the working date is today with the time dropped.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using System;
using System.Linq;

namespace PelriNo.BO
{
    public static class AppData
    {
        /// <summary>
        /// Calls GetWorkingDate on every read, so the value can change between reads.
        /// </summary>
        public static DateTime WorkingDate => GetWorkingDate();

        public static DateTime GetCutoffDate(Session session)
        {
            if (GlobalData.AccountDate is { } accDate) return accDate.GetCutoffDate();

            // Defaults give 1 January 2000 when neither setting is stored, and a stored zero
            // counts as unset. For example, stored "2023" and "7" give 1 July 2023.
            int Year = 2000;
            int Month = 1;

            // Each setting takes the first matching row, and a value that is not a whole number
            // makes Convert.ToInt32 throw.
            string strYear = session.Query<SystemData>().Where(o => o.SystemDataCode == "AccountStartYear").Select(o => o.SystemDataValue).FirstOrDefault();
            if (!String.IsNullOrEmpty(strYear)) Year = Convert.ToInt32(strYear);
            string strMonth = session.Query<SystemData>().Where(o => o.SystemDataCode == "AccountStartMonth").Select(o => o.SystemDataValue).FirstOrDefault();
            if (!String.IsNullOrEmpty(strMonth)) Month = Convert.ToInt32(strMonth);
            if (Year == 0) Year = 2000;
            if (Month == 0) Month = 1;

            return new DateTime(Year, Month, 1);
        }

        public static DateTime GetWorkingDate()
        {
            if (GlobalData.AccountDate is { } accDate) return accDate.CurrentWorkingDate;
            var now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day);
        }
    }
}
