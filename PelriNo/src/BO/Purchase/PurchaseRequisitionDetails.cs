/*
 * Represents one line of a purchase requisition, stored through XPO. It tracks ordered, cancelled
 * and transferred quantities and derives the open balance and its amount from them. OnChanged
 * keeps the two transfer links and their reference codes in step with Qty, UOM and the links
 * themselves. It also refuses a cancellation larger than what is still open. Project, cost centre
 * and location come from the parent requisition through the Master properties, and the appearance
 * rules use those properties and the transfer state to lock fields.
 */
using System;
using System.ComponentModel;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using PelriNo.Attributes;
using PelriNo.BO.AP;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Security;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Purchase
{
    // Stock and CreditorItem lock as soon as anything is transferred. Qty and UOM lock then too,
    // unless the system setting allows the change, and UnitPrice locks unless the user may change
    // unit cost. The GLAccount rule has no criteria, so it applies to every record.
    [ProcessCurrentObject(true)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("Disable_Stock_Transferred", Enabled = false, FontColor = "Gray",
        TargetItems = "Stock, CreditorItem", Criteria = "Transferred > 0")]
    [Appearance("UseMasterProject", Enabled = false, FontColor = "Gray",
        TargetItems = "Project", Criteria = "Not IsNull(MasterProject)")]
    [Appearance("UseMasterLocation", Enabled = false, FontColor = "Gray",
        TargetItems = "StockLocation", Criteria = "Not IsNull(MasterLocation)")]
    [Appearance("UseMasterCostCentre", Enabled = false, FontColor = "Gray",
        TargetItems = "CostCentre", Criteria = "Not IsNull(MasterCostCentre)")]
    [Appearance("PurchaseRequisitionDetails_IsTransfered", Enabled = false, FontColor = "Gray",
        TargetItems = "Qty,UOM", Criteria = "Transferred > 0 And AllowModifyTransferQty = false")]
    [Appearance("Disable_UnitPrice", Enabled = false, FontColor = "Gray", TargetItems = "UnitPrice",
        Criteria = "Transferred > 0 And AllowChangeUnitCost = false")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", TargetItems = "TaxCode;WTaxCode;",
        Criteria = "PurchaseRequisition.IsNonTaxInvoice = True")]
    [Appearance("DisableEditOfGLAccount", Enabled = false, FontColor = "Gray", TargetItems = "GLAccount",
        BackColor = "Silver")]
    [ExpandObjectMembers(ExpandObjectMembers.Always)]
    [RuleIsTransferred]
    [RuleStockHsnRequired(StockHsnTargetModule.PurchasesModule)]
    public class PurchaseRequisitionDetails : NonAccountPurchaseDetailBaseObject, IStockItemBase,
        IStockTransactionItem, IInventoryTransferFrom, ITaxableAccountDetailItem, IStockPurchaseItem, IDetailProject,
        IDetailCostCentre, ISupportZoomIn, IDetailLocation, IInventorySOtoPOTransferTo, IInventoryTransferTo
    {
        // Transferred quantity in base units. OnChanged compares it with Qty multiplied by the UOM
        // rate.
        private decimal _Transferred;
        private PurchaseTransferLink _TransferLink;
        private SOTOPOTransferLink _SOTOPOTransferLink;
        private decimal fCancelledQty;
        private PurchaseRequisitions fPurchaseRequisition;
        private DateTime fRequireDate;
        // Null until AllowModifyTransferQty first reads the system setting. The cached value is
        // then kept for the life of this object.
        private bool? _allowModifyTransferQty;
        private string _RefSOTOPOTransferFrom;
        private string _RefTransferFrom;

        public PurchaseRequisitionDetails(Session session) : base(session)
        {
        }

        // Reads the system setting once, with a default of false. The Qty/UOM appearance rule uses
        // it.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowModifyTransferQty =>
            _allowModifyTransferQty ?? (_allowModifyTransferQty = SystemData.GetSystemData(Session,
                "AllowModifyPurchaseRequisitionTransferQty", false)).Value;

        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            // Worked out again on every read from this object's own object space. The
            // Disable_UnitPrice rule depends on it.
            get
            {
                var objectspace = DevExpress.ExpressApp.Xpo.XPObjectSpace.FindObjectSpaceByObject(this);
                return UnitCostSecurityHelper.CanChangeUnitCost(objectspace, typeof(PurchaseRequisitions));
            }
        }

        [NonCloneable]
        [VisibleInListView(false)]
        public decimal CancelledQty
        {
            get => fCancelledQty;
            set => SetPropertyValue("CancelledQty", ref fCancelledQty, value);
        }

        // Open quantity, clamped at zero: Qty 4 with 6 cancelled gives 0, not -2. Transferred is
        // not subtracted here.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal BalanceQty
        {
            get
            {
                if (Qty - CancelledQty < 0)
                    return 0;

                return Qty - CancelledQty;
            }
        }

        // Balance times unit price, for example 3 × 2.50 = 7.50. It is zero when nothing is open.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal ExcludeTaxAmount
        {
            get
            {
                if (BalanceQty > 0)
                    return BalanceQty * UnitPrice;
                return 0;
            }
        }

        [Association("PurchaseRequisitionDetailsReferencesPurchaseRequisitions")]
        [Persistent("PurchaseRequisitionId")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public PurchaseRequisitions PurchaseRequisition
        {
            get => fPurchaseRequisition;
            set => SetPropertyValue("PurchaseRequisition", ref fPurchaseRequisition, value);
        }

        // Unit price in local terms through the parent's currency rate, for example rate 4.2 ×
        // price 10 = 42. It reads PurchaseRequisition, so the line must already belong to a
        // requisition.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice => PurchaseRequisition.CurrencyRate * UnitPrice;

        [VisibleInListView(false)]
        public DateTime RequireDate { get => fRequireDate; set => SetPropertyValue("RequireDate", ref fRequireDate, value); }

        // Aggregated, so XPO treats the link as part of this line rather than as a separate shared
        // object.
        [Aggregated]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public SOTOPOTransferLink SOTOPOTransferLink
        {
            get => _SOTOPOTransferLink;
            set => SetPropertyValue("SOTOPOTransferLink", ref _SOTOPOTransferLink, value);
        }

        // Read-only copy of the SO-to-PO link's FromDocCode, kept up to date by OnChanged. It is
        // null when there is no link.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(30)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [Persistent("RefSOTOPOTransferFrom")]
        public string RefSOTOPOTransferFrom
        {
            get => _RefSOTOPOTransferFrom;
            set => SetPropertyValue("RefSOTOPOTransferFrom", ref _RefSOTOPOTransferFrom, value);
        }

        [Aggregated]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public PurchaseTransferLink TransferLink
        {
            get => _TransferLink;
            set => SetPropertyValue("TransferLink", ref _TransferLink, value);
        }

        // Read-only copy of TransferLink.FromDocCode, maintained by OnChanged in the same way as
        // RefSOTOPOTransferFrom.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(30)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [Persistent("RefTransferFrom")]
        public string RefTransferFrom
        {
            get => _RefTransferFrom;
            set => SetPropertyValue("RefTransferFrom", ref _RefTransferFrom, value);
        }

        // A positive value turns on the locking appearance rules, and it caps how much can be
        // cancelled.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [NonKIVAuditable]
        [EditorAlias("QtyPropertyEditor")]
        public decimal Transferred
        {
            get => _Transferred;
            set => SetPropertyValue(nameof(Transferred), ref _Transferred, value);
        }

        // Connects the base class to the parent requisition. Assigning any object that is not a
        // PurchaseRequisitions sets the parent to null because of the as cast.
        protected override IMasterObject MasterObject
        {
            get => PurchaseRequisition;
            set => PurchaseRequisition = value as PurchaseRequisitions;
        }

        // A requisition line makes no stock posting of its own.
        protected override StockPostingType PostingType => StockPostingType.None;


        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // All the syncing below runs before base.OnChanged, so the base class sees the links and
        // references already updated.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(UOM) || propertyName == nameof(Qty))
            {
                // The link receives Qty in base units, for example Qty 3 at UOM rate 12 gives 36.
                // Without a UOM it receives 0.
                if (_TransferLink != null)
                {
                    _TransferLink.TransferredBaseUnit = UOM == null
                        ? 0
                        : UOM.Rate * Qty;
                }

                if (_SOTOPOTransferLink != null)
                {
                    // Gives the same result as the branch above, written with null-conditional
                    // operators.
                    _SOTOPOTransferLink.TransferredBaseUnit = UOM?.Rate * Qty ?? 0;
                }
            }

            if (propertyName == nameof(CancelledQty))
            {
                // A cancellation is undone by writing the field directly, not through the setter,
                // so no second change notification fires. It is refused when it exceeds Qty, or
                // when, in base units, it exceeds what has not yet been transferred. For example,
                // with Qty 10, UOM rate 12 and Transferred 60, at most 5 can be cancelled, because
                // 5 × 12 = 120 − 60. Without a UOM only Qty is checked.
                if (CancelledQty > Qty
                    || (UOM != null && CancelledQty * UOM.Rate > Qty * UOM.Rate - Transferred))
                    fCancelledQty = decimal.Parse(oldValue.ToString());
            }

            // Any direct edit of RefTransferFrom is overwritten with the link's code. Setting it
            // raises this handler again, but the second time the value is unchanged, so
            // SetPropertyValue stops the repeat.
            if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink))
            {
                if (_TransferLink != null)
                    RefTransferFrom = _TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }

            if (propertyName == nameof(RefSOTOPOTransferFrom)
                || propertyName == nameof(SOTOPOTransferLink))
            {
                if (_SOTOPOTransferLink != null)
                    RefSOTOPOTransferFrom = _SOTOPOTransferLink.FromDocCode;
                else
                    RefSOTOPOTransferFrom = null;
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Selects the PurchaseTransferLink records whose
        // PurchaseRequisitionDetail.PurchaseRequisition path equals this object and deletes them
        // in the same session. This happens before the base deletion runs.
        protected override void OnDeleting()
        {
            var xpcLinks = new XPCollection<PurchaseTransferLink>(Session,
                new BinaryOperator("PurchaseRequisitionDetail.PurchaseRequisition", this));

            Session.Delete(xpcLinks);

            base.OnDeleting();
        }

        #region IAccountDetailItem

        IDocBase IAccountDetailItem.Doc => PurchaseRequisition;

        #endregion

        #region IStockPurchaseItem

        // Null when the line has not been attached to a requisition.
        Creditors IStockPurchaseItem.Creditor => PurchaseRequisition == null ? null : PurchaseRequisition.Creditor;

        IDocBase IStockPurchaseItem.Doc => PurchaseRequisition;

        decimal IStockPurchaseItem.Price
        {
            get => UnitPrice;
            set => UnitPrice = value;
        }

        // Marks prices recorded through this interface as coming from a purchase requisition.
        StockPurchasePriceType IStockPurchaseItem.PriceType => StockPurchasePriceType.PR;

        Stocks IStockPurchaseItem.Stock => Stock;

        UOMs IStockPurchaseItem.UOM
        {
            get => UOM;
            set => UOM = value;
        }

        CreditorItems IStockPurchaseItem.CreditorItem
        {
            get => CreditorItem;
            set => CreditorItem = value;
        }

        #endregion

        #region IDetailProject

        // Null without a parent or parent project. When it is set, the UseMasterProject rule locks
        // the line's own Project.
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject => PurchaseRequisition == null ? null : PurchaseRequisition.Project;

        IMasterProject IDetailProject.MasterObject => PurchaseRequisition;

        Project IDetailProject.Project
        {
            get => Project;
            set => Project = value;
        }

        #endregion

        #region IDetailCostCentre

        // Follows the same pattern as MasterProject and drives the UseMasterCostCentre rule.
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre => PurchaseRequisition == null ? null : PurchaseRequisition.CostCentre;

        CostCentre IDetailCostCentre.CostCentre
        {
            get => CostCentre;
            set => CostCentre = value;
        }

        IMasterCostCentre IDetailCostCentre.MasterObject => PurchaseRequisition;

        #endregion

        #region IDetailLocation

        // Follows the same pattern and drives the UseMasterLocation rule for StockLocation.
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation =>
            PurchaseRequisition == null ? null : PurchaseRequisition.StockLocation;

        StockLocations IDetailLocation.Location
        {
            get => StockLocation;
            set => StockLocation = value;
        }

        IMasterLocation IDetailLocation.MasterObject => PurchaseRequisition;

        #endregion

        #region ISupportZoomIn

        // Uses the parent requisition's Id, not this line's key. It needs PurchaseRequisition to
        // be set.
        string ISupportZoomIn.ZoomInObjectKey => PurchaseRequisition.Id.ToString();

        #endregion

        #region IInventorySOtoPOTransferTo

        // A link that is not a SOTOPOTransferLink is stored as null because of the as cast.
        IInventoryTransferLink IInventorySOtoPOTransferTo.TransferLink
        {
            get => SOTOPOTransferLink;
            set => SOTOPOTransferLink = value as SOTOPOTransferLink;
        }

        #endregion

        #region IInventoryTransferTo

        // A link that is not a PurchaseTransferLink is stored as null because of the as cast.
        IInventoryTransferLink IInventoryTransferTo.TransferLink
        {
            get => TransferLink;
            set => TransferLink = value as PurchaseTransferLink;
        }

        // Requisition lines carry no batch number in either transfer direction.
        StockBatchNumbers IInventoryTransferFrom.StockBatchNumber => null;
        StockBatchNumbers IInventoryTransferTo.StockBatchNumber => null;

        #endregion
    }
}
