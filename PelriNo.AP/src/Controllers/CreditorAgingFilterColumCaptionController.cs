/*
 * Relabels the month columns of the creditor aging inquiry result before each inquiry runs. When
 * the filter raises InquiryBegin, the filter first recomputes its month captions. The controller
 * then reaches the enclosing detail view through the nested frame, finds the InquiryResult list
 * editor and copies each caption onto the matching value columns. Nothing happens outside a nested
 * frame, or when the result item or its list editor is missing.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Linq;
using System.Windows.Forms;
using PelriNo.Report.Editors;
using PelriNo.Report.Interfaces;
using System.ComponentModel;
using PelriNo.AP.Filters;
using DevExpress.ExpressApp.Templates;
using System.ComponentModel.DataAnnotations;
using PelriNo.Sys;
using PelriNo.Common;
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Utils;
using DevExpress.Data.Filtering;

namespace PelriNo.AP.Controllers
{
    public class CreditorAgingFilterColumCaptionController : ObjectViewController<DetailView, CreditorAgingFilter>
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            if (View.CurrentObject is INotifyReportInquiry)
                ((INotifyReportInquiry)View.CurrentObject).InquiryBegin += new EventHandler<EventArgs>(CreditorAgingFilterColumCaptionController_InquiryBegin);
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (View.CurrentObject is INotifyReportInquiry)
                ((INotifyReportInquiry)View.CurrentObject).InquiryBegin -= new EventHandler<EventArgs>(CreditorAgingFilterColumCaptionController_InquiryBegin);
        }

        private void CreditorAgingFilterColumCaptionController_InquiryBegin(object sender, EventArgs e)
        {
            var inquiryFilter = View.CurrentObject as CreditorAgingFilter;
            // The filter's Months must be updated before they are copied onto the columns.
            inquiryFilter.UpdateMonthCaptions();
            UpdateColumnCaptions();
        }

        private void UpdateColumnCaptions()
        {
            if (Frame is NestedFrame)
            {
                // The InquiryResult item sits in the detail view that hosts this filter view, not
                // in the filter view itself.
                DetailView detailView = ((NestedFrame)Frame).ViewItem.View as DetailView;
                if (detailView != null)
                {
                    InquiryResultPropertyEditor resultedit = detailView.FindItem("InquiryResult") as InquiryResultPropertyEditor;
                    if (resultedit == null) return;
                    // Creating the control when it is missing lets the editor's Frame be checked
                    // even before the result has been shown.
                    if (resultedit.Control == null) resultedit.CreateControl();
                    if (resultedit.Frame != null)
                    {
                        var lv = resultedit.Frame.View as DevExpress.ExpressApp.ListView;
                        var listEditor = lv.Editor as DevExpress.ExpressApp.Editors.ColumnsListEditor;
                        if (listEditor != null)
                        {//存储编辑器中定义的列
                            listEditor.SaveModel();

                            CreditorAgingFilter agingFilter = View.CurrentObject as CreditorAgingFilter;
                            for (int i = 1; i <= agingFilter.Months.Count(); i++)
                            {
                                // Column i takes the caption Months[i-1]. With Months Jan and Feb,
                                // Value1 and ValueForeign1 read Jan, and Value2 and ValueForeign2
                                // read Feb. A column pair must exist in the model for every month.
                                listEditor.Model.Columns["Value" + i].Caption = agingFilter.Months[i - 1];
                                listEditor.Model.Columns["ValueForeign" + i].Caption = agingFilter.Months[i - 1];
                            }

                            // ApplyModel pushes the new captions to the grid only when the grid
                            // control already exists.
                            if (listEditor.Control != null)
                                listEditor.ApplyModel();
                        }

                    }
                }
            }
        }
    }
}
