// Stand-in for the vendor's report data sources (DevExpress.Persistent.Base.ReportsV2): whether the
// code runs inside a designer.
using System.ComponentModel;

namespace DevExpress.Persistent.Base.ReportsV2
{
    public abstract class DataSourceBase
    {
        public static bool IsDesignMode => LicenseManager.UsageMode == LicenseUsageMode.Designtime;
    }
}
