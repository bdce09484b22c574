/*
 * Represents one creditor deposit offered for selection, wrapping an APDeposits record and the
 * outstanding balance given at construction. Most display properties read straight through to that
 * deposit, while Amount and AmountLocal fall back to the deposit's values until they are
 * overridden. TakenAmt is the amount the user applies, and TakenAmtLocal converts it with the
 * deposit's currency rate on every read. Changes to Amount, AmountLocal and TakenAmt raise
 * PropertyChanged so that bound views refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using Newtonsoft.Json;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Interfaces;

namespace PelriNo.BO.AP
{
    [DomainComponent]
    [ProcessCurrentObject(false)]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    public class APDepositOutstandingItem : IDepositOutstandingItem, IIsChecked, INotifyPropertyChanged
    {
        private APDeposits _Doc;
        private decimal _Amount;
        private decimal _AmountLocal;
        private decimal _InvAmount;
        private decimal _TakenAmt;
        private decimal _TakenAmtLocal;

        /// <summary>
        /// doc must not be null, because every read-through property except Company dereferences it
        /// directly.
        /// </summary>
        public APDepositOutstandingItem(APDeposits doc, decimal totalOutstanding)
        {
            _Doc = doc;
            Outstanding = totalOutstanding;
        }

        [VisibleInListView(true)]
        [VisibleInDetailView(false)]
        public bool Checked { get; set; }

        /// <summary>
        /// Editing is disabled when the deposit rate is 1, when the item is a PO or GRN, or when
        /// the deposit rate equals InvCurrencyRate.
        /// </summary>
        [VisibleInListView(true)]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("DepositOutstandingItem_ForexPostingDate_Disabled",
            Enabled = false, Criteria = "Doc.CurrencyRate = 1 Or IsPOGRN Or Doc.CurrencyRate = InvCurrencyRate")]
        [VisibleInDetailView(false)]
        public DateTime ForexPostingDate { get; set; }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool HiddenChecked { get; set; }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool IsTransferred { get; set; }

        [ModelDefault("GroupIndex", "0")] public GLAccount Company => _Doc?.Creditor.GLAccount;

        [ModelDefault("GroupIndex", "1")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string DocumentCode => _Doc.DocCode;

        [XafDisplayName("Doc #")] public APDeposits Doc => _Doc;

        [XafDisplayName("Date")] public DateTime DocumentDate => _Doc.DocDate;

        [VisibleInListView(false)] public Guid Id => _Doc.Id;

        [XafDisplayName("Payment To")] public GLAccount GLAccount => _Doc.GLAccount;

        public string Description => _Doc.Description;

        public string ReferenceNo => _Doc.ReferenceNo;

        /// <summary>
        /// A stored value of 0 means "not overridden", and the getter then returns the deposit's
        /// Amount, so setting 0 restores the default. For example, with a deposit of 500 and
        /// nothing set, Amount reads 500.
        /// </summary>
        public decimal Amount
        {
            get => _Amount == 0 ? _Doc.Amount : _Amount;
            set
            {
                _Amount = value;
                RaisePropertyChangedEvent(nameof(Amount));
            }
        }

        [XafDisplayName("AmtL")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ToolTip("Amount Local")]
        public decimal AmountLocal
        {
            // Uses the same fallback as Amount, but with the deposit's TotalAmountLocal.
            get => _AmountLocal == 0 ? _Doc.TotalAmountLocal : _AmountLocal;
            set
            {
                _AmountLocal = value;
                RaisePropertyChangedEvent(nameof(AmountLocal));
            }
        }

        [VisibleInListView(false)]
        public decimal InvAmount
        {
            // A plain field with no change notification, unlike Amount and TakenAmt.
            get => _InvAmount;
            set => _InvAmount = value;
        }

        [VisibleInListView(false)] public bool IsPOGRN { get; set; }

        [VisibleInListView(false)] public DateTime InvDate { get; set; }

        [VisibleInListView(false)] public decimal InvCurrencyRate { get; set; }

        /// <summary>
        /// Shown in red whenever the value is above zero.
        /// </summary>
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("Outstanding_Highlight_Red", Criteria = "Outstanding > 0",
            FontColor = "Red")]
        public decimal Outstanding { get; set; }

        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("TakenAmt_Bold", FontStyle = FontStyle.Bold,
            BackColor = "LightGreen")]
        [XafDisplayName("Deposit Amt")]
        public decimal TakenAmt
        {
            get => _TakenAmt;
            set
            {
                _TakenAmt = value;
                RaisePropertyChangedEvent(nameof(TakenAmt));
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("TakenAmtLocal_Bold", FontStyle = FontStyle.Bold,
             BackColor = "LightGreen")]
        [XafDisplayName("Deposit Amt Local")]
        public decimal TakenAmtLocal
        {
            // Recomputed on each read as TakenAmt times the deposit's rate, with a rate of 0
            // treated as 1, then passed through AdjustmentHelper.RoundUp to 2 places. For example,
            // TakenAmt 100 at rate 4.25 gives 425.00. The result is cached in _TakenAmtLocal, and
            // no change event is raised for it.
            get {
                var localexcRate = _Doc.CurrencyRate == 0 ? 1 : _Doc.CurrencyRate;
                _TakenAmtLocal = Common.AdjustmentHelper.RoundUp(this._TakenAmt * localexcRate, 2, MidpointRounding.AwayFromZero);
                return _TakenAmtLocal;
            }
        }

        /// <summary>
        /// Exposes the wrapped deposit as the account document to code that works through the
        /// interface.
        /// </summary>
        IAccountDoc IDepositOutstandingItem.AccountDoc => Doc;

        public decimal GetTakenAmountBeforeTax()
        {
            return Common.AdjustmentHelper.RoundUp(this.TakenAmt * this.Amount / this.Amount, 2, MidpointRounding.AwayFromZero);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChangedEvent(string propertyName)
        {
            // Checks for subscribers first, because invoking a null event delegate would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
