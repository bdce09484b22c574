/*
 * Defines the persisted detail line of a delivery order: a stock-out item that belongs to a
 * DeliveryOrders header and may be transferred from a sales order or quotation through a
 * SalesTransferLink. OnChanged keeps derived state in step as the user edits: it sets the link's
 * base-unit quantity, sets RefTransferFrom, recomputes whether a batch number is needed, and rolls
 * back a cancelled quantity that is too large. Header values such as project, location, cost
 * centre, currency rate and tax flags are read through DeliveryOrder. Several get-only flags read
 * system settings or security, and the class-level appearance rules use them to lock fields. Many
 * interfaces are implemented explicitly over the same few properties, so generic stock, serial,
 * batch, transfer and project code can work with this line.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.BO.Sales;
using PelriNo.BO.AR;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Common.Helpers;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using BS.BO.BatchNumber;

namespace PelriNo.BO.Sales
{
    // The appearance rules grey out and disable fields in several cases: once the line is
    // transferred or linked, once the header is tax-declared, or when the header supplies the
    // project, location or cost centre. Unit price and quantity or UOM also lock after transfer
    // unless the matching permission or setting is true. Tax codes lock on non-tax invoices.
    [ProcessCurrentObject(true)]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("DeliveryOrderDetails_Transferred", TargetItems = "Stock, DebtorItem, TransferLink", Criteria = "Not IsNull(TransferLink) Or Transferred > 0", FontColor = "Gray", Enabled = false)]
    [Appearance("DeliveryOrderDetails_IsTaxDeclared", TargetItems = "Stock,DebtorItem,UnitPrice,Qty,TaxCode,TaxRate,Discount", Criteria = "Not IsNull(DeliveryOrder) And DeliveryOrder.IsTaxDeclared", FontColor = "Gray", Enabled = false)]
    [RuleTransferBalance()]
    [RuleIsTransferred()]
    [RuleCompulsoryTransferItem("Sales Order")]
    [RuleStockHsnRequiredAttribute(StockHsnTargetModule.SalesModule)]
    [Appearance("UseMasterProject", TargetItems = "Project", Criteria = "Not IsNull(MasterProject)", FontColor = "Gray", Enabled = false)]
    [Appearance("UseMasterLocation", TargetItems = "StockLocation", Criteria = "Not IsNull(MasterLocation)", FontColor = "Gray", Enabled = false)]
    [Appearance("UseMasterCostCentre", TargetItems = "CostCentre", Criteria = "Not IsNull(MasterCostCentre)", FontColor = "Gray", Enabled = false)]
    [Appearance("Disable_UnitPrice", TargetItems = "UnitPrice", Criteria = "Transferred > 0 And AllowChangeUnitCost = false", FontColor = "Gray", Enabled = false)]
    [Appearance("DeliveryOrderDetails_IsTransfered", TargetItems = "Qty,UOM", Criteria = @"Transferred > 0 And AllowModifyTransferQty = false", FontColor = "Gray", Enabled = false)]
    [Appearance("IsNonTaxInvoice_DisableTax", Criteria = "DeliveryOrder.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;", Enabled = false, FontColor = "Gray")]
    public class DeliveryOrderDetails : NonAccountSalesDetailBaseObject, IMarginScheme, ITaxableAccountDetailItem, IAccountDetailItem, IInventoryTransferTo, IStockTransactionItem
        , IInventoryTransferFrom, IMasterDetailObject, IStockItemBase, IDetailBase, IBaseObject, IMultiLocation, IStockSalesItem, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockOut, INumbering,ISupportZoomIn, IDetailLocation, ISupportCancelledQty, IBatchNoOut, IBatchNo,INegativeBatchNoItem,ISupportScaleBarcode,ISupportGroupFooter, ICancelledSerialNumber
    {
        public DeliveryOrderDetails(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // Reacts after each property assignment and then always passes on to the base class. Only
        // one branch runs per change, chosen by property name.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Keeps the link's base-unit total equal to Qty times the UOM rate. For example, Qty 3
            // with a rate of 12 gives 36, and a missing UOM gives 0. This runs only while a
            // TransferLink exists.
            if (propertyName == nameof(UOM) || propertyName == nameof(Qty))
            {
                if (TransferLink != null)
                {
                    TransferLink.TransferredBaseUnit = UOM == null ?
                        0 : (UOM.Rate * Qty);
                }
            }
            else if (propertyName == nameof(CancelledQty))
            {
                // Rejects a cancelled quantity that exceeds Qty, or that exceeds the base units
                // not yet transferred. For example, Qty 10 at rate 2 with Transferred 12 leaves 8
                // base units, so cancelling 5 (10 base units) is refused. The refusal writes the
                // backing field directly, so no further change notification fires.
                if (CancelledQty > Qty || (UOM != null && (CancelledQty * UOM.Rate) > ((Qty * UOM.Rate) - Transferred)))
                    fCancelledQty = decimal.Parse(oldValue.ToString());                
            }
            else if (propertyName == nameof(Stock))
            {
                // Batch requirement is recomputed whenever a stock is chosen, by hand or by
                // TransferHelper; clearing Stock leaves IsBatchNoRequired at its last value.
                if (Stock != null)
                {
                    if (Stock.UseBatchNo)
                    {
                        // Both the batch module switch and the stored batch setting must allow it
                        // before IsBatchNoRequired becomes true. A missing setting row counts as
                        // not required.
                        bool isModuleEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BatchNo, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.Core);
                        BatchNumberSetting batchSetting = Session.FindObject<BatchNumberSetting>(new BinaryOperator("Id", 1));
                        if (isModuleEnabled)
                            IsBatchNoRequired = batchSetting == null ? false : batchSetting.IsBatchNoRequired;
                        else
                            IsBatchNoRequired = false;
                    }
                    else IsBatchNoRequired = false;
                }
            }
            else if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink))
            {
                // Setting RefTransferFrom re-enters this branch, which derives the value from
                // TransferLink again. Because of this, RefTransferFrom always mirrors the link's
                // FromDocCode or is null, and a direct edit does not stick.
                if (TransferLink != null)
                    RefTransferFrom = TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }
            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Aggregated, so the link object is saved and deleted together with this line. It is
        // excluded from cloning, so a copied line starts without a transfer source.
        [Aggregated]
        [VisibleInListView(false)]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [NonCloneable]
        public SalesTransferLink TransferLink
        {
            get => _TransferLink;
            set => SetPropertyValue(nameof(TransferLink), ref _TransferLink, value);
        }
        SalesTransferLink _TransferLink;

        // Read-only, hidden copy of the source document code, kept by OnChanged. It lets the
        // source be shown or searched without loading the link.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Size(30)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [DevExpress.Xpo.Persistent("RefTransferFrom")]
        public string RefTransferFrom
        {
            get => _RefTransferFrom;
            set => SetPropertyValue(nameof(RefTransferFrom), ref _RefTransferFrom, value);
        }
        string _RefTransferFrom;

        // Only the validation in OnChanged limits this value. It is also excluded from cloning.
        [NonCloneable]
        [VisibleInListView(false)]
        public decimal CancelledQty
        {
            get => fCancelledQty;
            set => SetPropertyValue(nameof(CancelledQty), ref fCancelledQty, value);
        }
        decimal fCancelledQty;

        // Clamped at zero. For example, Qty 5 with 7 cancelled gives 0, not -2.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal BalanceQty => Qty - CancelledQty < 0 ? 0 : Qty - CancelledQty;

        // Price before tax for the uncancelled quantity. For example, a balance of 4 at 2.50 gives
        // 10, and a zero balance gives 0.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal ExcludeTaxAmount => BalanceQty > 0 ? BalanceQty * UnitPrice : 0;

        // Quantity already moved on from this line. OnChanged compares it with Qty times the UOM
        // rate, so it is treated as base units. It is excluded from cloning and from audit.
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
        decimal _Transferred;

        [Association("DeliveryOrderDetailsReferencesDeliveryOrders")]
        [DevExpress.Xpo.Persistent("DeliveryOrderId")]
        public DeliveryOrders DeliveryOrder
        {
            get => fDeliveryOrder;
            set => SetPropertyValue(nameof(DeliveryOrder), ref fDeliveryOrder, value);
        }
        DeliveryOrders fDeliveryOrder;

        // Unit price converted by the header's currency rate. For example, rate 4.2 and price 10
        // give 42. It needs DeliveryOrder to be set.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice => DeliveryOrder.CurrencyRate * UnitPrice;

        // Stored as a fraction from 0 to 1 and shown with the p0 format, so 0.25 appears as 25%.
        // It is read-only in the UI.
        [ModelDefault("DisplayFormat", "p0")]
        [ModelDefault("EditMask", "p0")]
        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Progress %")]
        [NonCloneable]
        [ValueRange(0, 1)]
        [SysaVelModule2Member(ModuleValue2.ProgressiveInvoicing)]
        [ExcelTemplateMember(NumberFormat = "0%")]
        public decimal ProgressInvoicingRate
        {
            get => GetPropertyValue<decimal>(nameof(ProgressInvoicingRate));
            set => SetPropertyValue<decimal>(nameof(ProgressInvoicingRate), value);
        }

        IDocBase IAccountDetailItem.Doc => DeliveryOrder;

        // Accepts any link through the interface, but only a SalesTransferLink is kept; any other
        // type is stored as null.
        IInventoryTransferLink IInventoryTransferTo.TransferLink
        {
            get { return TransferLink; }
            set { TransferLink = value as SalesTransferLink; }
        }

        // Asks the unit-cost security helper on every read, using this object's object space and
        // the DeliveryOrders type. The Disable_UnitPrice appearance uses the answer once the line
        // is transferred.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            get
            {
                IObjectSpace objectSpace = DevExpress.ExpressApp.Xpo.XPObjectSpace.FindObjectSpaceByObject(this);
                return Security.UnitCostSecurityHelper.CanChangeUnitCost(objectSpace, typeof(DeliveryOrders));
            }
        }

        // Settings-backed flag, false when unset. When false, the Qty and UOM fields lock as soon
        // as anything is transferred.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowModifyTransferQty
        {
            get => SystemData.GetSystemData<bool>(Session, "AllowModifyDeliveryOrderTransferQty", false);
        }

        // Settings-backed flag, false when unset, that allows transfers beyond the outstanding
        // quantity.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowTransferGreaterOutstandingQty
        {
            get => SystemData.GetSystemData<bool>(Session, "AllowTransferDeliveryOrderGreaterThanOutstandingQty", false);
        }

        // Settings-backed flag, false when unset, that says a delivery order line must come from a
        // sales order.
        [NonPersistent]
        [Browsable(false)]
        public bool CompulsoryTransferItem
        {
            get => SystemData.GetSystemData<bool>(Session, "DeliveryOrderMustTransferFromSalesOrder", false);
        }

        // True only when the link exists and has a SourceKey; a link without a source does not
        // count as a transfer.
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public bool IsTransferItem => (TransferLink == null || TransferLink?.SourceKey == null) ? false : true;

        // Both master accessors map to DeliveryOrder. Assigning anything that is not a
        // DeliveryOrders sets the header to null.
        protected override IMasterObject MasterObject
        {
            get => DeliveryOrder;
            set => DeliveryOrder = value as DeliveryOrders;
        }

        IMasterObject IMasterDetailObject.MasterObject
        {
            get => DeliveryOrder;
            set => DeliveryOrder = value as DeliveryOrders;
        }

        // Every delivery order line posts stock as an outgoing movement.
        protected override StockPostingType PostingType
        {
            get { return StockPostingType.StockOut; }
        }

        Stocks IStockSalesItem.Stock => Stock;

        UOMs IStockSalesItem.UOM
        {
            get => UOM;
            set => UOM = value;
        }

        decimal IStockSalesItem.Price
        {
            get => UnitPrice;
            set => UnitPrice = value;
        }

        // Debtor is null-guarded, but CurrencyRate and IsCancelled below read DeliveryOrder
        // directly and need it set.
        BO.AR.Debtors IStockSalesItem.Debtor => DeliveryOrder == null ? null : DeliveryOrder.Debtor;

        IDocBase IStockSalesItem.Doc => DeliveryOrder;

        decimal IStockSalesItem.CurrencyRate => DeliveryOrder.CurrencyRate;

        StockSalesPriceType IStockSalesItem.PriceType => StockSalesPriceType.DO;
        bool IStockSalesItem.IsCancelled => DeliveryOrder.IsCancelled;

        // The header values exposed here drive the UseMaster* appearance rules. When the header
        // has a project, location or cost centre, the line's own field is disabled.
        [NonPersistent]
        [Browsable(false)]
        public BO.Others.Project MasterProject
        {
            get => DeliveryOrder == null ? null : DeliveryOrder.Project;
        }

        BO.Others.Project IDetailProject.Project
        {
            get => Project;
            set => Project = value;
        }

        IMasterProject IDetailProject.MasterObject => DeliveryOrder;

        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get => DeliveryOrder == null ? null : DeliveryOrder.CostCentre;
        }

        CostCentre IDetailCostCentre.CostCentre
        {
            get => CostCentre;
            set => CostCentre = value;
        }

        IMasterCostCentre IDetailCostCentre.MasterObject => DeliveryOrder;

        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation
        {
            get => DeliveryOrder == null ? null : DeliveryOrder.StockLocation;
        }

        StockLocations IDetailLocation.Location
        {
            get => StockLocation;
            set => StockLocation = value;
        }

        IMasterLocation IDetailLocation.MasterObject => DeliveryOrder;

        #region SerialNO
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase ISerialNumber.Doc => DeliveryOrder;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        [ExcelTemplateMember]
        public StockInOutSerialNoType StockType
        {
            get => _StockType;
            set => SetPropertyValue(nameof(StockType), ref _StockType, value);
        }
        StockInOutSerialNoType _StockType;

        // Delayed, so the possibly long serial list is loaded only on first access instead of with
        // the row.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Delayed(true)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [Size(SizeAttribute.Unlimited)]
        [ExcelTemplateMember]
        public string SerialNumber
        {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumber));
            set => SetDelayedPropertyValue(nameof(SerialNumber), value);
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1
        {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef1));
            set => SetDelayedPropertyValue(nameof(SerialNumberRef1), value);
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2
        {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef2));
            set => SetDelayedPropertyValue(nameof(SerialNumberRef2), value);
        }

        // Expands the stored serial text through the range helper and joins the result with
        // commas. An empty or null SerialNumber gives "".
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var SNs = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", SNs);
                }
                return "";
            }
        }

        // Grid marker column: the getter shows "Yes" when any serial number is stored and blank
        // otherwise. The serial editor is attached through EditorAlias.
        [NonPersistent]
        [DevExpress.Xpo.DisplayName("Serial No")]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [ImmediatePostData]
        public string SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                return "";
            }
            set => SetPropertyValue(nameof(SerialNoCol), value);
        }

        // Serial numbers released by cancellation. Stored delayed like SerialNumber and read-only
        // in the UI.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [Size(SizeAttribute.Unlimited)]
        [ImmediatePostData]
        public string CancelledSerialNumber
        {
            get => GetDelayedPropertyValue<string>(nameof(CancelledSerialNumber));
            set => SetDelayedPropertyValue(nameof(CancelledSerialNumber), value);
        }
        #endregion

        #region MarginSchemes
        // Margin-scheme cost. The appearance disables it unless the line's TaxCode has tax class
        // MarginScheme, and a missing TaxCode also disables it.
        [DevExpress.Xpo.DisplayName("Unit Cost(GST-MS)")]
        [EditorAlias("SysaVelMarginSchemeEditorEditor")]
        [Appearance("IsMarginScheme", TargetItems = "*", Criteria = "TaxCode Is Null Or TaxCode.TaxClass != 'MarginScheme'", Enabled = false)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal MSUnitCost
        {
            get => _MSUnitCost;
            set => SetPropertyValue(nameof(MSUnitCost), ref _MSUnitCost, value);
        }
        decimal _MSUnitCost;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Browsable(false)]
        public Guid MSReferenceID
        {
            get => _MSReferenceID;
            set => SetPropertyValue(nameof(MSReferenceID), ref _MSReferenceID, value);
        }
        Guid _MSReferenceID;
        #endregion

        #region BatchNumber

        // Choices are filtered by StockBatchNumberCriteria for the current Stock. The field is
        // disabled when there is no stock or the stock does not use batches. It is required on
        // save only while IsBatchNoRequired is true.
        [DevExpress.Xpo.Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
        [SysaVelModule2Member(ModuleValue2.BatchNo)]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [Appearance("StockBatchNumber", Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False", Enabled = false)]
        [RuleRequiredField("DeliveryOrderDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [NonCloneable]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get => fStockBatchNumber;
            set => SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value);
        }
        StockBatchNumbers fStockBatchNumber;

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria => StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);

        // A plain non-persistent field with no change notification. Its value comes only from the
        // Stock branch of OnChanged.
        [NonPersistent]
        [Browsable(false)]
        [ImmediatePostData]
        public bool IsBatchNoRequired
        {
            get => _IsBatchNoRequired;
            set => _IsBatchNoRequired = value;
        }
        bool _IsBatchNoRequired;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase IBatchNo.Doc => DeliveryOrder;

        // Key used to open the header document, as its Id in text form. It needs DeliveryOrder to
        // be set.
        string ISupportZoomIn.ZoomInObjectKey => DeliveryOrder.Id.ToString();

        // Save rule: saving fails when this returns false. Only new lines are checked, so lines
        // already saved are not re-checked later.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.", ResultType = ValidationResultType.Error)]
        public bool DisallowSaveCancelledTransferredFrom
        {
            get
            {
                bool result = true;

                if (Session.IsNewObject(this))
                {
                    // Reads the sales order's IsCancelled from the database rather than from the
                    // loaded object. If no row is found, FirstOrDefault gives false, so the check
                    // passes.
                    if (TransferLink?.SalesOrderDetail?.SalesOrder != null)
                    {
                        result = !(Session.Query<SalesOrders>().Where(o => o.Id == TransferLink.SalesOrderDetail.SalesOrder.Id).Select(o => o.IsCancelled).FirstOrDefault());
                    }

                    // The quotation is queried only if the sales order check passed, since one
                    // cancelled source is enough to block the save.
                    if (result && TransferLink?.QuotationDetail?.Quotation != null)
                    {
                        result = !(Session.Query<Quotations>().Where(o => o.Id == TransferLink.QuotationDetail.Quotation.Id).Select(o => o.IsCancelled).FirstOrDefault());
                    }
                }

                return result;
            }
        }
        #endregion


        // Points for one qualifying block of quantity, scaled by the debtor's category ratio. A
        // value is produced only when there is a stock, the header computes points, and the debtor
        // is active with a category. For example, PointMgtQty 5, PointsPerQty 2, ratio 1.5 and Qty
        // 12 give floor(12/5) = 2, which is above 0, so the result is 2 × 1.5 = 3. Qty 4 gives 0.
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.ETicketPointManagement)]
        [ModelDefault("AllowEdit", "false")]
        public decimal Point
        {
            get
            {
                decimal thePoint = 0;

                // Reads DeliveryOrder.ComputePoints without a null check, so a header is expected
                // whenever Stock is set.
                if (Stock != null && DeliveryOrder.ComputePoints)
                {
                    var debtor = DeliveryOrder.Debtor;
                    if (debtor != null && debtor.PointStatus == PointMngtStatus.ACTIVE && debtor.PointCategory != null)
                    {
                        if (Stock.PointMgtQty > 0 && Math.Floor(Qty / Stock.PointMgtQty) > 0)
                            thePoint = Stock.PointMgtPointsPerQty;
                        thePoint = thePoint * debtor.PointCategory.Ratio;
                    }
                }

                return thePoint;
            }
        }

        // Multiplies Point by the number of full quantity blocks. Continuing the example, 3 ×
        // floor(12/5) = 6. A PointMgtQty of zero or less gives 0, which avoids dividing by zero.
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.ETicketPointManagement)]
        [ModelDefault("AllowEdit", "false")]
        public decimal TotalPoint
        {
            get
            {
                if (Stock != null && Stock.PointMgtQty > 0)
                    return Point * Math.Floor(Qty / Stock.PointMgtQty);
                return 0;
            }
        }
    }
}
