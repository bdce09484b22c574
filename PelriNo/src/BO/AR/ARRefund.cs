/*
 * Records a refund paid back from a debtor deposit, with the GL account it is paid through and the
 * amount in both document and local currency. Choosing the payment account fills in the refund
 * date, a description naming the debtor, and a refund code numbered after the deposit's own code.
 * Entering the amount recomputes the local amount from the deposit's currency rate. The refund
 * code must be unique, both by validation rule and by a unique index. Document and posting dates
 * share the single refund date.
 */
namespace PelriNo.BO.AR
{
    using System.Linq;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using PelriNo.Attributes;
    using PelriNo.BO.GL;
    using PelriNo.Common;
    using PelriNo.Sys;
    using PelriNo.Sys.Attributes;

    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [SysaVelModule(ModuleValue.AR)]
    [RuleCriteria("RefundAmount > 0", CustomMessageTemplate = "Refund Amount must be greater than zero.", TargetCriteria = "Not IsNull(PaymentBy)", TargetContextIDs = "Save")]
    [Country("MY;KH")]
    public class ARRefund : XPBaseObject, IDocBase, IBaseObject, IDocDate, IRefundAccount, IPostingDate
    {
        private System.Guid fId;
        #region DebtorDeposit Properties
        private DebtorDeposits _deposit;
        #endregion
        #region RefundCode Properties
        private string fRefundCode;
        #endregion
        private System.DateTime fRefundDate;
        #region Description Properties
        private string fDescription;
        #endregion
        #region ReferenceNo Properties
        private string fReferenceNo;
        #endregion
        #region Refund Amount Properties
        private decimal _RefundAmount;
        private decimal _RefundAmountLocal;
        #endregion
        private GLAccount fPaymentBy;

        public ARRefund(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Assigned only for new objects; loaded refunds keep their stored key.
            Id = System.Guid.NewGuid();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // The guard keeps loading and saving from rewriting the date, description, code and
            // local amount of stored refunds.
            if (!IsLoading && !IsSaving)
            {
                if ((propertyName == "PaymentBy"))
                {
                    // Each change of PaymentBy resets the date to the working date and regenerates
                    // the description and code, overwriting manual edits.
                    this.RefundDate = AppData.WorkingDate;
                    // No deposit gives a null description, a deposit without a debtor name gives
                    // an empty one, and otherwise it reads "Refund to" followed by the name.
                    this.Description = this.DebtorDeposit == null ? null : this.DebtorDeposit.DebtorName == null ? "" : "Refund to " + this.DebtorDeposit.DebtorName;

                    // A code is generated only when there is a deposit with a non-empty code;
                    // otherwise RefundCode keeps its current value.
                    if (this.DebtorDeposit != null && !string.IsNullOrEmpty(this.DebtorDeposit.DocCode))
                    {
                        int i = 1;
                        // The number is padded to at least two digits, so deposit DP001 starts at
                        // DP001-RF01, and the hundredth refund becomes DP001-RF100.
                        var newCode = this.DebtorDeposit.DocCode + "-RF" + i.ToString("00");

                        // Steps past every number already used in this deposit's Refund
                        // collection. If DP001-RF01 and DP001-RF02 exist, the result is
                        // DP001-RF03. Codes on other deposits are not checked here; the unique
                        // rule and index cover that.
                        while (this.DebtorDeposit.Refund.Where(a => a.RefundCode == newCode).Any())
                        {
                            i++;
                            newCode = this.DebtorDeposit.DocCode + "-RF" + i.ToString("00");
                        }

                        this.RefundCode = newCode;
                    }
                }
                else if ((propertyName == "RefundAmount"))
                {
                    // Without a deposit the rate is one. With a rate of 4.2, a refund of 100 gives
                    // 420 local, unrounded; changing the deposit later does not recompute it.
                    this.RefundAmountLocal = (this.RefundAmount * (this.DebtorDeposit is null ? decimal.One : this.DebtorDeposit.CurrencyRate));
                }
            }
        }

        #region Id
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public System.Guid Id
        {
            get
            {
                return this.fId;
            }
            set
            {
                this.SetPropertyValue(nameof(Id), ref this.fId, value);
            }
        }
        #endregion
        #region DebtorDeposit Prop
        [Association("DebtorDeposits-ARRefund")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Persistent("DebtorDepositId")]
        public DebtorDeposits DebtorDeposit
        {
            get => _deposit;
            set => SetPropertyValue(nameof(DebtorDeposit), ref _deposit, value);
        }
        #endregion
        #region RefundCode
        [Size(30)]
        [RuleUniqueValue(CustomMessageTemplate = "Refund '{RefundCode}' already exists.")]
        [DisplayName("Refund Doc #")]
        [ImmediatePostData]
        [Indexed(Name = "UQ__Refund__0D9D7FF304859529", Unique = true)]
        [ExcelTemplateMember]
        [NonCloneable]
        public string RefundCode
        {
            get
            {
                return this.fRefundCode;
            }
            set
            {
                this.SetPropertyValue(nameof(RefundCode), ref this.fRefundCode, value);
            }
        }
        #endregion
        #region RefundDate
        [EditorAlias("DocDatePropertyEditor")]
        public System.DateTime RefundDate
        {
            get
            {
                return this.fRefundDate;
            }
            set
            {
                this.SetPropertyValue(nameof(RefundDate), ref this.fRefundDate, value);
            }
        }
        #endregion
        #region Description
        [Size(250)]
        [ExcelTemplateMember]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string Description
        {
            get
            {
                return this.fDescription;
            }
            set
            {
                this.SetPropertyValue(nameof(Description), ref this.fDescription, value);
            }
        }
        #endregion
        #region ReferenceNo
        [Size(50)]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get
            {
                return this.fReferenceNo;
            }
            set
            {
                this.SetPropertyValue(nameof(ReferenceNo), ref this.fReferenceNo, value);
            }
        }
        #endregion
        #region RefundAmount
        [ImmediatePostData()]
        [ExcelTemplateMember]
        public decimal RefundAmount
        {
            get => _RefundAmount;
            set => SetPropertyValue<decimal>("RefundAmount", ref _RefundAmount, value);
        }
        #endregion
        #region RefundAmountLocal
        [ImmediatePostData()]
        [Appearance("AmountLocal", Enabled = false)]
        [VisibleInListView(false)]
        public decimal RefundAmountLocal
        {
            get => _RefundAmountLocal;
            set => SetPropertyValue<decimal>("RefundAmountLocal", ref _RefundAmountLocal, value);
        }
        #endregion
        #region PaymentBy
        [ImmediatePostData()]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [ModelDefault("LookupProperty", "Description")]
        [RuleRequiredField()]
        public GLAccount PaymentBy
        {
            get => fPaymentBy;
            set => SetPropertyValue(nameof(PaymentBy), ref fPaymentBy, value);
        }
        #endregion
        /// <summary>
        /// Unlike a forfeit, a refund reports its generated RefundCode as the document code.
        /// </summary>
        string IDocBase.DocCode => this.RefundCode;

        string IDocBase.Description => this.Description;
        /// <summary>
        /// Both date interfaces read and write RefundDate, so changing one changes the other.
        /// </summary>
        System.DateTime IDocDate.DocDate { get => RefundDate; set => RefundDate = value; }
        System.DateTime IPostingDate.PostingDate { get => RefundDate; set => RefundDate = value; }
    }

}
