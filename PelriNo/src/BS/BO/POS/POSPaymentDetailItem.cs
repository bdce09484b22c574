/*
 * Models one editable tender line in the payment dialog, kept in memory and linked back to its
 * POSPaymentInfo. Setting Amount or toggling IsSelected keeps the parent's AmountToPay equal to
 * NetTotal minus the sum of all lines, so ticking a line fills it with whatever is still owed.
 * Card fields accept swiped track text, which is split into number, holder name and expiry. The
 * line also implements ISupportBankCharges, creating a BankCharges object on demand and filling
 * its amount from the BankAccountSettings that match the preset's received account. SetDetail
 * loads a line from a saved POSPaymentDetails row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.BO.GL;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.Common;

namespace BS.BO.POS
{
    [NonPersistent, DomainComponent]
    [ProcessCurrentObject(false)]
    [Appearance("ColumnBackColor", TargetItems = "POSAccountPreset.Description", Context = "ListView", BackColor = "GradientInactiveCaption")]
    [XafDefaultProperty(nameof(IsSelected))]
    public class POSPaymentDetailItem : XPObject, INotifyPropertyChanged, ISupportBankCharges
    {
        POSPaymentInfo _PaymentInfo;
        POSPaymentDetails _Detail;

        /// <summary>
        /// paymentInfo may be null; then IsSelected ignores writes and Amount does not touch any
        /// totals.
        /// </summary>
        public POSPaymentDetailItem(POSPaymentInfo paymentInfo, Session session) : base(session)
        {
            this._PaymentInfo = paymentInfo;
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Goes through the BankChargesAccount setter, which, outside saving and loading,
            // creates the BankCharges object, so a new line starts with one holding the default
            // bank charges account.
            BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);           
        }

        public void SetDetail(POSPaymentDetails detail)
        {
            this._Detail = detail;
            // Values go through this class's setters, so Amount recomputes AmountToPay and Number
            // and HolderName run through the card parsers; BankCharges ends up as the same
            // instance the detail row holds.
            this.POSAccountPreset = detail.POSAccountPreset;
            this.Amount = detail.Amount;
            this.Number = detail.Number;
            this.HolderName = detail.HolderName;
            this.ExpiryDate = detail.ExpiryDate;
            this.Authorisation = detail.Authorisation;
            this.Pos = detail.Pos;
            BankCharges = detail.BankCharges;
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public POSPaymentDetails Detail
        {
            get { return _Detail; }
            set { _Detail = value; }
        }

        POSAccountPreset _POSAccountPreset;

        public POSAccountPreset POSAccountPreset
        {
            get { return _POSAccountPreset; }
            set { _POSAccountPreset = value; }
        }

        decimal _Amount;

        public decimal Amount
        {
            get { return _Amount; }
            set
            {
                _Amount = value;
                // Any nonzero amount, negative included, marks the line selected; writing the
                // field directly avoids re-entering the IsSelected setter.
                if (this.Amount != decimal.Zero)
                    this._IsSelected = true;
                else
                    this._IsSelected = false;
                // Sums every line's Amount, this one included. For example, NetTotal 100 with
                // lines of 60 and 0 leaves AmountToPay 40.
                if (this._PaymentInfo != null)
                    this._PaymentInfo.AmountToPay = this._PaymentInfo.NetTotal - this._PaymentInfo.PaymentItems.Sum(o => o.Amount);
                RaisePropertyChanged("_PaymentInfo.AmountToPay");
            }
        }

        bool _IsSelected;

        [ImmediatePostData]
        [XafDisplayName(" ")]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // Lines built without a POSPaymentInfo cannot be ticked.
                if (_PaymentInfo == null) return;
                this._IsSelected = value;
                // With 40 still owed, ticking fills this line with 40, and the Amount setter then
                // brings AmountToPay down to 0. A line that already held an amount gets the
                // AmountToPay last computed, which counted that amount.
                if (this.IsSelected)
                    this.Amount = this.PaymentInfo.AmountToPay;
                else
                {
                    this.PaymentInfo.AmountToPay = this._PaymentInfo.NetTotal - this._PaymentInfo.PaymentItems.Sum(o => o.Amount);
                    // Setting Amount to zero recomputes AmountToPay again, now without this line;
                    // the card details and the bank charge are then dropped.
                    this.Amount = 0.0M;
                    this.HolderName = "";
                    this.Number = "";
                    this.Authorisation = "";
                    this.ExpiryDate = "";
                    BankCharges = null;
                }
                RaisePropertyChanged("IsSelected");
            }
        }

        string _Number;

        public string Number
        {
            get { return _Number; }
            set
            {
                // Non-blank input goes through ParseCardInfo, which may also set the holder name
                // and ExpiryDate from swiped text; blank input is stored unchanged.
                if (!String.IsNullOrWhiteSpace(value))
                    this._Number = ParseCardInfo(value);
                else
                    this._Number = value;
                RaisePropertyChanged("Number");
            }
        }

        string _HolderName;

        public string HolderName
        {
            get { return _HolderName; }
            set
            {
                if (!String.IsNullOrWhiteSpace(value))
                    this._HolderName = ParseCardHolderName(value);
                else
                    this._HolderName = value;
                RaisePropertyChanged("HolderName");
            }
        }

        public string ExpiryDate { get; set; }

        public string Authorisation { get; set; }

        [Browsable(false)]
        public POSPaymentInfo PaymentInfo
        {
            get { return _PaymentInfo; }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        public int Pos { get; set; }

        /// <summary>
        /// Splits magnetic-card track text. With '^' it expects number^name^data: non-digits are
        /// stripped from the number, slashes in the name become spaces, and the first four
        /// characters of the third part are swapped pairwise. So "%B1234^AB/CD^2612" gives number
        /// 1234, holder "AB CD" and expiry "1226". With '=' only number and expiry are taken the
        /// same way. Too few parts or a data part under four characters makes the indexing throw.
        /// Other text is kept as the number.
        /// </summary>
        string ParseCardInfo(String value)
        {

            var hasCircumflex = value.Contains("^");
            var hasEqualsSign = value.Contains("=");


            if (hasCircumflex)
            {
                var values = value.Split('^');
                this._Number = Regex.Replace(values[0], "[^0-9]", "");
                this._HolderName = values[1].Replace("/", " ");
                ExpiryDate = values[2].Substring(2, 2) + values[2].Substring(0, 2);
            }
            else if (hasEqualsSign)
            {
                var values = value.Split('=');
                this._Number = Regex.Replace(values[0], "[^0-9]", "");
                ExpiryDate = values[1].Substring(2, 2) + values[1].Substring(0, 2);
            }
            else
            {
                this._Number = value;
            }
            


            return this._Number;
        }

        /// <summary>
        /// Stores and returns the name unchanged.
        /// </summary>
        string ParseCardHolderName(String value)
        {
            this._HolderName = value;
            return value;
        }

        #region Property Changed
        void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region ISupportBankCharges Members

        private BankCharges _BankCharges;
        [Aggregated]
        [VisibleInDetailView(false), VisibleInLookupListView(false)]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public BankCharges BankCharges
        {
            get { return _BankCharges; }
            set
            {              
                _BankCharges = value;
            }
        }

        IBankCharges ISupportBankCharges.BankCharges
        {
            get { return this.BankCharges; }
        }

        void ISupportBankCharges.CreateBankCharges()
        {
            this.CreateBankCharges();
        }

        private void CreateBankCharges()
        {
            // Passes this line as the owner of the new charge record.
            this._BankCharges = new BankCharges(Session, this);
        }

        GLAccount ISupportBankCharges.BankAccount
        {
            // Needs POSAccountPreset to be set.
            get { return this.POSAccountPreset.ReceivedAccount; }
        }

        decimal ISupportBankCharges.BankChargesAmount
        {
            get
            {
                if (this.BankCharges != null)
                    return this.BankCharges.Amount;
                else
                    return decimal.Zero;
            }
            // Requires BankCharges to exist; only the getter falls back to zero.
            set { this.BankCharges.Amount = value; }
        }

        [NonPersistent, ImmediatePostData]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public GLAccount BankChargesAccount
        {
            get
            {
                // Reports no account while XPO is saving or loading the object, and the setter
                // likewise ignores writes then.
                if (_BankCharges != null)
                {
                    if (!IsSaving && !IsLoading)
                        return _BankCharges.GLAccount;
                }
                return null;
            }
            set
            {
                if (!IsSaving && !IsLoading)
                {
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }

        private void EnsureBankCharges()
        {
            if (_BankCharges == null)
                CreateBankCharges();
        }

        BankChargesType ISupportBankCharges.ChargesType
        {
            get { return BankChargesType.ReceivePayment; }
        }

        Currencies ISupportBankCharges.Currency
        {
            get { return Currencies.GetLocalCurrency(Session); }
        }

        decimal ISupportBankCharges.CurrencyRate
        {
            // Charges are always in local currency, so the rate is fixed at 1.
            get { return 1M; }
        }

        #endregion

        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public PelriNo.BO.GL.BankAccountSettings BankSetting 
        { get { return this.POSAccountPreset?.ReceivedAccount == null ? null : this.Session.Query<PelriNo.BO.GL.BankAccountSettings>().Where(o => o.GLAccount == this.POSAccountPreset.ReceivedAccount).FirstOrDefault(); } }


        /// <summary>
        /// Refreshes the charge from the matching bank setting. A BankCharges text ending in "%" is
        /// worked out against Amount through the discount helper. Any other text is parsed as a
        /// fixed amount with decimal.Parse, which throws on non-numeric text. With no setting or an
        /// empty charge text, an existing charge is set to zero.
        /// </summary>
        public void UpdateBankChargesAmount()
        {
            if (this.BankSetting?.BankChargesAccount != null)
                BankChargesAccount = this.BankSetting.BankChargesAccount;

            if (this.BankSetting != null && !string.IsNullOrEmpty(this.BankSetting.BankCharges))
            {
                EnsureBankCharges();
                if (this.BankSetting.BankCharges.EndsWith("%"))
                    BankCharges.Amount =
                        DiscountHelper.GetDiscountAmount(Amount, this.BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                else
                    BankCharges.Amount = decimal.Parse(this.BankSetting.BankCharges);
            }
            else if (BankCharges != null)
                BankCharges.Amount = decimal.Zero;

            RaisePropertyChanged("BankChargesAmount");
            
        }
    }
}
