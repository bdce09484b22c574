/*
 * Keeps the taken amounts of outstanding items in a grid consistent with a check column and with a
 * balance shared per document. After the grid controls exist, every column except TakenAmt is made
 * read-only, a check-box column provider is attached to "Checked", and all cell edits go through
 * one CellValueChanged handler. Checking a row fills TakenAmt with the most it may take, and
 * unchecking sets it to zero. A typed amount is clamped to the range from zero to that maximum,
 * and Checked then follows the amount. The maximum is recomputed on every edit from all rows in
 * the grid's data source, so rows of the same document share one outstanding balance.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using PelriNo.Base.Win.Controllers;
using PelriNo.Base.Win.Controls;
using PelriNo.BO;
using DevExpress.ExpressApp;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.GST.Win.Controllers
{
    public class AccountOutstandingItemListViewController : ViewController<ListView>
    {
        public AccountOutstandingItemListViewController()
        {
            TargetObjectType = typeof(AccountOutstandingItem);
        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // Direct casts: a list view whose editor is not a GridListEditor throws here rather
            // than being skipped.
            GridListEditor listEditor = (GridListEditor)View.Editor;
            GridView view = listEditor.GridView;
            Setup(view);
            CheckColumnProvider provider = new CheckColumnProvider();
            provider.SetCheckBoxColumn(view, view.Columns["Checked"]);
        }
        public void Setup(GridView view)
        {
            foreach (GridColumn column in view.Columns)
            {
                // Checked is locked as well, so its value changes through the check-column
                // provider set up after this method.
                if (column.FieldName != "TakenAmt")
                    column.OptionsColumn.AllowEdit = false;
            }
            view.CellValueChanged += sysaVelGridView1_CellValueChanged;
        }
        void view_Click(object sender, EventArgs e)
        {
            var view = (GridView)sender;
            GridHitInfo info = view.CalcHitInfo(view.GridControl.PointToClient(Control.MousePosition));
            if (info.InRowCell && info.Column.FieldName == "Checked")
            {
                if (view.IsValidRowHandle(info.RowHandle))
                {
                    var check = (bool)view.GetRowCellValue(info.RowHandle, info.Column);
                    view.SetRowCellValue(info.RowHandle, info.Column, !check);
                }
            }
        }
        /// <summary>
        /// Edits to columns other than Checked and TakenAmt pass through unchanged.
        /// </summary>
        void sysaVelGridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var view = (GridView)sender;
            var item = (AccountOutstandingItem)view.GetRow(e.RowHandle);
            if (e.Column.FieldName == "Checked")
            {
                // Equals is used instead of a cast, so a null or non-boolean value falls into the
                // unchecking branch.
                if (Equals(e.Value, true))
                {
                    var maxAmt = GetMaxValidAmt(view, item);
                    item.TakenAmt = maxAmt;
                }
                else
                {
                    item.TakenAmt = 0;
                }
                // Checked is derived from the amount, so checking a row whose maximum is zero or
                // negative leaves it unchecked again.
                item.Checked = item.TakenAmt > 0;
                view.RefreshRow(e.RowHandle);
            }
            else if (e.Column.FieldName == "TakenAmt")
            {
                // A non-decimal or null value counts as 0 and clears the amount. A value already
                // within range is left as entered. With a maximum of 300, entering 500 stores 300
                // and entering -5 stores 0.
                var value = e.Value is decimal ? (decimal)e.Value : 0;
                var maxAmt = GetMaxValidAmt(view, item);
                if (value <= 0)
                    item.TakenAmt = 0;
                else if (maxAmt < value)
                    item.TakenAmt = maxAmt;
                item.Checked = item.TakenAmt > 0;
            }
        }
        /// <summary>
        /// The maximum is the document's Outstanding minus the TakenAmt of every other row with the
        /// same Doc.Id, capped by this row's ItemOutstanding. With Outstanding 1000, other rows
        /// taking 400 and ItemOutstanding 800, available is 600 and the result is 600. If the other
        /// rows take more than Outstanding, the result is negative.
        /// </summary>
        private static decimal GetMaxValidAmt(GridView view, AccountOutstandingItem item)
        {
            var outstanding = item.Outstanding;
            var source = (IEnumerable)view.DataSource;
            var debitTaken = source.OfType<AccountOutstandingItem>()
                                   .Where(o => o != item && o.Doc.Id == item.Doc.Id)
                                   .Sum(o => o.TakenAmt);
            var available = outstanding - debitTaken;
            var maxAmt = item.ItemOutstanding;
            return Math.Min(available, maxAmt);
        }
    }
}
