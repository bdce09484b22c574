using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;

namespace PelriNo.Report.BO
{
    /// <summary>
    /// Hides a report menu's list while it holds no group.
    /// </summary>
    public class AppearanceReportListEmptyAttribute : AppearanceAttribute
    {
        public AppearanceReportListEmptyAttribute(string listName)
            : base(listName + "Empty", "[" + listName + "].Count() = 0")
        {
            TargetItems = listName;
            Visibility = ViewItemVisibility.Hide;
        }
    }
}
