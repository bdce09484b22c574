/*
 * Lists a debtor's deposits that still have money left, so an AR receipt can choose which deposits
 * to draw from. The ARReceipt setter on DebtorDepositInquiry records the receipt and debtor ids
 * that the queries filter on. ReloadData then totals what non-cancelled receipts have drawn from
 * each deposit and wraps each deposit with a positive balance in a DebtorDepositOutstanding row.
 * It also re-applies the amounts this receipt already took. DebtorDepositItems shows those rows,
 * and GetDepositItems on the inquiry returns the rows to keep.
 */
using System.Collections.Generic;
using System.Linq;
#region using directives
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using PelriNo.Attributes;
#endregion

namespace PelriNo.BO.AR
{
  
    [DomainComponent]
    public class DebtorDepositItems : PelriNo.Sys.Interfaces.IDefaultEditMode
    {
        public IList<DebtorDepositOutstanding> DebtorDepositOutstanding { get; set; }

        /// <summary>
        /// Reloads first so the rows are current; the property then holds the same list object as
        /// the inquiry, so ticks and amounts edited through it are what inquiry.GetDepositItems
        /// filters.
        /// </summary>
        public void GetDepositItems(DebtorDepositInquiry inquiry)
        {
            inquiry.ReloadData();
            DebtorDepositOutstanding = inquiry.OutstandingItems;
        }
    }

    [DomainComponent]
    [ProcessCurrentObject(false)]
    [DefaultListViewOptions(DevExpress.ExpressApp.MasterDetailMode.ListViewOnly, true, DevExpress.ExpressApp.NewItemRowPosition.None)]
    public class DebtorDepositOutstanding : Common.IIsChecked, System.ComponentModel.INotifyPropertyChanged
    {
        DebtorDeposits _Doc;
        decimal _Amount;
        decimal _AmountLocal;
        /// <summary>
        /// totalOutstanding is the balance worked out by ReloadData; the deposit itself supplies
        /// the read-only columns below.
        /// </summary>
        public DebtorDepositOutstanding(DebtorDeposits doc, decimal totalOutstanding)
        {
            _Doc = doc;
            Outstanding = totalOutstanding;
        }

        [VisibleInListView(true)]
        [VisibleInDetailView(false)]
        public bool Checked { get; set; }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool HiddenChecked { get; set; }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool IsTransferred { get; set; }

        [ModelDefault("GroupIndex", "0")]
        public GL.GLAccount Company => _Doc?.Debtor.GLAccount;

        [ModelDefault("GroupIndex", "1")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string DocumentCode => _Doc.DocCode;

        [XafDisplayName("Doc #")]
        public DebtorDeposits Doc => _Doc;

        [XafDisplayName("Date")]
        public DateTime DocumentDate => _Doc.DocDate;

        [VisibleInListView(false)]
        public System.Guid Id => _Doc.Id;

        [XafDisplayName("Deposit To")]
        public GL.GLAccount GLAccount => _Doc.GLAccount;

        public string Description => _Doc.Description;

        public string ReferenceNo => _Doc.ReferenceNo;

        /// <summary>
        /// A stored value of zero falls back to the deposit's own Amount, so setting Amount to 0
        /// shows the deposit amount again rather than zero.
        /// </summary>
        public decimal Amount { get => _Amount == decimal.Zero ? _Doc.Amount : _Amount;
            set {
                _Amount = value;
                RaisePropertyChangedEvent("Amount");
            } }

        /// <summary>
        /// Same zero fallback as Amount, using the deposit's AmountLocal.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("AmtL")]
        [ToolTip("Amount Local")]
        public decimal AmountLocal { get => _AmountLocal == decimal.Zero ? _Doc.AmountLocal : _AmountLocal;
            set {
                _AmountLocal = value;
                RaisePropertyChangedEvent("AmountLocal");
            } }

        /// <summary>
        /// Set once by the constructor and raises no change event; rows built by ReloadData always
        /// start above zero, so they show in red.
        /// </summary>
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("Outstanding_Highlight_Red", Criteria = "Outstanding > 0", FontColor = "Red")]
        public decimal Outstanding { get; set; }

        decimal _TakenAmt;
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("TakenAmt_Bold", FontStyle = System.Drawing.FontStyle.Bold, BackColor = "LightGreen")]
        [XafDisplayName("Deposit Amt")]
        public decimal TakenAmt {
            get => _TakenAmt;
            set {
                _TakenAmt = value;
                RaisePropertyChangedEvent("TakenAmt");
            } }

        decimal _TakenAmtLocal;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("TakenAmtLocal_Bold", FontStyle = System.Drawing.FontStyle.Bold, BackColor = "LightGreen")]
        [XafDisplayName("Deposit Amt Local")]
        public decimal TakenAmtLocal {
            // Recomputed on every read as TakenAmt times the deposit's currency rate, with a zero
            // rate treated as 1, passed to AdjustmentHelper.RoundUp at 2 decimals. For example,
            // TakenAmt 50 at rate 4.2 gives 210. No change event is raised for it when TakenAmt
            // changes.
            get {
                var m = _Doc.CurrencyRate == decimal.Zero ? decimal.One : _Doc.CurrencyRate;
                return _TakenAmtLocal = Common.AdjustmentHelper.RoundUp(_TakenAmt * m, 2, MidpointRounding.AwayFromZero);
            }
        }

        void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    [NonPersistent]
    public class DebtorDepositInquiry : PersistentBase
    {
        /// <summary>
        /// Stays null until ReloadData runs; GetDepositItems returns an empty list in that state.
        /// </summary>
        List<DebtorDepositOutstanding> _OutstandingItems;
        Guid _CurrentDocumentId;
        Guid _CompanyId;
        decimal _KnockOffAmount;
        private ARReceipt _ARReceipt;

        public DebtorDepositInquiry(Session session)
            : base(session)
        {
            
        }

        public ARReceipt ARReceipt
        { 
            get => _ARReceipt; 
            set
            {
                _ARReceipt = value;
                // Reads the receipt at once, so assigning null throws; the ids are captured at
                // assignment, and later changes to the receipt's debtor are not picked up until it
                // is assigned again.
                _CurrentDocumentId = _ARReceipt.Id;
                _CompanyId = _ARReceipt.Debtor.Id;
                _KnockOffAmount = _ARReceipt.DueAmount;
            } 
        }

        public List<DebtorDepositOutstanding> OutstandingItems => _OutstandingItems;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a row is kept if it is ticked with a positive
        /// amount, or if it was ticked on load (HiddenChecked) and its amount is now zero. That
        /// lets a caller see an existing link whose amount was cleared.
        /// </summary>
        public IList<DebtorDepositOutstanding> GetDepositItems()
        {
            if (_OutstandingItems == null)
                return new List<DebtorDepositOutstanding>();

            var items = _OutstandingItems.Where(o => (o.Checked && o.TakenAmt > 0) || o.HiddenChecked && o.TakenAmt == 0).ToList();
            return items;
        }

        public void ReloadData()
        {
            // Sum what every live receipt has already drawn from each deposit; the receipt
            // being edited is counted here and taken back out below.
            var depositsDocs = new XPQuery<DebtorDepositLink>(Session)
                .Where(m => m.ARReceipt.IsCancelled == false)
                .GroupBy(m => m.Deposit.Id)
                .Select(g => new { PaymentId = g.Key, TotalPaid = g.Sum(m => m.DepositAmount) })
                .ToDictionary(o => o.PaymentId, o => o.TotalPaid);

            //now check for current opened candidates
            var list = new XPQuery<DebtorDepositLink>(Session)
                 .Where(o => o.ARReceipt != null && o.ARReceipt.IsCancelled == false && o.ARReceipt.Id == _CurrentDocumentId).Select(o => new { Deposit = o }).ToList();
            // The current receipt is counted above, so any amount found here is taken back out
            // of the total so its own links are not counted as used.
            foreach (var o in list)
            {
                // A deposit with no live link has no key, so only deposits already in the totals
                // are adjusted.
                if (depositsDocs.ContainsKey(o.Deposit.Deposit.Id))
                    depositsDocs[o.Deposit.Deposit.Id] -= o.Deposit.DepositAmount;
            }

            //then get the database candidates
            var docsList = new XPQuery<DebtorDeposits>(Session).Where(o => o.Debtor.Id == _CompanyId && o.IsCancelled == false).Select(o => new DebtorDepositDocInquiryResult { Deposit = o, Outstanding = o.Amount - (o.TotalRefund + o.TotalForfeit) }).ToList();
            // Outstanding starts as Amount less refunds and forfeits, then less what other
            // receipts drew. Example: deposit 1000, refund 100, other receipts 300, this receipt
            // 200 gives 600, since this receipt's 200 was taken back out.
            foreach (var o in docsList)
            {
                if (depositsDocs.ContainsKey(o.Deposit.Id))
                    o.Outstanding -= depositsDocs[o.Deposit.Id];
            }
            // Only positive balances become rows; because this receipt's share is excluded, a
            // deposit it alone used up still appears so it can be edited.
            _OutstandingItems = docsList
                .Where(o => o.Outstanding > 0)
                .Select(o => new DebtorDepositOutstanding(o.Deposit, o.Outstanding)).ToList();
            // Must run after the rows exist, since it writes this receipt's amounts into them.
            LoadCurrentKnockOffInfo();
        }

        private void LoadCurrentKnockOffInfo()
        {
            //do not forget to keep existing sets
            if (ARReceipt != null)
            {
                // Saved links of this receipt come from the database; unsaved links in the
                // receipt's collection (with no ARReceipt set yet) are added next.
                var list = new XPQuery<DebtorDepositLink>(Session).
                    Where(o => o.ARReceipt != null && o.ARReceipt.IsCancelled == false && o.ARReceipt.Id == _CurrentDocumentId).Select(o => new { Deposit = o }).
                    ToList();

                if (_ARReceipt.DebtorDepositLinks != null && _ARReceipt.DebtorDepositLinks.Count() > 0)
                { 
                    var list1 = _ARReceipt.DebtorDepositLinks.Where(m => m.ARReceipt == null).Select(m => new { Deposit = m }).ToList();
                    if (list1.Count() > 0) list.AddRange(list1);
                }

                foreach (var dtl in list)
                {
                    // There is one row per deposit, so at most one match; a deposit with no row,
                    // such as a cancelled one, is skipped.
                    var item = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (item != null)
                    {
                        item.TakenAmt = dtl.Deposit.DepositAmount;
                        // Both flags come from the link amount, so HiddenChecked remembers that
                        // the row was ticked on load even if the user later unticks it.
                        item.Checked = item.HiddenChecked = dtl.Deposit.DepositAmount > 0 ? true : false;
                        // Only links already saved against a receipt are marked as transferred;
                        // unsaved links are not.
                        if (dtl.Deposit.ARReceipt != null) item.IsTransferred = true;
                    }
                }
            }
        }

        /// <summary>
        /// Holds each deposit with a mutable Outstanding so the query result can be reduced in
        /// place before rows are built.
        /// </summary>
        private class DebtorDepositDocInquiryResult
        {
            public DebtorDeposits Deposit { get; set; }
            public decimal Outstanding { get; set; }
        }
    }

}
