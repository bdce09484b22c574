/*
 * Attaches a cell-edit handler to the grid of a journal detail list view. The handler reads the
 * JournalDetail behind the edited row.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PelriNo.BO.GL;

namespace PelriNo.GL.Win.Controllers
{
    public class WinJournalDetailListViewController : ViewController<ListView>
    {
        public WinJournalDetailListViewController()
        {
            // Limits the controller to views of JournalDetail, which the cast in the handler
            // depends on.
            TargetObjectType = typeof(JournalDetail);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // The grid view only exists once controls are created, hence this override; the cast
            // assumes the editor is a GridListEditor.
            var listEditor = (GridListEditor)View.Editor;

            // Access and customize the target View control.
            GridView view = listEditor.GridView;
            view.CellValueChanged += new CellValueChangedEventHandler(view_CellValueChanged);
        }

        void view_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            GridView view = (GridView)sender;
            var detail = (JournalDetail)view.GetRow(e.RowHandle);
        }
    }
}
