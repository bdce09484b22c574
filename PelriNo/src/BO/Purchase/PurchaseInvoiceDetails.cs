/*
 * Stores one purchase invoice line through XPO: a stock item with unit, quantity, price and
 * posting account, plus an optional transfer link back to a goods received note, purchase order or
 * requisition, landing costs, serial numbers and a batch number. Property changes go through
 * OnChanged, which keeps the link's base-unit quantity, the RefTransferFrom code and the default
 * GL account in step with UOM, Qty, TransferLink and Stock. OnSaving fills the GL account again if
 * it is still empty. Many members read the parent PurchaseInvoice for the currency rate, project,
 * cost centre, location and creditor, so they expect that header to be assigned. Validation comes
 * from class attributes and from bool properties that rules evaluate.
 */
using PelriNo.Attributes;
using PelriNo.BO.AP;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Common;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.Xpo;
using System;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.BO.Stock;
using PelriNo.Sys.Security;
using PelriNo.Interfaces;
using PelriNo.ValidationRules;
using System.ComponentModel;
using PelriNo.BO.GST;
using PelriNo.Helpers;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Purchase {
    /// <summary>
    /// The Appearance attributes make detail fields read-only and gray. Stock, CreditorItem and
    /// TransferLink lock once a transfer link exists. Project, StockLocation and CostCentre lock
    /// whenever the header supplies one through the Master* properties below. Tax codes lock on
    /// non-tax invoices, and stock fields lock when the header disallows item changes after
    /// knock-off.
    /// </summary>
    [ProcessCurrentObject(true)]
    [PurchasePermissionsAttribute]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("Disable_Stock_Transferred", Enabled = false, TargetItems = "Stock,CreditorItem,TransferLink",
        Criteria = "Not IsNull(TransferLink)", FontColor = "Gray")]
    [Appearance("UseMasterProject", TargetItems = "Project", Enabled = false, FontColor = "Gray",
        Criteria = "Not IsNull(MasterProject)")]
    [Appearance("UseMasterLocation", TargetItems = "StockLocation", Enabled = false, FontColor = "Gray",
        Criteria = "Not IsNull(MasterLocation)")]
    [Appearance("UseMasterCostCentre", TargetItems = "CostCentre", Enabled = false, FontColor = "Gray",
        Criteria = "Not IsNull(MasterCostCentre)")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, TargetItems = "TaxCode;WTaxCode;",
        Criteria = "PurchaseInvoice.IsNonTaxInvoice = True", FontColor = "Gray")]
    [Appearance("Disable_Stock_KnockOff", TargetItems = "Stock, CreditorItem", Enabled = false, FontColor = "Gray",
        Criteria = "PurchaseInvoice.AllowChangeDetailItemAfterKnockoff = False")]
    [RuleGLAccountRequired]
    [RuleTransferBalance]
    [RuleCompulsoryTransferItem("Goods Received Note")]
    [RuleStockHsnRequired(StockHsnTargetModule.PurchasesModule)]
    public class PurchaseInvoiceDetails : AccountPurchaseDetailBaseObject, ITaxableAccountDetailItem,
        IStockItemBase, IPosition, ITaxInclusive,
        IDetailBase, IBaseObject, IMultiLocation, IStockItemDescription, IInventoryTransferTo,
        IStockPurchaseItem, ISerialNumber, ISerialNumberStockIn, IDetailProject, IDetailCostCentre, INumbering,
        ISupportZoomIn, IDetailLocation, ILandingCost, IBatchNoIn, IBatchNo, ISupportGroupFooter, IStockInExcelImport,
        INegativeBatchNoItem {
        public PurchaseInvoiceDetails(Session session) : base(session) {
        }

        // Runs for each change raised through SetPropertyValue. The branches are exclusive by
        // property name, and base.OnChanged runs only after the dependent values below are
        // updated.
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            // Keeps the source line's transferred quantity in base units. Example: a UOM with Rate
            // 12 and Qty 3 sets TransferredBaseUnit to 36, and no UOM sets it to 0. Without a
            // transfer link nothing is updated.
            if (propertyName == nameof(UOM) || propertyName == nameof(Qty)) {
                if (_TransferLink != null) {
                    _TransferLink.TransferredBaseUnit = UOM == null ? 0 : (UOM.Rate * Qty);
                }
            }

            else if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink)) {
                // RefTransferFrom is forced to the link's FromDocCode even when a user sets
                // another value. The assignment re-enters OnChanged for RefTransferFrom, but it
                // writes the same value again, which SetPropertyValue treats as no change, so the
                // recursion ends.
                if (_TransferLink != null)
                    RefTransferFrom = _TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }

            else if (propertyName == nameof(Stock)) {
                // Chooses the default purchase account when Stock changes. If the stock has an
                // account preset, the creditor's posting account group wins when it exists,
                // otherwise the preset's own purchase account is used. With no stock or no preset,
                // GLAccount is cleared. Example: the preset and the creditor group both define an
                // account, and the group's PurchaseAccount is taken.
                if (PurchaseInvoice?.Creditor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
                    GLAccount = PurchaseInvoice.Creditor.PostingAccountGroup.PurchaseAccount;
                else if (Stock?.StockAccountPreset != null)
                    GLAccount = Stock.StockAccountPreset.PurchaseAccount;
                else
                    GLAccount = null;
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        protected override void OnSaving() {
            // Fills a missing GLAccount before the base save logic runs.
            EnsurePostingAccount();
            base.OnSaving();
        }

        protected override void OnDeleting() {
            base.OnDeleting();
        }

        // Uses the same priority as the Stock branch of OnChanged, but it acts only when GLAccount
        // is empty. It never clears or replaces an account that is already set, so a user's choice
        // survives saving.
        internal void EnsurePostingAccount() {
            if (GLAccount == null) {
                if (PurchaseInvoice?.Creditor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
                    GLAccount = PurchaseInvoice.Creditor.PostingAccountGroup.PurchaseAccount;
                else if (Stock?.StockAccountPreset != null)
                    GLAccount = Stock.StockAccountPreset.PurchaseAccount;
            }
        }

        #region Variables
        private PurchaseInvoices fPurchaseInvoice;
        private PurchaseTransferLink _TransferLink;
        private string _RefTransferFrom;
        private decimal _CostD;
        private decimal _CostC;
        private decimal _CostB;
        private decimal _CostA;
        // In-memory cache of local-currency landing costs, not persisted. The CostXLocal getters
        // fill it lazily, or their setters set it directly.
        private decimal _CostDLocal;
        private decimal _CostCLocal;
        private decimal _CostBLocal;
        private decimal _CostALocal;
        // Backs StockType, the persisted serial number in/out type.
        private StockInOutSerialNoType _StockType;
        private StockBatchNumbers fStockBatchNumber;
        // Backs IsBatchNoRequired and is held only in memory.
        private bool _IsBatchNoRequired;
        // Snapshot fields written by ReadOriginalValues. They are kept only in memory.
        private Stocks _OldStock;
        private string _OldDescription;
        private TaxCodes _OldTaxCode;
        #endregion

        #region Properties

        #region Master/Detail

        // Many-to-one side of the header association, stored in column PurchaseInvoiceId.
        // Assigning it through SetPropertyValue raises OnChanged like any other property.
        [Association("PurchaseInvoiceDetailsReferencesPurchaseInvoices")]
        [Persistent("PurchaseInvoiceId")]
        public PurchaseInvoices PurchaseInvoice {
            get {
                return fPurchaseInvoice;
            }
            set {
                SetPropertyValue("PurchaseInvoice", ref fPurchaseInvoice, value);
            }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice {
            // Unit price converted with the header's currency rate. Example: rate 4.2 and
            // UnitPrice 10 give 42. PurchaseInvoice must be assigned before this is read.
            get => PurchaseInvoice.CurrencyRate * UnitPrice;
        }

        #endregion

        #region VAT

        // Deferred VAT is decided once by the header rather than per line. It requires
        // PurchaseInvoice to be set.
        protected override bool IsDeferredVATTransaction() {
            return PurchaseInvoice.IsDeferredVAT;
        }

        IDocBase IAccountDetailItem.Doc => PurchaseInvoice;

        #endregion

        #region Transfer Link
        // Aggregated makes the link a part owned by this line. NonCloneable means a copied line
        // starts without a link. Any change here refreshes RefTransferFrom in OnChanged.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Aggregated]
        [NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public PurchaseTransferLink TransferLink {
            get { return _TransferLink; }
            set { SetPropertyValue("TransferLink", ref _TransferLink, value); }
        }

        // Display copy of the source document code, at most 30 characters and not editable in the
        // UI. OnChanged rewrites it from TransferLink, so a value set directly is replaced.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [Size(30)]
        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        [Persistent("RefTransferFrom")]
        public string RefTransferFrom {
            get {
                return _RefTransferFrom;
            }
            set {
                SetPropertyValue<string>("RefTransferFrom", ref _RefTransferFrom, value);
            }
        }

        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public bool AllowTransferGreaterOutstandingQty {
            // Reads the system setting on each access, with false passed as the default.
            get => SystemData.GetSystemData(Session, "AllowTransferPurchaseInvoiceGreaterThanOutstandingQty",
                false);
        }

        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public bool CompulsoryTransferItem {
            // Also read on each access, with false passed as the default.
            get => SystemData.GetSystemData(Session, "PurchaseInvoiceMustTransferFromGoodsReceivedNote", false);
        }

        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public bool IsTransferItem {
            get {
                // A line counts as transferred only when its link carries a SourceKey. A link
                // object without one does not count.
                if (TransferLink?.SourceKey != null) return true;
                else return false;
            }
        }

        IInventoryTransferLink IInventoryTransferTo.TransferLink {
            get => TransferLink;
            // The as cast stores null for any link that is not a PurchaseTransferLink, which
            // clears the link.
            set => TransferLink = value as PurchaseTransferLink;
        }

        protected override IMasterObject MasterObject {
            get => PurchaseInvoice;
            // The as cast likewise stores null for any master object that is not a
            // PurchaseInvoices header.
            set => PurchaseInvoice = value as PurchaseInvoices;
        }

        #endregion

        #region Cost

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostA {
            get => _CostA;
            set {
                SetPropertyValue<decimal>("CostA", ref _CostA, value);
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostB {
            get => _CostB;
            set {
                SetPropertyValue<decimal>("CostB", ref _CostB, value);
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostC {
            get => _CostC;
            set {
                SetPropertyValue<decimal>("CostC", ref _CostC, value);
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostD {
            get => _CostD;
            set {
                SetPropertyValue<decimal>("CostD", ref _CostD, value);
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [NonPersistent]
        public decimal CostALocal {
            get {
                // Computed lazily. While the cache is 0 and CostA is non-zero, each read queries
                // the landing cost setting again. Once a non-zero value is cached, it is returned
                // as is until the setter replaces it.
                if (CostA != 0 && _CostALocal == 0) _CostALocal = GetLandingCostLocalAmount("CostA", CostA);
                return _CostALocal;
            }
            set { SetPropertyValue("CostALocal", ref _CostALocal, value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [NonPersistent]
        public decimal CostBLocal {
            get {
                // Follows the same lazy rule as CostALocal, using the setting whose ApplyTo is
                // CostB.
                if (CostB != 0 && _CostBLocal == 0) _CostBLocal = GetLandingCostLocalAmount("CostB", CostB);
                return _CostBLocal;
            }
            set { SetPropertyValue("CostBLocal", ref _CostBLocal, value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [NonPersistent]
        public decimal CostCLocal {
            get {
                // Follows the same lazy rule, using the setting whose ApplyTo is CostC.
                if (CostC != 0 && _CostCLocal == 0) _CostCLocal = GetLandingCostLocalAmount("CostC", CostC);
                return _CostCLocal;
            }
            set { SetPropertyValue("CostCLocal", ref _CostCLocal, value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule2Member(ModuleValue2.IsLandingCostInstalled)]
        [NonPersistent]
        public decimal CostDLocal {
            get {
                // Follows the same lazy rule, using the setting whose ApplyTo is CostD.
                if (CostD != 0 && _CostDLocal == 0) _CostDLocal = GetLandingCostLocalAmount("CostD", CostD);
                return _CostDLocal;
            }
            set { SetPropertyValue("CostDLocal", ref _CostDLocal, value); }
        }
        #endregion

        // Finds the first LandingCostSettings whose ApplyTo equals the cost property name.
        private decimal GetLandingCostLocalAmount(string propertyName, decimal lcValue) {
            var lcSetting = new XPQuery<LandingCostSettings>(Session).Where(o => o.ApplyTo == propertyName)
                .FirstOrDefault();

            // Returns 0 when there is no matching setting or it is disabled. A foreign-currency
            // setting multiplies the amount by the header's rate and rounds it to 2 decimals with
            // AdjustmentHelper.RoundUp. Otherwise the amount is returned unchanged. Example: CostB
            // 50, a foreign-currency setting and rate 4.2 give 210.
            if (lcSetting != null && lcSetting.IsEnabled) {
                if (lcSetting.IsInForeignCurrency)
                    return AdjustmentHelper.RoundUp(lcValue * PurchaseInvoice.CurrencyRate, 2);
                else
                    return lcValue;
            }

            return 0;
        }

        // Landing cost consumers read both the rate and the document from the header, which must
        // be assigned.
        decimal ILandingCost.CurrencyRate => PurchaseInvoice.CurrencyRate;

        IDocBase ILandingCost.Doc => PurchaseInvoice;

        #region ISerialNumber

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase ISerialNumber.Doc {
            get { return PurchaseInvoice; }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        [ExcelTemplateMember]
        public StockInOutSerialNoType StockType {
            get {
                return _StockType;
            }
            set {
                SetPropertyValue<StockInOutSerialNoType>("StockType", ref _StockType, value);
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.UseSerialNumberNew)]
        [Size(SizeAttribute.Unlimited)]
        [Delayed(true)]
        [ExcelTemplateMember]
        public string SerialNumber {
            // Delayed means the serial text is loaded from the database on first access, not
            // together with the row.
            get { return GetDelayedPropertyValue<string>("SerialNumber"); }
            set { SetDelayedPropertyValue<string>("SerialNumber", value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.UseSerialNumberNew)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1 {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef1"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef1", value); }
        }

        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.UseSerialNumberNew)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string SerialNumberRange {
            get {
                // Expands the stored serial text through SerialNumberStringHelper and joins the
                // results with commas. An empty or null SerialNumber gives an empty string.
                if (!string.IsNullOrEmpty(this.SerialNumber)) {
                    var serialList = SerialNumberStringHelper.GetSerialNumbersRange(this.SerialNumber);
                    return string.Join(",", serialList);
                }
                else
                    return "";
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.UseSerialNumberNew)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2 {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef2"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef2", value); }
        }

        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.UseSerialNumberNew)]
        [ImmediatePostData]
        [DisplayName("Serial No")]
        [EditorAlias("SysaVelSerialNumberEditor")]
        public string SerialNoCol {
            // Grid marker derived from SerialNumber: it shows Yes when any serial text exists and
            // is empty otherwise. ImmediatePostData posts edits right away.
            get {
                if (!string.IsNullOrEmpty(this.SerialNumber))
                    return "Yes";
                return "";
            }
            set {
                SetPropertyValue<string>("SerialNoCol", value);
            }
        }

        #endregion

        #region BatchNumber

        // The batch picker is filtered by StockBatchNumberCriteria. It is disabled when there is
        // no stock or the stock does not use batch numbers, and it is required on save only while
        // IsBatchNoRequired is true. NonCloneable leaves a copied line without a batch.
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Persistent("StockBatchNumberId")]
        [ExcelTemplateMember]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ImmediatePostData]
        [NonCloneable]
        [DisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.BatchNumberModuleInstalled)]
        [RuleRequiredField("PurchaseInvoiceDetails_StockBatchNumber_Required", DefaultContexts.Save,
            TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber {
            get { return fStockBatchNumber; }
            set { SetPropertyValue("StockBatchNumber", ref fStockBatchNumber, value); }
        }

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria {
            // Rebuilt from the current Stock on every read, so the batch list follows stock
            // changes.
            get => StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, this.Stock);
        }

        [NonPersistent]
        [Browsable(false)]
        [ImmediatePostData]
        public bool IsBatchNoRequired {
            // Plain field access without SetPropertyValue, so a change raises no OnChanged.
            // Because the value is not persisted, it is lost when the object is reloaded.
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase IBatchNo.Doc => PurchaseInvoice;

        #endregion

        #region Stock

        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetCriteria= "Not IsNull(Stock) And NetAmount != 0 And IsNull(GLAccount)", CustomMessageTemplate="Stock preset account not defined.")]
        public bool IsPurchaseAccountValid {
            get {
                // The rule evaluates this only when a stock is set, NetAmount is non-zero and
                // GLAccount is still empty. Subtotal items always pass, and other stocks pass only
                // when their preset has a purchase account. Example: NetAmount 100, no GLAccount
                // and a preset without PurchaseAccount fail with "Stock preset account not
                // defined."
                if (Stock is SubtotalItems)
                    return true;
                if (Stock !=null && Stock.StockAccountPreset!=null && 
                    Stock.StockAccountPreset.PurchaseAccount != null)
                    return true;

                return false;
            }
        }

        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save",
            CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.",
            ResultType = ValidationResultType.Error)]
        public bool DisallowSaveCancelledTransferredFrom {
            get {
                // Stays true for lines that are already saved, so only new lines are checked.
                var allow = true;

                if (this.Session.IsNewObject(this)) {

                    // Each linked source header's IsCancelled is read fresh from the database, in
                    // order: goods received note, then purchase order, then requisition. The first
                    // cancelled one stops the later checks and blocks the save. If no row is
                    // found, FirstOrDefault yields false and the line is allowed.
                    if (TransferLink?.GoodsReceivedNoteDetail?.GoodsReceivedNote != null) {
                        allow = !new XPQuery<GoodsReceivedNotes>(Session)
                            .Where(o => o.Id == TransferLink.GoodsReceivedNoteDetail.GoodsReceivedNote.Id)
                            .Select(o => o.IsCancelled)
                            .FirstOrDefault();
                    }

                    if (allow && TransferLink?.PurchaseOrderDetail?.PurchaseOrder != null) {
                        allow = !new XPQuery<PurchaseOrders>(Session)
                            .Where(o => o.Id == TransferLink.PurchaseOrderDetail.PurchaseOrder.Id)
                            .Select(o => o.IsCancelled)
                            .FirstOrDefault();
                    }

                    if (allow && TransferLink?.PurchaseRequisitionDetail?.PurchaseRequisition != null) {
                        allow = !new XPQuery<PurchaseRequisitions>(Session)
                            .Where(o => o.Id == TransferLink.PurchaseRequisitionDetail.PurchaseRequisition.Id)
                            .Select(o => o.IsCancelled)
                            .FirstOrDefault();
                    }                  
                }

                return allow;
            }
        }
        #endregion Stock

        #region IStockPurchaseItem
        // Explicit members let stock purchase price logic read and write this line's unit, price
        // and creditor item.
        Stocks IStockPurchaseItem.Stock => Stock;

        UOMs IStockPurchaseItem.UOM {
            get => UOM;
            set => UOM = value;
        }

        decimal IStockPurchaseItem.Price {
            get => UnitPrice;
            set => UnitPrice = value;
        }

        // Returns null when the line has no header.
        Creditors IStockPurchaseItem.Creditor =>
            PurchaseInvoice == null ? null : PurchaseInvoice.Creditor;

        IDocBase IStockPurchaseItem.Doc {
            get { return PurchaseInvoice; }
        }

        // Reports price type INV for prices taken from this line.
        StockPurchasePriceType IStockPurchaseItem.PriceType => StockPurchasePriceType.INV;

        CreditorItems IStockPurchaseItem.CreditorItem {
            get { return CreditorItem; }
            set { CreditorItem = value; }
        }

        #endregion --

        #region IDetailProject implementation

        // Header project, read by the UseMasterProject appearance rule to lock the line's Project
        // whenever the header has one.
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject {
            get { return PurchaseInvoice == null ? null : PurchaseInvoice.Project; }
        }

        Project IDetailProject.Project {
            get { return Project; }
            set { Project = value; }
        }

        IMasterProject IDetailProject.MasterObject {
            get => PurchaseInvoice;
        }
        #endregion

        #region IDetailCostCentre Implementation

        // Header cost centre, read by the UseMasterCostCentre rule to lock the line's CostCentre.
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre {
            get { return PurchaseInvoice == null ? null : PurchaseInvoice.CostCentre; }
        }

        CostCentre IDetailCostCentre.CostCentre {
            get { return this.CostCentre; }
            set { this.CostCentre = value; }
        }

        IMasterCostCentre IDetailCostCentre.MasterObject {
            get => PurchaseInvoice;
        }
        #endregion

        #region IDetailLocation

        // Header location, read by the UseMasterLocation rule to lock the line's StockLocation.
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation {
            get { return PurchaseInvoice == null ? null : PurchaseInvoice.StockLocation; }
        }

        StockLocations IDetailLocation.Location {
            get { return StockLocation; }
            set { StockLocation = value; }
        }

        IMasterLocation IDetailLocation.MasterObject {
            get => PurchaseInvoice;
        }

        // Invoice lines always post stock as incoming.
        protected override StockPostingType PostingType {
            get { return StockPostingType.StockIn; }
        }

        #endregion
        #region ISupportZoomIn
        // Zoom-in opens the parent invoice by its Id, so PurchaseInvoice must be assigned.
        string ISupportZoomIn.ZoomInObjectKey {
            get { return PurchaseInvoice.Id.ToString(); }
        }
        #endregion

        #region ISupportGroupFooter

        // Previous values used for group footer handling. They are written only by
        // ReadOriginalValues or these setters and are not persisted.
        [NonPersistent]
        [Browsable(false)]
        public Stocks OldStock {
            get { return _OldStock; }
            set { _OldStock = value; }
        }

        [NonPersistent]
        [Browsable(false)]
        public string OldDescription {
            get { return _OldDescription; }
            set { _OldDescription = value; }
        }

        [NonPersistent]
        [Browsable(false)]
        public TaxCodes OldTaxCode {
            get { return _OldTaxCode; }
            set { _OldTaxCode = value; }
        }

        // Copies the current Stock, Description and TaxCode into the Old* fields so later code can
        // compare against them. Call it before edits begin, or the snapshot already holds the
        // edited values.
        public void ReadOriginalValues() {
            _OldStock = this.Stock;
            _OldDescription = this.Description;
            _OldTaxCode = this.TaxCode;
        }
        #endregion
        #endregion
    }
}
