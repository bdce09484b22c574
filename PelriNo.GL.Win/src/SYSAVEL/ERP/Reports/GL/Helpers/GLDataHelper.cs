using System;
using DevExpress.Xpo;
using PelriNo.BO.Maint;

namespace SYSAVEL.ERP.Reports.GL.Helpers
{
    /// <summary>
    /// Dates of the financial periods.
    /// </summary>
    public static class GLDataHelper
    {
        /// <summary>
        /// The first day of the financial period the date falls in.
        /// </summary>
        public static DateTime GetCurrentPeriodFirstDate(DateTime date)
        {
            using (var session = new Session())
                return SystemData.GetFinancialPeriod(session, date)[0];
        }
    }
}
