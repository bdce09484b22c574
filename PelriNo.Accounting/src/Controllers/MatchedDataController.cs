/*
 * Checks a payment owner's matching when its detail view commits. If the unmatched amount is
 * negative, one of three things happens. An advance payment is offered a higher total. Any other
 * payment gets a message and the save is cancelled. Outside an ISysaVelApplication the commit
 * fails with an exception. After that, each knockoff item whose matched data has a zero payment
 * has that matched data deleted and its reference cleared.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using PelriNo.BO;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.Utils;

namespace PelriNo.Accounting.Controllers
{
    // BO. names below mean PelriNo.BO, not this part's own BO namespace.
    using BO = PelriNo.BO;

    public class MatchedDataController : ViewController<DetailView>
    {
        public MatchedDataController()
        {
            TargetObjectType = typeof(IPaymentOwner);
        }
        protected override void OnDeactivated()
        {
            this.ObjectSpace.Committing -= new EventHandler<CancelEventArgs>(ObjectSpace_Committing);
            base.OnDeactivated();
        }
        protected override void OnActivated()
        {
            this.ObjectSpace.Committing += new EventHandler<CancelEventArgs>(ObjectSpace_Committing);
            base.OnActivated();
        }
        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            // Frame.GetController returns the frame's instance of this controller type, so the
            // payment owner comes from this controller's own view.
            MatchedDataController dataController = Frame.GetController<MatchedDataController>();
            if (dataController != null)
            {
                var paymentOwner = dataController.View.CurrentObject as IPaymentOwner;
                var unmatchedAmount = paymentOwner.GetUnmatchedAmount();

                // Only a negative unmatched amount triggers the checks below; zero and positive
                // amounts go straight to the matched-data cleanup.
                if (unmatchedAmount < 0)
                {
                    if (Application is ISysaVelApplication)
                    {
                        var templateInformation = CaptionHelper.GetLocalizedText("Informations", "UnmatchedLessThanZero");
                        if (paymentOwner.Payment is IAdvancePayment)
                        {
                            var template = templateInformation + Environment.NewLine + CaptionHelper.GetLocalizedText("Confirmations", "UpdateTotal");
                            // Subtracting a negative amount raises the total. For example, a
                            // payment of 1,000 with unmatched -200 proposes 1,200, which is shown
                            // in currency format inside the localized template.
                            var amount = paymentOwner.Payment.Amount - unmatchedAmount;
                            var resultConfirmation = (Application as ISysaVelApplication).AskConfirmation(string.Format(template, amount.ToString("C")));
                            // Any answer other than Yes cancels the commit. On Yes the new total
                            // is written and the commit goes on.
                            if (resultConfirmation != DevExpress.ExpressApp.ConfirmationResult.Yes) e.Cancel = true; else
                            {
                                (paymentOwner.Payment as IAdvancePayment).SetTotal(amount);

                                if (paymentOwner.Payment is BO.AR.ARReceipt || paymentOwner.Payment is BO.AP.APPayment)
                                {
                                    // For AR receipts and AP payments under the Philippine
                                    // withholding module, the raised total must cover the summed
                                    // withholding tax and the summed withholding VAT of items with
                                    // a positive payment. SetTotal has already been applied when
                                    // either check throws.
                                    if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.PH_EWT, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.ERP) && GlobalData.CountryCode == "PH")
                                    {
                                        if (amount > 0)
                                        {
                                            // Example: items paying 300 and 0, with WTax 30 and
                                            // 10, give a WTax total of 30, because the
                                            // zero-payment item is excluded.
                                            var totalWtax = paymentOwner.KnockoffItems.Where(o => o.Payment > 0).Sum(m => m.PayForWTaxAmount);
                                            if (amount < totalWtax) throw new UserFriendlyException("Amount is less than total WTax Amount.");
                                            var totalWvat = paymentOwner.KnockoffItems.Where(o => o.Payment > 0).Sum(m => m.PayForWVatAmount);
                                            if (amount < totalWvat) throw new UserFriendlyException("Amount is less than total WVat Amount.");
                                        }
                                    } 
                                }
                            }
                        }
                        else
                        {
                            (Application as ISysaVelApplication).ShowInformation(templateInformation);
                            // When the payment is not an IAdvancePayment, the owner only gets the
                            // information message and the save is cancelled.
                            e.Cancel = true;
                        }

                    }
                    else
                    {
                        throw new UserFriendlyException("Amount cannot be Zero or less than Zero");
                    }
                }
                if (paymentOwner != null)
                {
                    // ToArray copies the item list before the loop deletes matched data and clears
                    // item references.
                    var matchedDataItems = paymentOwner.KnockoffItems.Where(o => o.MatchedData != null).ToArray();
                    foreach (var item in matchedDataItems)
                    {
                        if (item.MatchedData.Payment == 0)
                        {
                            // Deleting the matched data and clearing the reference together keeps
                            // the item from pointing at an object scheduled for deletion.
                            ObjectSpace.Delete(item.MatchedData);
                            item.MatchedData = null;
                        }
                    }
                }
            }
        }

    }
}
