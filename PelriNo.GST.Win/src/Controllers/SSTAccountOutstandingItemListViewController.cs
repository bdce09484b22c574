/*
 * Puts the SSTAccountOutstandingItem grid into check-box row selection bound to the Checked field,
 * with every other column read-only. Each time the data source changes, any selection is cleared
 * at once. It is cleared once more on the grid's next GotFocus, after which that handler removes
 * itself. The grid editor is kept in a field so the DataSourceChanged subscription made when the
 * controls are created can be removed when they are destroyed.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using PelriNo.GST.BO;

namespace PelriNo.GST.Win.Controllers
{
    public class SSTAccountOutstandingItemListViewController : ViewController<ListView>
    {
        /// <summary>
        /// This field is set when the controls are created and read later to remove the handlers
        /// from the same grid view.
        /// </summary>
        private GridListEditor listEditor;

        public SSTAccountOutstandingItemListViewController()
        {
            TargetObjectType = typeof(SSTAccountOutstandingItem);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // The direct cast throws if the list view does not use a GridListEditor.
            listEditor = (GridListEditor)View.Editor;
            listEditor.GridView.DataSourceChanged += GridView_DataSourceChanged;
            Setup(listEditor.GridView);
        }


        protected override void OnViewControlsDestroying()
        { 
            // Unsubscribe from previously subscribed events and release other references and resources.
            base.OnViewControlsDestroying();
            listEditor.GridView.DataSourceChanged -= GridView_DataSourceChanged;
        }


        public void Setup(GridView view)
        {
            view.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;
            view.OptionsSelection.ShowCheckBoxSelectorInGroupRow = DefaultBoolean.True;
            view.OptionsSelection.ShowCheckBoxSelectorInColumnHeader = DefaultBoolean.True;
            // Binding the selector to "Checked" ties each row's selection state to the object's
            // Checked property.
            view.OptionsSelection.CheckBoxSelectorField = "Checked";

            foreach (GridColumn column in view.Columns)
            {
                // Checked is the only column left editable, because it backs the selector check
                // boxes.
                if (column.FieldName != "Checked")
                    column.OptionsColumn.AllowEdit = false;
            }

        }

        private void GridView_DataSourceChanged(object sender, EventArgs e)
        {
            ClearSelection(sender);
            // The GotFocus handler removes itself after it runs, so it fires once per data-source
            // change.
            listEditor.GridView.GotFocus += GridView_GotFocus;
        }

        private void GridView_GotFocus(object sender, EventArgs e)
        {
            // Do not allow focused object to be changed in CheckBoxRowSelect selection mode.
            ClearSelection(sender);
            listEditor.GridView.GotFocus -= GridView_GotFocus;
        }

        /// <summary>
        /// The sender is cast to GridView, and ClearSelection is called only when at least one row
        /// is selected.
        /// </summary>
        private void ClearSelection(object sender)
        {
            GridView view = sender as GridView;
            if (view.SelectedRowsCount > 0)
            {
                view.ClearSelection();
            }
        }

    }
}
