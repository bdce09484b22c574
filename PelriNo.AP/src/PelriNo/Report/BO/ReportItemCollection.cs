using System.Collections.Generic;

namespace PelriNo.Report.BO
{
    /// <summary>
    /// The entries of one report group, named after the group's id.
    /// </summary>
    public class ReportItemCollection : ReportGroup
    {
        public ReportItemCollection(string name)
        {
            Name = name;
        }

        public IList<SysaVelReportItem> Items { get; } = new List<SysaVelReportItem>();

        public void Add(SysaVelReportItem item)
        {
            Items.Add(item);
        }
    }
}
