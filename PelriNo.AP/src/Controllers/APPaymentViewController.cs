/*
 * Keeps a single payment detail line in step with an AP payment's header fields in its detail
 * view. When the TotalAmount editor's control value changes, the handler first writes that value
 * into the payment and then rebuilds the detail line, so the copy sees the new amount. Detail
 * lines are touched only once a creditor is set, because the line's GL account is taken from that
 * creditor.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using PelriNo.BO.AP;
using System;

namespace PelriNo.AP.Controllers
{
    public class APPaymentViewController : ViewController
    {
        public APPaymentViewController()
        {
            TargetObjectType = typeof(APPayment);
            TargetViewType = ViewType.DetailView;
        }
        protected override void OnActivated()
        {
            base.OnActivated();
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // FindItem returns null when the view has no TotalAmount item, and then no handler is
            // attached.
            var editor = (View as DetailView).FindItem("TotalAmount") as PropertyEditor;
            if (editor != null)
            {
                editor.ControlValueChanged += editor_ControlValueChanged;
            }
        }

        private void editor_ControlValueChanged(object sender, EventArgs e)
        {
            var editor = sender as PropertyEditor;
            // Pushes the typed value into the payment before CreateOrUpdateDetails reads
            // TotalAmount.
            if (editor.PropertyValue != editor.ControlValue)
                editor.WriteValue();
            CreateOrUpdateDetails();
        }

        void CreateOrUpdateDetails()
        {
            var payment = View.CurrentObject as APPayment;
            if (payment.Creditor != null)
            {
                // Deletes the first entry each pass until one remains, so with three details the
                // first two go and the originally last one is reused; the loop ends only because
                // each Delete takes the item out of Details.
                while (payment.Details.Count > 1)
                {
                    var paymentDetail = payment.Details[0];
                    paymentDetail.Delete();
                }

                PelriNo.BO.GL.PaymentDetail detail = null;
                if (payment.Details.Count == 0)
                {
                    detail = new PelriNo.BO.GL.PaymentDetail(payment.Session);
                    detail.Payment = payment;
                    payment.Details.Add(detail);
                }
                else
                {
                    detail = payment.Details[0];
                }

                // Runs on every TotalAmount change, so these header values overwrite anything
                // edited directly on the line.
                detail.Amount = payment.TotalAmount;
                detail.AmountLocal = payment.TotalAmountLocal;
                detail.CostCentre = payment.CostCentre;
                detail.Department = payment.Department;
                detail.Description = payment.Description;
                detail.GLAccount = payment.Creditor.GLAccount;
                detail.Project = payment.Project;
                detail.ReferenceNo = payment.ReferenceNo;
            }
        }
    }
}
