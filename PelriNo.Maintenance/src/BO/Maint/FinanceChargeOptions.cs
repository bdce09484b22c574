/*
 * Holds finance-charge (late payment) settings as a non-persistent options object built on
 * BaseSystemOptions and bound to an XPO Session. Each property stores its value through
 * SetPropertyValue, so every edit raises a change notification. The class-level appearance rule
 * disables most of these editors while LatePaymentCharges is false. The ImmediatePostData toggles
 * make the view re-check appearance rules as soon as a box is ticked.
 * CalculateLatePaymentChargesFrom and LastLatePaymentGenerateDate are not in that rule's target
 * list, so the master switch leaves them editable.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Not persisted itself; the editors it targets become read-only whenever LatePaymentCharges is
    /// false.
    /// </summary>
    [NonPersistent]
    [Appearance("LatePaymentCharges_False", TargetItems = "AnnualInterestRate;MinimumLatePaymentCharge;GracePeriod;ApplyLatePaymentCharges;IncludeOverdueLatePaymentCharges;LatePaymentCutOffDate;ApplyLatePaymentChargesForPaidInv", Criteria = "LatePaymentCharges = False", Enabled = false)]
    [ModelDefault("HideToolBar", "True")]
    public class FinanceChargeOptions : BaseSystemOptions
	{
        public FinanceChargeOptions(Session session) : base(session) { }

        private bool _latePaymentCharges;
        /// <summary>
        /// ImmediatePostData posts the value at once, so the class-level disable rule reacts while
        /// the user is still on the form.
        /// </summary>
        [ImmediatePostData]
        public bool LatePaymentCharges
        {
            get { return _latePaymentCharges; }
            set { SetPropertyValue(nameof(LatePaymentCharges), ref _latePaymentCharges, value); }
        }

        private decimal _annualInterestRate;
        public decimal AnnualInterestRate
		{
			get => _annualInterestRate;
			set { SetPropertyValue(nameof(AnnualInterestRate), ref _annualInterestRate, value); }
		}

		private decimal _minimumLatePaymentCharge;
		public decimal MinimumLatePaymentCharge
		{
			get => _minimumLatePaymentCharge;
			set { SetPropertyValue(nameof(MinimumLatePaymentCharge), ref _minimumLatePaymentCharge, value); }
		}

		/// <summary>
		/// A whole number of days, as the display name states.
		/// </summary>
		private int _gracePeriod;
		[XafDisplayName("Grace Period (Days)")]
		public int GracePeriod
		{
			get => _gracePeriod;
			set
			{
				SetPropertyValue(nameof(GracePeriod), ref _gracePeriod, value);
			}
		}

		private bool _applyLatePaymentCharges;
		/// <summary>
		/// Posted immediately because the appearance rules on LatePaymentCutOffDate and
		/// LastLatePaymentGenerateDate read this flag.
		/// </summary>
		[ImmediatePostData]
		[XafDisplayName("Apply Late Payment Charges for Past Invoices")]
		public bool ApplyLatePaymentCharges
		{
			get => _applyLatePaymentCharges;
			set { SetPropertyValue(nameof(ApplyLatePaymentCharges), ref _applyLatePaymentCharges, value); }
		}

		private bool _includeOverdueLatePaymentCharges;
        [ImmediatePostData]
        [XafDisplayName("Apply Previous Generated Late Payment Charges")]
        public bool IncludeOverdueLatePaymentCharges
		{
			get => _includeOverdueLatePaymentCharges;
			set { SetPropertyValue(nameof(IncludeOverdueLatePaymentCharges), ref _includeOverdueLatePaymentCharges, value); }
		}

		private bool _applyLatePaymentChargesForPaidInv;
        [ImmediatePostData]
        [XafDisplayName("Apply Late Payment Charges for Overdue Paid Invoices")]
        public bool ApplyLatePaymentChargesForPaidInv
        {
			get => _applyLatePaymentChargesForPaidInv;
			set
			{
				SetPropertyValue(nameof(ApplyLatePaymentChargesForPaidInv), ref _applyLatePaymentChargesForPaidInv, value);
			}
		}


		/// <summary>
		/// The members are numbered 1 and 2 and none is 0, so the field below is initialised to
		/// DueDate rather than left at default(0).
		/// </summary>
		public enum CalculateLatePaymentCharges
		{
			DueDate = 1,
			InvoiceDate = 2,
		}

		private CalculateLatePaymentCharges _calculateLatePaymentChargesFrom = CalculateLatePaymentCharges.DueDate;
		/// <summary>
		/// Shown as a radio group with one button per enum member.
		/// </summary>
		[EditorAlias("EnumRadioGroupPropertyEditor")]
		public CalculateLatePaymentCharges CalculateLatePaymentChargesFrom
		{
			get => _calculateLatePaymentChargesFrom;
			set { SetPropertyValue(nameof(CalculateLatePaymentChargesFrom), ref _calculateLatePaymentChargesFrom, value); }
		}

		private DateTime _latePaymentCutOffDate;
		/// <summary>
		/// Locked while ApplyLatePaymentCharges is true. It is also locked by the class-level rule
		/// while LatePaymentCharges is false, so it is editable only when the first is false and
		/// the second is true.
		/// </summary>
		[Appearance("DisableLatePaymentCutOffDate", Criteria = "ApplyLatePaymentCharges = true", Enabled = false)]
		[XafDisplayName("Late Payment Cut-off Date")]
		public DateTime LatePaymentCutOffDate
		{
			get => _latePaymentCutOffDate;
			set { SetPropertyValue(nameof(LatePaymentCutOffDate), ref _latePaymentCutOffDate, value); }
		}

		private DateTime _lastLatePaymentGenerateDate;
		/// <summary>
		/// The reverse of the cut-off date rule: editable only while ApplyLatePaymentCharges is
		/// true.
		/// </summary>
		[Appearance("DisableLastLatePaymentGenerateDate", Criteria = "ApplyLatePaymentCharges = false", Enabled = false)]
		public DateTime LastLatePaymentGenerateDate
		{
			get => _lastLatePaymentGenerateDate;
			set { SetPropertyValue(nameof(LastLatePaymentGenerateDate), ref _lastLatePaymentGenerateDate, value); }
		}
	}
}
