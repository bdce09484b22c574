/*
 * FakePayment is an in-memory placeholder payment tied to a GL account, and optionally a project,
 * with no document, an empty knockoff id and zero amounts. Knockoff matches one payment against
 * the items it can pay for. RefreshData asks the abstract queries for detail rows and summaries,
 * attaches to each row its existing matched record and summary, then filters the rows and sorts
 * them by date into KnockoffItems. AutoMatch, RematchAll, SyncMatchedData, UpdateRemarkValue and
 * GetUnmatchedAmount all work on that current list, so they see nothing until RefreshData has run.
 * CreateMatchedData adds new matched records to the collection passed to the constructor.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Interfaces;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using Xpand.Persistent.Base.General;

namespace PelriNo.BO
{
    [NonPersistent]
    public class FakePayment : PersistentBase, IPayment, IKnockoffObject
    {
        GLAccount _GLAccount;
        Project _Project;
        /// <summary>
        /// Both constructors borrow the account's Session, so glaccount must not be null, and the
        /// fake lives in the same session as the account.
        /// </summary>
        public FakePayment(GLAccount glaccount) : base(glaccount.Session) { _GLAccount = glaccount; }
        public FakePayment(GLAccount glaccount, Project project) : base(glaccount.Session) { _GLAccount = glaccount; _Project = project; }

        #region IPayment Members

        public Guid KnockoffRefId
        {
            // An empty Guid means no real record backs this payment.
            get { return Guid.Empty; }
        }

        public IAccountDoc Doc
        {
            get { return null; }
        }

        public GLAccount KnockoffAccount
        {
            get { return _GLAccount; }
        }

        public decimal Amount
        {
            get { return decimal.Zero; }
        }

        public string ReferenceNo
        {
            get { return string.Empty; }
        }

        [ToolTip("Amount Local")]
        [XafDisplayName("AmtL")]
        public decimal AmountLocal
        {
            get { return decimal.Zero; }
        }

        #endregion

        /// <summary>
        /// Kept only in memory; the setter notifies through PersistentBase's change event.
        /// </summary>
        decimal _UnmatchAmount;

        [XafDisplayName("Unmatched Amount")]
        [NonPersistent, VisibleInListView(false), ModelDefault("AllowEdit", "false"), Browsable(false)]
        public decimal UnmatchAmount
        {
            get { return _UnmatchAmount; }
            set 
            { 
                _UnmatchAmount = value;
                RaisePropertyChangedEvent("UnmatchAmount");
            }
        }

        public Project Project
        {
            get { return _Project; }
        }
    }
    [DomainComponent]
    public abstract class Knockoff : IPaymentOwner, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the flag is shared by every Knockoff instance; changing it in one view
        /// affects the next refresh of all others. It defaults to true.
        /// </summary>
        static bool _ShowOutstandingOnly = true;

        IPayment _UnmatchedObject;
        /// <summary>
        /// The element class of this collection decides what type CreateMatchedData creates.
        /// </summary>
        protected XPBaseCollection _MatchedDataSource;

        public abstract IEnumerable<IMatchedData> GetPayForData(Guid payforId);
        public abstract IMatchedData[] GetPaymentData(Guid paymentId);
        protected abstract KnockoffSummary[] GetKnockoffSummary(Session session, GLAccount knockoffAccount, Guid excludePaymentFrom);
        protected abstract KnockoffDetailItem[] GetKnockoffDetails(Session session, Guid paymentId, GLAccount glaccount);

        /// <summary>
        /// Rebuilt by RefreshData and exposed directly through KnockoffItems.
        /// </summary>
        List<KnockoffDetailItem> _KnockoffItems = new List<KnockoffDetailItem>();

        protected Knockoff(IPayment payment, XPBaseCollection matchedData)
        {
            _UnmatchedObject = payment;
            _MatchedDataSource = matchedData;
        }
        [ImmediatePostData]
        public bool ShowOutstandingOnly 
        {
            get { return _ShowOutstandingOnly; }
            set 
            { 
                _ShowOutstandingOnly = value;
                // Changing the filter reloads the list straight away.
                RefreshData();
            } 
        }
        public decimal GetUnmatchedAmount()
        {
            // Example: a payment of 1000 with list rows paying 300 and 200 leaves 500. Only rows
            // in the current, possibly filtered, list are counted.
            decimal totalpaymentamount = _UnmatchedObject.Amount;
            decimal totalinvoicepayment = _KnockoffItems.Sum(o => o.Payment);
            return totalpaymentamount - totalinvoicepayment;
        }
        public void RefreshData()
        {
            try
            {
                // Refreshing fires before the list is cleared, and Refreshed fires in the finally
                // block even if a query throws.
                if (Refreshing != null)
                    Refreshing(this, EventArgs.Empty);
                _KnockoffItems.Clear();
                Guid payforid = _UnmatchedObject.KnockoffRefId;
                GLAccount knockoffaccount = _UnmatchedObject.KnockoffAccount;
                // The payment must be an XPO object; otherwise this cast throws.
                Session session = ((IXPSimpleObject)Payment).Session;
                KnockoffDetailItem[] details = GetKnockoffDetails(session, payforid, knockoffaccount);
                IPaymentOwner owner = this;
                // Summaries are read for the same account, passing the payment's own id so that it
                // is excluded.
                KnockoffSummary[] summaries = GetKnockoffSummary(session, Payment.KnockoffAccount, payforid);
                int count = details.Count();
                for (int i = 0; i < count; i++)
                {
                    KnockoffDetailItem item = details[i];
                    Guid payforrefid = item.PayFor.KnockoffRefId;
                    // Looks up the existing matched record by the row's pay-for id; the first
                    // match wins, and null means the row is not yet matched.
                    IMatchedData matcheditem = _MatchedDataSource.OfType<IMatchedData>().ToArray().Where(o => o.PayForId == payforrefid).FirstOrDefault();
                    KnockoffSummary summary = summaries.Where(o => o.PayForId == payforrefid).FirstOrDefault();
                    item.SetPaymentInfo(owner, matcheditem, summary);
                }
                // The outstanding filter keeps rows still owing more than zero, plus rows already
                // matched, so current matches stay visible; both branches order by PayForDate
                // ascending.
                if (ShowOutstandingOnly)
                    _KnockoffItems.AddRange(details.Where(o => o.Outstanding > decimal.Zero || o.MatchedData != null).OrderBy(o => o.PayForDate));
                else
                    _KnockoffItems.AddRange(details.OrderBy(o => o.PayForDate));
                RaisePropertyChangedEvent("KnockoffItems");
            }
            finally
            {
                if (Refreshed != null)
                    Refreshed(this, EventArgs.Empty);
            }
        }

        public void UpdateRemarkValue(string remark)
        {
            // A null or empty remark leaves every row's ARRemark unchanged.
            if (!string.IsNullOrEmpty(remark))
            {
                foreach (KnockoffDetailItem detail in KnockoffItems)
                    detail.ARRemark = remark;
            }
        }
        #region INotifyPropertyChanged Members
        internal void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public event EventHandler Refreshing;

        public event EventHandler Refreshed;

        public IMatchedData CreateMatchedData()
        {
            // The new record is created in the payment's session using the collection's class
            // info, then added to the collection before it is returned.
            Session session = ((IXPSimpleObject)_UnmatchedObject).Session;
            DevExpress.Xpo.Metadata.XPClassInfo info = _MatchedDataSource.GetObjectClassInfo();
            IMatchedData m = (IMatchedData)info.CreateNewObject(session);
            ((IList)_MatchedDataSource).Add(m);
            return m;
        }

        #region IPaymentOwner member
        [VisibleInListView(false),
        VisibleInDetailView(false)]
        public IPayment Payment
        {
            get { return _UnmatchedObject; }
        }
        public IList<KnockoffDetailItem> KnockoffItems
        {
            get { return _KnockoffItems; }
        }

        [Browsable(false)]
        public XPBaseCollection MatchedDataSource
        {
            get => _MatchedDataSource;
        }

        /// <summary>
        /// Each row pushes its own match state through SyncMatchInfo.
        /// </summary>
        public void SyncMatchedData()
        {
            foreach (KnockoffDetailItem item in KnockoffItems)
            {
                item.SyncMatchInfo();
            }
        }
        public void AutoMatch()
        {
            foreach (KnockoffDetailItem detail in KnockoffItems)
            {
                // All payments are cleared first so that allocation starts from the full payment
                // amount.
                detail.Payment = decimal.Zero;
            }
            foreach (KnockoffDetailItem detail in KnockoffItems)
            {
                // Rows are matched in list order, which is oldest date first, and matching stops
                // at the first row whose AutoMatch returns false.
                bool ok = detail.AutoMatch();
                if (!ok)
                    break;
            }
        }

        public void RematchAll()
        {
            // Saves every positive payment and zeroes them all, then assigns the saved amounts
            // back, so that each one passes through the Payment setter again with the others
            // cleared; rows at zero are left alone.
            Dictionary<KnockoffDetailItem, decimal> reduce = new Dictionary<KnockoffDetailItem, decimal>();
            foreach (KnockoffDetailItem item in this.KnockoffItems)
            {
                if (item.Payment > decimal.Zero)
                {
                    reduce.Add(item, item.Payment);
                    item.Payment = decimal.Zero;
                }
            }
            foreach (KnockoffDetailItem item in reduce.Keys)
            {
                item.Payment = reduce[item];
            }
        }
        #endregion
    }
}
