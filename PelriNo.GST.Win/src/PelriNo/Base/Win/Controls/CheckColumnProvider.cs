using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace PelriNo.Base.Win.Controls
{
    /// <summary>
    /// Turns a boolean grid column into the editable check box column of a list whose other
    /// columns are read-only.
    /// </summary>
    public class CheckColumnProvider
    {
        public void SetCheckBoxColumn(GridView view, GridColumn column)
        {
            SetCheckBoxColumn(view, column, null);
        }

        public void SetCheckBoxColumn(GridView view, GridColumn column, string caption)
        {
            if (column == null)
                return;
            column.OptionsColumn.AllowEdit = true;
            column.VisibleIndex = 0;
            if (caption != null)
                column.Caption = caption;
        }
    }
}
