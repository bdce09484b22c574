using System;

namespace PelriNo.Report.BO
{
    /// <summary>
    /// One entry of a report menu: the filter that prints the report (or a ReportItemGroup type
    /// for a submenu), and the band of the menu it shows in.
    /// </summary>
    public class SysaVelReportItem
    {
        public SysaVelReportItem(Type reportType, int band)
        {
            ReportType = reportType;
            Band = band;
        }

        public Type ReportType { get; private set; }

        public int Band { get; private set; }
    }
}
