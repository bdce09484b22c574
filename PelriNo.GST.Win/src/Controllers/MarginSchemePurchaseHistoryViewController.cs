/*
 * Keeps the purchase-history list to a single row with Select set, following the focused row. A
 * focus change caused by the user unchecks every row and checks the focused one. When the data
 * source changes, or on the first focus change after the controls are created, the row already
 * marked Select is focused instead, so an earlier choice is restored. The two flags tell
 * load-driven focus changes from user-driven ones.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Views.Grid;
using PelriNo.GST.BO;

namespace PelriNo.GST.Win.Controllers
{
    public class MarginSchemePurchaseHistoryViewController : ViewController<ListView>
    {
        /// <summary>
        /// _DataChanged marks focus moves caused by loading data, and _FirstLoad marks the first
        /// focus change after controls are created.
        /// </summary>
        private bool _DataChanged = false;
        private bool _FirstLoad = false;
        public MarginSchemePurchaseHistoryViewController()
        {
            TargetViewId = "MarginSchemePurchaseHistory_PurchaseHistoryItem_ListView";
        }

        protected override void OnViewControlsCreated()
        {
            // Both flags start true, so the first focus change after the controls exist restores
            // the selection instead of overwriting it.
            _DataChanged = true;
            _FirstLoad = true;
            base.OnViewControlsCreated();
            // Subscribed after the base call so the grid editor already exists. A non-grid editor
            // would make this null.
            var gridEditor = View.Editor as GridListEditor;
            gridEditor.FocusedObjectChanged += editor_FocusedObjectChanged;
            gridEditor.DataSourceChanged += editor_DataSourceChanged;
        }

        private void editor_DataSourceChanged(object sender, EventArgs e)
        {
            // The flag is raised while SetFocusRow moves focus, so the FocusedObjectChanged it
            // raises skips RefreshSelection.
            _DataChanged = true;
            SetFocusRow();
            _DataChanged = false;
        }

        private void editor_FocusedObjectChanged(object sender, EventArgs e)
        {
            if (!_DataChanged) RefreshSelection();
            if(_FirstLoad) SetFocusRow();
            // Both flags are cleared after any handled change, so later focus changes count as
            // user choices.
            _FirstLoad= _DataChanged = false;
        }

        private void RefreshSelection()
        {
            UnCheckAll();
            CheckRow(View.CurrentObject as MarginSchemePurchaseHistoryItem);
        }

        /// <summary>
        /// All rows are scanned. If several have Select set, the last one ends up focused; if none
        /// do, focus is left unchanged.
        /// </summary>
        private void SetFocusRow()
        {
            var gridEditor = (View.Editor as GridListEditor);
            for (int i = 0; i < gridEditor.GridView.RowCount; i++)
            {
                MarginSchemePurchaseHistoryItem item = 
                    (MarginSchemePurchaseHistoryItem)gridEditor.GridView.GetRow(i);
                if (item.Select ) gridEditor.FocusedObject = item;
            }
        }
        private void CheckRow(MarginSchemePurchaseHistoryItem p)
        {
            if (p != null) p.Select = true;
        }
        /// <summary>
        /// Every row's Select flag is cleared before CheckRow marks the focused object, leaving
        /// exactly one row checked.
        /// </summary>
        private void UnCheckAll()
        {
            var gridEditor = (View.Editor as GridListEditor);
            for (int i = 0; i < gridEditor.GridView.RowCount; i++)
            {
                MarginSchemePurchaseHistoryItem item = 
                    (MarginSchemePurchaseHistoryItem)gridEditor.GridView.GetRow(i);
                item.Select = false;
            }
        }

    }
}
