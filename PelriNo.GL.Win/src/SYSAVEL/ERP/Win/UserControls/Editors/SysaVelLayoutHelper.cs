using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace SYSAVEL.ERP.Win.UserControls.Editors
{
    /// <summary>
    /// Settings applied to the editors of a form's layout.
    /// </summary>
    public static class SysaVelLayoutHelper
    {
        /// <summary>
        /// Shows and edits dates in the short date format of the current culture.
        /// </summary>
        public static void ApplyDateFormat(RepositoryItemDateEdit item)
        {
            string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            item.DisplayFormat.FormatType = FormatType.DateTime;
            item.DisplayFormat.FormatString = pattern;
            item.EditFormat.FormatType = FormatType.DateTime;
            item.EditFormat.FormatString = pattern;
        }

        /// <summary>
        /// Makes Enter move to the next editor in every editor of the layout that offers it.
        /// </summary>
        public static void EnterMoveNextControl(Control layout, bool value)
        {
            foreach (Control control in layout.Controls)
                control.GetType().GetProperty(nameof(EnterMoveNextControl))?.SetValue(control, value);
        }
    }
}
