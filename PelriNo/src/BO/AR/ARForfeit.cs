/*
 * Records an amount forfeited from a debtor deposit and the GL account it posts to, keeping the
 * amount in local currency as well. User edits drive the derived fields through OnChanged: picking
 * the account stamps the forfeit date with the application's working date, and entering the amount
 * recomputes the local amount from the parent deposit's currency rate. A save-time rule demands a
 * positive amount once an account is chosen. The document-date and posting-date interfaces both
 * read and write the single forfeit date.
 */
namespace PelriNo.BO.AR
{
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

    /// <summary>
    /// The positive-amount rule applies only in the Save context and only to objects that already
    /// have PostToAccount set. A forfeit with no account is caught instead by the required-field
    /// rule on PostToAccount.
    /// </summary>
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [SysaVelModule(ModuleValue.AR)]
    [RuleCriteria("ForfeitAmount > 0", CustomMessageTemplate = "Forfeit Amount must be greater than zero.", TargetCriteria = "Not IsNull(PostToAccount)", TargetContextIDs = "Save")]
    [Country("MY;KH")]
    public class ARForfeit : XPBaseObject, IDocBase, IBaseObject, IDocDate, IForfeitAccount, IPostingDate
    {
        private System.Guid fId;
        #region DebtorDeposit Properties
        private DebtorDeposits _deposit;
        #endregion
        private System.DateTime fForfeitDate;
        #region Description Properties
        private string fDescription;
        #endregion
        #region ReferenceNo Properties
        private string fReferenceNo;
        #endregion
        #region Forfeit Amount Properties
        private decimal _ForfeitAmount;
        private decimal _ForfeitAmountLocal;
        #endregion
        private GLAccount fPostToAccount;
        public ARForfeit(Session session) : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // The Guid is assigned only when the object is first constructed, not when it is
            // loaded, so stored records keep their key.
            Id = System.Guid.NewGuid();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // The IsLoading and IsSaving guard limits these recalculations to edits. Without it,
            // loading a stored forfeit would overwrite its saved date and local amount.
            if (!IsLoading && !IsSaving)
            {
                if ((propertyName == "PostToAccount"))
                {
                    // Every change of account resets the date to the working date, overwriting any
                    // date entered earlier.
                    this.ForfeitDate = AppData.WorkingDate;
                }
                else if ((propertyName == "ForfeitAmount"))
                {
                    // With no deposit the rate is one, so the local amount equals the entered
                    // amount; with a deposit rate of 4.2, an amount of 100 gives 420. The result
                    // is not rounded, and changing the deposit later does not recompute it.
                    this.ForfeitAmountLocal = (this.ForfeitAmount * (this.DebtorDeposit is null ? decimal.One : this.DebtorDeposit.CurrencyRate));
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
        /// <summary>
        /// Back-reference to the owning deposit, whose currency rate feeds ForfeitAmountLocal.
        /// </summary>
        [Association("DebtorDeposits-ARForfeit")]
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
        #region ForfeitDate
        [EditorAlias("DocDatePropertyEditor")]
        public System.DateTime ForfeitDate
        {
            get
            {
                return this.fForfeitDate;
            }
            set
            {
                this.SetPropertyValue(nameof(ForfeitDate), ref this.fForfeitDate, value);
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
        #region ForfeitAmount
        /// <summary>
        /// ImmediatePostData pushes each edit to the object at once, so OnChanged refreshes
        /// ForfeitAmountLocal while the view is open.
        /// </summary>
        [ImmediatePostData()]
        [ExcelTemplateMember]
        public decimal ForfeitAmount
        {
            get => _ForfeitAmount;
            set => SetPropertyValue<decimal>("ForfeitAmount", ref _ForfeitAmount, value);
        }
        #endregion
        #region ForfeitAmountLocal
        [ImmediatePostData()]
        [Appearance("AmountLocal", Enabled = false)]
        [VisibleInListView(false)]
        public decimal ForfeitAmountLocal
        {
            get => _ForfeitAmountLocal;
            set => SetPropertyValue<decimal>("ForfeitAmountLocal", ref _ForfeitAmountLocal, value);
        }
        #endregion
        #region PostToAccount
        [ImmediatePostData()]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 2, 3, 4, 5, 9, 11, 13, 14, 15))")]
        [ModelDefault("LookupProperty", "Description")]
        [RuleRequiredField()]
        public GLAccount PostToAccount
        {
            get => fPostToAccount;
            set => SetPropertyValue(nameof(PostToAccount), ref fPostToAccount, value);
        }
        #endregion
        /// <summary>
        /// A forfeit has no code field of its own, so its document code is always empty.
        /// </summary>
        string IDocBase.DocCode => "";
        string IDocBase.Description => this.Description;
        /// <summary>
        /// Both date interfaces map onto ForfeitDate, so setting either one changes the other too.
        /// </summary>
        System.DateTime IDocDate.DocDate { get => ForfeitDate; set => ForfeitDate = value; }
        System.DateTime IPostingDate.PostingDate { get => ForfeitDate; set => ForfeitDate = value; }
    }

}
