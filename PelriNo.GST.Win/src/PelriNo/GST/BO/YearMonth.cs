using System;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// A month of a year, shown as "yyyy MMM" (for example "2024 Mar"); none shows as empty.
    /// </summary>
    public struct YearMonth
    {
        public YearMonth(int year, int month)
        {
            Year = year;
            Month = month;
        }

        public int Year { get; }

        public int Month { get; }

        public override string ToString()
        {
            return Month == 0 ? string.Empty : string.Format("{0} {1:MMM}", Year, new DateTime(Year, Month, 1));
        }
    }
}
