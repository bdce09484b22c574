/*
 * Records a refund of a creditor deposit paid out through a selected GL account, persisted by XPO
 * with a Guid key set on creation. OnChanged supplies the defaults. Choosing PaymentBy fills in
 * the refund date, a description naming the creditor, and a refund code derived from the deposit's
 * code. Entering RefundAmount derives the local amount from the deposit's currency rate.
 * RefundDate backs the IDocDate and IPostingDate views, and RefundCode backs the IDocBase document
 * code.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// The positive-amount check on save applies only once PaymentBy is set; PaymentBy itself is a
    /// required field.
    /// </summary>
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [RuleCriteria(null, DefaultContexts.Save,
        "RefundAmount > 0", CustomMessageTemplate = "Refund Amount must be greater than zero.", TargetCriteria = "Not IsNull(PaymentBy)")]
    [SysaVelModule(ModuleValue.AcctPayable)]
    [Country("MY;KH")]
    public class APRefund : XPBaseObject, IPostingDate, IDocBase, IRefundAccount
    {
        private Guid fId;
        private CreditorDeposits _deposit;
        private string fRefundCode;
        private DateTime fRefundDate;
        private string fDescription;
        private string fReferenceNo;
        private decimal _RefundAmount;
        private decimal _RefundAmountLocal;
        private GLAccount fPaymentBy;

        public APRefund(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
        }

        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        [Association("CreditorDeposits-APRefund")]
        [Persistent("CreditorDepositId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public CreditorDeposits CreditorDeposit
        {
            get => _deposit;
            set => SetPropertyValue(nameof(CreditorDeposit), ref _deposit, value);
        }

        /// <summary>
        /// Up to 30 characters, unique both by validation rule and by database index, and not
        /// copied on clone; OnChanged fills it in automatically once PaymentBy is chosen.
        /// </summary>
        [Size(30)]
        [DisplayName("Refund Doc #")]
        [RuleUniqueValue(CustomMessageTemplate = "Refund '{RefundCode}' already exists.")]
        [Indexed(Unique = true, Name = "UQ__Refund__0D9D7FF304859529")]
        [NonCloneable, ImmediatePostData]
        [ExcelTemplateMember]
        public string RefundCode
        {
            get => fRefundCode;
            set => SetPropertyValue(nameof(RefundCode), ref fRefundCode, value);
        }

        [EditorAlias("DocDatePropertyEditor")]
        public DateTime RefundDate
        {
            get => fRefundDate;
            set => SetPropertyValue(nameof(RefundDate), ref fRefundDate, value);
        }

        [Size(250)]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }

        [Size(50)]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get => fReferenceNo;
            set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
        }

        [ExcelTemplateMember]
        [ImmediatePostData]
        public decimal RefundAmount
        {
            get => _RefundAmount;
            set => SetPropertyValue(nameof(RefundAmount), ref _RefundAmount, value);
        }

        [VisibleInListView(false)]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("AmountLocal", Enabled = false)]
        [ImmediatePostData]
        public decimal RefundAmountLocal
        {
            get => _RefundAmountLocal;
            set => SetPropertyValue(nameof(RefundAmountLocal), ref _RefundAmountLocal, value);
        }

        /// <summary>
        /// The lookup offers only active, non-sub accounts whose SpecialAccount Id is one of the
        /// listed values.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [ModelDefault("LookupProperty", "Description")]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public GLAccount PaymentBy
        {
            get => fPaymentBy;
            set => SetPropertyValue(nameof(PaymentBy), ref fPaymentBy, value);
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Skipped during XPO load and save, so persisted values are not regenerated.
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == nameof(PaymentBy))
                {
                    RefundDate = AppData.WorkingDate;
                    // Null when no deposit is linked, an empty string when the creditor name is
                    // null, and otherwise "Refund to " followed by the name.
                    Description = CreditorDeposit == null ? null : CreditorDeposit.CreditorName == null ? "" : "Refund to " + CreditorDeposit.CreditorName;

                    // A code is generated only when a deposit with a non-empty DocCode is linked;
                    // otherwise any existing RefundCode is left unchanged.
                    if (CreditorDeposit != null && !string.IsNullOrEmpty(CreditorDeposit.DocCode))
                    {
                        // Tries DocCode-RF01, then -RF02 and so on, skipping codes already used by
                        // the deposit's refunds. For example, for DocCode DP100 with RF01 and RF02
                        // taken, the result is DP100-RF03. Past 99 the "00" format widens to three
                        // digits, as in -RF100.
                        int counter = 1;
                        string newCode = CreditorDeposit.DocCode + "-RF" + counter.ToString("00");

                        // Only refunds in this deposit's Refund collection are checked here;
                        // uniqueness across all refunds is enforced on save by RuleUniqueValue and
                        // the unique index.
                        while (CreditorDeposit.Refund.Where(a => a.RefundCode == newCode).Any())
                        {
                            counter++;
                            newCode = CreditorDeposit.DocCode + "-RF" + counter.ToString("00");
                        }

                        RefundCode = newCode;
                    }
                }
                else if (propertyName == nameof(RefundAmount))
                {
                    // For example, 150 at rate 4.2 gives 630, and a rate of 1 is used when there
                    // is no deposit. Only a RefundAmount change recomputes this, so the deposit
                    // must be linked first.
                    RefundAmountLocal = RefundAmount * (this.CreditorDeposit == null ? 1 : CreditorDeposit.CurrencyRate);
                }
            }
        }

        string IDocBase.DocCode => RefundCode;

        string IDocBase.Description => Description;
        DateTime IDocDate.DocDate { get => RefundDate; set => RefundDate = value; }
        DateTime IPostingDate.PostingDate { get => RefundDate; set => RefundDate = value; }
    }
}
