/*
 * Lets a payment be matched against the detail lines of one document it pays for.
 * PayForAccount.RefreshData loads the document's lines, chosen by journal type, as
 * PayForAccountDetail rows. It links each row to its matched-detail record in the matched data and
 * to the amounts paid by other records. It keeps only rows still owing or settled by this payment.
 * Setting a row's Payment creates, updates or removes its AR matched-detail record, caps it at the
 * line balance and converts it to a local amount. It then pushes the summed row payments back to
 * the matched data and the parent. Rows get their parent and matched data only through
 * SetPayForAccountDetail, which RefreshData calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.Interfaces;
using PelriNo.BO.AP;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.Base;
using PelriNo.BO;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Model;
using System.ComponentModel;
using DevExpress.Xpo.DB.Helpers;

namespace PelriNo.Common
{
    [NonPersistent,
    DomainComponent]
    public class PayForAccount : INotifyPropertyChanged
    {
        private IPayment fPayment;
        private IKnockoffObject fPayFor;
        private IMatchedData fMatched;
        /// <summary>
        /// Only ever set to true, by GetITaxableAccountDetailItems, so it has to run before any
        /// code that reads this flag.
        /// </summary>
        private Boolean isAR;
        public PayForAccount(IPayment payment, IKnockoffObject payFor, IMatchedData matchedData)
        {
            fPayment = payment;
            fPayFor = payFor;
            fMatched = matchedData;
        }
        public string PayForCode
        {
            get
            {
                return fPayFor.Doc.DocCode;
            }
        }
        [Browsable(false)]
        public IPayment Payment
        {
            get
            {
                return this.fPayment;
            }
        }

        [
        ImmediatePostData,
         ModelDefault("AllowEdit", "false")]
        public decimal UnmatchedAmount
        {
            get
            {
                // The document's amount less what the rows currently pay; for example, 1000 with
                // row payments of 300 and 200 gives 500.
                decimal sum = new decimal(0);
                if (fPayForAccountDetail != null)
                {
                    sum = fPayForAccountDetail.Sum(o => o.Payment);
                }
                return fPayFor.Amount - sum;
            }
            // The assigned value is ignored; assigning only raises the change notification, and
            // readers get the recomputed getter value.
            set
            {
                RaisePropertyChangedEvent("UnmatchedAmount");
            }
        }

        [
        ImmediatePostData,
         ModelDefault("AllowEdit", "false")]
        public decimal TotalPayment
        {
            get
            {
                // The same row sum that UnmatchedAmount subtracts; the setter below likewise only
                // raises a notification.
                decimal sum = new decimal(0);
                if (fPayForAccountDetail != null)
                {
                    sum = fPayForAccountDetail.Sum(o => o.Payment);
                }
                return sum;
            }
            set
            {
                RaisePropertyChangedEvent("TotalPayment");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        internal void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// One list instance for the object's lifetime; the PayForAccountDetail property returns it
        /// directly, so refreshes are visible through it.
        /// </summary>
        private List<PayForAccountDetail> fPayForAccountDetail = new List<PayForAccountDetail>();
        public void RefreshData()
        {
            // Cleared first so a repeated refresh does not append the same lines twice.
            fPayForAccountDetail.Clear();
            Session session = fPayFor.Session;

            // Runs before the loop because it also sets isAR; a null result means the journal type
            // gave no rows, and nothing is added.
            PayForAccountDetail[] Details = this.GetITaxableAccountDetailItems(session, fPayFor.Doc, fMatched);
            if (Details != null)
            {
                foreach (PayForAccountDetail item in Details)
                {
                    // Rows are linked to matched data only for AR documents with matched data
                    // present; otherwise they keep no parent or prior total.
                    if (isAR)
                    {
                        if (fMatched != null)
                        {
                            ARMatchedData MatchedData = (ARMatchedData)fMatched;
                            IMatchedDetailData DetailMatched = null;
                            // SingleOrDefault throws if the matched data holds more than one
                            // record for the same document, type and detail line.
                            IMatchedDetailData ExistMatchedDetail = MatchedData.ARMatchedDetailData.OfType<ARMatchedDetailData>().SingleOrDefault(o => o.PayForId == fPayFor.Doc.Id && o.PayForType == item.PayForType && o.PayForDocDetailId == item.PayForDocDetailId);
                            if (ExistMatchedDetail != null)
                            {
                                DetailMatched = ExistMatchedDetail;
                                // Records with the same key in the session, other than this
                                // matched data's own record, count as paid elsewhere. For example,
                                // this record at 100 and another payment's at 250 give TotalPaid
                                // 250 and Payment 100. The reference comparison runs in memory
                                // after ToList.
                                decimal paidElsewhere = session.Query<ARMatchedDetailData>().Where(o => o.PayForId == fPayFor.Doc.Id && o.PayForType == item.PayForType && o.PayForDocDetailId == item.PayForDocDetailId).ToList().Where(o => !ReferenceEquals(o, ExistMatchedDetail)).Sum(o => o.PayAmount);
                                item.SetPayForAccountDetail(DetailMatched, paidElsewhere, fMatched, this);
                            }
                            else
                            {
                                // Records found only through the session are counted as paid
                                // before: their amounts become the row's prior total. The row gets
                                // no detail record of its own, so its Payment starts at 0.
                                List<ARMatchedDetailData> matchedDetailObjs = session.Query<ARMatchedDetailData>().Where(o => o.PayForId == fPayFor.Doc.Id && o.PayForType == item.PayForType && o.PayForDocDetailId == item.PayForDocDetailId).ToList();
                                if (matchedDetailObjs.Count > 0)
                                    item.SetPayForAccountDetail(DetailMatched, matchedDetailObjs.Sum(o => o.PayAmount), fMatched, this);
                                else
                                    item.SetPayForAccountDetail(DetailMatched, 0, fMatched, this);
                            }
                        }
                    }
                }
                // Keeps lines with a balance left, plus fully settled lines this payment shares
                // in. With Amount 500 and 300 paid elsewhere, a Payment of 200 leaves Outstanding
                // 0 but Matched true, so the line stays. With 500 paid elsewhere and Payment 0,
                // the line is dropped.
                IEnumerable<PayForAccountDetail> Detail = Details.Where(o => o.Outstanding > 0 || (o.Outstanding==0 && o.Matched));
                if (Detail != null)
                {
                    fPayForAccountDetail.AddRange(Detail);
                }
            }
        }
        ///<summary>
        /// PayForAccountDetail
        ///</summary>
        public IList<PayForAccountDetail> PayForAccountDetail
        {
            get
            {
                return this.fPayForAccountDetail;
            }
        }

        /// <summary>
        /// Each assignment goes through the Matched and Payment setters, so each row's record is
        /// removed and the totals are recomputed row by row.
        /// </summary>
        public void unmatchedAll()
        {
            foreach (var item in fPayForAccountDetail)
            {
                item.Matched = false;
            }
        }

        /// <summary>
        /// Builds the rows by journal type, with each row marked AR. INV uses invoice details and
        /// ARDN uses ARDN details. JV uses journal lines with a positive foreign net debit on the
        /// matched data's GL account, and only when the matched data is AR. Any other case returns
        /// null.
        /// </summary>
        private PayForAccountDetail[] GetITaxableAccountDetailItems(Session session, IAccountDoc Doc, IMatchedData MatchedData)
        {
            PayForAccountDetail[] Objects = null;
            switch (Doc.JournalType)
            {
                case "INV":
                    Objects = session.Query<InvoiceDetails>().Where(o => o.Invoice.Id == Doc.Id).Select(o => new PayForAccountDetail(session, o, true)).ToArray<PayForAccountDetail>();
                    isAR = true;
                    break;
                case "ARDN":             
                    Objects = session.Query<ARDNDetails>().Where(o => o.ARDN.Id == Doc.Id).Select(o => new PayForAccountDetail(session, o, true)).ToArray<PayForAccountDetail>();
                    isAR = true;
                    break;
                case "JV":
                    if (MatchedData is ARMatchedData)
                    {
                        Objects = session.Query<JournalDetail>().Where(o=>o.Journal.Id==Doc.Id && o.NetDebitForeign>0 && o.GLAccount==MatchedData.GLAccount).Select(o => new PayForAccountDetail(session, o, true)).ToArray<PayForAccountDetail>();
                        isAR = true;
                    }
                    break;
            }
            return Objects;
        }
    }
    
    ///<summary>
    /// PayForAccountDetail:
    ///</summary>
    [NonPersistent,
    DomainComponent,
    DefaultListViewOptions(allowEdit: true, newItemRowPosition: NewItemRowPosition.None)]
    public class PayForAccountDetail : PersistentBase
    {
        private ITaxableAccountDetailItem fTaxableAccountDetailItem;
        private IMatchedDetailData fMatchedDetailData;
        private IMatchedData fMatchedData;
        private bool fisAR;
        private PayForAccount fPayForAccount;
        /// <summary>
        /// Amount already paid on this line by other matched-detail records, supplied by
        /// SetPayForAccountDetail.
        /// </summary>
        private decimal fTotalPaid;
        /// <summary>
        /// Copied from the source line once, in the constructor.
        /// </summary>
        private decimal fAmount;
        public PayForAccountDetail(Session session, ITaxableAccountDetailItem TaxableAccountDetailItem, bool isAR)
            : base(session)
        {
            fTaxableAccountDetailItem = TaxableAccountDetailItem;
            fisAR= isAR;
            Amount = TaxableAccountDetailItem.Amount;
        }

        /// <summary>
        /// Null matched data or a null detail record leaves the current one in place; the parent
        /// and the prior total are always replaced.
        /// </summary>
        public void SetPayForAccountDetail(IMatchedDetailData MatchedDetailData, decimal TotalMatchedAmount, IMatchedData matchedData, PayForAccount PayForAccount)
        {
            if (matchedData != null)
                this.fMatchedData = matchedData;
            if (MatchedDetailData != null)
            {
                this.fMatchedDetailData = MatchedDetailData;
            }
            fPayForAccount = PayForAccount;
            this.fTotalPaid = TotalMatchedAmount;
        }

        [VisibleInListView(false)]
        public Guid PayForDocDetailId
        {
            get
            {
                return fTaxableAccountDetailItem.Id;
            }
        }

        [VisibleInListView(false)]
        public string PayForType
        {
            get
            {
                return (fTaxableAccountDetailItem.Doc as IAccountDoc).JournalType;
            }
        }


        public GLAccount GLAccount
        {
            get
            {
                return fTaxableAccountDetailItem.GLAccount;
            }
        }

        public String Description
        {
            get
            {
                return fTaxableAccountDetailItem.Description;
            }
        }

        public decimal TotalPaid
        {
            get
            {
                return fTotalPaid;
            }
        }

        public decimal Amount
        {
            get
            {
                return fAmount;
            }
            set
            {
                fAmount = value;
            }
        }
        public decimal Outstanding
        {
            get
            {
                // For example, Amount 1000, TotalPaid 400 and Payment 250 leave 350 outstanding.
                return Amount - fTotalPaid - Payment;
            }
        }
        [ImmediatePostData]
        public bool Matched
        {
            get
            {
                // Matched is derived, not stored: true whenever this row pays anything.
                return Payment > 0;
            }
            set
            {
                if (value)
                    MatchAll();
                else ClearMatch();
            }
        }
        private void ClearMatch()
        {
            Payment = 0;
        }
        private void MatchAll()
        {
            // With Amount 1000, TotalPaid 400 and Payment 0, this pays 600, the whole remaining
            // balance.
            Payment = Outstanding;
        }
        /// <summary>
        /// The payment's own amount less what all rows of the parent currently pay; a payment of
        /// 1000 with rows at 600 and 300 gives 100.
        /// </summary>
        public decimal GetUnmatchedAmount() {
            decimal PaymentAmount = this.fPayForAccount.Payment.Amount;
            decimal CurrPaidAmount = this.fPayForAccount.PayForAccountDetail.Sum(o => o.Payment);
            decimal UnmatchedAmount = PaymentAmount - CurrPaidAmount;
            return UnmatchedAmount;
        }
        [ImmediatePostData]
        public decimal Payment
        {
            get
            {
                // The row keeps no amount of its own; it reads through to the linked record and is
                // 0 when there is none.
                if (fMatchedDetailData != null)
                    return fMatchedDetailData.PayAmount;
                else
                    return 0;
            }
            set
            {
                //reset first
                if (fMatchedDetailData != null)
                {
                    // Any path below that sets no new amount, such as a negative value or missing
                    // matched data, leaves an existing record at 0.
                    fMatchedDetailData.PayAmount = 0;
                }
                decimal fValue = value;
                // The balance leaves out the current Payment because the new value replaces it.
                // With Amount 1000 and TotalPaid 400, entering 800 is capped at 600.
                decimal balance = Amount - this.fTotalPaid;
                if (fValue > 0)
                {
                    if (fMatchedData != null)
                    {
                        if (fMatchedDetailData == null)
                        {
                            Session session = this.Session;
                            if (this.fisAR)
                            {
                                // The new record takes its PayForId from the matched data and its
                                // GL account and document code from the source line.
                                fMatchedDetailData = new ARMatchedDetailData(session, this.fMatchedData.PayForId)
                                {
                                    GLAccount = this.fTaxableAccountDetailItem.GLAccount,
                                    PayForCode = this.fTaxableAccountDetailItem.Doc.DocCode,
                                    PaymentCode = fMatchedData.PaymentCode
                                };
                                if (fValue > balance)
                                    fValue = balance;
                                fMatchedDetailData.TaxableAccountDetailItem = this.fTaxableAccountDetailItem;
                                fMatchedDetailData.PayAmount = fValue;
                                // The capped foreign amount times the paying document's currency
                                // rate, passed to AdjustmentHelper.RoundUp with 2 places and
                                // midpoint away from zero.
                                fMatchedDetailData.PayAmountLocal = AdjustmentHelper.RoundUp(fValue*fMatchedData.GetPaymentObject().Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                                // These keys, with PayForId, are what RefreshData matches on to
                                // find this record again.
                                fMatchedDetailData.PayForDocDetailId = this.PayForDocDetailId;
                                fMatchedDetailData.PayForType = this.PayForType;
                                (fMatchedData as ARMatchedData).ARMatchedDetailData.Add(fMatchedDetailData as ARMatchedDetailData);
                            }
                            else
                            {

                            }
                        }
                        else
                        {
                            if (fValue > balance)
                                fValue = balance;
                            // An existing record is overwritten with the new capped amount, and
                            // its local amount is recomputed the same way.
                            fMatchedDetailData.PayAmount = fValue;
                            fMatchedDetailData.PayAmountLocal = AdjustmentHelper.RoundUp(fValue*fMatchedData.GetPaymentObject().Doc.CurrencyRate,2, MidpointRounding.AwayFromZero);
                        }
                    }
                }
                else
                {
                    // A zero payment on an AR row removes the record from the matched data's
                    // collection. DeleteObjectOnRemove makes the removal delete it too, and
                    // clearing the field makes Payment read 0.
                    if (fValue == 0)
                    {
                        if (this.fisAR)
                        {
                            if (fMatchedData != null)
                            {
                                (fMatchedData as ARMatchedData).ARMatchedDetailData.DeleteObjectOnRemove = true;
                                (fMatchedData as ARMatchedData).ARMatchedDetailData.BaseRemove(fMatchedDetailData as ARMatchedDetailData);
                                fMatchedDetailData = null;
                            }
                        }
                    }
                }
                // Runs after the record change so the sums include the new amount; both parent
                // setters only raise notifications.
                fPayForAccount.UnmatchedAmount = GetUnmatchedAmount();
                fMatchedData.PayForAccountAmount = fPayForAccount.TotalPayment = fPayForAccount.PayForAccountDetail.Sum(o => o.Payment);
                RaisePropertyChangedEvent("Payment");
            }
        }

        public void SyncInfo()
        {
            // Copies the matched data's current payment code onto an already linked record; the
            // cast expects an AR record.
            if (fMatchedDetailData != null)
                (fMatchedDetailData as ARMatchedDetailData).PaymentCode = fMatchedData.PaymentCode;
        }

        protected override void OnSaving()
        {
            base.OnSaving();
        }
    }
}
