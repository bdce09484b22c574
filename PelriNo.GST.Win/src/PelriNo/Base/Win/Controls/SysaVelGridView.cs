using DevExpress.XtraGrid.Views.Grid;

namespace PelriNo.Base.Win.Controls
{
    /// <summary>
    /// The program's grid view: a grid whose layout is kept under LayoutName, and whose column
    /// captions the user may be allowed to edit.
    /// </summary>
    public class SysaVelGridView : GridView
    {
        public string LayoutName { get; set; }

        public bool AllowEditColumnCaption { get; set; }
    }
}
