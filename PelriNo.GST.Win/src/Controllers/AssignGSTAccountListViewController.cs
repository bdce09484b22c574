/*
 * Changes how empty GLAccount cells appear in an AssignGSTAccount grid and centres the "Create"
 * column header. Grid setup runs at once when the grid view exists, or else when the editor raises
 * ControlsCreated. For an empty GLAccount cell the display text is chosen in order. A localized
 * "create" prompt with the account code is used when the linked GSTAccount has Create set.
 * Otherwise the linked GSTAccount's own GL account code is used when it has one. Failing that, a
 * localized "select" prompt appears when the row is marked Assign, and otherwise the default text
 * stays.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PelriNo.GST.BO;
using PelriNo.BO;

namespace PelriNo.GST.Win.Controllers
{
    public class AssignGSTAccountListViewController : ViewController<ListView>
    {
        public AssignGSTAccountListViewController()
        {
            TargetObjectType = typeof(AssignGSTAccount);
        }

        protected override void OnViewControlsCreated()
        {
            // The "as" cast means list views with other editor types are left uncustomized.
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
                // Deferred until the editor creates its controls, because the grid view is still
                // null at this point.
                editor.ControlsCreated += (s, e) => { SetupGridView(editor.GridView); };
            }
        }
        private void SetupGridView(GridView gridView)
        {
            if (gridView == null) return;
            gridView.CustomColumnDisplayText += gridView_CustomColumnDisplayText;
            var column = gridView.Columns["Create"];
            // The column lookup returns null when the view has no "Create" column, which this
            // check tolerates.
            if (column!=null)
            {
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            }
        }

        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            var view = (GridView)sender;
            // Only null cell values are replaced, so rows that already hold a GL account value
            // render normally.
            if (e.Value == null && e.Column.FieldName == "GLAccount")
            {
                // ListSourceRowIndex is an index into the data source; GetRowHandle maps it to the
                // grid row that holds the object.
                var item = view.GetRow(view.GetRowHandle(e.ListSourceRowIndex)) as AssignGSTAccount;
                if (item != null)
                {
                    // Create is nullable, and null is treated the same as false.
                    if (item.GSTAccount.Create.HasValue && item.GSTAccount.Create.Value)
                    {
                        e.DisplayText = string.Format(CaptionHelper.GetLocalizedText("Texts", "CreateGSTAccountNullText"),
                                                      item.GSTAccount.AccountCode);
                    }
                    else if (item.GSTAccount.GLAccount != null)
                    {
                        e.DisplayText = item.GSTAccount.GLAccount.GLAccountCode;
                    }
                    else if (item.Assign)
                        e.DisplayText = CaptionHelper.GetLocalizedText("Texts", "SelectGSTAccountNullText");
                }
            }
        }

    }
}
