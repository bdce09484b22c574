/*
 * Performs the payment-side counterpart of the pay-for check. ReadOriginalValues takes a snapshot
 * of a payment before editing, and IsClearKnockoffNeeded compares the edited payment against it.
 * ClearKnockoff deletes the matches whose PaymentId equals the payment's KnockoffRefId without
 * changing amounts on the matched side.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using PelriNo.Sys;
namespace PelriNo.Common
{
    public class PaymentObjectValidationHelper<T> where T : IMatchedData
    {
        private PelriNo.BO.GL.GLAccount account = null;
        private decimal rate = decimal.Zero;
        private decimal amt = decimal.Zero;
        private bool isCancelled = false;
        private string docCode = null;

        public void ReadOriginalValues(IPayment originalObject)
        {
            account = originalObject.KnockoffAccount;
            rate = originalObject.Doc.CurrencyRate;
            amt = originalObject.Amount;
            isCancelled = originalObject.Doc.IsCancelled;
            docCode = originalObject.Doc.DocCode;            
        }

        public bool IsMatched(Session session, IPayment payment)
        {
            // The payment must be non-null; only saved payments are looked up.
            if (session.IsNewObject(payment))
                return false;

            T i = session.FindObject<T>(new BinaryOperator("PaymentId", payment.KnockoffRefId));
            return (i != null);
        }

        public bool IsClearKnockoffNeeded(Session session, IPayment modifiedObject)
        {
            if (session.IsNewObject(modifiedObject))
                return false;

            T i = session.FindObject<T>(new BinaryOperator("PaymentId", modifiedObject.KnockoffRefId));
            if (i == null)
                return false;

            // Account and document code are compared even when the snapshot value is null, so a
            // null snapshot differs from any set value; rate and cancellation are checked
            // together.
            if (modifiedObject.KnockoffAccount != account)
                return true;
 
            if (modifiedObject.Amount != amt)
                return true;

            if (modifiedObject.Doc != null)
            {
                if (modifiedObject.Doc.DocCode != docCode)
                    return true;
                if (modifiedObject.Doc.CurrencyRate != rate || (modifiedObject.Doc.IsCancelled != isCancelled))
                    return true;
            }

            return false;
        }
        public void ClearKnockoff(Session session, IPayment modifiedObject)
        {
            XPCollection<T> collection = new XPCollection<T>(session, new BinaryOperator("PaymentId", modifiedObject.KnockoffRefId));
            session.Delete(collection);
        }


    }
}
