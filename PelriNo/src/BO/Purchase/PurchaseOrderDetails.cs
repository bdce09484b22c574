/*
 * Persistent purchase order detail line for DevExpress XPO, owned by a PurchaseOrders header and
 * holding ordered, cancelled and transferred quantities plus the unit price. It can be linked to
 * an upstream line through a PurchaseTransferLink or a SOTOPOTransferLink. OnChanged keeps each
 * link's base-unit quantity and the matching reference code in step with the line. Settings read
 * from SystemData and a unit-cost permission check feed the class-level appearance rules that lock
 * fields once quantities have been transferred. Many interface members are implemented explicitly
 * and map straight onto the line's own properties or its parent order.
 */
#region

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Xpo.XtraCrud;
using DevExpress.Persistent.BaseImpl;
using PelriNo.BO.AP;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.Persistent.Validation;
using PelriNo.Interfaces;
using PelriNo.Sys.Security;
using DevExpress.ExpressApp;
using System.Linq;
using PelriNo.Attributes;
using DevExpress.ExpressApp.Model;
using PelriNo.Security;
using DevExpress.ExpressApp.Xpo;
using PelriNo.ValidationRules;
using PelriNo.BO.Inventory;

#endregion

namespace PelriNo.BO.Purchase
{
    // Appearance rules grey out fields based on the non-persistent flags and master values
    // declared below. GLAccount has no criteria, so it is always read-only. Qty and UOM lock once
    // anything is transferred, unless AllowModifyTransferQty is true. UnitPrice locks in the same
    // way unless AllowChangeUnitCost is true.
    [ExpandObjectMembers(ExpandObjectMembers.InListView)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("Disable_Stock_Transferred", Enabled = false, Criteria = "Not IsNull(TransferLink) Or Transferred > 0", TargetItems = "Stock, CreditorItem, TransferLink",
        FontColor = "Gray")]
    [Appearance("UseMasterProject", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project",
          FontColor = "Gray")]
    [Appearance("UseMasterLocation", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation",
          FontColor = "Gray")]
    [Appearance("UseMasterCostCentre", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre",
      FontColor = "Gray")]
    [Appearance("PurchaseOrderDetails_IsTransfered", Enabled = false, Criteria = "Transferred > 0 And AllowModifyTransferQty = false", TargetItems = "Qty,UOM",
        FontColor = "Gray")]
    [Appearance("Disable_UnitPrice", Enabled = false, Criteria = "Transferred > 0 And AllowChangeUnitCost = false", TargetItems = "UnitPrice",
        FontColor = "Gray")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, Criteria = "PurchaseOrder.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;",
        FontColor = "Gray")]
    [Appearance("DisableEditOfGLAccount", Enabled = false, TargetItems = "GLAccount", FontColor = "Gray", BackColor = "Silver")]
    [RuleTransferBalance]
    [RuleIsTransferred]
    [RuleCompulsoryTransferItem("Purchase Requisition")]
    [ProcessCurrentObject(true)]
    [RuleStockHsnRequiredAttribute(StockHsnTargetModule.PurchasesModule)]
    public class PurchaseOrderDetails : NonAccountPurchaseDetailBaseObject, IPosition, ITaxInclusive, IStockItemBase,
        IStockTransactionItem, IDetailBase, IBaseObject, IMultiLocation, IStockItemDescription, IInventoryTransferTo, IInventoryTransferFrom,
        ITaxableAccountDetailItem, IAccountDetailItem, IStockPurchaseItem, IDetailProject, IDetailCostCentre, INumbering,
        ISupportCancelledQty, ISupportZoomIn, IDetailLocation, IInventorySOtoPOTransferTo, ISupportGroupFooter
    {
        // XPO constructor; the session given here is the one later used for SystemData lookups and
        // the cancellation query.
        public PurchaseOrderDetails(DevExpress.Xpo.Session session)
            : base(session)
        {
        }

        // Read from SystemData on every access, defaulting to false. It is used only by the
        // appearance criteria that lock Qty and UOM.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowModifyTransferQty
        {
            get
            {
                return SystemData.GetSystemData(Session, "AllowModifyPurchaseOrderTransferQty", false);
            }
        }

        // Locates the object space that holds this line and asks UnitCostSecurityHelper about the
        // PurchaseOrders type. The answer is for the whole document type, not for this single
        // line.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            get
            {
                var objectSpace = XPObjectSpace.FindObjectSpaceByObject(this);
                return UnitCostSecurityHelper.CanChangeUnitCost(objectSpace, typeof(PurchaseOrders));
            }
        }

        // System setting read per access, defaulting to false when it is absent.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowTransferGreaterOutstandingQty
        {
            get
            {
                return SystemData.GetSystemData(Session, "AllowTransferPurchaseOrderGreaterThanOutstandingQty", false);
            }
        }

        // System setting, default false; the same choice is named by the
        // RuleCompulsoryTransferItem attribute on the class.
        [NonPersistent]
        [Browsable(false)]
        public bool CompulsoryTransferItem
        {
            get
            {
                return SystemData.GetSystemData(Session, "PurchaseOrderMustTransferFromPurchaseRequisition", false);
            }
        }

        // True only when a transfer link exists and that link carries a SourceKey; an empty link
        // counts as not transferred.
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public bool IsTransferItem => TransferLink?.SourceKey != null;

        private decimal fCancelledQty;
        // Excluded from cloning. OnChanged reverts any value it rejects.
        [VisibleInListView(false)]
        [NonCloneable]
        public decimal CancelledQty
        {
            get
            {
                return fCancelledQty;
            }
            set
            {
                SetPropertyValue(nameof(CancelledQty), ref fCancelledQty, value);
            }
        }

        // Clamped at zero. Example: Qty 5 with CancelledQty 8 gives 0, not -3.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal BalanceQty
        {
            get
            {
                return Qty - CancelledQty < decimal.Zero ? decimal.Zero : Qty - CancelledQty;
            }
        }

        // Open quantity times UnitPrice, before tax. Example: balance 4 at 2.50 gives 10.00; a
        // zero balance gives zero.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal ExcludeTaxAmount
        {
            get
            {
                return BalanceQty > decimal.Zero ? BalanceQty * UnitPrice : decimal.Zero;
            }
        }

        // The setter casts with "as", so assigning a link of any other type stores null.
        IInventoryTransferLink IInventoryTransferTo.TransferLink
        {
            get => TransferLink;
            set => TransferLink = value as PurchaseTransferLink;
        }

        private PurchaseOrders fPurchaseOrder;
        // Many-to-one side of the order's detail collection, stored in the PurchaseOrderId column.
        [Association("PurchaseOrderDetailsReferencesPurchaseOrders")]
        [DevExpress.Xpo.Persistent("PurchaseOrderId")]
        [VisibleInListView(false)]
        public PurchaseOrders PurchaseOrder
        {
            get
            {
                return fPurchaseOrder;
            }
            set
            {
                SetPropertyValue(nameof(PurchaseOrder), ref fPurchaseOrder, value);
            }
        }

        // Unit price converted by the parent's CurrencyRate, for example 10 × 4.2 = 42. This
        // assumes PurchaseOrder is set.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice
        {
            get
            {
                return PurchaseOrder.CurrencyRate * UnitPrice;
            }
        }

        private DateTime fRequireDate;
        [VisibleInListView(false)]
        public DateTime RequireDate
        {
            get
            {
                return fRequireDate;
            }
            set
            {
                SetPropertyValue(nameof(RequireDate), ref fRequireDate, value);
            }
        }

        private PurchaseTransferLink _TransferLink;
        // Aggregated, so the link is owned by this line. It is hidden from views and not copied
        // when the line is cloned.
        [Aggregated]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public PurchaseTransferLink TransferLink
        {
            get => _TransferLink;
            set => SetPropertyValue(nameof(TransferLink), ref _TransferLink, value);
        }

        private string _RefTransferFrom;
        // Read-only display copy of the link's FromDocCode, limited to 30 characters. OnChanged
        // rewrites it whenever the link or this value changes.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(30)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [DevExpress.Xpo.Persistent("RefTransferFrom")]
        public string RefTransferFrom
        {
            get => _RefTransferFrom;
            set => SetPropertyValue(nameof(RefTransferFrom), ref _RefTransferFrom, value);
        }

        private SOTOPOTransferLink _SOTOPOTransferLink;
        // Second, separate upstream link, exposed through IInventorySOtoPOTransferTo. OnChanged
        // maintains it alongside TransferLink.
        [Aggregated]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public SOTOPOTransferLink SOTOPOTransferLink
        {
            get => _SOTOPOTransferLink;
            set => SetPropertyValue(nameof(SOTOPOTransferLink), ref _SOTOPOTransferLink, value);
        }

        private string _RefSOTOPOTransferFrom;
        // Mirror of the SOTOPOTransferLink FromDocCode, kept by OnChanged in the same way as
        // RefTransferFrom.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(30)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [DevExpress.Xpo.Persistent("RefSOTOPOTransferFrom")]
        public string RefSOTOPOTransferFrom
        {
            get => _RefSOTOPOTransferFrom;
            set => SetPropertyValue(nameof(RefSOTOPOTransferFrom), ref _RefSOTOPOTransferFrom, value);
        }

        private decimal _Transferred;
        // Quantity already moved onward from this line. The cancellation check in OnChanged
        // compares it with Qty × UOM.Rate, so it is treated as base units there.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [NonKIVAuditable]
        [EditorAlias("QtyPropertyEditor")]
        public decimal Transferred
        {
            get
            {
                return _Transferred;
            }
            set
            {
                SetPropertyValue(nameof(Transferred), ref _Transferred, value);
            }
        }
        // Exposes the parent order to the base detail class. Assigning a master object that is not
        // a PurchaseOrders clears the parent.
        protected override IMasterObject MasterObject
        {
            get
            {
                return PurchaseOrder;
            }
            set
            {
                PurchaseOrder = value as PurchaseOrders;
            }
        }

        // Reports StockPostingType.None to the base class.
        protected override StockPostingType PostingType
        {
            get
            {
                return StockPostingType.None;
            }
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();

        }

        // Runs after each property change, before the base notification.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Re-derives the base-unit quantity on whichever links exist. Example: UOM rate 12
            // with Qty 3 gives 36; with no UOM it gives 0.
            if (propertyName == nameof(UOM) || nameof(Qty) == propertyName)
            {
                if (_TransferLink != null)
                {
                    _TransferLink.TransferredBaseUnit = UOM == null ? 0 : UOM.Rate * Qty;
                }
                if (_SOTOPOTransferLink != null)
                {
                    _SOTOPOTransferLink.TransferredBaseUnit = UOM?.Rate * Qty ?? 0;
                }
            }
            else if (nameof(CancelledQty) == propertyName)
            {
                // A cancellation is rejected by restoring the previous value straight into the
                // field, skipping change notification, when it exceeds the ordered quantity or
                // exceeds what is still untransferred in base units. Example: Qty 10 at UOM rate
                // 12 with Transferred 60 leaves 60 base units, so at most 5 may be cancelled; 6
                // reverts. Without a UOM only the ordered quantity is checked.
                if (this.CancelledQty > this.Qty || (UOM != null && CancelledQty * UOM.Rate > Qty * UOM.Rate - Transferred))
                    fCancelledQty = decimal.Parse(oldValue.ToString());
            }
            else if (propertyName == nameof(RefTransferFrom) ||
                     propertyName == nameof(TransferLink))
            {
                // Any attempt to edit RefTransferFrom directly is overwritten from the link.
                // Assigning the same value again raises no further change, so the re-entry into
                // OnChanged stops.
                if (_TransferLink != null)
                    RefTransferFrom = _TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }
            else if (propertyName == nameof(RefSOTOPOTransferFrom) ||
                    propertyName == nameof(SOTOPOTransferLink))
            {
                // Same rule as above, for the SOTOPOTransferLink reference.
                if (_SOTOPOTransferLink != null)
                    RefSOTOPOTransferFrom = _SOTOPOTransferLink.FromDocCode;
                else
                    RefSOTOPOTransferFrom = null;
            }
            // Called last, so observers see values that have already been corrected or reverted.
            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Explicit interface members below expose the parent order, its creditor and the line's
        // own fields under the names the interfaces expect.
        IDocBase IAccountDetailItem.Doc => PurchaseOrder;


        // Null when the line has no parent order.
        Creditors IStockPurchaseItem.Creditor => PurchaseOrder == null ? null : PurchaseOrder.Creditor;

        IDocBase IStockPurchaseItem.Doc => PurchaseOrder;


        // Reads and writes UnitPrice directly, with no currency conversion.
        decimal IStockPurchaseItem.Price { get => UnitPrice; set => UnitPrice = value; }

        // Marks prices taken from this line as PO prices.
        StockPurchasePriceType IStockPurchaseItem.PriceType => StockPurchasePriceType.PO;

        Stocks IStockPurchaseItem.Stock => Stock;

        UOMs IStockPurchaseItem.UOM { get => UOM; set => UOM = value; }

        CreditorItems IStockPurchaseItem.CreditorItem { get => CreditorItem; set => CreditorItem = value; }

        // Parent's project. When it is not null, the UseMasterProject rule locks the line's own
        // Project field.
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject => PurchaseOrder == null ? null : PurchaseOrder.Project;

        IMasterProject IDetailProject.MasterObject => PurchaseOrder;

        Project IDetailProject.Project { get => Project; set => Project = value; }

        // Parent's cost centre; when present it locks CostCentre through the UseMasterCostCentre
        // rule.
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre => PurchaseOrder == null ? null : PurchaseOrder.CostCentre;

        CostCentre IDetailCostCentre.CostCentre { get => CostCentre; set => CostCentre = value; }

        IMasterCostCentre IDetailCostCentre.MasterObject => PurchaseOrder;

        // Parent's stock location; when present it locks StockLocation through the
        // UseMasterLocation rule.
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation => PurchaseOrder == null ? null : PurchaseOrder.StockLocation;
        StockLocations IDetailLocation.Location { get => StockLocation; set => StockLocation = value; }
        IMasterLocation IDetailLocation.MasterObject => PurchaseOrder;
        // Opens the parent document, using its Id as a string. Requires PurchaseOrder to be set.
        string ISupportZoomIn.ZoomInObjectKey => PurchaseOrder.Id.ToString();

        // Maps onto SOTOPOTransferLink. A link of any other type is stored as null.
        IInventoryTransferLink IInventorySOtoPOTransferTo.TransferLink
        {
            get => SOTOPOTransferLink;
            set => SOTOPOTransferLink = value as SOTOPOTransferLink;
        }

        // The validation rule fails on Save when this property is false.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.", ResultType = ValidationResultType.Error)]
        public bool DisallowSaveCancelledTransferredFrom
        {
            get
            {
                var result = true;
                // Only new, unsaved lines are checked, so existing lines stay savable after their
                // source is cancelled.
                if (Session.IsNewObject(this))
                {
                    // IsCancelled is read from the requisition through a session query rather than
                    // from the loaded object. If the query finds no match, FirstOrDefault gives
                    // false and the save is allowed.
                    if (TransferLink?.PurchaseRequisitionDetail?.PurchaseRequisition is PurchaseRequisitions req)
                        result = !Session.Query<PurchaseRequisitions>().Where(o => o.Id == req.Id).Select(o => o.IsCancelled).FirstOrDefault();
                }
                return result;
            }
        }

        // Neither transfer direction carries a batch number for this line; both return null.
        BatchNumber.StockBatchNumbers IInventoryTransferFrom.StockBatchNumber => null;

        BatchNumber.StockBatchNumbers IInventoryTransferTo.StockBatchNumber => null;
    }
}
