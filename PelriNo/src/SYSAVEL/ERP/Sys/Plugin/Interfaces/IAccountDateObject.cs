using System;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// The working date of the session and the periods worked out from it.
    /// </summary>
    public interface IAccountDateObject
    {
        DateTime CurrentWorkingDate { get; set; }

        int CurrentWorkingYear { get; }

        DateTime FirstDayOfCurrentMonth(DateTime dateTime);

        DateTime EndDateOfCurrentMonth(DateTime dateTime);

        DateTime GetCutoffDate();
    }
}
