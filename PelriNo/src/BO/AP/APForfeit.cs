/*
 * Records the forfeiture of part of a creditor deposit, posted to a chosen GL account, as an XPO
 * object with a Guid key assigned on creation. OnChanged handles edits: picking the account stamps
 * the working date, and entering the amount derives the local amount from the linked deposit's
 * currency rate. The object also acts as a dated document through IDocBase, IDocDate and
 * IPostingDate, all backed by ForfeitDate.
 */
using System;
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
    /// The positive-amount check on save applies only once PostToAccount is set; the required-field
    /// rule on PostToAccount covers the empty case.
    /// </summary>
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [RuleCriteria(null, DefaultContexts.Save,
        "ForfeitAmount > 0", CustomMessageTemplate = "Forfeit Amount must be greater than zero.", TargetCriteria = "Not IsNull(PostToAccount)")]
    [SysaVelModule(ModuleValue.AcctPayable)]
    [Country("MY;KH")]
    public class APForfeit : XPBaseObject, IPostingDate, IDocBase, IForfeitAccount
    {
        private Guid fId;
        private CreditorDeposits _deposit;
        private DateTime fForfeitDate;
        private string fDescription;
        private string fReferenceNo;
        private decimal _ForfeitAmount;
        private decimal _ForfeitAmountLocal;
        private GLAccount fPostToAccount;

        public APForfeit(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Runs only for newly created objects, not when XPO loads an existing row, so stored
            // keys are kept.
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

        /// <summary>
        /// Stored in column CreditorDepositId; its CurrencyRate drives ForfeitAmountLocal.
        /// </summary>
        [Association("CreditorDeposits-APForfeit")]
        [Persistent("CreditorDepositId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public CreditorDeposits CreditorDeposit
        {
            get => _deposit;
            set => SetPropertyValue(nameof(CreditorDeposit), ref _deposit, value);
        }

        [EditorAlias("DocDatePropertyEditor")]
        public DateTime ForfeitDate
        {
            get => fForfeitDate;
            set => SetPropertyValue(nameof(ForfeitDate), ref fForfeitDate, value);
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
        public decimal ForfeitAmount
        {
            get => _ForfeitAmount;
            set => SetPropertyValue(nameof(ForfeitAmount), ref _ForfeitAmount, value);
        }

        /// <summary>
        /// Read-only in the UI; its value comes from OnChanged when ForfeitAmount changes.
        /// </summary>
        [VisibleInListView(false)]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("AmountLocal", Enabled = false)]
        [ImmediatePostData]
        public decimal ForfeitAmountLocal
        {
            get => _ForfeitAmountLocal;
            set => SetPropertyValue(nameof(ForfeitAmountLocal), ref _ForfeitAmountLocal, value);
        }

        [ModelDefault("LookupProperty", "Description")]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public GLAccount PostToAccount
        {
            get => fPostToAccount;
            set => SetPropertyValue(nameof(PostToAccount), ref fPostToAccount, value);
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Skipped while XPO loads or saves, so stored values are not overwritten by the rules
            // below.
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == nameof(PostToAccount))
                {
                    // Any change of account, including clearing it, resets the date and overwrites
                    // a date entered earlier.
                    ForfeitDate = AppData.WorkingDate;
                }
                else if (propertyName == nameof(ForfeitAmount))
                {
                    // Multiplies by the deposit's rate, or by 1 when there is no deposit; for
                    // example, 200 at rate 4.5 gives 900. Only a ForfeitAmount change triggers
                    // this, so CreditorDeposit must be set first for its rate to apply.
                    ForfeitAmountLocal = ForfeitAmount * (this.CreditorDeposit == null ? 1 : CreditorDeposit.CurrencyRate);
                }
            }
        }

        /// <summary>
        /// Forfeits carry no document code of their own, so IDocBase consumers receive an empty
        /// string.
        /// </summary>
        string IDocBase.DocCode => "";

        string IDocBase.Description => Description;
        DateTime IDocDate.DocDate { get => ForfeitDate; set => ForfeitDate = value; }
        DateTime IPostingDate.PostingDate { get => ForfeitDate; set => ForfeitDate = value; }
    }
}
