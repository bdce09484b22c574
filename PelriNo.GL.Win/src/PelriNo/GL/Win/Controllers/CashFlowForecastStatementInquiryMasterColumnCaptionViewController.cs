/*
 * Keeps the cash-flow forecast filter's Frequency and ColumnNumber in step, and relabels the
 * amount columns of the inquiry result grid each time an inquiry begins. OnActivated subscribes to
 * the filter's InquiryBegin event and to the object space's ObjectChanged event, and OnDeactivated
 * removes both. When Frequency changes, ObjectSpace_ObjectChanged locks or unlocks the
 * ColumnNumber editor. When an inquiry begins, the filter is validated and fills a 12-by-2 array
 * of period dates. UpdateColumnCaptions then finds the InquiryResult list view in the parent
 * detail view. From that array it writes a caption, position and tooltip for each shown Amount
 * column and hides the rest.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using PelriNo.Base.Win;
using PelriNo.Common;
using System;
using PelriNo.Enums;
using System.ComponentModel;
using System.Linq;
using PelriNo.GL.Filters;
using PelriNo.Report.Editors;
using PelriNo.GL.BO;
using PelriNo.GL.Helpers;
using DevExpress.ExpressApp.Win.Editors;
using PelriNo.Report.Interfaces;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Filtering;
using PelriNo.BO.GL;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.Trees;
using DevExpress.XtraTreeList;
using DevExpress.ExpressApp.Win.Controls;
using PelriNo.Base;
using DevExpress.ExpressApp.SystemModule;

namespace PelriNo.GL.Win.Controllers
{
    public class CashFlowForecastStatementInquiryMasterColumnCaptionViewController : ObjectViewController<DetailView, CashFlowForecastStatementFilter>
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            // The InquiryBegin subscription exists only when the current filter implements
            // INotifyReportInquiry; without it the captions are never refreshed.
            if (View.CurrentObject is INotifyReportInquiry)
                ((INotifyReportInquiry)View.CurrentObject).InquiryBegin += ColumCaptionController_InquiryBegin;

            // Makes ObjectChanged fire as soon as the user changes a control value, so the
            // ColumnNumber lock reacts while Frequency is being edited rather than later.
            View.RaiseObjectChangedOnControlValueChanged = true;
            ObjectSpace.ObjectChanged += new EventHandler<ObjectChangedEventArgs>(ObjectSpace_ObjectChanged);
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Only Frequency changes are handled; every other property change passes through
            // untouched.
            if(e.PropertyName == nameof(CashFlowForecastStatementFilter.Frequency))
            {
                PropertyEditor frequencyEditor = View.FindItem("Frequency") as PropertyEditor;
                if (frequencyEditor is null) return;
                PropertyEditor columnNumberEditor = View.FindItem("ColumnNumber") as PropertyEditor;
                if (columnNumberEditor is null) return;
                if((frequencyEditor != null) && (columnNumberEditor != null))
                {
                    // Reads the value shown in the Frequency control, because the event is raised
                    // from the control's change.
                    ForecastFrequency frequency = (ForecastFrequency)frequencyEditor.ControlValue;
                    if(frequency == ForecastFrequency.Single)
                    {
                        // A Single frequency has one column: ColumnNumber is forced to 1 and its
                        // editor is locked under the "AllowEdit" key.
                        columnNumberEditor.PropertyValue = 1;
                        columnNumberEditor.AllowEdit.SetItemValue("AllowEdit", false);
                    }
                    else
                    {
                        // Removing the same key undoes the lock set above; any other keys on
                        // AllowEdit still apply.
                        columnNumberEditor.AllowEdit.RemoveItem("AllowEdit");
                    }    
                }
            }    
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Both handlers added in OnActivated are removed here, so neither the filter nor the
            // object space keeps calling this controller after deactivation.
            if (View.CurrentObject is INotifyReportInquiry)
                ((INotifyReportInquiry)View.CurrentObject).InquiryBegin -= ColumCaptionController_InquiryBegin;
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
        }

        private void ColumCaptionController_InquiryBegin(object sender, EventArgs e)
        {
            CashFlowForecastStatementFilter filter = ViewCurrentObject;
            // Validation runs before any dates are computed or captions changed.
            filter.DoValidation();
            // One row per possible Amount column (row i-1 for AmountI); column 0 holds the period
            // start and column 1 the period end, as used by the captions and tooltips below.
            DateTime?[,] asOfDate = new DateTime?[12, 2];
            filter.GetForecastAsOfDate(asOfDate);
            UpdateColumnCaptions(asOfDate);
        }
 
        private void UpdateColumnCaptions(DateTime?[,] asOfDate)
        {
            // Nothing changes unless the filter view sits in a nested frame whose parent detail
            // view holds the InquiryResult item that shows the amounts.
            if (Frame is NestedFrame nestedFrame)
            {
                if (nestedFrame.ViewItem.View is DetailView detailView)
                {
                    if (detailView.FindItem("InquiryResult") is InquiryResultPropertyEditor editor)
                    {
                        // Creating the control makes the editor build its inner frame, which the
                        // next check needs.
                        if (editor.Control == null) editor.CreateControl();
                        if (editor.Frame != null)
                        {
                            DevExpress.ExpressApp.ListView lv = editor.Frame.View as DevExpress.ExpressApp.ListView;

                            ColumnsListEditor listEditor = lv.Editor as ColumnsListEditor;

                            GridListEditor gridListEditor = lv.Editor as GridListEditor;
                            GridView grid = gridListEditor?.GridView;

                            CashFlowForecastStatementFilter filter = ViewCurrentObject;
                            if (listEditor != null)
                            {
                                // Stores the control's current layout in the model first, so
                                // ApplyModel below starts from what the user sees plus the new
                                // captions and indices.
                                listEditor.SaveModel();
                                string strCaptionName = "";
                                // ColumnNumber must stay within 1..12 to match the
                                // Amount1..Amount12 columns and the 12 array rows. Example with
                                // ColumnNumber 3: Amount1 is "Current", Amount2 and Amount3 show
                                // the start dates from rows 1 and 2, and their indices are 4, 5
                                // and 6.
                                for (int i = 1; i <= filter.ColumnNumber; i++)
                                {
                                    if (i == 1)
                                        strCaptionName = "Current";
                                    else
                                    {
                                        // The start date is shown as a two-digit day, abbreviated
                                        // month and two-digit year.
                                        strCaptionName = asOfDate[i - 1, 0].Value.ToString("dd-MMM-yy");
                                    }
                                    listEditor.Model.Columns["Amount" + i.ToString()].Caption = strCaptionName;
                                    // The offset of 3 puts Amount1 at position 4 and keeps the
                                    // amount columns in order after it.
                                    listEditor.Model.Columns["Amount" + i.ToString()].Index = i + 3;

                                    // The tooltip goes into the model only when there is no
                                    // GridView; with a grid, it is set directly on the grid
                                    // columns further down.
                                    if (grid is null)
                                    {
                                        ((IModelToolTip)listEditor.Model.Columns["Amount" + i.ToString()]).ToolTip = string.Format("{0}-{1}", asOfDate[i - 1, 0].Value.ToString("d MMM yyyy"), asOfDate[i - 1, 1].Value.ToString("d MMM yyyy"));
                                    }
                                }
                                // Index -1 hides the columns past ColumnNumber; with ColumnNumber
                                // 3, Amount4 to Amount12 are hidden.
                                for (int i = filter.ColumnNumber + 1; i <= 12; i++)
                                {
                                    ((IModelNode)listEditor.Model.Columns["Amount" + i.ToString()]).Index = -1;
                                }
                                // The edited model is pushed to the control only when a control
                                // exists.
                                if (listEditor.Control != null)
                                    listEditor.ApplyModel();
                            }

                            // Each shown column's tooltip is the period start and end, both
                            // formatted as day, month name and four-digit year and joined by a
                            // dash. They are set after the model has been applied.
                            if (grid != null)
                            {
                                for (int i = 1; i <= filter.ColumnNumber; i++)
                                {
                                    grid.Columns["Amount" + i.ToString()].ToolTip = string.Format("{0}-{1}", asOfDate[i - 1, 0].Value.ToString("d MMM yyyy"), asOfDate[i - 1, 1].Value.ToString("d MMM yyyy"));
                                }

                            }
                        }
                    }
                }
            }
        }
    }
}
