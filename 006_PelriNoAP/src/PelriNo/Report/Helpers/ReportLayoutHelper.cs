// TEMPORARY: belongs to h-core (003 PelriNo.Report.Helpers; 005 uses it too)
using System.IO;
using DevExpress.XtraReports.UI;

namespace PelriNo.Report.Helpers
{
    /// <summary>
    /// Reads stored report layouts into reports.
    /// </summary>
    public static class ReportLayoutHelper
    {
        public static void LoadContent(XtraReport report, byte[] content)
        {
            using (MemoryStream stream = new MemoryStream(content))
                report.LoadLayout(stream);
        }
    }
}
