/*
 * Edits a decimal stock value as a currency button edit whose left button fills the value from the
 * month-end stock balance of the row's month and year. After the user confirms, a background
 * worker sums the balance with a SQL function. The result is written back to the editor on
 * completion, and the user is offered a jump to the month-end stock balance view for that date.
 * The button's enabled state follows whether the editor holds a value, refreshed on entering the
 * editor and on each value change. The application must be supplied through IComplexViewItem.Setup
 * before the button is used.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Win.Core;
using PelriNo.Base.Win.Editors;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using PelriNo.BO;
using PelriNo.BO.GL;
using SYSAVEL.ERP.Win;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.DXErrorProvider;
using PelriNo.Base;
using PelriNo.Common;
using DevExpress.Xpo.DB;
using DevExpress.XtraLayout.Utils;
using DevExpress.ExpressApp.Win.Controls;
using PelriNo.Sys.Helpers;
using PelriNo.Sys;
using DevExpress.ExpressApp.Xpo;

namespace PelriNo.GL.Win.Editors
{
    [PropertyEditor(typeof(decimal), "MonthlyStockValuePropertyEditor", false)]
    public class MonthlyStockValuePropertyEditor : DXPropertyEditor, IComplexViewItem
    {
        private XafApplication application;
        private IObjectSpace objectSpace;

        /// <summary>
        /// Tag that marks the copy button, so ButtonClick ignores any other button.
        /// </summary>
        private const string OpenButtonTag = "OpenButtonTag";
        public MonthlyStockValuePropertyEditor(Type objectType, IModelMemberViewItem item)
            : base(objectType, item)
        {

        }
        void IComplexViewItem.Setup(IObjectSpace objectSpace, XafApplication application)
        {
            this.application = application;
            this.objectSpace = objectSpace;
        }
        protected override object CreateControlCore()
        {
            return new ButtonEditEx();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemButtonEditEx();
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            RepositoryItemButtonEditEx properties = (RepositoryItemButtonEditEx)item;
            // A numeric mask with "C" shows and edits the value in the current culture's currency
            // format.
            properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            properties.Mask.UseMaskAsDisplayFormat = true;
            properties.Mask.EditMask = "C";
            properties.Enter += new EventHandler(properties_Enter);
            properties.ButtonClick += new ButtonPressedEventHandler(properties_ButtonClick);
            properties.EditValueChanged += new EventHandler(properties_EditValueChanged);
            properties.Disposed += new EventHandler(properties_Disposed);
            // Repurposes the default first button as the copy button. Its starting enabled state
            // comes from AllowEdit and is later replaced by UpdateButtons.
            EditorButton copyButton = properties.Buttons[0];
            copyButton.Tag = OpenButtonTag;
            copyButton.Kind = ButtonPredefines.Left;
            copyButton.Enabled = AllowEdit.ResultValue;
            copyButton.ToolTip = "Copy Month End Stock Value";
        }

        /// <summary>
        /// Detaches the four handlers attached in SetupRepositoryItem once the repository item is
        /// disposed.
        /// </summary>
        private void properties_Disposed(object sender, EventArgs e)
        {
            RepositoryItemButtonEditEx properties = (RepositoryItemButtonEditEx)sender;
            properties.Enter -= new EventHandler(properties_Enter);
            properties.ButtonClick -= new ButtonPressedEventHandler(properties_ButtonClick);
            properties.EditValueChanged -= new EventHandler(properties_EditValueChanged);
            properties.Disposed -= new EventHandler(properties_Disposed);
        }

        void properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            var edit = (ButtonEditEx)sender;
            string btnName = Convert.ToString(e.Button.Tag);
            if (btnName == OpenButtonTag)
                CopyMonthEndStockBalanceValue(edit);
        }

        private void CopyMonthEndStockBalanceValue(ButtonEditEx edit)
        {
            // CurrentObject covers the detail form; in a grid, the row comes from the in-place
            // edit's editing object. Any other type does nothing.
            MonthlyStockValueDataItem obj = CurrentObject as MonthlyStockValueDataItem ?? ((IGridInplaceEdit)edit).GridEditingObject as MonthlyStockValueDataItem;
            if (obj != null)
            {
                string month = obj.StockMonthName;
                string year = obj.StockAccountLink?.StockYear.ToString();
                // Both a month name and a year from a linked StockAccountLink are required;
                // otherwise the method returns silently.
                if (String.IsNullOrEmpty(month) || String.IsNullOrEmpty(year))
                    return;

                if (Messaging.DefaultMessaging.Show($"Would you like to update the stock value from month end [{month} {year}] stock balance?",
                    "Updating Month End Stock Value...", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                    return;
                // Builds the first day of StockMonth in StockYear and passes it through
                // MonthEnd(). StockMonth must convert to 1 to 12, or the DateTime constructor
                // throws.
                DateTime date = new DateTime(obj.StockAccountLink.StockYear, Convert.ToInt32(obj.StockMonth), 1);
                date = date.MonthEnd();
                System.ComponentModel.BackgroundWorker w = new System.ComponentModel.BackgroundWorker();
                // On the worker thread, a dedicated object space runs the query and is disposed
                // right after it; the date is sent as yyyy-MM-dd. No rows or a NULL sum yields 0,
                // and a non-null result must be a boxed decimal for the cast.
                w.DoWork += (s, evt) =>
                {
                    string asOfDate = date.ToString("yyyy-MM-dd");
                    string SQL = "Select Sum(StockAmount) from dbo.FN_MonthEndStockBalance('" + asOfDate + "',0,0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,0,0)";
                    SelectedData sproc;
                    using (IObjectSpace queryObjectSpace = application.CreateObjectSpace(typeof(StockAccountLink)))
                        sproc = ((XPObjectSpace)queryObjectSpace).Session.ExecuteQuery(SQL);
                    decimal balance = 0;
                    if (sproc.ResultSet[0].Rows.Length > 0)
                        if (sproc.ResultSet[0].Rows[0].Values[0] != null)
                            balance = (decimal)sproc.ResultSet[0].Rows[0].Values[0];
                    evt.Result = balance;
                };

                // Raises EditValueChanged by setting the value, which refreshes the button, then
                // offers navigation to the inquiry.
                w.RunWorkerCompleted += (s, evt) =>
                {
                    edit.EditValue = evt.Result;
                    if(Messaging.DefaultMessaging.Show($"Would you like to navigate to the month end [{month} {year}] stock balance inquiry?",
                        "Opening Month End Stock Balance...", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        ShowMonthEndStockBalance(date);
                };
                w.RunWorkerAsync();

            }
        }
        private void ShowMonthEndStockBalance(object asOfDate)
        {
            // Opens the "MonthEndStockBalanceFilter" view through a shortcut, passing AsOfDate as
            // a culture-dependent short date string. A null date omits the parameter.
            ViewShortcut viewShortcut = new ViewShortcut("MonthEndStockBalanceFilter", "");
            if(asOfDate != null)
            viewShortcut["AsOfDate"] = ((DateTime)asOfDate).ToShortDateString();
            application.ProcessShortcut(viewShortcut);
        }

        void properties_EditValueChanged(object sender, EventArgs e)
        {
            var edit = (ButtonEditEx)sender;
            UpdateButtons(edit);
        }

        private void UpdateButtons(ButtonEditEx edit)
        {
            // null and DBNull both count as empty, which disables the copy button.
            bool valueIsProvided = edit.EditValue != null && edit.EditValue != System.DBNull.Value;
            edit.Properties.Buttons[0].Enabled = valueIsProvided;
        }

        private void properties_Enter(object sender, EventArgs e)
        {
            ButtonEditEx editor = (ButtonEditEx)sender;
            UpdateButtons(editor);
        }
    }
}
