/*
 * Records a creditor payment made before the system cutoff date, acting as an opening-balance
 * document that later documents can be knocked off against. A single Amount value drives every
 * total. The foreign totals are set to that amount with zero tax. The local totals are the amount
 * multiplied by CurrencyRate and rounded to two places. They are recomputed when Amount or
 * CurrencyRate changes. Saving clears the GL account before handing the record to a helper. The
 * knockoff view reports the creditor's account and the totals net of withholding tax.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AP
{
    // The calculated members fix the tax total at TotalAmount * 0, so the subtotal, net and
    // tax-exclusive totals all equal TotalAmount. Each local counterpart multiplies by
    // CurrencyRate.
    [SysaVelStarterPackModule("")]
    [SysaVelModule(new ModuleValue[] { ModuleValue.AP })]
    [NavigationItem("AP")]
    [VisibleInReports]
    [DisplayName("Past Pay Bills")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [FriendlyKeyProperty(nameof(DocCode))]
    [CalculatedMember(nameof(TotalAmount), typeof(CurrencyCalculator), nameof(Amount))]
    [CalculatedMember(nameof(TotalAmountLocal), typeof(CurrencyCalculator), nameof(TotalAmount) + " * " + nameof(CurrencyRate))]

    [CalculatedMember(nameof(TaxExclusiveTotalAmount), typeof(CurrencyCalculator), nameof(TotalAmount))]
    [CalculatedMember(nameof(TaxExclusiveTotalAmountLocal), typeof(CurrencyCalculator), nameof(TotalAmount) + " * " + nameof(CurrencyRate))]

    [CalculatedMember(nameof(SubtotalAmount), typeof(CurrencyCalculator), nameof(TotalAmount))]
    [CalculatedMember(nameof(SubtotalAmountLocal), typeof(CurrencyCalculator), nameof(TotalAmount) + " * " + nameof(CurrencyRate))]

    [CalculatedMember(nameof(TaxTotalAmount), typeof(CurrencyCalculator), nameof(TotalAmount) + " * 0")]
    [CalculatedMember(nameof(TaxTotalAmountLocal), typeof(CurrencyCalculator), nameof(TaxTotalAmount) + " * " + nameof(CurrencyRate))]

    [CalculatedMember(nameof(NetTotalAmount), typeof(CurrencyCalculator), nameof(TotalAmount))]
    [CalculatedMember(nameof(NetTotalAmountLocal), typeof(CurrencyCalculator), nameof(TotalAmount) + " * " + nameof(CurrencyRate))]
    [OnlineVideo(typeof(PastAPPayment))]
    public class PastAPPayment : Payment, IOpeningBalance, IPayment, IKnockoffObject
    {
        public PastAPPayment(Session session)
            : base(session)
        {
            IsCreditorRequired = true;
        }
        decimal _UnmatchAmount;
        // Not persisted, so the value exists only on the in-memory object and starts at zero after
        // a reload.
        [NonPersistent, VisibleInListView(false), ModelDefault("AllowEdit", "false")]
        [Browsable(false)]
        [XafDisplayName("Unmatched Amount")]
        public decimal UnmatchAmount
        {
            get => _UnmatchAmount;
            set
            {
                _UnmatchAmount = value;
                RaisePropertyChangedEvent(nameof(UnmatchAmount));
            }
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // A new record defaults to the day before the cutoff date, so it falls in the
            // pre-cutoff period.
            DocDate = AppData.GetCutoffDate(Session).AddDays(-1);
            GLAccount = null;
        }
        protected override void OnSaving()
        {
            // GLAccount is cleared on every save, including records created before this default
            // applied. The knockoff account comes from the creditor instead.
            GLAccount = null;
            InheritanceHelper.PostAPPaymentToPayment(this);
            base.OnSaving();
        }
        [NonPersistent, VisibleInListView(false)]
        public decimal Amount
        {
            get => TotalAmount;
            set
            {
                TaxTotalAmount = 0;
                // Setting 100 gives TotalAmount, SubtotalAmount and NetTotalAmount of 100 with a
                // tax total of 0.
                TotalAmount = SubtotalAmount = NetTotalAmount = value;
                UpdateLocalAmount();
            }
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // The Amount setter refreshes the local totals itself, so only a rate change needs
            // handling here.
            if (propertyName == nameof(CurrencyRate))
            {
                UpdateLocalAmount();
            }
        }
        void UpdateLocalAmount()
        {
            TaxTotalAmountLocal = 0;
            // With an amount of 100 at a rate of 1.5, every local total becomes 150.00 and the
            // local tax total stays 0.
            var amount = AdjustmentHelper.RoundUp(TotalAmount * CurrencyRate, 2, MidpointRounding.AwayFromZero);
            TotalAmountLocal = SubtotalAmountLocal = NetTotalAmountLocal = amount;
        }

        Guid IKnockoffObject.KnockoffRefId => Id;
        BO.GL.GLAccount IKnockoffObject.KnockoffAccount => Creditor?.GLAccount;
        IAccountDoc IKnockoffObject.Doc => this;
        // Withholding tax is subtracted, so a total of 100 with 5 withheld leaves 95 to knock off.
        decimal IKnockoffObject.Amount => TotalAmount - WTaxTotalAmount;
        decimal IKnockoffObject.AmountLocal => TotalAmountLocal - WTaxTotalAmountLocal;
    }
}
