/*
 * A non-persistent list row wrapping one creditor deposit so that it can be picked and allocated
 * to a payment. Most read-only properties forward to the wrapped deposit. Amount and AmountLocal
 * can be overridden, and a zero override falls back to the deposit's value. TakenAmt is the
 * editable allocation and raises PropertyChanged so the list refreshes. TakenAmtLocal converts it
 * at the deposit's rate. CreditorDepositInquiry creates each row with its remaining balance and
 * sets TakenAmt, Checked, HiddenChecked and IsTransferred from existing links.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.Common;

namespace PelriNo.BO.AP
{
    [DomainComponent]
    [ProcessCurrentObject(false)]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    public class CreditorDepositOutstanding : IIsChecked, INotifyPropertyChanged
    {
        private CreditorDeposits _Doc;
        private decimal _Amount;
        private decimal _AmountLocal;
        private decimal _TakenAmt;
        private decimal _TakenAmtLocal;

        /// <summary>
        /// doc must not be null. Every getter except Company dereferences it without a check.
        /// </summary>
        public CreditorDepositOutstanding(CreditorDeposits doc, decimal totalOutstanding)
        {
            _Doc = doc;
            Outstanding = totalOutstanding;
        }

        [VisibleInListView(true), VisibleInDetailView(false)]
        public bool Checked { get; set; }

        /// <summary>
        /// Set together with Checked when the row is loaded from an existing link. It is never
        /// shown, so it keeps the earlier selection even after the user unchecks the row or zeroes
        /// its amount.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        public bool HiddenChecked { get; set; }

        [VisibleInListView(false), VisibleInDetailView(false)]
        public bool IsTransferred { get; set; }

        [ModelDefault("GroupIndex", "0")]
        public GLAccount Company
        {
            // Only a null deposit is checked here; the deposit's Creditor is dereferenced
            // directly.
            get { return _Doc == null ? default(GLAccount) : _Doc.Creditor.GLAccount; }
        }

        [ModelDefault("GroupIndex", "1")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string DocumentCode
        {
            get { return _Doc.DocCode; }
        }

        [XafDisplayName("Doc #")]
        public CreditorDeposits Doc
        {
            get { return _Doc; }
        }

        [XafDisplayName("Date")]
        public DateTime DocumentDate
        {
            get { return _Doc.DocDate; }
        }

        [VisibleInListView(false)]
        public Guid Id
        {
            get { return _Doc.Id; }
        }
        
        [XafDisplayName("Deposit To")]        
        public GLAccount GLAccount
        {
            get { return _Doc.GLAccount; }
        }

        public string Description
        {
            get { return _Doc.Description; }
        }

        public string ReferenceNo
        {
            get { return _Doc.ReferenceNo; }
        }

        public decimal Amount
        {
            // Zero means "not overridden", so setting Amount to 0 shows the deposit's own amount
            // again.
            get { return _Amount == 0 ? _Doc.Amount : _Amount; }
            set
            {
                _Amount = value;
                RaisePropertyChangedEvent("Amount");
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [XafDisplayName("AmtL")]
        [ToolTip("Amount Local")]
        public decimal AmountLocal
        {
            get { return _AmountLocal == 0 ? _Doc.AmountLocal : _AmountLocal; }
            set
            {
                _AmountLocal = value;
                RaisePropertyChangedEvent("AmountLocal");
            }
        }

        /// <summary>
        /// Rendered in red whenever some balance is left.
        /// </summary>
        [Appearance("Outstanding_Highlight_Red", Criteria = "Outstanding > 0", FontColor = "Red")]
        public decimal Outstanding { get; set; }

        [Appearance("TakenAmt_Bold", FontStyle = FontStyle.Bold, BackColor = "LightGreen")]
        [XafDisplayName("Deposit Amt")]
        public decimal TakenAmt
        {
            get { return _TakenAmt; }
            set
            {
                _TakenAmt = value;
                RaisePropertyChangedEvent("TakenAmt");
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("TakenAmtLocal_Bold", FontStyle = FontStyle.Bold, BackColor = "LightGreen")]
        [XafDisplayName("Deposit Amt Local")]
        public decimal TakenAmtLocal
        {
            get
            {
                // A rate of 0 is treated as 1. Example: TakenAmt 100 at rate 4.2 gives 420,
                // rounded to 2 decimals. The result is stored in _TakenAmtLocal on every read, and
                // changing TakenAmt raises no notification for this property.
                var currRate = _Doc.CurrencyRate == 0 ? 1 : _Doc.CurrencyRate;
                return _TakenAmtLocal = AdjustmentHelper.RoundUp(_TakenAmt * currRate, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// The null-conditional call skips the raise when no handler is attached.
        /// </summary>
        private void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
