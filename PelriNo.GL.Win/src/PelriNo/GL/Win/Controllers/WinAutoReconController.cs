/*
 * Adds a bank-file auto-reconciliation action to the detail view of a BankRecon. Picking the
 * choice item opens a spreadsheet the user selects and turns its first worksheet into
 * CIMBBizChannelDataItem rows. Each row is matched by DocRefNo against the current object's
 * BankReconciliations, tagged with a status, and on an opposite-side amount match the record is
 * marked Cleared. The tagged rows are then shown in a modal list built on a separate object space.
 * The Cleared changes stay in the current view's objects.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys;
using Enum = System.Enum;
using PelriNo.BO.GL;
using BS.IO.Helpers;
using PelriNo.GL.BO;
using DevExpress.Spreadsheet;

namespace PelriNo.GL.Win.Controllers
{
    public class WinAutoReconController : ViewController<DetailView>
    {
        /// <summary>
        /// Single-choice action whose items choose the bank file format. Execute dispatches on the
        /// selected item's Data string.
        /// </summary>
        public SingleChoiceAction AutoRecon { get; }

        public WinAutoReconController()
        {
            TargetObjectType = typeof(BankRecon);

            AutoRecon = new SingleChoiceAction(this, "Auto Recon", PredefinedCategory.View)
            {
                ItemType = SingleChoiceActionItemType.ItemIsOperation,
                ImageName = "BO_Task"
            };
            Actions.Add(AutoRecon);
            var autoRecon = new ChoiceActionItem("CIMB Biz-Channel", "CIMB");
            AutoRecon.Items.Add(autoRecon);
            AutoRecon.Execute += AutoBankRecon_Execute;
            // The action is shown only while every key in Active is true. This key makes that
            // depend on GlobalData.CountryCode being exactly "MY".
            AutoRecon.Active.SetItemValue("AvailableCountry", GlobalData.CountryCode == "MY");
        }

        private void AutoBankRecon_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
        {
            // Only the "CIMB" Data value is handled; any other item does nothing.
            if (e.SelectedChoiceActionItem.Data == "CIMB") DoAutoReconCIMB();
        }

        private void DoAutoReconCIMB()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "CIMB Biz-Channel File|*.xlsx;*.xls";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    var fileName = ofd.FileName;
                    var wb = new Workbook();
                    // The whole file is loaded, but only the first worksheet is read below, so
                    // rows on other sheets are ignored.
                    wb.LoadDocument(fileName);
                    var ws = wb.Worksheets[0];

                    var items = SpreadsheetHelper.ExcelDataToObjectList<CIMBBizChannelDataItem>(ws);
                    var obj = (BankRecon)View.CurrentObject;
                    var records = obj.BankReconciliations;

                    // The checks run in order and the first one that hits sets the status. So a
                    // record that is already cleared is reported as AlreadyCleared even when the
                    // amounts would match.
                    foreach (var item in items)
                    {
                        if (string.IsNullOrEmpty(item.DocRefNo))
                        {
                            item.Status = CIMBBizChannelStatus.MissingDocRefNo;
                            continue;
                        }

                        // Linear search over the in-memory collection. When several records share
                        // a RefNo only the first is used, and several bank rows with the same
                        // DocRefNo all land on that same record.
                        var record = records.Where(o => o.RefNo == item.DocRefNo).FirstOrDefault();
                        if (record == null)
                        {
                            item.Status = CIMBBizChannelStatus.OutOfSync;
                            continue;
                        }

                        if (record.Cleared)
                        {
                            item.Status = CIMBBizChannelStatus.AlreadyCleared;
                            continue;
                        }
                        else if (item.TranType == CIMBBizChannelTranType.Debit && record.Debit == item.TranAmt)
                        {
                            // A bank debit equal to the record's own Debit is only reported as
                            // MatchedDebit, and the record is not cleared. Clearing needs the
                            // opposite side, handled further down.
                            item.Status = CIMBBizChannelStatus.MatchedDebit;
                            continue;
                        }
                        else if (item.TranType == CIMBBizChannelTranType.Credit && record.Credit == item.TranAmt)
                        {
                            item.Status = CIMBBizChannelStatus.MatchedCredit;
                            continue;
                        }
                        else if ((item.TranType == CIMBBizChannelTranType.Debit && record.Credit != item.TranAmt) ||
                                (item.TranType == CIMBBizChannelTranType.Credit && record.Debit != item.TranAmt))
                        {
                            // For a Debit or Credit row that failed the same-side match, this
                            // catches any opposite-side mismatch. A row whose TranType is neither
                            // of the two passes every branch and keeps its previous Status.
                            item.Status = CIMBBizChannelStatus.InvalidAmount;
                            continue;
                        }
                        else if ((item.TranType == CIMBBizChannelTranType.Debit && record.Credit == item.TranAmt) ||
                                (item.TranType == CIMBBizChannelTranType.Credit && record.Debit == item.TranAmt))
                        {
                            // Reached only when a bank debit equals the record's Credit, or a bank
                            // credit equals its Debit. Example: a bank Debit of 100 against a
                            // record with Credit 100 clears it, while against Credit 50 the branch
                            // above sets InvalidAmount instead.
                            record.Cleared = true;
                            item.Status = CIMBBizChannelStatus.Cleared;
                            continue;
                        }
                    }

                    // Redraws the detail view so the new Cleared flags show. This method itself
                    // commits nothing.
                    View.Refresh(true);

                    using (var os = Application.CreateObjectSpace())
                    {
                        // The rows are not persistent objects, so they are wrapped in a
                        // NonPersistentCollectionSource over a fresh object space to feed the list
                        // view.
                        NonPersistentCollectionSource cs = new NonPersistentCollectionSource(os, typeof(CIMBBizChannelDataItem));
                        cs.SetSource(items);

                        var lv = Application.CreateListView(Application.GetListViewId(typeof(CIMBBizChannelDataItem)), cs, false);
                        ShowViewParameters svp = new ShowViewParameters(lv);

                        svp.TargetWindow = TargetWindow.NewModalWindow;
                        DialogController dc = Application.CreateController<DialogController>();
                        // With Cancel switched off and SaveOnAccept false, the dialog closes only
                        // through Accept, and accepting saves nothing; it just displays the
                        // statuses.
                        dc.CancelAction.Active.SetItemValue("Disable", false);
                        dc.SaveOnAccept = false;
                        svp.Controllers.Add(dc);
                        Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(Frame, null));
                    }
                }
            }
        }
    }
}
