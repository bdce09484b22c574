/*
 * For GSTAccount grids, replaces the text of empty GLAccount cells with a localized hint. When the
 * account has Create set, the "create" hint is formatted with its AccountCode; otherwise the
 * "select" hint is shown. The grid hookup runs immediately if the grid view already exists, or
 * otherwise after the editor's ControlsCreated event.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PelriNo.GST.BO;

namespace PelriNo.GST.Win.Controllers
{
    public class GSTAccountListViewController : ViewController<ListView>
    {
        public GSTAccountListViewController()
        {
            TargetObjectType = typeof(GSTAccount);
        }

        protected override void OnViewControlsCreated()
        {
            // Non-grid editors make the cast yield null, and the view is then left unchanged.
            var gridListEditor = View.Editor as GridListEditor;

            if (gridListEditor != null)
            {
                CustomizeEditor(gridListEditor);
            }

            base.OnViewControlsCreated();
        }
        private void CustomizeEditor(GridListEditor editor)
        {
            if (editor.GridView != null)
            {
                SetupGridView(editor.GridView);
            }
            else
            {
                // Subscribing here covers the case where the grid view is created after this
                // controller's hook runs.
                editor.ControlsCreated += (s, e) => { SetupGridView(editor.GridView); };
            }
        }
        private void SetupGridView(GridView gridView)
        {
            if (gridView == null) return;
            gridView.CustomColumnDisplayText += gridView_CustomColumnDisplayText;
        }

        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            var view = (GridView)sender;
            // Cells with a value keep their normal text; only null GLAccount cells get a hint.
            if (e.Value == null && e.Column.FieldName == "GLAccount")
            {
                // The data-source index is converted to a row handle before fetching the object
                // behind the cell.
                var item = view.GetRow(view.GetRowHandle(e.ListSourceRowIndex)) as GSTAccount;
                if (item != null)
                {
                    // A null Create counts as false and leads to the "select" hint. The "create"
                    // hint takes the account code as its format argument.
                    if (item.Create.HasValue && item.Create.Value)
                        e.DisplayText = string.Format(CaptionHelper.GetLocalizedText("Texts", "CreateGSTAccountNullText"),
                                                      item.AccountCode);
                    else
                        e.DisplayText = CaptionHelper.GetLocalizedText("Texts", "SelectGSTAccountNullText");
                }
            }
        }
    }
}
