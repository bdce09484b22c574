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
            Item = item;
            RightName = rightName;
        }

        public NavBarItem Item { get; }

        public string RightName { get; }

        public BaseAction Action { get; set; }

        /// <summary>
        /// Shown only while the form is editing.
        /// </summary>
        public bool ShowOnEditOnly { get; set; }

        public void PerformClick()
        {
            Action?.DoExecute(this);
        }
    }
}
