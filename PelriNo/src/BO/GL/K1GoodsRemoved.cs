/*
 * Records goods removed under a K1 declaration as an XPO object. It ties a removal date, payment,
 * bill, AP account, tax code and import declaration number to assessed, purchase and tax amounts.
 * Data-source criteria limit which accounts and tax codes the UI offers, and the tax code list
 * stays empty until an account has been chosen. Detail lines that name each source account item
 * and its removed amount belong to the header through an aggregated association.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using System;

namespace PelriNo.BO.GL
{
    public class K1GoodsRemoved : XPBaseObject
    {
        public K1GoodsRemoved(Session session) : base(session)
        { }

        private decimal _AssessedAmount;
        private decimal _TaxAmount;
        private Guid _Id;
        private DateTime _RemoveDate;
        private Payment _Payment;
        private Bills _Bill;
        private GLAccount _GLAccount;
        private TaxCodes _TaxCode;
        private string _ImportDeclarationNumber;
        private Currencies _Currency;
        private decimal _PurchaseAmount;
        private decimal _TaxRate;
        /// <summary>
        /// The rate starts at 1 rather than 0, and because the setter rejects values that are not
        /// positive, it stays positive.
        /// </summary>
        private decimal _CurrencyRate = 1;
        [Key(true), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }
        public DateTime RemoveDate
        {
            get { return _RemoveDate; }
            set { SetPropertyValue("RemoveDate", ref _RemoveDate, value); }
        }
        /// <summary>
        /// Payment and Bill are hidden from the detail view and are stored in the PaymentId and
        /// BillId columns.
        /// </summary>
        [Persistent("PaymentId"), VisibleInDetailView(false)]
        public Payment Payment
        {
            get { return _Payment; }
            set { SetPropertyValue(nameof(Payment), ref _Payment, value); }
        }
        [Persistent("BillId"), VisibleInDetailView(false)]
        public Bills Bill
        {
            get { return _Bill; }
            set { SetPropertyValue(nameof(Bill), ref _Bill, value); }
        }
        /// <summary>
        /// The lookup offers only GL accounts whose SpecialAccount code is 'AP'.
        /// </summary>
        [Persistent("GLAccountId"), DataSourceCriteria("SpecialAccount.SpecialAccountCode = 'AP'")]
        public GLAccount GLAccount
        {
            get { return _GLAccount; }
            set { SetPropertyValue(nameof(GLAccount), ref _GLAccount, value); }
        }
        /// <summary>
        /// Tax codes are offered only after GLAccount is set, and then only those matching
        /// TaxDescription 2 with a positive TaxRate, or TaxDescription 3.
        /// </summary>
        [Persistent("TaxCodeId"), DataSourceCriteria("'@This.GLAccount' is not null And ((TaxDescription = 2 And TaxRate > 0) Or TaxDescription = 3)")]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
        }

        public string ImportDeclarationNumber
        {
            get { return _ImportDeclarationNumber; }
            set { SetPropertyValue(nameof(ImportDeclarationNumber), ref _ImportDeclarationNumber, value); }
        }
        /// <summary>
        /// ImmediatePostData sends each change to the object right away so that dependent UI
        /// refreshes, and the Appearance rule keeps the editor disabled.
        /// </summary>
        [ImmediatePostData, VisibleInDetailView(false)]
        [Appearance("Currency", Enabled = false)]
        public Currencies Currency
        {
            get { return _Currency; }
            set { SetPropertyValue(nameof(Currency), ref _Currency, value); }
        }

        /// <summary>
        /// The rate is a required field shown with eight decimal places, and it is tied to the
        /// currency module through the module member attribute.
        /// </summary>
        [SysaVelModule1Member(ModuleValue.Currency)]
        [RuleRequiredField]
        [VisibleInListView(false)]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        public decimal CurrencyRate
        {
            get
            {
                return _CurrencyRate;
            }
            set
            {
                // A value of 0 or below, such as -1.5, is ignored: the previous rate is kept, no
                // error is raised and no change is signalled.
                if (value > 0)
                {
                    SetPropertyValue("CurrencyRate", ref _CurrencyRate, value);
                }
            }
        }
        /// <summary>
        /// The Appearance rule disables editing, so the UI shows this amount but does not let users
        /// change it.
        /// </summary>
        [Appearance("PurchaseAmount", Enabled = false)]
        public decimal PurchaseAmount
        {
            get { return _PurchaseAmount; }
            set { SetPropertyValue("PurchaseAmount", ref _PurchaseAmount, value); }
        }
        /// <summary>
        /// The P display format multiplies by 100, so a stored value of 0.06 shows as about 6%.
        /// </summary>
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get { return _TaxRate; }
            set { SetPropertyValue("TaxRate", ref _TaxRate, value); }
        }

        public decimal AssessedAmount { get { return _AssessedAmount; } set { SetPropertyValue(nameof(AssessedAmount), ref _AssessedAmount, value); } }
        public decimal TaxAmount { get { return _TaxAmount; } set { SetPropertyValue(nameof(TaxAmount), ref _TaxAmount, value); } }

        /// <summary>
        /// Aggregated means the detail lines are saved and deleted together with this header, and
        /// they are hidden from the detail view.
        /// </summary>
        [Association("K1GoodsRemoved-K1GoodsRemovedDetails"), Aggregated, VisibleInDetailView(false)]
        public XPCollection<K1GoodsRemovedDetails> K1GoodsRemovedDetails { get { return GetCollection<K1GoodsRemovedDetails>(nameof(K1GoodsRemovedDetails)); } }
    }
}
