using DevExpress.XtraNavBar;

namespace SYSAVEL.ERP.Sys.Utils.AccessRight
{
    /// <summary>
    /// A link of a form's navigation bar with the action it runs.
    /// </summary>
    public class SysavelNavBarItem
    {
        public SysavelNavBarItem(NavBarItem item, string rightName)
        {
            BarItem = item;
            RightName = rightName;
        }

        public NavBarItem BarItem { get; }

        public string RightName { get; }

        public BaseAction Action { get; set; }

        /// <summary>
        /// Shown only while the form is editing.
        /// </summary>
        public bool ShowOnEditOnly { get; set; }

        /// <summary>
        /// Runs the action, unless the item is disabled.
        /// </summary>
        public void PerformClick()
        {
            if (BarItem.Enabled)
                Action?.DoExecute(this);
        }
    }
}
