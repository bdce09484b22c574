/*
 * Specializes the cash flow forecast advisor controller for Windows Forms. It asks whether to save
 * before an inquiry, relabels and orders the monthly Amount columns of the nested "InquiryData"
 * list, and scrolls that list into view. UpdateInquiryColumnCaption goes through the list property
 * editor's frame to the child list view and edits its column model. When a GridView exists it also
 * edits the grid's own columns, then passes control to the detail list controller in the same
 * frame. Row k-1 of asOfDate holds the start and end dates shown for column Amountk.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.XtraLayout;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;
using DevExpress.ExpressApp.Win.Editors;
using SYSAVEL.ERP.Win;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.Xpo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using System.Windows.Forms; 
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Grid;

namespace PelriNo.GL.Win.Controllers
{
    public class CashFlowForecastAdvisorInquiryMasterColumnCaptionViewController : PelriNo.GL.Controllers.CashFlowForecastAdvisorController
    {
        protected override void PromptWarningObjectModified()
        {
            // Choosing Yes commits the whole object space; choosing No returns without committing,
            // so the edits stay pending.
            if (SysaVelMessageBox.Show("Do you want to save your changes before inquiring?", "Save", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                ObjectSpace.CommitChanges();
            }
        }
        protected override void UpdateInquiryColumnCaption(DateTime?[,] asOfDate)
        {
            DetailView view = this.View;
            if (view != null)
            {
                var li = view.FindItem("InquiryData") as ListPropertyEditor;
                if (li == null)
                    return;
                // The control is created on demand. If Frame is still null afterwards, nothing is
                // updated.
                if (li.Control == null)
                    li.CreateControl();
                if (li.Frame != null)
                {
                    DevExpress.ExpressApp.ListView childListView = li.Frame.View as DevExpress.ExpressApp.ListView;
                    // dle carries the model changes for any columns-based editor. gle is non-null
                    // only for a grid editor, and whether it yields a GridView decides if tooltips
                    // go into the model or straight onto the grid columns.
                    ColumnsListEditor dle = childListView.Editor as ColumnsListEditor;
                    GridListEditor gle = childListView.Editor as GridListEditor;
                    GridView gridView = gle != null ? gle.GridView : null;

                    CashFlowForecastAdvisor obj = this.ViewCurrentObject;
                    if (dle != null)
                    {
                        // Saves the editor's current state to the model before the model is
                        // edited, so the later ApplyModel starts from that state.
                        dle.SaveModel();
                        // Amount1 to AmountN are shown, with N = obj.ColumnNumber. Every asOfDate
                        // entry read must hold a value, since .Value on a null entry throws
                        // InvalidOperationException.
                        for (int column = 1; column <= obj.ColumnNumber; column++)
                        {
                            string caption;

                            // Column 1 is labelled "Current". Column k > 1 takes the start date in
                            // row k-1 as its caption, in "dd-MMM-yy" form.
                            if (column == 1)
                                caption = "Current";
                            else
                            {
                                caption = asOfDate[column - 1, 0].Value.ToString("dd-MMM-yy");
                            }
                            dle.Model.Columns["Amount" + column].Caption = caption;

                            // Places Amountk at index k+3, after the leading columns; Amount1
                            // lands at 4 and Amount3 at 6.
                            dle.Model.Columns["Amount" + column].Index = column + 3;
                            // Without a grid view the "start-end" tooltip is stored in the model.
                            // With one, it is set on the grid columns after this loop instead.
                            if (gridView == null)
                            {
                                dle.Model.Columns["Amount" + column].ToolTip =
                                    String.Format("{0}-{1}", asOfDate[column - 1, 0].Value.ToString("d MMM yyyy"), asOfDate[column - 1, 1].Value.ToString("d MMM yyyy"));
                            }
                        }
                        // Hides the remaining columns up to Amount12 with index -1. With
                        // ColumnNumber 3, Amount4 to Amount12 are hidden, so all twelve must exist
                        // in the model.
                        for (int column = obj.ColumnNumber + 1; column <= 12; column++)
                        {
                            dle.Model.Columns["Amount" + column].Index = -1;
                        }
                        // ApplyModel runs only once a control exists; otherwise the changes stay
                        // in the model.
                        if (dle.Control != null)
                            dle.ApplyModel();
                    }

                    if (gridView != null)
                    {
                        for (int column = 1; column <= obj.ColumnNumber; column++)
                        {
                            gridView.Columns["Amount" + column].ToolTip =
                                String.Format("{0}-{1}", asOfDate[column - 1, 0].Value.ToString("d MMM yyyy"), asOfDate[column - 1, 1].Value.ToString("d MMM yyyy"));
                        }
                    }

                    // The detail list controller in the nested frame relabels its own columns
                    // after these captions are set.
                    WinCashFlowForecastInquiryMasterDataListViewController ledgerDataController = li.Frame.GetController<WinCashFlowForecastInquiryMasterDataListViewController>();
                    if (ledgerDataController != null)
                        ledgerDataController.UpdateForecastDetailColumnCaption();
                }
            }
        }
        protected override void FocusInquiryControl()
        {
            // FindItem must find "InquiryData" here; the layout is then searched for the item that
            // hosts it.
            ViewItem viewItem = this.View.FindItem("InquiryData");
            DevExpress.ExpressApp.CompositeView view = viewItem.View;
            if (view == null)
                return;
            var lm = (WinLayoutManager)view.LayoutManager;
            var container = lm.Container;
            // Only LayoutControlItem entries can host a view item, so other layout elements are
            // skipped.
            foreach (BaseLayoutItem item in container.Items)
            {
                if (!(item is LayoutControlItem))
                    continue;
                if (viewItem == lm.FindViewItem(item as LayoutControlItem))
                {
                    // Off the UI thread, the scroll into view is marshalled through Invoke. The
                    // loop stops at the first match.
                    if (container.InvokeRequired)
                        container.Invoke(new MethodInvoker(() => { ((LayoutControl)container).FocusHelper.PlaceItemIntoView(item); }));
                    else
                        ((LayoutControl)container).FocusHelper.PlaceItemIntoView(item);
                    break;
                }
            }
        }
    }
}
