/*
 * Decides whether edits to a pay-for line or a payment should drop its knockoff match rows, and
 * deletes them when they should. IsClearKnockoffNeeded compares the object's current knockoff
 * account, document currency rate, amount and cancelled flag against the snapshot taken by
 * ReadOriginalValues, so ReadOriginalValues must run on the same instance before the edit. Match
 * rows of type T are found through the object's KnockoffRefId, in the PayForId column for pay-for
 * lines and the PaymentId column for payments. IsMatched only reports whether at least one such
 * row exists.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.Interfaces;

namespace PelriNo.Common
{
    /// <summary>
    /// Covers both pay-for and payment sides with one shared snapshot, so each ReadOriginalValues
    /// overload overwrites what the other stored.
    /// </summary>
    public class KnockoffValidationHelper<T> where T : IMatchedData
    {
        /// <summary>
        /// Until ReadOriginalValues runs, these stay null, zero and false, and comparisons are made
        /// against those defaults.
        /// </summary>
        private GLAccount account = null;
        private decimal rate = decimal.Zero;
        private decimal amt = decimal.Zero;
        private bool isCancelled = false;

        public void ReadOriginalValues(IPayFor originalObject)
        {
            // Doc is dereferenced here without a check, so the snapshot needs a document even
            // though IsClearKnockoffNeeded tolerates a missing one.
            account = originalObject.KnockoffAccount;
            rate = originalObject.Doc.CurrencyRate;
            amt = originalObject.Amount;
            isCancelled = originalObject.Doc.IsCancelled;
        }

        public bool IsMatched(Session session, IPayFor payFor)
        {
            // An object not yet saved cannot have stored match rows, so the lookup is skipped.
            if (payFor == null || session.IsNewObject(payFor))
                return false;

            T i = session.FindObject<T>(new BinaryOperator("PayForId", payFor.KnockoffRefId));
            return (i != null);
        }

        public bool IsClearKnockoffNeeded(Session session, IPayFor modifiedObject)
        {
            if (modifiedObject == null || session.IsNewObject(modifiedObject))
                return false;

            // With no match row there is nothing to clear, whatever changed.
            T i = session.FindObject<T>(new BinaryOperator("PayForId", modifiedObject.KnockoffRefId));
            if (i == null)
                return false;

            if (modifiedObject.KnockoffAccount != account)
                return true;

            // A pay-for amount change clears only when the total matched payment exceeds the new amount.
            // For example, with 300 matched, going from 500 to 400 keeps the match, while going to
            // 250 clears it.
            if (modifiedObject.Amount != amt)
            {
                // Sums Payment over every match row for this pay-for line, not only the row found
                // above.
                decimal matched = decimal.Zero;
                foreach (T m in new XPCollection<T>(session, new BinaryOperator("PayForId", modifiedObject.KnockoffRefId)))
                    matched += m.Payment;
                if (matched > modifiedObject.Amount)
                    return true;
            }

            // With no document, the rate and cancelled checks are skipped and only the account and
            // amount can trigger a clear.
            if (modifiedObject.Doc != null)
            {
                // Either direction counts: cancelling or restoring the document both clear the
                // match.
                if (modifiedObject.Doc.CurrencyRate != rate || (modifiedObject.Doc.IsCancelled != isCancelled))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Deletes match rows only. Payment balances are not touched.
        /// </summary>
        public void ClearKnockoff(Session session, IPayFor modifiedObject)
        {
            // Removes every match row carrying this KnockoffRefId. No new-object or changed-value
            // check is made here, so callers decide through IsClearKnockoffNeeded.
            XPCollection<T> collection = new XPCollection<T>(session, new BinaryOperator("PayForId", modifiedObject.KnockoffRefId));
            session.Delete(collection);


        }


        public void ReadOriginalValues(IPayment originalObject)
        {
            account = originalObject.KnockoffAccount;
            rate = originalObject.Doc.CurrencyRate;
            amt = originalObject.Amount;
            isCancelled = originalObject.Doc.IsCancelled;
        }

        public bool IsMatched(Session session, IPayment payment)
        {
            if (session.IsNewObject(payment))
                return false;

            // Same existence check as the pay-for side, keyed on the PaymentId column.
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

            if (modifiedObject.KnockoffAccount != account)
                return true;

            // On the payment side any amount change clears, unlike the pay-for side.
            if (modifiedObject.Amount != amt)
                return true;

            if (modifiedObject.Doc != null)
            {
                if (modifiedObject.Doc.CurrencyRate != rate || (modifiedObject.Doc.IsCancelled != isCancelled))
                    return true;
            }

            return false;
        }
        public void ClearKnockoff(Session session, IPayment modifiedObject)
        {
            // Mirrors the pay-for ClearKnockoff but selects the rows by PaymentId.
            XPCollection<T> collection = new XPCollection<T>(session, new BinaryOperator("PaymentId", modifiedObject.KnockoffRefId));
            session.Delete(collection);
        }
    }
}
