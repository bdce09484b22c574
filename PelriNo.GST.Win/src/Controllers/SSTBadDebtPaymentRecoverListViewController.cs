/*
 * Makes the SSTBadDebtPaymentRecover grid use check-box row selection bound to the Checked field
 * and locks all other columns. A data-source change clears any selection immediately. A one-shot
 * GotFocus handler then clears it again on the next focus and unsubscribes itself. The grid editor
 * reference is kept in a field so the DataSourceChanged handler added when controls are created
 * can be detached when they are destroyed.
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
    public class SSTBadDebtPaymentRecoverListViewController : ViewController<ListView>
    {
        /// <summary>
        /// The editor reference is set when the controls are created and reused to detach handlers
        /// from the same grid view.
        /// </summary>
        private GridListEditor listEditor;

        public SSTBadDebtPaymentRecoverListViewController()
        {
            TargetObjectType = typeof(SSTBadDebtPaymentRecover);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // A list view whose editor is not a GridListEditor makes this cast throw.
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
            // Row selection is stored in each object's Checked property through this binding.
            view.OptionsSelection.CheckBoxSelectorField = "Checked";

            foreach (GridColumn column in view.Columns)
            {
                // All columns except Checked become read-only, leaving only the selector field
                // editable.
                if (column.FieldName != "Checked")
                    column.OptionsColumn.AllowEdit = false;
            }

        }

        private void GridView_DataSourceChanged(object sender, EventArgs e)
        {
            ClearSelection(sender);
            // Each data-source change re-arms the GotFocus handler, which detaches itself after
            // running once.
            listEditor.GridView.GotFocus += GridView_GotFocus;
        }

        private void GridView_GotFocus(object sender, EventArgs e)
        {
            // Do not allow focused object to be changed in CheckBoxRowSelect selection mode.
            ClearSelection(sender);
            listEditor.GridView.GotFocus -= GridView_GotFocus;
        }

        /// <summary>
        /// Nothing is cleared when no rows are selected; otherwise the grid's whole selection is
        /// reset.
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
