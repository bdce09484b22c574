/*
 * Detects whether an edited pay-for record has changed in a way that invalidates its existing
 * knockoff matches, and undoes those matches. ReadOriginalValues must be called first on the
 * record as it stood before editing. IsClearKnockoffNeeded and IsPropertyChangedAfterKnockoff then
 * compare the edited record against those snapshot fields. Matches are the T records whose
 * PayForId equals the record's KnockoffRefId. ClearKnockoff returns their amounts to the owning
 * receipt or payment and then deletes them.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.Interfaces;
using PelriNo.Sys;
using System;

namespace PelriNo.Common
{
    public class PayForObjectValidationHelper<T> where T : IMatchedData
    {
        /// <summary>
        /// Snapshot fields filled by ReadOriginalValues; until that call they hold defaults, which
        /// IsClearKnockoffNeeded reads as unset for account, rate and docCode.
        /// </summary>
        private GLAccount account = null;
        private decimal rate = decimal.Zero;
        private decimal amt = decimal.Zero;
        private bool isCancelled = false;
        private string docCode = null;
        //PH
        private DateTime docDate = DateTime.MinValue;
        //Start MY Only
        private DateTime taxDate = DateTime.MinValue;
        private decimal svtAmount = decimal.Zero;
        //End MY Only

        public void ReadOriginalValues(IPayFor originalObject)
        {
            account = originalObject.KnockoffAccount;
            rate = originalObject.Doc.CurrencyRate;
            amt = originalObject.Amount;
            isCancelled = originalObject.Doc.IsCancelled;
            docCode = originalObject.Doc.DocCode;
            //PH
            docDate = originalObject.Doc.DocDate;
            //Start MY Only
            IAfterKnockoffControl item = originalObject as IAfterKnockoffControl;
            if (item != null)
            {
                taxDate = item.TaxDate;
                svtAmount = item.TotalServiceAmount;
            }
            //End MY Only
        }

        public bool IsMatched(Session session, IPayFor payFor)
        {
            // A null or unsaved record cannot have persisted matches, so the lookup is skipped.
            if (payFor == null || session.IsNewObject(payFor))
                return false;

            T i = session.FindObject<T>(new BinaryOperator("PayForId", payFor.KnockoffRefId));
            return (i != null);
        }

        public bool IsClearKnockoffNeeded(Session session, IPayFor modifiedObject)
        {
            if (modifiedObject == null || session.IsNewObject(modifiedObject))
                return false;

            T i = session.FindObject<T>(new BinaryOperator("PayForId", modifiedObject.KnockoffRefId));
            if (i == null)
                return false;

            // A null original account, a zero original rate or a null original code turns off that
            // comparison, so the edited value is not checked at all in those cases.
            if (account != null)
            {
                if (modifiedObject.KnockoffAccount != account)
                    return true;
            }

            // Amount is always compared; for example, an original 100 edited to 90 returns true.
            if (modifiedObject.Amount != amt)
                return true;

            if (modifiedObject.Doc != null)
            {
                if (docCode != null)
                {
                    if (modifiedObject.Doc.DocCode != docCode)
                        return true;
                }
                if (rate != decimal.Zero)
                {
                    if (modifiedObject.Doc.CurrencyRate != rate)
                        return true;
                }
                // Cancellation state is compared whenever Doc exists, and the document date only
                // when the country code is PH.
                if (modifiedObject.Doc.IsCancelled != isCancelled)
                    return true;
                //PH
                if (GlobalData.CountryCode == "PH")
                {
                    if (modifiedObject.Doc.DocDate != docDate)
                        return true;
                }
            }

            return false;
        }

        public bool IsPropertyChangedAfterKnockoff(Session session, IPayFor modifiedObject, System.Collections.Generic.List<AccountSalesDetailBaseObject> details = null)
        {
            //Start MY Only
            if (GlobalData.CountryCode != "MY") return false;

            if (modifiedObject == null || session.IsNewObject(modifiedObject))
                return false;

            // Returns true only for MY, only when a match exists, and only when the record carries
            // a tax date or service amount that differs from the snapshot.
            T i = session.FindObject<T>(new BinaryOperator("PayForId", modifiedObject.KnockoffRefId));

            IAfterKnockoffControl item = modifiedObject as IAfterKnockoffControl;
            if (item != null && i != null)
            {
                //MY
                if (item.TaxDate != taxDate)
                    return true;
                if (item.TotalServiceAmount != svtAmount)
                    return true;
            }
            //End MY Only

            return false;
        }

        public void ClearKnockoff(Session session, IPayFor modifiedObject)
        {
            // Each match goes back to its receipt (AR and Sales) or payment (AP and Purchase): its
            // Payment is added to UnmatchAmount and it is removed from MatchedDetails, e.g. an
            // unmatched 100 plus a 40 match becomes 140.
            XPCollection<T> collection = new XPCollection<T>(session, new BinaryOperator("PayForId", modifiedObject.KnockoffRefId));
            foreach (T i in collection)
            {
                if (modifiedObject.Doc.TransactionType == TranxType.AR || modifiedObject.Doc.TransactionType == TranxType.Sales)
                {
                    BO.AR.ARReceipt r = session.FindObject<BO.AR.ARReceipt>(new BinaryOperator("Id", i.PaymentId));
                    if (r != null)
                    {
                        r.UnmatchAmount += i.Payment;
                        if (i is BO.AR.ARMatchedData)
                            r.MatchedDetails.Remove(i as BO.AR.ARMatchedData);
                    }
                }
                else if (modifiedObject.Doc.TransactionType == TranxType.AP || modifiedObject.Doc.TransactionType == TranxType.Purchase)
                {
                    BO.AP.APPayment m = session.FindObject<BO.AP.APPayment>(new BinaryOperator("Id", i.PaymentId));
                    if (m != null)
                    {
                        m.UnmatchAmount += i.Payment;
                        if (i is BO.AP.APMatchedData)
                            m.MatchedDetails.Remove(i as BO.AP.APMatchedData);
                    }
                } 
            }
            // Every match in the collection is deleted afterwards, including those for which no
            // receipt or payment was found or whose transaction type skipped the restore step.
            session.Delete(collection);


        }
    }
}
