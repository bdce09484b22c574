/*
 * Stores one line of a cash purchase: a stock item with its unit, quantity, price, tax and GL
 * purchase account, linked to its parent CashPurchases, which supplies currency rate, creditor,
 * project, cost centre and location. OnChanged keeps dependent values in step: a new UOM or Qty
 * updates the transfer link's base quantity, a new Stock re-derives the GL account, and a new
 * transfer link refreshes RefTransferFrom. Before each save, OnSaving removes the serial-number
 * rows stored under the parent's document code and fills a still-empty GL account. Rules on
 * computed boolean properties block saving when no purchase account can be found or when a source
 * document of a new line has been cancelled.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using Location = PelriNo.BO.Stock.StockLocations;
using StockCode = PelriNo.BO.Stock.Stocks;
using TaxCode = PelriNo.BO.GST.TaxCodes;
using Creditor = PelriNo.BO.AP.Creditors;
using SubtotalItem = PelriNo.BO.Stock.SubtotalItems;
using CreditorItem = PelriNo.BO.Stock.CreditorItems;
using CostCentre = PelriNo.BO.CostCentre;
using Project = PelriNo.BO.Others.Project;
using UOMs = PelriNo.BO.Stock.UOMs;
using Purchase = PelriNo.BO.Inventory.PurchaseTransferLink;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;
using Stock = PelriNo.BO.Stock.Stocks;
using PelriNo.BO.Stock;
using PelriNo.BO.GST;
using PelriNo.Sys;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.Helpers;
using PelriNo.BO.SerialNumber;
using PelriNo.Interfaces;
using PelriNo.BO.Inventory;
using PelriNo.Sys.Security;
using PelriNo.Common;
using PelriNo.ValidationRules;
using PelriNo.BO.AP;

namespace PelriNo.BO.Purchase
{
    /// <summary>
    /// Appearance rules grey out and lock fields. Stock and CreditorItem lock once the line has a
    /// transfer link. Project, StockLocation and CostCentre lock when the parent sets them. Both
    /// tax codes lock when the parent is a non-tax invoice.
    /// </summary>
    [ProcessCurrentObject(true)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("Disable_Stock_Transferred", Criteria = "Not IsNull(TransferLink)", Enabled = false, FontColor = "Gray",
        TargetItems = "Stock, CreditorItem")]
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "CashPurchase.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [RuleStockHsnRequired(StockHsnTargetModule.PurchasesModule)]
    public class CashPurchaseDetails : AccountPurchaseDetailBaseObject, IStockItemBase, PelriNo.Sys.Interfaces.IPosition, ITaxableAccountDetailItem,
        ITaxInclusive, IInventoryTransferTo, IStockPurchaseItem, IDetailProject, IDetailCostCentre, ISerialNumberStockIn, ISerialNumber, ISupportZoomIn, INumbering, IDetailLocation, ILandingCost, IBatchNo,IBatchNoIn,ISupportGroupFooter,ICashPurchaseGLPostingDetailDescription,IStockInExcelImport
    {
        /// <summary>
        /// Backing field for the parent association. OnChanged and the interface members read
        /// CashPurchase, which returns this field.
        /// </summary>
        private CashPurchases fCashPurchase;
        private string fSupplierItemCode;
        /// <summary>
        /// OnChanged reads this field directly, so it sees the link's current value without going
        /// through the property.
        /// </summary>
        private PelriNo.BO.Inventory.PurchaseTransferLink _TransferLink;
        private string _RefTransferFrom;
        /// <summary>
        /// Landing cost fields. The four plain amounts are persisted through their properties,
        /// while the four Local fields back non-persistent properties and only live in memory.
        /// </summary>
        decimal _CostD = decimal.Zero;
        decimal _CostC = decimal.Zero;
        decimal _CostB = decimal.Zero;
        decimal _CostA = decimal.Zero;
        decimal _CostDLocal = decimal.Zero;
        decimal _CostCLocal = decimal.Zero;
        decimal _CostBLocal = decimal.Zero;
        decimal _CostALocal = decimal.Zero;
        private StockInOutSerialNoType _StockType;
        private StockBatchNumbers fStockBatchNumber;
        bool _IsBatchNoRequired;
        /// <summary>
        /// Snapshot fields that only ReadOriginalValues fills. They let other code compare the line
        /// before and after an edit.
        /// </summary>
        private PelriNo.BO.Stock.Stocks _OldStock;
        private string _OldDescription;
        private PelriNo.BO.GST.TaxCodes _OldTaxCode;
        public CashPurchaseDetails(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
       
        /// <summary>
        /// Reacts to one property change at a time. Only the first matching branch runs, and the
        /// base notification is raised after that branch has updated any dependent values.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            if (propertyName == nameof(UOM) || propertyName == nameof(Qty))
            {
                // A line without a transfer link has no transferred quantity to maintain.
                if (_TransferLink != null)
                {
                    // The base quantity is the unit's rate times Qty. For example, a UOM with rate
                    // 12 and Qty 3 gives 36. A null UOM gives zero.
                    _TransferLink.TransferredBaseUnit = UOM == null ? decimal.Zero : UOM.Rate * Qty;
                }
            }
            else if (propertyName == nameof(this.Stock))
            {
                // The creditor's posting account group wins, but only when the stock also has an
                // account preset. A stock without a preset clears GLAccount even if the creditor
                // has a group.
                if (CashPurchase?.Creditor?.PostingAccountGroup != null && this.Stock?.StockAccountPreset != null)
                    GLAccount = (CashPurchase.Creditor.PostingAccountGroup.PurchaseAccount);
                else if (this.Stock?.StockAccountPreset != null)
                    GLAccount = this.Stock.StockAccountPreset.PurchaseAccount;
                else
                    GLAccount = null;
            }
            else if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink))
            {
                if (_TransferLink != null)
                    RefTransferFrom = _TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }
            
            base.OnChanged(propertyName, oldValue, newValue);
        }

       
        /// <summary>
        /// Runs as the line is saved. It clears serial numbers first and then guarantees a GL
        /// account where one can be derived.
        /// </summary>
        protected override void OnSaving()
        {
            if (CashPurchase != null)
            {
                // The filter uses the parent's CashPurchaseCode, so it matches every
                // StockInSerialNo row with that document code, not only those of this line.
                // Session.Delete marks them for deletion in the same session.
                var lstSerialNo = new XPCollection<StockInSerialNo>(Session, new BinaryOperator("DocCode", CashPurchase.CashPurchaseCode));
                Session.Delete(lstSerialNo);
            }
          
            // Covers lines whose Stock was set before a parent or creditor was assigned, so
            // OnChanged found no account at that time.
            EnsurePostingAccount();

            base.OnSaving();
        }

        /// <summary>
        /// Uses the same precedence as the Stock branch of OnChanged. It never replaces an existing
        /// account, and it leaves GLAccount null when the stock has no preset.
        /// </summary>
        internal void EnsurePostingAccount()
        {
            if (GLAccount == null)
            {
                if (CashPurchase?.Creditor?.PostingAccountGroup != null && this.Stock?.StockAccountPreset != null)
                    GLAccount = (CashPurchase.Creditor.PostingAccountGroup.PurchaseAccount);
                else if (this.Stock?.StockAccountPreset != null)
                    GLAccount = this.Stock.StockAccountPreset.PurchaseAccount;
            }
        }

        /// <summary>
        /// Both ends of the line-to-document association share this name. The foreign key is stored
        /// in the CashPurchaseId column.
        /// </summary>
        [Association("CashPurchaseDetailsReferencesCashPurchases"), Persistent("CashPurchaseId")]
        public CashPurchases CashPurchase
        {
            get { return fCashPurchase; }
            set { SetPropertyValue<CashPurchases>(nameof(CashPurchase), ref fCashPurchase, value); }
        }
        [NonPersistent, VisibleInListView(false)]
        public decimal LUnitPrice
        {
            // Unit price converted with the parent's rate. For example, rate 4.5 and UnitPrice 10
            // give 45. A parent document is required.
            get => CashPurchase.CurrencyRate * UnitPrice;
        }

        protected override bool IsDeferredVATTransaction()
        {
            // Whether VAT is deferred is decided by the parent document, not per line.
            return CashPurchase.IsDeferredVAT;
        }

        /// <summary>
        /// Limited to 20 characters and hidden from the UI.
        /// </summary>
        [Size(20), Browsable(false)]
        public string SupplierItemCode
        {
            get { return fSupplierItemCode; }
            set { SetPropertyValue(nameof(SupplierItemCode), ref fSupplierItemCode, value); }
        }
        IDocBase IAccountDetailItem.Doc
        {
            get { return CashPurchase; }
        }
        /// <summary>
        /// Aggregated makes the link object owned by this line. NonCloneable keeps a copied line
        /// from pointing at the same source.
        /// </summary>
        [Aggregated(), VisibleInListView(false), VisibleInDetailView(false), NonCloneable()]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public PelriNo.BO.Inventory.PurchaseTransferLink TransferLink
        {
            get { return _TransferLink; }
            set { SetPropertyValue(nameof(TransferLink), ref _TransferLink, value); }
        }
        /// <summary>
        /// Persisted copy of the link's FromDocCode. It is read-only in the UI and limited to 30
        /// characters, and OnChanged keeps it in step with TransferLink.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), Size(30), NonCloneable(), ImmediatePostData(), ModelDefault("AllowEdit", "false")]
        [Persistent("RefTransferFrom")]
        public string RefTransferFrom
        {
            get { return _RefTransferFrom; }
            set { SetPropertyValue(nameof(RefTransferFrom), ref _RefTransferFrom, value); }
        }
        #region IInventoryTransferTo
        IInventoryTransferLink IInventoryTransferTo.TransferLink
        {
            get { return TransferLink; }
            // A link of any other type is stored as null, which also clears RefTransferFrom
            // through OnChanged.
            set { TransferLink = value as PelriNo.BO.Inventory.PurchaseTransferLink; }
        }

        /// <summary>
        /// Maps the base class's generic master onto CashPurchase. Assigning any object that is not
        /// a CashPurchases clears the parent.
        /// </summary>
        protected override IMasterObject MasterObject
        {
            get { return CashPurchase; }
            set { CashPurchase = value as CashPurchases; }
        }
        #endregion
        #region LandingCost
        /// <summary>
        /// Four persisted landing cost amounts, hidden from both views. Each setter raises change
        /// notification.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.Commission)]
        public decimal CostA
        {
            get { return _CostA; }
            set { SetPropertyValue(nameof(CostA), ref _CostA, value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.Commission)]
        public decimal CostB
        {
            get { return _CostB; }
            set { SetPropertyValue(nameof(CostB), ref _CostB, value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.Commission)]
        public decimal CostC
        {
            get { return _CostC; }
            set { SetPropertyValue(nameof(CostC), ref _CostC, value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.Commission)]
        public decimal CostD
        {
            get { return _CostD; }
            set { SetPropertyValue(nameof(CostD), ref _CostD, value); }
        }
        /// <summary>
        /// The Local variants are not persisted, so they must be recomputed after the line is
        /// reloaded.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostALocal
        {
            get { return _CostALocal; }
            set { SetPropertyValue(nameof(CostALocal), ref _CostALocal, value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostBLocal
        {
            get { return _CostBLocal; }
            set { SetPropertyValue(nameof(CostBLocal), ref _CostBLocal, value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostCLocal
        {
            get { return _CostCLocal; }
            set { SetPropertyValue(nameof(CostCLocal), ref _CostCLocal, value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostDLocal
        {
            get { return _CostDLocal; }
            set { SetPropertyValue(nameof(CostDLocal), ref _CostDLocal, value); }
        }
        decimal ILandingCost.CurrencyRate
        {
            // A parent document is required, because the rate is read straight from CashPurchase.
            get { return CashPurchase.CurrencyRate; }
        }
        IDocBase ILandingCost.Doc
        {
            get { return CashPurchase; }
        }
        /// <summary>
        /// The rule only evaluates this when Stock is set, NetAmount is non-zero and GLAccount is
        /// still null. For example, a stock whose preset has no PurchaseAccount returns false, and
        /// the save reports the message. Subtotal items always pass.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(TargetCriteria = "Not IsNull(Stock) And NetAmount != 0 And IsNull(GLAccount)", CustomMessageTemplate = "Stock preset account is not defined.")]
        public bool IsPurchaseAccountValid
        {
            get
            {
                if (this.Stock is SubtotalItem)
                    return true;
                else if (this.Stock?.StockAccountPreset != null && this.Stock.StockAccountPreset.PurchaseAccount != null)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Only new lines are checked. Sources are tested in order: goods received note, purchase
        /// order, purchase requisition. The first cancelled source makes the result false, and the
        /// later checks are skipped.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.")]
        public bool DisallowSaveCancelledTransferredFrom
        {
            get
            {
                var isValid = true;
                // Lines that were already saved skip the check, so existing lines still save after
                // a source document is cancelled.
                if (Session.IsNewObject(this))
                {
                    if (TransferLink?.GoodsReceivedNoteDetail?.GoodsReceivedNote != null)
                    {
                        // Reads the stored IsCancelled flag by Id. If no row matches,
                        // FirstOrDefault yields false and the line counts as valid.
                        isValid = !Session.Query<GoodsReceivedNotes>()
                        .Where(o => o.Id == TransferLink.GoodsReceivedNoteDetail.GoodsReceivedNote.Id)
                        .Select(o => o.IsCancelled)
                        .FirstOrDefault();
                    }
                    if (isValid && TransferLink?.PurchaseOrderDetail?.PurchaseOrder != null)
                    {
                        isValid = !Session.Query<PurchaseOrders>()
                        .Where(o => o.Id == TransferLink.PurchaseOrderDetail.PurchaseOrder.Id)
                        .Select(o => o.IsCancelled)
                        .FirstOrDefault();
                    }
                    if (isValid && TransferLink?.PurchaseRequisitionDetail?.PurchaseRequisition != null)
                    {
                        isValid = !Session.Query<PurchaseRequisitions>()
                        .Where(o => o.Id == TransferLink.PurchaseRequisitionDetail.PurchaseRequisition.Id)
                        .Select(o => o.IsCancelled)
                        .FirstOrDefault();
                    }
                }
                return isValid;
            }
        }
        #endregion
        #region IStockPurchaseItem
        /// <summary>
        /// Exposes this line to stock purchase pricing code. The price maps to UnitPrice, and
        /// PriceType is fixed to CP for cash purchases.
        /// </summary>
        Stocks IStockPurchaseItem.Stock
        {
            get { return this.Stock; }
        }
        PelriNo.BO.Stock.UOMs IStockPurchaseItem.UOM
        {
            get { return this.UOM; }
            set { this.UOM = value; }
        }
        decimal IStockPurchaseItem.Price
        {
            get { return this.UnitPrice; }
            set { this.UnitPrice = value; }
        }
        Creditor IStockPurchaseItem.Creditor
        {
            // Returns null while no parent is assigned, so callers get no creditor instead of an
            // exception.
            get { return CashPurchase == null ? null : CashPurchase.Creditor; }
        }
        IDocBase IStockPurchaseItem.Doc
        {
            get { return CashPurchase; }
        }
        StockPurchasePriceType IStockPurchaseItem.PriceType
        {
            get { return StockPurchasePriceType.CP; }
        }
        CreditorItem IStockPurchaseItem.CreditorItem { get => CreditorItem; set => CreditorItem = value; }
        #endregion
        #region IDetailProject
        /// <summary>
        /// Non-null when the parent sets a project. The UseMasterProject appearance rule then locks
        /// this line's Project.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public Project MasterProject
        {
            get { return CashPurchase == null ? null : CashPurchase.Project; }
        }
        Project IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }
        IMasterProject IDetailProject.MasterObject
        {
            get { return CashPurchase; }
        }
        #endregion

        #region IDetailCostCentre
        /// <summary>
        /// Non-null when the parent sets a cost centre. The UseMasterCostCentre appearance rule
        /// then locks this line's CostCentre.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return CashPurchase == null ? null : CashPurchase.CostCentre; }
        }
        CostCentre IDetailCostCentre.CostCentre
        {
            get { return CostCentre; }
            set { CostCentre = value; }
        }
        IMasterCostCentre IDetailCostCentre.MasterObject
        {
            get { return CashPurchase; }
        }
        #endregion

        #region IDetailLocation
        /// <summary>
        /// Non-null when the parent sets a location. The UseMasterLocation appearance rule then
        /// locks this line's StockLocation.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public Location MasterLocation
        {
            get { return CashPurchase == null ? null : CashPurchase.StockLocation; }
        }
        Location IDetailLocation.Location
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }
        IMasterLocation IDetailLocation.MasterObject
        {
            get { return CashPurchase; }
        }
        #endregion
        #region ISerialNumberStockidIn
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase ISerialNumber.Doc { get => CashPurchase; }

        /// <summary>
        /// Note: Dont allow to input the serial no manually.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false),Appearance("StockType",Enabled =false), ExcelTemplateMember]
        public StockInOutSerialNoType StockType
        {
            get
            {
                return _StockType;
            }
            set
            {
                SetPropertyValue<StockInOutSerialNoType>(nameof(StockType), ref _StockType, value);
            }
        }
        /// <summary>
        /// Delayed loading fetches the text from the database only when it is first read. The size
        /// is unlimited, and editing is disabled.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), Delayed(true)]
        [SysaVelModule1Member(ModuleValue.SerialNumber)]
        [Appearance("SerialNumber", Enabled = false),Size(SizeAttribute.Unlimited),ExcelTemplateMember]
        public string SerialNumber { get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); } set { SetDelayedPropertyValue<string>(nameof(SerialNumber), value); } }
        /// <summary>
        /// Delayed, unlimited and disabled in the same way as SerialNumber.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumberRef1",Enabled =false),SysaVelModule1Member(ModuleValue.SerialNumber),Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1 { get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); } set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef1), value); } }
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false), SysaVelModule1Member(ModuleValue.SerialNumber), Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2 { get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); } set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef2), value); } }
        /// <summary>
        /// Expands the stored serial number text through the helper and joins the result with
        /// commas. It returns an empty string when there are no serial numbers.
        /// </summary>
        [NonPersistent,SysaVelModule1Member(ModuleValue.SerialNumber),VisibleInDetailView(false),VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(this.SerialNumber))
                {
                    var range = SerialNumberStringHelper.GetSerialNumbersRange(this.SerialNumber);
                    return String.Join(",", range);
                }
                else
                    return "";
            }
        }
        /// <summary>
        /// The displayed value is always derived from SerialNumber: "Yes" or empty. Writes only
        /// raise change notification for the serial number editor, because the getter never reads
        /// the stored value.
        /// </summary>
        [NonPersistent,ImmediatePostData,EditorAlias("SysaVelSerialNumberEditor"),SysaVelModule1Member(ModuleValue.SerialNumber),DisplayName("Serial No")]
        public string SerialNoCol {
            get
            {
                if (!string.IsNullOrEmpty(this.SerialNumber))
                    return "Yes";
                else
                    return "";
            }set {
                SetPropertyValue<string>(nameof(SerialNoCol), value);
            }
        }
        #endregion ISerialNumberStockIn

        /// <summary>
        /// The lookup is filtered by StockBatchNumberCriteria. The field is disabled when there is
        /// no stock or the stock does not use batch numbers. It is required on save only while
        /// IsBatchNoRequired is true.
        /// </summary>
        [Persistent("StockBatchNumberId"),DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [DisplayName("Batch No"),SysaVelModule2Member(ModuleValue2.InventoryBatchNo), ExcelTemplateMember]
        [RuleRequiredField("CashPurchaseDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [ImmediatePostData]
        [NonCloneable]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber { get { return fStockBatchNumber; } set { SetPropertyValue<StockBatchNumbers>(nameof(StockBatchNumber), ref fStockBatchNumber, value); } }

        /// <summary>
        /// Rebuilt on every read from the current Stock, so the lookup follows a change of item.
        /// </summary>
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria { get => StockBatchNumberHelper.GetStockBatchNumberCriteria(this.Session, this.Stock); }

        /// <summary>
        /// A plain field with no change notification and no persistence. It defaults to false, so
        /// the required-field rule stays off until other code sets it.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired  { get { return _IsBatchNoRequired; } set { _IsBatchNoRequired = value; } }
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc { get => CashPurchase; }
        /// <summary>
        /// Marks this line as stock coming in for the base class's stock posting.
        /// </summary>
        protected override StockPostingType PostingType => StockPostingType.StockIn;
        /// <summary>
        /// The key is the parent's Id, so zooming in opens the document rather than the line. A
        /// parent is required.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => this.CashPurchase.Id.ToString();
        string IGLPostingDetailDescription.DetailDescription => Description;

        [Browsable(false),NonPersistent]
        public Stocks OldStock { get => _OldStock; set => _OldStock = value; }
        [Browsable(false), NonPersistent]
        public string OldDescription { get => _OldDescription; set => _OldDescription = value; }
        [Browsable(false), NonPersistent]
        public TaxCode OldTaxCode { get => _OldTaxCode; set => _OldTaxCode = value; }
        /// <summary>
        /// Copies the current Stock, Description and TaxCode into the Old snapshot. Call it before
        /// edits begin so later code can tell what changed.
        /// </summary>
        public void ReadOriginalValues()
        {
            _OldStock = Stock;
            _OldDescription = Description;
            _OldTaxCode = TaxCode;
        }
    }
}
