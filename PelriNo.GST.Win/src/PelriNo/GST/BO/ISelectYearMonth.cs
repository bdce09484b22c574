using System;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// An object offering Month months from FromDate, one of them chosen in MonthSelection.
    /// </summary>
    public interface ISelectYearMonth
    {
        DateTime FromDate { get; }
        int Month { get; }
        YearMonth MonthSelection { get; }
    }
}
