/*
 * Records one stock movement as a persisted XPO object: a signed quantity with its unit of
 * measure, prices, discounts and amounts in document and local currency, plus the stock, location,
 * batch and sub-code it concerns. Links to the source are kept as plain Guids (Document, Dtl,
 * FromDoc, FromDtl), not object references. StockIn and StockOut split the signed Qty into two
 * non-negative columns for lists. Debtor is found lazily by matching Document against four sales
 * document tables, then cached for the life of the instance.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.BatchNumber;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.BO.Others;
using PelriNo.BO.AR;
using PelriNo.BO.Sales;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.BO.GST;

namespace PelriNo.BO.Stock
{
    [System.ComponentModel.DisplayName("Stock Transactions")]
    [NonAuditable]
    [NonKIVAuditable]
    [ImageName("BO_StockTransaction")]
    [DefaultPermissions("Read;Write;Create;Delete")]
    [NavigationItem("System")]
    [SerializationStrategy(SerializeStrategy.UISelectedProperties)]
    public class StockTransactions : XPBaseObject, ISupportZoomIn, ISupportGroupFooter
    {
        /// <summary>
        /// Set once LoadDebtorDetails has run, whether or not a debtor was found, so later reads of
        /// Debtor never query again; it is an in-memory field, so each loaded instance queries at
        /// most once.
        /// </summary>
        private bool debtorDetailLoaded = false;
        public StockTransactions(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }

        /// <summary>
        /// Derived from the signed Qty and never stored: a positive Qty shows as stock in and
        /// anything else as 0, e.g. Qty 12 gives In 12 and Out 0.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [XafDisplayName("In")]
        public decimal StockIn
        {
            get
            {
                return (Qty > 0) ? Qty : 0m;
            }
        }

        /// <summary>
        /// Mirror of StockIn for negative quantities, returned as a positive number: Qty -5 gives
        /// Out 5 and In 0, and Qty 0 gives 0 in both columns.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [XafDisplayName("Out")]
        public decimal StockOut { get { return (Qty < 0) ? -Qty : 0m; } }

        /// <summary>
        /// Key(true) lets XPO generate the Guid key, so code creating a row need not assign Id.
        /// </summary>
        private Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        private DateTime fTransactionDate;
        [XafDisplayName("Date")]
        public DateTime TransactionDate
        {
            get { return fTransactionDate; }
            set { SetPropertyValue(nameof(TransactionDate), ref fTransactionDate, value); }
        }

        private TimeSpan fTransactionTime;
        [ValueConverter(typeof(TimeSpanConverter))]
        [VisibleInListView(false)]
        public TimeSpan TransactionTime
        {
            get { return fTransactionTime; }
            set { SetPropertyValue(nameof(TransactionTime), ref fTransactionTime, value); }
        }
        private string fDocumentCode;
        [Size(30)]
        [DevExpress.Xpo.DisplayName("Doc #")]
        public string DocumentCode
        {
            get { return fDocumentCode; }
            set { SetPropertyValue(nameof(DocumentCode), ref fDocumentCode, value); }
        }

        /// <summary>
        /// ImmediatePostData makes the editor write a new Stock to the object as soon as it
        /// changes, so dependent values refresh; Persistent names the column StockId, as it does
        /// for the other references below.
        /// </summary>
        private Stocks fStock;
        [ImmediatePostData]
        [Persistent("StockId")]
        public Stocks Stock
        {
            get { return fStock; }
            set { SetPropertyValue(nameof(Stock), ref fStock, value); }
        }

        /// <summary>
        /// Read-only and not backed by a column of this table: the first read on an already saved
        /// object runs LoadDebtorDetails, and later reads return the cached field. For a new,
        /// unsaved object no lookup runs and the result stays null.
        /// </summary>
        public Debtors Debtor
        {
            get
            {
                // Because of the IsNewObject guard, an unsaved row whose Document is already set
                // reports no debtor until it has been saved and Debtor is read again.
                if(!debtorDetailLoaded && !Session.IsNewObject(this))
                    LoadDebtorDetails();
                return fDebtor;
            }
        }

        /// <summary>
        /// Cache filled by LoadDebtorDetails; null before it runs and when no sales document
        /// matches Document.
        /// </summary>
        [NonPersistent]
        private Debtors fDebtor;
        /// <summary>
        /// Looks up Document as the Id of cash sales, sales invoices, sales credit notes and sales
        /// debit notes in that order, selecting only each one's Debtor. A later match overwrites an
        /// earlier one, so if two tables held the id, the debit note's debtor would win. When
        /// nothing matches, fDebtor is left as it was. All four queries run on every call, even
        /// after an early hit.
        /// </summary>
        private void LoadDebtorDetails()
        {
            // FirstOrDefault yields null both when no cash sale has this id and when the matching
            // one has no Debtor; either way fDebtor is left untouched.
            var cs = new XPQuery<CashSales>(Session).Where(o => o.Id == this.Document).Select(o => o.Debtor).FirstOrDefault();
            if (cs != null)
            {
                fDebtor = cs;
            }

            var si = new XPQuery<SalesInvoices>(Session).Where(o => o.Id == this.Document).Select(o => o.Debtor).FirstOrDefault();
            if (si != null)
            {
                fDebtor = si;
            }

            var sc = new XPQuery<SalesCN>(Session).Where(o => o.Id == this.Document).Select(o => o.Debtor).FirstOrDefault();
            if (sc != null)
            {
                fDebtor = sc;
            }

            var sd = new XPQuery<SalesDN>(Session).Where(o => o.Id == this.Document).Select(o => o.Debtor).FirstOrDefault();
            if (sd != null)
            {
                fDebtor = sd;
            }

            // Marked loaded even when nothing matched, so a row whose Document is not one of these
            // sales documents never retries; a change to Document after this point is not
            // reflected in Debtor.
            this.debtorDetailLoaded = true;
        }


        private string fDescription;
        [Size(250)]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }

        private string fItemDescription;
        [Size(250)]
        public string ItemDescription
        {
            get { return fItemDescription; }
            set { SetPropertyValue(nameof(ItemDescription), ref fItemDescription, value); }
        }

        private StockLocations fLocation;
        [VisibleInListView(false)]
        [Persistent("LocationId")]
        public StockLocations Location
        {
            get { return fLocation; }
            set { SetPropertyValue(nameof(Location), ref fLocation, value); }
        }

        private Project fProject;
        [VisibleInListView(false)]
        [Persistent("ProjectId")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue(nameof(Project), ref fProject, value); }
        }

        /// <summary>
        /// Signed base quantity, read by StockIn and StockOut: positive counts as stock in and
        /// negative as stock out.
        /// </summary>
        private decimal fQty;
        [VisibleInListView(false)]
        public decimal Qty
        {
            get { return fQty; }
            set { SetPropertyValue(nameof(Qty), ref fQty, value); }
        }

        private UOMs fUOM;
        [VisibleInListView(false)]
        [Persistent("UOMId")]
        public UOMs UOM
        {
            get { return fUOM; }
            set { SetPropertyValue(nameof(UOM), ref fUOM, value); }
        }

        private decimal fUOMQty;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("UOM Qty")]
        public decimal UOMQty
        {
            get { return fUOMQty; }
            set { SetPropertyValue(nameof(UOMQty), ref fUOMQty, value); }
        }

        private decimal fUOMPrice;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("UOM Price")]
        public decimal UOMPrice
        {
            get { return fUOMPrice; }
            set { SetPropertyValue(nameof(UOMPrice), ref fUOMPrice, value); }
        }

        private decimal fUOMPriceExcLandingCost;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Price (Exc L.Cost)")]
        public decimal UOMPriceExcLandingCost
        {
            get { return fUOMPriceExcLandingCost; }
            set { SetPropertyValue(nameof(UOMPriceExcLandingCost), ref fUOMPriceExcLandingCost, value); }
        }

        private string fDiscount;
        [Size(20)]
        [VisibleInListView(false)]
        public string Discount
        {
            get { return fDiscount; }
            set { SetPropertyValue(nameof(Discount), ref fDiscount, value); }
        }

        private string fDocType;
        [Size(20)]
        [VisibleInListView(false)]
        public string DocType
        {
            get { return fDocType; }
            set { SetPropertyValue(nameof(DocType), ref fDocType, value); }
        }

        private bool fIsCancelled;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Cancelled")]
        public bool IsCancelled
        {
            get { return fIsCancelled; }
            set { SetPropertyValue(nameof(IsCancelled), ref fIsCancelled, value); }
        }

        /// <summary>
        /// Id of the source document held as a plain Guid column, so XPO loads and checks no object
        /// for it; the named index backs lookups by document, such as the four queries in
        /// LoadDebtorDetails, and the zoom-in key reuses this value.
        /// </summary>
        private Guid fDocument;
        [VisibleInListView(false)]
        [Indexed(Name = "iDocumentId_StockTransactions")]
        [Persistent("DocumentId")]
        public Guid Document
        {
            get { return fDocument; }
            set { SetPropertyValue(nameof(Document), ref fDocument, value); }
        }

        private string fReferenceNo;
        [Size(50)]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value); }
        }

        private string _Ref1;
        [VisibleInListView(false)]
        public string Ref1
        {
            get => _Ref1;
            set => SetPropertyValue(nameof(Ref1), ref _Ref1, value);
        }
        private string _Ref2;
        [VisibleInListView(false)]
        public string Ref2
        {
            get => _Ref2;
            set => SetPropertyValue(nameof(Ref2), ref _Ref2, value);
        }

        private bool fIsBundled;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Bundled")]
        public bool IsBundled
        {
            get { return fIsBundled; }
            set { SetPropertyValue(nameof(IsBundled), ref fIsBundled, value); }
        }

        private CostCentre fCostCentre;
        [VisibleInListView(false)]
        [Persistent("CostCentreId")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue(nameof(CostCentre), ref fCostCentre, value); }
        }

        private decimal fDiscountAmount;
        [VisibleInListView(false)]
        public decimal DiscountAmount
        {
            get { return fDiscountAmount; }
            set { SetPropertyValue(nameof(DiscountAmount), ref fDiscountAmount, value); }
        }

        private Guid fDtl;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("DtlId")]
        public Guid Dtl
        {
            get { return fDtl; }
            set { SetPropertyValue(nameof(Dtl), ref fDtl, value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int DtlPos
        {
            get { return fDtlPos; }
            set { SetPropertyValue(nameof(DtlPos), ref fDtlPos, value); }
        }
        private int fDtlPos;

        /// <summary>
        /// NonCloneable keeps FromType, FromDoc and FromDtl from being copied when the object is
        /// cloned, so a copy starts with these From values empty.
        /// </summary>
        [VisibleInListView(false)]
        [NonCloneable]
        [Size(20)]
        public string FromType
        {
            get { return fFromType; }
            set { SetPropertyValue(nameof(FromType), ref fFromType, value); }
        }
        private string fFromType;

        [NonCloneable]
        [VisibleInListView(false)]
        [Persistent("FromDocId")]
        public Guid FromDoc
        {
            get { return fFromDoc; }
            set { SetPropertyValue(nameof(FromDoc), ref fFromDoc, value); }
        }
        private Guid fFromDoc;

        [NonCloneable]
        [VisibleInListView(false)]
        [Persistent("FromDtlId")]
        public Guid FromDtl
        {
            get { return fFromDtl; }
            set { SetPropertyValue(nameof(FromDtl), ref fFromDtl, value); }
        }
        private Guid fFromDtl;

        /// <summary>
        /// Amounts come in pairs, a plain value and a Local counterpart. This class only stores
        /// what it is given and derives none of them from Qty or price.
        /// </summary>
        [VisibleInListView(false)]
        public decimal Amount
        {
            get { return fAmount; }
            set { SetPropertyValue(nameof(Amount), ref fAmount, value); }
        }
        private decimal fAmount;
        [VisibleInListView(false)]
        public decimal AmountLocal
        {
            get { return fAmountLocal; }
            set { SetPropertyValue(nameof(AmountLocal), ref fAmountLocal, value); }
        }
        private decimal fAmountLocal;
        [VisibleInListView(false)]
        public decimal TaxExclusiveAmount
        {
            get { return fTaxExclusiveAmount; }
            set { SetPropertyValue(nameof(TaxExclusiveAmount), ref fTaxExclusiveAmount, value); }
        }
        private decimal fTaxExclusiveAmount;
        [VisibleInListView(false)]
        public decimal TaxExclusiveAmountLocal
        {
            get { return fTaxExclusiveAmountLocal; }
            set { SetPropertyValue(nameof(TaxExclusiveAmountLocal), ref fTaxExclusiveAmountLocal, value); }
        }
        private decimal fTaxExclusiveAmountLocal;
        /// <summary>
        /// Declared as decimal(28,8), so up to eight decimal places survive storage, unlike the
        /// amounts left on XPO's default decimal column; the PricePropertyEditor alias selects the
        /// editor used to show it.
        /// </summary>
        [VisibleInListView(false)]
        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        public decimal TaxExclusiveAmountLocalWithDp
        {
            get { return fTaxExclusiveAmountLocalWithDp; }
            set { SetPropertyValue(nameof(TaxExclusiveAmountLocalWithDp), ref fTaxExclusiveAmountLocalWithDp, value); }
        }
        private decimal fTaxExclusiveAmountLocalWithDp;

        [VisibleInListView(false)]
        public decimal NetAmountLocal
        {
            get { return fNetAmountLocal; }
            set { SetPropertyValue(nameof(NetAmountLocal), ref fNetAmountLocal, value); }
        }
        private decimal fNetAmountLocal;
        /// <summary>
        /// Same eight-place column and editor as TaxExclusiveAmountLocalWithDp.
        /// </summary>
        [VisibleInListView(false)]
        [DbType("decimal(28,8)")]
        [EditorAlias("PricePropertyEditor")]
        public decimal NetAmountLocalWithDp
        {
            get { return fNetAmountLocalWithDp; }
            set { SetPropertyValue(nameof(NetAmountLocalWithDp), ref fNetAmountLocalWithDp, value); }
        }
        private decimal fNetAmountLocalWithDp;

        [VisibleInListView(false)]
        public decimal DiscountAmountLocal
        {
            get { return fDiscountAmountLocal; }
            set { SetPropertyValue(nameof(DiscountAmountLocal), ref fDiscountAmountLocal, value); }
        }
        private decimal fDiscountAmountLocal;

        [VisibleInListView(false)]
        public decimal NetAmount
        {
            get { return fNetAmount; }
            set { SetPropertyValue(nameof(NetAmount), ref fNetAmount, value); }
        }
        private decimal fNetAmount;

        /// <summary>
        /// Not copied when the object is cloned, so a cloned row has no batch until one is set.
        /// </summary>
        StockBatchNumbers fStockBatchNumber;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [Persistent("StockBatchNumberId")]
        [NonCloneable]
        public StockBatchNumbers StockBatchNumber
        {
            get
            {
                return fStockBatchNumber;
            }
            set
            {
                SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value);
            }
        }

        private StockSubcodes fStockSubcode;
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Stk Sub-Code")]
        [Persistent("SubcodeId")]
        public StockSubcodes StockSubcode
        {
            get { return fStockSubcode; }
            set { SetPropertyValue(nameof(StockSubcode), ref fStockSubcode, value); }
        }

        /// <summary>
        /// Uses XPO's internal value store instead of a backing field; reads and writes still raise
        /// change notifications like the other properties, and the value lives in column TaxCodeId.
        /// </summary>
        [VisibleInListView(false)]
        [Persistent("TaxCodeId")]
        public TaxCodes TaxCode { get => GetPropertyValue<TaxCodes>(nameof(TaxCode)); set => SetPropertyValue<TaxCodes>(nameof(TaxCode), value); }

        #region ISupportZoomIn Members

        /// <summary>
        /// The zoom-in key is the Document id, not this row's Id, so zooming in leads to the
        /// document stored in Document.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey { get { return Document.ToString(); } }

        #endregion
    }
}
