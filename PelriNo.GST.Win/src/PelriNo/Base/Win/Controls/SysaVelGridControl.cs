using DevExpress.XtraGrid;

namespace PelriNo.Base.Win.Controls
{
    /// <summary>
    /// The program's grid control.
    /// </summary>
    public class SysaVelGridControl : GridControl
    {
    }
}
