/*
 * A single line of a purchase debit note, tied to its PurchaseDN header through an XPO
 * association. Header values such as currency rate, creditor, project, cost centre, location and
 * document are passed on through explicit interface members, so shared stock, tax, landed-cost,
 * serial and batch logic can treat this line generically. The GL account is picked from the
 * creditor's posting group or the stock preset when Stock changes, and again before saving if it
 * is still empty. Several members read PurchaseDN without a null check, so they expect the header
 * to be assigned.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AP;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.GST;
using PelriNo.BO.Inventory;
using PelriNo.BO.Others;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xpand.Persistent.Base.General.Model.Properties;
using StockLocations = PelriNo.BO.Stock.StockLocations;
using Stocks = PelriNo.BO.Stock.Stocks;
using SubtotalItems = PelriNo.BO.Stock.SubtotalItems;

namespace PelriNo.BO.Purchase {
    /// <summary>
    /// Appearance rules grey out Project, StockLocation and CostCentre whenever the header supplies
    /// a master value. They also lock both tax codes on non-tax invoices, and lock Stock and
    /// CreditorItem when the header disallows changes after knock-off.
    /// </summary>
    [ProcessCurrentObject(true)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [DevExpress.ExpressApp.DC.XafDisplayName("Purchase Debit Note Details")]
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = nameof(Project))]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = nameof(StockLocation))]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = nameof(CostCentre))]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false,
        FontColor = "Gray", Criteria = "PurchaseDN.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [Appearance("Disable_Stock_KnockOff", FontColor = "Gray", Enabled = false, Criteria = "PurchaseDN.AllowChangeDetailItemAfterKnockoff = False", TargetItems = "Stock, CreditorItem")]
    [RuleStockHsnRequired(StockHsnTargetModule.PurchasesModule)]
    public class PurchaseDNDetails : AccountPurchaseDetailBaseObject,
        ITaxableAccountDetailItem, PelriNo.Sys.Interfaces.IPosition, ITaxInclusive, IStockItemBase, IMultiLocation, IStockItemDescription, IStockPurchaseItem, IDetailProject, IDetailCostCentre, INumbering, ISerialNumber, ISupportZoomIn, IDetailLocation, ILandingCost, IBatchNoIn, ISerialNumberStockIn, IBatchNo, IReason, ISupportGroupFooter {

        /// <summary>
        /// Backing field of the association to the header; the setter writes it through
        /// SetPropertyValue, so change notification runs.
        /// </summary>
        private PurchaseDN fPurchaseDN;
        /// <summary>
        /// The four CostA..CostD fields are persisted, while the four Local fields back
        /// NonPersistent properties and live only in memory.
        /// </summary>
        private decimal _CostD;
        private decimal _CostC;
        private decimal _CostB;
        private decimal _CostA;
        private decimal _CostDLocal;
        private decimal _CostCLocal;
        private decimal _CostBLocal;
        private decimal _CostALocal;
        private StockInOutSerialNoType _StockType;
        private PurchaseTransferLink _TransferLink;
        private string fRefTransferFrom;
        private StockBatchNumbers fStockBatchNumber;
        /// <summary>
        /// Plain in-memory flag with no default other than false, so the batch-number rule below
        /// stays inactive until something sets it.
        /// </summary>
        private bool _IsBatchNoRequired;
        /// <summary>
        /// Snapshot fields filled only by ReadOriginalValues; they stay null until it is called.
        /// </summary>
        private Stocks _OldStock;
        private string _OldDescription;
        private TaxCodes _OldTaxCode;

        public PurchaseDNDetails(Session session) : base(session) { }

        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        [Persistent("PurchaseDNId"), Association("PurchaseDNDetailsReferencesPurchaseDN")]
        public PurchaseDN PurchaseDN {
            get => fPurchaseDN;
            set => SetPropertyValue("PurchaseDN", ref fPurchaseDN, value);
        }

        /// <summary>
        /// Multiplies UnitPrice by the header's CurrencyRate, e.g. rate 3.5 and UnitPrice 10 give
        /// 35; needs PurchaseDN to be set.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice => PurchaseDN.CurrencyRate * UnitPrice;

        protected override bool IsDeferredVATTransaction() {
            return PurchaseDN.IsDeferredVAT;
        }

        IDocBase IAccountDetailItem.Doc {
            get { return PurchaseDN; }
        }

        /// <summary>
        /// On a Stock change, the creditor group's purchase account wins only when the creditor has
        /// a posting group and the stock also has a preset. Otherwise the stock preset's purchase
        /// account is used, or null. Either way any GLAccount picked earlier is overwritten.
        /// Changing TransferLink or RefTransferFrom makes RefTransferFrom track the link's
        /// FromDocCode, so a direct edit of RefTransferFrom is replaced.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "Stock") {
                if (PurchaseDN?.Creditor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null) {
                    GLAccount = PurchaseDN.Creditor.PostingAccountGroup.PurchaseAccount;
                } else {
                    GLAccount = Stock?.StockAccountPreset?.PurchaseAccount ?? null;
                }
            } else if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink)) {
                RefTransferFrom = _TransferLink?.FromDocCode ?? null;
            }
        }

        /// <summary>
        /// The account is filled before the base save runs, so the posting uses it.
        /// </summary>
        protected override void OnSaving() {
            EnsurePostingAcount();
            base.OnSaving();
        }

        /// <summary>
        /// Uses the same selection as OnChanged but only when GLAccount is empty, so an account set
        /// by hand survives saving.
        /// </summary>
        internal void EnsurePostingAcount() {
            if (GLAccount == null) {
                if (PurchaseDN?.Creditor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null) {
                    GLAccount = PurchaseDN.Creditor.PostingAccountGroup.PurchaseAccount;
                } else {
                    GLAccount = Stock?.StockAccountPreset?.PurchaseAccount;
                }
            }
        }

        /// <summary>
        /// Maps the generic master to the header; assigning an object that is not a PurchaseDN sets
        /// the header to null through the as cast.
        /// </summary>
        protected override IMasterObject MasterObject {
            get {
                return PurchaseDN;
            }
            set {
                PurchaseDN = value as PurchaseDN;
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.PurchaseSales)]
        public decimal CostA {
            get => _CostA;
            set => SetPropertyValue(nameof(CostA), ref _CostA, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.PurchaseSales)]
        public decimal CostB {
            get => _CostB;
            set => SetPropertyValue(nameof(CostB), ref _CostB, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.PurchaseSales)]
        public decimal CostC {
            get => _CostC;
            set => SetPropertyValue(nameof(CostC), ref _CostC, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.PurchaseSales)]
        public decimal CostD {
            get => _CostD;
            set => SetPropertyValue(nameof(CostD), ref _CostD, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostALocal {
            get => _CostALocal;
            set => SetPropertyValue(nameof(CostALocal), ref _CostALocal, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostBLocal {
            get => _CostBLocal;
            set => SetPropertyValue(nameof(CostBLocal), ref _CostBLocal, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostCLocal {
            get => _CostCLocal;
            set => SetPropertyValue(nameof(CostCLocal), ref _CostCLocal, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        [NonPersistent]
        public decimal CostDLocal {
            get => _CostDLocal;
            set => SetPropertyValue(nameof(CostDLocal), ref _CostDLocal, value);
        }

        /// <summary>
        /// Landed-cost handling reads the rate and document from the header, not from this line.
        /// </summary>
        decimal ILandingCost.CurrencyRate => PurchaseDN.CurrencyRate;
        IDocBase ILandingCost.Doc => PurchaseDN;

        /// <summary>
        /// The rule is checked only when Stock is set, NetAmount is non-zero and GLAccount is
        /// empty, and then this value must be true. Subtotal items always pass; any other stock
        /// needs a preset with a purchase account. For example, a stock without a preset on a line
        /// of net 100 with no GLAccount yields false, and validation reports the preset message.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetCriteria = "Not IsNull(Stock) And " +
            "NetAmount != 0 And IsNull(GLAccount)", CustomMessageTemplate = "Stock preset account is not defined.")]
        public bool IsPurchaseAccountValid {
            get {
                if (Stock is SubtotalItems) return true;
                else if (Stock != null && Stock.StockAccountPreset != null && Stock.StockAccountPreset.PurchaseAccount != null) {
                    return true;
                } return false;
            }
        }

        /// <summary>
        /// Lines of this document post stock as incoming.
        /// </summary>
        protected override StockPostingType PostingType => StockPostingType.StockIn;

        /// <summary>
        /// Bridges the purchase-price interface to this line's own properties; the price type is
        /// fixed to CDN, and Creditor returns null when there is no header.
        /// </summary>
        Stocks IStockPurchaseItem.Stock => Stock;
        PelriNo.BO.Stock.UOMs IStockPurchaseItem.UOM {
            get => UOM;
            set => UOM = value;
        }
        decimal IStockPurchaseItem.Price {
            get => UnitPrice;
            set => UnitPrice = value;
        }
        Creditors IStockPurchaseItem.Creditor => PurchaseDN == null ? null : PurchaseDN.Creditor;
        IDocBase IStockPurchaseItem.Doc => PurchaseDN;
        StockPurchasePriceType IStockPurchaseItem.PriceType => StockPurchasePriceType.CDN;
        PelriNo.BO.Stock.CreditorItems IStockPurchaseItem.CreditorItem {
            get => CreditorItem;
            set => CreditorItem = value;
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase ISerialNumber.Doc => PurchaseDN;

        /// <summary>
        /// Shown as disabled wherever it appears, so it is meant to be set by code rather than
        /// typed in.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("StockType", Enabled = false)]
        [ExcelTemplateMember]
        public StockInOutSerialNoType StockType {
            get => _StockType;
            set => SetPropertyValue(nameof(StockType), ref _StockType, value);
        }

        /// <summary>
        /// Delayed, so the unlimited-length text is loaded only on first access rather than with
        /// the row.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Delayed(true)]
        [Size(-1)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SystemBatchSerialNos)]
        [ExcelTemplateMember]
        public string SerialNumber {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumber));
            set => SetDelayedPropertyValue(nameof(SerialNumber), value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(-1)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SystemBatchSerialNos)]
        public string SerialNumberRef1 {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef1));
            set => SetDelayedPropertyValue(nameof(SerialNumberRef1), value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(-1)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SystemBatchSerialNos)]
        public string SerialNumberRef2 {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef2));
            set => SetDelayedPropertyValue(nameof(SerialNumberRef2), value);
        }

        /// <summary>
        /// Expands the stored SerialNumber text into single numbers through the helper and joins
        /// them with commas; it returns an empty string when nothing is stored.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.SystemBatchSerialNos)]
        public string SerialNumberRange {
            get {
                if (!string.IsNullOrEmpty(SerialNumber)) {
                    List<string> serialNumbers = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", serialNumbers);
                }
                return "";
            }
        }

        /// <summary>
        /// The getter derives "Yes" or an empty string from SerialNumber, and ImmediatePostData
        /// makes an edit through the serial-number editor refresh the view at once.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData(true)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [DevExpress.Xpo.DisplayName("Serial No")]
        [SysaVelModule1Member(ModuleValue.SystemBatchSerialNos)]
        public string SerialNoCol {
            get {
                if (!string.IsNullOrEmpty(SerialNumber)) return "Yes";
                else return "";
            }
            set { SetPropertyValue(nameof(SerialNoCol), value); }
        }

        Project IDetailProject.Project {
            get => Project;
            set => Project = value;
        }
        IMasterProject IDetailProject.MasterObject {
            get {
                return PurchaseDN;
            }
        }

        /// <summary>
        /// Feeds the UseMasterProject appearance rule; it is null when there is no header or the
        /// header has no project.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject {
            get {
                return PurchaseDN == null ? null : PurchaseDN.Project;
            }
        }

        CostCentre IDetailCostCentre.CostCentre {
            get => CostCentre;
            set => CostCentre = value;
        }
        IMasterCostCentre IDetailCostCentre.MasterObject {
            get {
                return PurchaseDN;
            }
        }
        /// <summary>
        /// Feeds the UseMasterCostCentre appearance rule in the same way.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre {
            get {
                return PurchaseDN == null ? null : PurchaseDN.CostCentre;
            }
        }

        StockLocations IDetailLocation.Location {
            get => StockLocation;
            set => StockLocation = value;
        }
        IMasterLocation IDetailLocation.MasterObject {
            get {
                return PurchaseDN;
            }
        }
        /// <summary>
        /// Feeds the UseMasterLocation appearance rule in the same way.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation {
            get {
                return PurchaseDN == null ? null : PurchaseDN.StockLocation;
            }
        }

        /// <summary>
        /// Aggregated, so the link is owned by this line, and NonCloneable, so a copied line starts
        /// without one; changing it refreshes RefTransferFrom through OnChanged.
        /// </summary>
        [Aggregated, VisibleInListView(false), VisibleInDetailView(false)]
        [NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public PurchaseTransferLink TransferLink {
            get => _TransferLink;
            set => SetPropertyValue(nameof(TransferLink), ref _TransferLink, value);
        }

        /// <summary>
        /// Read-only in the UI, at most 30 characters, and kept in sync with TransferLink rather
        /// than edited directly.
        /// </summary>
        [NonCloneable]
        [Persistent("RefTransferFrom"), Size(30), VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        public string RefTransferFrom {
            get => fRefTransferFrom;
            set => SetPropertyValue(nameof(RefTransferFrom), ref fRefTransferFrom, value);
        }

        [VisibleInDetailView(false), VisibleInListView(false), ExcelTemplateMember]
        public string Reason { get => GetPropertyValue<string>(nameof(Reason)); set => SetPropertyValue(nameof(Reason), value); }

        #region BatchNo
        /// <summary>
        /// Disabled when there is no stock or the stock does not use batch numbers. It is required
        /// on save only while IsBatchNoRequired is true, and its lookup is filtered by
        /// StockBatchNumberCriteria.
        /// </summary>
        [Appearance("StockBatchNumber", Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False", Enabled = false)]
        [RuleRequiredField("PurchaseDNDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        [NonCloneable]
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [ImmediatePostData(true)]
        [SysaVelModule2Member(ModuleValue2.StockInOut)]
        [ExcelTemplateMember]
        public StockBatchNumbers StockBatchNumber {
            get { return fStockBatchNumber; }
            set { SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        }

        /// <summary>
        /// Built from the session and the current Stock, so the batch choices change when the stock
        /// changes.
        /// </summary>
        [Browsable(false)]
        public DevExpress.Data.Filtering.CriteriaOperator StockBatchNumberCriteria {
            get {
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
            }
        }

        /// <summary>
        /// The setter bypasses SetPropertyValue, so setting it raises no change notification.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [ImmediatePostData(true)]
        public bool IsBatchNoRequired {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }
        #endregion

        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc => PurchaseDN;

        /// <summary>
        /// The zoom-in key is the header's Id as text, so zooming opens the whole debit note; it
        /// needs PurchaseDN to be set.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => PurchaseDN.Id.ToString();

        #region OldValue
        [NonPersistent]
        [Browsable(false)]
        public Stocks OldStock {
            get => _OldStock;
            set => _OldStock = value;
        }

        [NonPersistent]
        [Browsable(false)]
        public string OldDescription {
            get => _OldDescription;
            set => _OldDescription = value;
        }

        [NonPersistent]
        [Browsable(false)]
        public TaxCodes OldTaxCode {
            get => _OldTaxCode;
            set => _OldTaxCode = value;
        }

        /// <summary>
        /// Captures Stock, Description and TaxCode as they are now, so later code can compare them
        /// with edited values; the snapshot is not refreshed unless this is called again.
        /// </summary>
        public void ReadOriginalValues() {
            _OldStock = Stock;
            _OldDescription = Description;
            _OldTaxCode = TaxCode;
        }
        #endregion
    }
}
