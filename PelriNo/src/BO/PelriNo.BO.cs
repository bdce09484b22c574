/*
 * Holds the shared contracts of the business-object layer: fixed string keys, XAF domain-component
 * interfaces for receivable documents and their lines, many small capability interfaces that
 * documents and lines implement, and status enums for creditors and debtors. Nothing here runs on
 * its own. Behavior comes from the attributes, which XAF reads to build views, lookups and
 * validation rules. It also comes from the interface hierarchy, where larger contracts such as
 * ITaxableAccountPastDoc are built from smaller ones such as IDocBase, IDocDate and
 * IReferenceSimple. Most members are read-only, so code holding only an interface reference can
 * change just the few members that have setters.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;

namespace PelriNo.BO
{
    /// <summary>
    /// Because these are const, their values are copied into every calling assembly at build time,
    /// so changing one requires rebuilding each caller that uses it.
    /// </summary>
    public static class CopyConsts
    {
        public const string STK_DOC = "StkDocHeader";
        public const string STK_DOC_DTL = "StkDocDtl";
        public const string COMPANY = "COMPANY";
        public const string SALES_TAX = "SalesTaxCode";
        public const string SALES_TAX_RATE = "SalesTaxRate";
        public const string SALES_TAX_AMT = "SalesTaxAmt";
        public const string SALES_TAX_CLS = "SalesTaxCls";
        public const string SALES_TAX_AMT_L = "SalesTaxAmtL";
        public const string PURCHASE_TAX = "Purchase_Tax";
        public const string PURCHASE_TAX_RATE = "PURCHASETaxRate";
        public const string PURCHASE_TAX_AMT = "PURCHASETaxAmt";
        public const string PURCHASE_TAX_CLS = "PURCHASETaxCls";
        public const string PURCHASE_TAX_AMT_L = "PURCHASETaxAmtL";
    }

    /// <summary>
    /// NonPersistentDc has XAF build this domain component without a database table, so its values
    /// exist only on the object in memory.
    /// </summary>
    [DomainComponent, NonPersistentDc]
    public interface IARDoc : IBaseObject
    {
        /// <summary>
        /// RuleRequiredField makes saving fail while no customer is set, with the message built
        /// from the template. ImmediatePostData pushes each change to the object at once, so
        /// dependent values and appearance rules refresh without leaving the editor.
        /// </summary>
        [XafDisplayName("Customer"), RuleRequiredField(CustomMessageTemplate="{TargetPropertyName} is required"), ImmediatePostData]
        BO.AR.Debtors Debtor { get; set; }

        string Description { get; set; }

        [Size(50), VisibleInListView(false)]
        string ReferenceNo { get; set; }

        /// <summary>
        /// This appearance rule has no criteria, so the currency editor is disabled wherever the
        /// rule applies. RuleRequiredField still blocks saving without a value, so the value has to
        /// be assigned by code rather than typed by the user.
        /// </summary>
        [Appearance("ARInvoiceAppearance_Currency", Enabled = false), VisibleInListView(false)]
        [RuleRequiredField]
        BO.Maint.Currencies CurrencyId { get; set; }

        /// <summary>
        /// RuleRange is checked in the Save context and accepts 0.000001 up to 100000. A rate of 0
        /// or any negative rate fails the save, while 1 or 4.25 passes. The appearance rule
        /// disables the editor whenever its criteria string evaluates true.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Rate"), Appearance("ARInvoiceAppearance_Rate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False")]
        [RuleRange(DefaultContexts.Save, 1.0e-6, 100000)]
        [VisibleInListView(false)]
        decimal CurrencyRate { get; set; }

        /// <summary>
        /// The flag is hidden from both detail and list views. The appearance rule asks for it to
        /// be shown while IsCancelled is False, and ImmediatePostData re-evaluates that as soon as
        /// the flag changes.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), ImagesForBoolValues("State_Transaction_Cancelled", "State_Transaction_Blank"), ImmediatePostData]
        [Appearance("IsCancelled", Criteria = "IsCancelled = False", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show)]
        bool IsCancelled { get; set; }

        decimal TotalAmount { get; set; }
        [VisibleInDetailView(false), VisibleInListView(false)]
        decimal TotalAmountLocal { get; set; }

        /// <summary>
        /// FromDocType and FromDocId are both hidden from the generated views. Size(50) caps the
        /// type string at 50 characters. FromDocId is a non-nullable Guid, so an unset link reads
        /// as Guid.Empty, not null.
        /// </summary>
        [Size(50), VisibleInDetailView(false), VisibleInListView(false)]
        string FromDocType { get; set; }
        [VisibleInDetailView(false), VisibleInListView(false)]
        Guid FromDocId { get; set; }
    }

    [DomainComponent]
    public interface IARDocDetail : IDetailBase, IBaseObject
    {
        /// <summary>
        /// DataSourceCriteria limits the account lookup to active, non-sub accounts whose
        /// SpecialAccount is missing or has one of the listed Id values. It filters only the
        /// editor's choices and does not by itself stop code from assigning another account.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [XafDisplayName("Account")]
        BO.GL.GLAccount GLAccountId { get; set; }

        /// <summary>
        /// Size(SizeAttribute.Unlimited) lifts the usual string length limit for this property.
        /// </summary>
        [Size(SizeAttribute.Unlimited), VisibleInListView(false)]
        string Note { get; set; }

        [Size(20), VisibleInListView(false)]
        string ItemTypeCode { get; set; }
    }    

    /// <summary>
    /// LocalOneCentsDiff is the only member with a setter, so consumers can change that value but
    /// cannot change a line's amounts or links through this interface.
    /// </summary>
    public interface IAccountDetailItem
    {
        BO.GL.GLAccount GLAccount { get; }
        Guid Id { get; }
        string Description { get; }
        string ReferenceNo { get; }
        BO.Others.Project Project { get; }
        Department Department { get; }
        CostCentre CostCentre { get; }
        decimal Amount { get; }
        decimal AmountLocal { get; }
        decimal LocalOneCentsDiff { get; set; }
        int Pos { get; }
        IDocBase Doc { get; }
    }

    /// <summary>
    /// XafDefaultProperty makes DocCode the caption XAF shows for these objects in lookups and
    /// titles. Every member declared here is get-only, but DocDate stays writable through IDocDate.
    /// </summary>
    [DomainComponent, XafDefaultProperty("DocCode")]
    public interface IAccountDoc : IDocBase, IBaseObject, IDocDate, IReferenceSimple
    {
        Common.DRCR DRCR { get; }
        BO.Maint.Currencies Currency { get; }
        decimal CurrencyRate { get; }
        bool IsCancelled { get; }
        string JournalType { get; }
        Common.TranxType TransactionType { get; }
        BO.GL.GLAccount GLAccount { get; }
        BO.Others.Project Project { get; }
        Department Department { get; }
        CostCentre CostCentre { get; }
        decimal TotalAmount { get; }
        decimal TotalAmountLocal { get; }
        decimal TotalLocalOneCentsDiff { get; }
    }

    /// <summary>
    /// Items are IStockDetailWithUOM, whose Stock, UOM and Qty are writable while UnitPrice is
    /// read-only.
    /// </summary>
    public interface IBarcodeScan
    {
        IStockDetailWithUOM[] ScannedDetailItems { get; }
        IStockDetailWithUOM CreateNewItem();
        void AddItem(IStockDetailWithUOM item);
    }

    /// <summary>
    /// Id is a non-nullable Guid, so an object that never received one reports Guid.Empty.
    /// </summary>
    public interface IBaseObject
    {
        Guid Id { get; }
    }

    public interface IBatchKnockoffItem
    {
        PelriNo.Interfaces.IPayment Pay { get; }
        string DocCode { get; }
        decimal UnmatchedAmount { get; }
    }

    [DomainComponent]
    public interface IBouncedChequeAccountDetailItem : ITaxableAccountDetailItem, IAccountDetailItem
    {
        DateTime BouncedDate { get; }
    }

    public interface ICancellable
    {
        bool IsCancelled { set; get; }
    }

    public interface ICheckedItem
    {
        object Key { get; }
        Image Image { get; }
        string Caption { get; }
        bool Checked { get; set; }
    }
    
    [DomainComponent]
    public interface IDepositAccountDetailItem : ITaxableAccountDetailItem, IAccountDetailItem
    {
        DateTime GSTReverseDate { get; }
    }

    public interface IDetailBase : IBaseObject
    {
        string Description { get; }
        string ReferenceNo { get; }
    }

    public interface IDocBase : IBaseObject, IDocDate
    {
        string DocCode { get; }
        string Description { get; }
    }

    public interface IDocDate
    {
        DateTime DocDate { get; set; }
    }

    /// <summary>
    /// DetailItems is exposed as a lazily enumerable sequence, and lines are gathered through a
    /// separate callback that receives CollectGLPostingItemsArguments. The interface itself fixes
    /// no order between the two.
    /// </summary>
    public interface IGLPosting
    {
        System.Collections.Generic.IEnumerable<IAccountDetailItem> DetailItems { get; }
        void OnCollectGLPostingItems(CollectGLPostingItemsArguments args);
    }

    public interface IGLPostingDescription
    {
        string Description { get; }
    }

    public interface IGLPostingDetailDescription
    {
        string DetailDescription { get; }
    }

    public interface IGLPostingFromAccount
    {
        BO.GL.GLAccount FromAccount { get; }
    }

    public interface IGroupPosting
    {
        bool GroupPosting { get; }
    }

    /// <summary>
    /// Each money value comes as a pair, a base amount and its Local counterpart, and every member
    /// is get-only.
    /// </summary>
    public interface IInventoryDetailItem : IXPSimpleObject
    {
        Guid Id { get; }
        BO.Stock.Stocks Stock { get; }
        int Pos { get; }

        BO.GL.GLAccount GLAccount { get; }
        /// <summary>
        /// Being a nullable bool, this can report a third state, null, besides true and false.
        /// </summary>
        bool? IsBundled { get; }
        string Description { get; }
        string ReferenceNo { get; }
        BO.Others.Project Project { get; }
        Department Department { get; }
        CostCentre CostCentre { get; }

        BO.GST.TaxCodes TaxCode { get; }
        bool IsTaxInclusive { get; }
        decimal TaxRate { get; }
        decimal TaxAmount { get; }
        decimal TaxAmountLocal { get; }
        decimal Amount { get; }
        decimal AmountLocal { get; }
        decimal NetAmount { get; }
        decimal NetAmountLocal { get; }
        decimal DiscountAmount { get; }
        decimal DiscountAmountLocal { get; }
        decimal SubAmount { get; }
        decimal SubAmountLocal { get; }
        decimal TaxExclusiveAmount { get; }
        decimal TaxExclusiveAmountLocal { get; }
        decimal ServiceAmount { get; }
        decimal ServiceAmountLocal { get; }
        decimal SgstAmount { get; }
        decimal SgstAmountLocal { get; }
        decimal CgstAmount { get; }
        decimal CgstAmountLocal { get; }
        decimal IgstAmount { get; }
        decimal IgstAmountLocal { get; }
    }

    /// <summary>
    /// The array gives indexed access with a fixed length, unlike the IEnumerable used by
    /// IGLPosting.
    /// </summary>
    public interface IInventoryDoc : IXPSimpleObject
    {
        IInventoryDetailItem[] DetailItems { get; }
    }

    /// <summary>
    /// MSReferenceID is a non-nullable Guid, so an unassigned reference reads as Guid.Empty.
    /// </summary>
    public interface IMarginScheme
    {
        decimal MSUnitCost { get; set; }
        Guid MSReferenceID { get; set; }
    }

    public interface IMarginSchemePurchaseHistory
    {
        void RefreshData();
    }

    public interface IMultiLocation
    {
        BO.Stock.StockLocations StockLocation { get; set; }
    }

    public interface IPostDatedCheque
    {
        bool IsPostDatedCheque { get; }
    }

    public interface IPostingDate
    {
        DateTime PostingDate { get; set; }
    }

    /// <summary>
    /// Extending IReferenceSimple lets any consumer that accepts IReferenceSimple take these
    /// objects too, seeing only ReferenceNo.
    /// </summary>
    public interface IReferenceComplex : IReferenceSimple
    {
        string Ref1 { get; }
        string Ref2 { get; }
    }

    public interface IReferenceSimple
    {
        string ReferenceNo { get; }
    }

    public interface IServiceTaxAccountDoc
    {
        bool HasServiceTax();

        decimal TotalServiceAmount { get; set; }
        decimal TotalServiceAmountLocal { get; set; }
    }

    public interface IServiceTaxJournalItem : IServiceTaxPaymentItem
    {
        BO.GST.TaxCodes ServiceTaxCode { get; }
    }

    public interface IServiceTaxPaymentItem
    {
        DateTime ServicePostingDate { get; }
    }

    public interface IStockDetailWithUOM
    {
        BO.Stock.Stocks Stock { get; set; }
        BO.Stock.UOMs UOM { get; set; }
        decimal Qty { get; set; }
        decimal UnitPrice { get; }
    }

    /// <summary>
    /// In this interface and the purchase and sales ones below, Stock is read-only while UOM and
    /// Price have setters, so consumers can reprice a line or change its unit without swapping its
    /// stock item.
    /// </summary>
    public interface IStockEntriesItem
    {
        BO.Stock.Stocks Stock { get; }
        BO.Stock.UOMs UOM { get; set; }
        decimal Qty { get; }
        decimal Price { get; set; }
        IDocBase Doc { get; }
        BO.Inventory.StockEntriesPriceType PriceType { get; }
    }

    public interface IStockItemDescription
    {
        BO.Stock.Stocks Stock { get; }
        string Description { get; }
    }

    public interface IStockPOSItem
    {
        decimal Qty { get; }
    }

    public interface IStockPurchaseItem
    {
        BO.Stock.Stocks Stock { get; }
        BO.Stock.UOMs UOM { get; set; }
        decimal Price { get; set; }
        string Discount { get; set; }
        BO.AP.Creditors Creditor { get; }
        IDocBase Doc { get; }
        BO.Inventory.StockPurchasePriceType PriceType { get; }
        BO.Stock.CreditorItems CreditorItem { get; set; }
    }

    public interface IStockSalesItem
    {
        BO.Stock.Stocks Stock { get; }
        BO.Stock.UOMs UOM { get; set; }
        decimal Qty { get; }
        decimal Price { get; set; }
        string Discount { get; set; }
        decimal DiscountAmount { get; set; }
        BO.AR.Debtors Debtor { get; }
        IDocBase Doc { get; }
        decimal CurrencyRate { get; }
        bool IsCancelled { get; }
        BO.Inventory.StockSalesPriceType PriceType { get; }
        BO.Stock.DebtorItems DebtorItem { get; set; }
    }

    public interface IStockTakeAdjustment
    {
        BO.Stock.Stocks Stock { get; }
        decimal Amount { get; set; }
    }

    /// <summary>
    /// ISupportStockPosting.GetStockPosting returns these in an IList. Qty, UOM and UnitPrice stay
    /// writable there, while Stock and PostingType are fixed.
    /// </summary>
    public interface IStockTransactionItem
    {
        BO.Stock.Stocks Stock { get; }
        decimal Qty { get; set; }
        BO.Stock.UOMs UOM { get; set; }
        decimal UnitPrice { get; set; }
        Common.StockPostingType PostingType { get; }
    }

    public interface ISupportAmount
    {
        decimal Amount { get; }
        decimal AmountLocal { get; }
    }

    public interface ISupportCancelledQty
    {
        decimal CancelledQty { get; }
        decimal BalanceQty { get; }
    }

    public interface ISupportCostCentre
    {
        CostCentre CostCentre { get; }
    }

    public interface ISupportDepartment
    {
        Department Department { get; }
    }

    public interface ISupportDiscount
    {
        string Discount { get; }
        decimal DiscountAmount { get; }
        decimal DiscountAmountLocal { get; }
    }

    /// <summary>
    /// A class implementing both this and ISupportDiscount can satisfy both DiscountAmount and
    /// DiscountAmountLocal declarations with one public property that has a setter.
    /// </summary>
    public interface ISupportMasterDiscount
    {
        decimal DiscountAmount { get; set; }
        decimal DiscountAmountLocal { get; set; }
        IInventoryDetailItem[] DetailItems { get; }
    }

    public interface ISupportNetAmount
    {
        decimal NetAmount { get; }
        decimal NetAmountLocal { get; }
    }

    public interface ISupportProject
    {
        BO.Others.Project Project { get; }
    }

    public interface ISupportStockPosting
    {
        System.Collections.Generic.IList<IStockTransactionItem> GetStockPosting();
    }

    public interface ISupportTaxExclusiveAmount
    {
        decimal TaxExclusiveAmount { get; }
        decimal TaxExclusiveAmountLocal { get; }
    }

    public interface ITaxDate
    {
        DateTime TaxDate { get; set; }
    }

    public interface ITaxExclusiveDtlAmtDiscrepancy
    {
        decimal TaxExclusiveAmtDiscrepancy { get; set; }
    }

    [DomainComponent]
    public interface ITaxableAccountDetailItem : IAccountDetailItem
    {
        BO.GST.TaxCodes TaxCode { get; }
        bool IsTaxInclusive { get; }
        decimal TaxRate { get; }
        Common.TaxClass TaxClass { get; }
        string TaxClassValue { get; }
        string TaxClassValueRef { get; }

        decimal SubAmount { get; }
        decimal SubAmountLocal { get; }
        decimal TaxAmount { get; }
        decimal TaxAmountLocal { get; }
        decimal NetAmount { get; }
        decimal NetAmountLocal { get; }
        decimal TaxExclusiveAmount { get; }
        decimal TaxExclusiveAmountLocal { get; }
    }

    /// <summary>
    /// Re-listing IDocBase, IBaseObject, IDocDate and IReferenceSimple adds no members, since
    /// IAccountDoc already brings them in.
    /// </summary>
    [DomainComponent]
    public interface ITaxableAccountDoc : IAccountDoc, IDocBase, IBaseObject, IDocDate, IReferenceSimple
    {
        decimal SubtotalAmount { get; }
        decimal SubtotalAmountLocal { get; }
        decimal TaxTotalAmount { get; }
        decimal TaxTotalAmountLocal { get; }
        decimal NetTotalAmount { get; }
        decimal NetTotalAmountLocal { get; }


    }

    /// <summary>
    /// Adds a single tax code, inclusive flag and rate at document level, alongside the totals from
    /// ITaxableAccountDoc.
    /// </summary>
    public interface ITaxableAccountPastDoc : ITaxableAccountDoc, IAccountDoc, IDocBase, IBaseObject, IDocDate, IReferenceSimple
    {
        BO.GST.TaxCodes TaxCode { get; }
        bool IsTaxInclusive { get; }
        decimal TaxRate { get; }
        decimal TaxExclusiveTotalAmount { get; }
        decimal TaxExclusiveTotalAmountLocal { get; }
    }

    [DomainComponent]
    public interface IVatATCAccountDetailItem : ITaxableAccountDetailItem, IAccountDetailItem
    {
        BO.Maint.ATCCodes ATCCode { get; }
    }

    public interface IWTaxDate
    {
        DateTime WTaxDate { get; set; }
    }
}

namespace PelriNo.BO.AP
{
    /// <summary>
    /// These members have no explicit values, so they are numbered from 0 in order: ACTIVE is 0 and
    /// also default(CreditorStatus). Inserting or reordering a member shifts every later number.
    /// </summary>
    public enum CreditorStatus
    {
        ACTIVE,
        INACTIVE,
        SUSPENDED
    }
    /// <summary>
    /// NONE is 0, so an unassigned field of this type reads as NONE.
    /// </summary>
    public enum SupplierPaymentMethod
    {
        NONE,
        MAYBANK2e,
        CHEQUE,
        JOMPAY
    }
}

namespace PelriNo.BO.AR
{
    public enum CommissionByDate
    {
        ByInvoiceDate,
        ByDueDate
    }

    public enum CommissionType
    {
        PaymentInDays,
        PaymentInMonths
    }

    /// <summary>
    /// UNDEFINED is 0, so a field of this type that is never assigned reads as UNDEFINED.
    /// </summary>
    public enum DebtorGSTRegTag
    {
        UNDEFINED,
        REGISTERED,
        UNREGISTERED
    }

    /// <summary>
    /// The values run ACTIVE 0, INACTIVE 1, PROSPECT 2 and SUSPENDED 3. SUSPENDED is 2 in
    /// CreditorStatus, so casting between the two enums by number does not map like to like.
    /// </summary>
    public enum DebtorStatus
    {
        ACTIVE,
        INACTIVE,
        PROSPECT,
        SUSPENDED
    }
}
