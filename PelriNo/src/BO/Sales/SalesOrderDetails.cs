/*
 * Holds one persistent sales order line: quantities, cancelled and transferred amounts, the link
 * to the document it was transferred from, serial and batch numbers, and computed points. It
 * exposes these through many inventory, tax, project, location and transfer interfaces, mostly by
 * forwarding to its own properties or to the parent SalesOrder. Several non-persistent flags read
 * settings from SystemData through the current Session. The Appearance rules on the class use
 * those flags to grey out Stock, Qty, UOM and UnitPrice once the line has been transferred.
 * OnChanged keeps the transfer link's base-unit quantity and the RefTransferFrom code in step with
 * edits, and it rejects out-of-range cancelled quantities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Validation;
using DevExpress.ExpressApp.Model;

using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Xpo.Metadata;

using PelriNo.Helpers;
using PelriNo.Sys;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.BO.AR;
using PelriNo.BO.Inventory;
using PelriNo.Common;
using PelriNo.ValidationRules;
using PelriNo.Security;
using PelriNo.Sys.Security;
using PelriNo.Attributes;
using PelriNo.BO.Others;
using PelriNo.Interfaces;
using PelriNo.BO.BatchNumber;
using Newtonsoft.Json;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Sales
{
	/// <summary>
	/// These Appearance criteria refer to Transferred, TransferLink, AllowModifyTransferQty,
	/// AllowChangeUnitCost and the Master* properties below. Fields are locked by these rules
	/// rather than by checks in the setters, so renaming any of those members also means editing
	/// the criteria strings here.
	/// </summary>
	[ProcessCurrentObject(true)]
	[SalesPermissions]
	[ManagerPermissions("Navigate;Read")]
	[Appearance("Disable_Stock_Transferred", Criteria = "Not IsNull(TransferLink) Or Transferred > 0", FontColor = "Gray", Enabled = false, TargetItems = "Stock, DebtorItem, TransferLink")]
	[Appearance("UseMasterProject", Criteria = "Not IsNull(MasterProject)", FontColor = "Gray", Enabled = false, TargetItems = "Project")]
	[Appearance("UseMasterLocation", Criteria = "Not IsNull(MasterLocation)", FontColor = "Gray", Enabled = false, TargetItems = "StockLocation")]
	[Appearance("UseMasterCostCentre", Criteria = "Not IsNull(MasterCostCentre)", FontColor = "Gray", Enabled = false, TargetItems = "CostCentre")]
	[Appearance("SalesOrderDetails_IsTransfered", Criteria = "Transferred > 0 And AllowModifyTransferQty = false", FontColor = "Gray", Enabled = false, TargetItems = "Qty,UOM")]
    [Appearance("Disable_UnitPrice", Criteria = "Transferred > 0 And AllowChangeUnitCost = false", FontColor = "Gray", Enabled = false, TargetItems = "UnitPrice")]
    [Appearance("IsNonTaxInvoice_DisableTax", Criteria = "SalesOrder.IsNonTaxInvoice = True", Enabled = false, FontColor = "Gray", TargetItems = "TaxCode;WTaxCode;")]
    [RuleTransferBalance, RuleIsTransferred, RuleCompulsoryTransferItem("Quotation"), RuleStockHsnRequired(StockHsnTargetModule.SalesModule)]
	public class SalesOrderDetails : NonAccountSalesDetailBaseObject, PelriNo.Interfaces.IInventoryTransferTo, PelriNo.BO.IStockSalesItem, IMarginScheme,
        IStockTransactionItem, PelriNo.Interfaces.IInventoryTransferFrom, ITaxableAccountDetailItem, IAccountDetailItem,
        PelriNo.Interfaces.IDetailProject, PelriNo.Interfaces.IDetailCostCentre, PelriNo.Common.ISerialNumber, PelriNo.Common.ISerialNumberStockOut,
        IStockItemBase, IDetailBase, IBaseObject, IMultiLocation, PelriNo.Interfaces.INumbering, PelriNo.Interfaces.ISupportZoomIn,
        PelriNo.Interfaces.IDetailLocation, ISupportCancelledQty, PelriNo.Interfaces.IBatchNoOut, PelriNo.Interfaces.IBatchNo,
        PelriNo.Interfaces.IInventorySOtoPOTransferFrom, PelriNo.Common.ITransferToPOInfo, PelriNo.Interfaces.ISupportScaleBarcode,
        PelriNo.Interfaces.ISupportGroupFooter, PelriNo.Interfaces.INegativeBatchNoItem
    {
		#region Constructor

		public SalesOrderDetails(Session session) : base(session) { }

        #endregion

        #region Attributes

        // The getter calls SystemData on every read, so a changed setting takes effect without
        // reloading the line. It is read by the SalesOrderDetails_IsTransfered rule, which keeps
        // Qty and UOM editable after a transfer when the setting is true.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowModifyTransferQty => PelriNo.BO.Maint.SystemData.GetSystemData<bool>(Session, "AllowModifySalesOrderTransferQty");

        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            get
            {
                // Finds the object space that owns this object, so the unit-cost permission can be
                // checked against the SalesOrders type. The result feeds the Disable_UnitPrice
                // appearance rule.
                IObjectSpace os = DevExpress.ExpressApp.Xpo.XPObjectSpace.FindObjectSpaceByObject(this);
                return UnitCostSecurityHelper.CanChangeUnitCost(os, typeof(SalesOrders));
            }
        }

        // Read from SystemData on each access, like the other setting flags on this class.
        [NonPersistent, Browsable(false)]
        public bool CompulsoryTransferItem => PelriNo.BO.Maint.SystemData.GetSystemData<bool>(Session, "SalesOrderMustTransferFromQuotation");
        
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool IsTransferItem
        {
            get
            {
                // A line counts as transferred only when a link exists and that link carries a
                // SourceKey; a link object without a key gives false.
                if (TransferLink?.SourceKey == null)
                    return false;

                return true;
            }
        }

        // OnChanged may write this field directly to undo a rejected value, which bypasses
        // SetPropertyValue.
        private decimal fCancelledQty;

        [NonCloneable]
        [VisibleInListView(false)]
        public decimal CancelledQty
        {
            get => fCancelledQty;
            set => SetPropertyValue(nameof(CancelledQty), ref fCancelledQty, value);
        }

        [NonPersistent, VisibleInListView(false)]
        public decimal BalanceQty
        {
            get
            {
                // Clamped at zero. For example, Qty 5 with CancelledQty 7 gives 0 rather than -2.
                // Values above Qty can only arrive while loading, because OnChanged reverts them
                // otherwise.
                if (Qty - CancelledQty < 0)
                    return 0;
                else
                    return Qty - CancelledQty;
            }
        }

        [NonPersistent, VisibleInListView(false)]
        public decimal ExcludeTaxAmount
        {
            // Multiplies the uncancelled quantity by UnitPrice. For example, BalanceQty 3 at
            // UnitPrice 12.50 gives 37.50, and a zero balance gives 0.
            get
            {
                if (BalanceQty > 0)
                    return BalanceQty * UnitPrice;
                else
                    return 0;
            }
        }

        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool AllowTransferGreaterOutstandingQty
        {
            get
            {
                // Read from SystemData on each access and not cached on the line.
                return BO.Maint.SystemData.GetSystemData<bool>(Session, "AllowTransferSalesOrderGreaterThanOutstandingQty");
            }
        }

        #endregion

        #region IInventoryTransferTo Member
        // The setter casts with as, so assigning a link of any type other than SalesTransferLink
        // sets TransferLink to null instead of throwing.
        PelriNo.Interfaces.IInventoryTransferLink Interfaces.IInventoryTransferTo.TransferLink
        {
            get { return TransferLink; }
            set { TransferLink = value as SalesTransferLink; }
        }

        #endregion

        private SalesOrders fSalesOrder;

        // The association name pairs this reference with the detail collection on SalesOrders, and
        // the reference is stored in the SalesOrderId column.
        [Association("SalesOrderDetailsReferencesSalesOrders"),
        Persistent("SalesOrderId")]
        public SalesOrders SalesOrder
        {
            get => fSalesOrder;
            set => SetPropertyValue(nameof(SalesOrder), ref fSalesOrder, value);
        }

        [NonPersistent, VisibleInListView(false)]
        public decimal LUnitPrice
        {
            get
            {
                // Multiplies UnitPrice by the parent's CurrencyRate; for example, rate 4.2 and
                // price 10 give 42. It throws when the line has no SalesOrder.
                return SalesOrder.CurrencyRate * UnitPrice;
            }
        }
        
        #region IStockSalesItem Members
        // OnChanged compares this against Qty times UOM.Rate, so it is held in base units. Any
        // value above zero triggers the transfer appearance rules that lock Stock, Qty, UOM and
        // UnitPrice.
        private decimal _Transferred;

        [VisibleInListView(false), VisibleInDetailView(false),
        NonCloneable, NonKIVAuditable, EditorAlias("QtyPropertyEditor")]
        public decimal Transferred
        {
            get => _Transferred;
            set => SetPropertyValue(nameof(Transferred), ref _Transferred, value);
        }

        private DateTime fRequireDate;

        [VisibleInListView(false), VisibleInDetailView(false)]
        public DateTime RequireDate
        {
            get => fRequireDate;
            set => SetPropertyValue(nameof(RequireDate), ref fRequireDate, value);
        }


        // Stored as a fraction from 0 to 1 and shown with the p0 format, so 0.25 displays as 25%.
        // The value is read-only in the UI and is not copied when a line is cloned.
        [ModelDefault("DisplayFormat", "p0"), ModelDefault("EditMask", "p0"),
        ExcelTemplateMember(NumberFormat = "0%"),
        ModelDefault("AllowEdit", "false"),
        PelriNo.Sys.Attributes.ValueRange(0,1),
        SysaVelModule2Member(ModuleValue2.AutoBiling), 
        NonCloneable,
        XafDisplayName("Progress %")]
        public decimal ProgressInvoicingRate { get => GetPropertyValue<decimal>(nameof(ProgressInvoicingRate)); set => SetPropertyValue<decimal>(nameof(ProgressInvoicingRate), value); }

        // Gives the base class access to the parent through IMasterObject. The setter's as cast
        // means that a master of another type clears SalesOrder.
        protected override PelriNo.Interfaces.IMasterObject MasterObject
        {
            get => SalesOrder;
            set => SalesOrder = value as SalesOrders;
        }

        protected override StockPostingType PostingType => StockPostingType.None;

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Recomputes the link's base-unit quantity whenever UOM or Qty changes. For example,
            // UOM.Rate 12 and Qty 3 give 36, and a null UOM writes 0. Nothing is written while
            // there is no link.
            if (propertyName == nameof(UOM) || propertyName == nameof(Qty)) {
                if(TransferLink!=null) {
                   TransferLink.TransferredBaseUnit = UOM == null ? 0m : UOM.Rate * Qty;
                }
            } else if (propertyName == nameof(CancelledQty)) {
                // Rejects a cancelled quantity above Qty, or one whose base-unit amount exceeds
                // the base-unit quantity not yet transferred, by writing the old value straight
                // into the field. Writing the field bypasses SetPropertyValue, so no new change
                // notification is raised. Example: Qty 10, UOM.Rate 2, Transferred 12 leaves 8
                // base units, so the largest accepted CancelledQty is 4. Without a UOM only the
                // Qty limit applies, and nothing is checked while the object is loading.
                if (!IsLoading && (CancelledQty > Qty || (UOM != null && CancelledQty * UOM.Rate > ((Qty * UOM.Rate)) - Transferred)))
                    fCancelledQty = decimal.Parse(oldValue.ToString());
            }
            else if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink))
            {
                // Copies the link's FromDocCode into the persisted RefTransferFrom, so the source
                // code can be read without loading the delayed link. A direct edit of
                // RefTransferFrom re-enters here and is overwritten from the link. Assigning the
                // same value again raises no further change, so the re-entry stops.
                if (TransferLink != null)
                    RefTransferFrom = TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }

            // The base class is notified last, with the attempted newValue, even when the
            // cancelled quantity was reverted above.
            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Aggregated makes the link part of this line. Delayed defers loading it until first
        // access, and IsTransferItem, OnChanged and DisallowSaveCancelledTransferredFrom all read
        // it, so each of them triggers that load.
        [Aggregated, NonCloneable]
        [VisibleInListView(false)]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [DisplayName("Transfer From"), Delayed(true)]
        public SalesTransferLink TransferLink { get => GetDelayedPropertyValue<SalesTransferLink>(nameof(TransferLink)); set => SetDelayedPropertyValue(nameof(TransferLink), value); }

        private string _RefTransferFrom;

        [VisibleInListView(false), VisibleInDetailView(false), Size(30), NonCloneable,
        ModelDefault("AllowEdit", "false"), Persistent]
        public string RefTransferFrom { get => _RefTransferFrom; set => SetPropertyValue(nameof(RefTransferFrom), ref _RefTransferFrom, value); }


        // Display text for the PO transfer. It is read-only in the UI, limited to 50 characters in
        // storage and not cloned.
        [EditorAlias("TransferToInfoPropertyEditor"), DisplayName("Transfer To PO"), NonCloneable,
        VisibleInListView(false), ModelDefault("AllowEdit", "False"), Size(50)]
        public string TransferToPOInfo { get => GetPropertyValue<string>(nameof(TransferToPOInfo)); set => SetPropertyValue(nameof(TransferToPOInfo), value); }

        #endregion

        protected override void OnDeleting()
        {
            base.OnDeleting();
        }
        #region ITaxableAccountDetailItem, IAccountDetailItem, IStockItem Members

        IDocBase IAccountDetailItem.Doc { get => SalesOrder; }

        // Debtor is null-safe, but CurrencyRate and IsCancelled below dereference SalesOrder
        // directly and throw on a line that has no order.
        Debtors IStockSalesItem.Debtor { get => SalesOrder == null ? null : SalesOrder.Debtor; }
        IDocBase IStockSalesItem.Doc { get => SalesOrder; }
        decimal IStockSalesItem.CurrencyRate { get => SalesOrder.CurrencyRate; }
        decimal IStockSalesItem.Price { get => UnitPrice; set => UnitPrice = value; }
        // Reports the SO price type so that price lookups through IStockSalesItem treat this line
        // as a sales order line.
        StockSalesPriceType IStockSalesItem.PriceType => StockSalesPriceType.SO;
        Stocks IStockSalesItem.Stock => Stock;
        UOMs IStockSalesItem.UOM { get => UOM; set => UOM = value; }
        DebtorItems IStockSalesItem.DebtorItem { get => DebtorItem; set => DebtorItem = value; }
        bool IStockSalesItem.IsCancelled { get => SalesOrder.IsCancelled; }

        // When the order has a project, the UseMasterProject rule locks the line's own Project
        // field.
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject { get => SalesOrder == null ? null : SalesOrder.Project; }

        #endregion

        #region IDetailProject Members

        IMasterProject Interfaces.IDetailProject.MasterObject { get => SalesOrder; }

        Project Interfaces.IDetailProject.Project { get => Project; set => Project = value; }

        #endregion

        #region IDetailCostCentre Members
        // When the order has a cost centre, the UseMasterCostCentre rule locks the line's
        // CostCentre field.
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre { get => SalesOrder == null ? null : SalesOrder.CostCentre; }

        CostCentre Interfaces.IDetailCostCentre.CostCentre { get => CostCentre; set => CostCentre = value; }

        IMasterCostCentre Interfaces.IDetailCostCentre.MasterObject { get => SalesOrder; }

        #endregion

        #region IDetailLocation Members

        // When the order has a stock location, the UseMasterLocation rule locks the line's
        // StockLocation field.
        [NonPersistent, Browsable(false)]
        public StockLocations MasterLocation
        {
            get => SalesOrder == null ? null : SalesOrder.StockLocation;
        }

        StockLocations IDetailLocation.Location { get => StockLocation; set => StockLocation = value; }

        IMasterLocation IDetailLocation.MasterObject { get => SalesOrder; }

        #endregion

        #region ISerialNumber Members
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase PelriNo.Common.ISerialNumber.Doc { get => SalesOrder; }
        #endregion

        #region ISerialNumber Members
        // The getter is derived from SerialNumber and returns "Yes" whenever one is stored, so a
        // column can show that serials exist without loading the full text into the grid. The
        // value stored by the setter is not what the getter returns.
        [NonPersistent, ImmediatePostData, EditorAlias("SysaVelSerialNumberEditor"),
        DisplayName("Serial No"), SysaVelModule1Member(ModuleValue.BatchSerialNumber),
        VisibleInListView(false), VisibleInDetailView(false)]
        public string SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";

                return "";
            }
            set
            {
                SetPropertyValue(nameof(SerialNoCol), value);
            }
        }

        // This is unlimited text, loaded only when it is first read. SerialNoCol and
        // SerialNumberRange both read it, so each of them triggers the load.
        [VisibleInDetailView(false), VisibleInListView(false), Delayed(true)]
        [SysaVelModule1Member(ModuleValue.BatchSerialNumber), Size(SizeAttribute.Unlimited), Appearance("SerialNumber", Enabled = false), ExcelTemplateMember]
        public string SerialNumber { get => GetDelayedPropertyValue<string>(nameof(SerialNumber)); set => SetDelayedPropertyValue(nameof(SerialNumber), value); }

        [VisibleInDetailView(false), VisibleInListView(false), PelriNo.Sys.SysaVelModule1Member(ModuleValue.BatchSerialNumber),
        Appearance("SerialNumberRef1", Enabled = false), Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1 { get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); set => SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }

        [VisibleInDetailView(false), VisibleInListView(false), PelriNo.Sys.SysaVelModule1Member(ModuleValue.BatchSerialNumber),
        Appearance("SerialNumberRef2", Enabled = false), Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2 { get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); set => SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }

        [SysaVelModule1Member(ModuleValue.BatchSerialNumber), VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
        public string SerialNumberRange
        {
            get
            {
                // Expands the stored serial text through SerialNumberStringHelper and joins the
                // resulting numbers with commas. It returns an empty string when no serial is
                // stored.
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    List<string> list = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", list);
                }

                return "";
            }
        }

        private StockInOutSerialNoType _StockType;

        [VisibleInDetailView(false), VisibleInListView(false), ExcelTemplateMember, Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get => _StockType;
            set => SetPropertyValue(nameof(StockType), ref _StockType, value);
        }
        #endregion
        #region ISerialNumberStockOut Members

        // Hidden in both views and in the property grid, so it is set only from code.
        private Guid _MSReferenceID;

        [VisibleInListView(false), VisibleInDetailView(false), Browsable(false)]
        public Guid MSReferenceID
        {
            get => _MSReferenceID;
            set => SetPropertyValue(nameof(MSReferenceID), ref _MSReferenceID, value);
        }
        #endregion

        private decimal _MSUnitCost;

        // The Appearance criteria make this editable only when TaxCode exists and has the
        // MarginScheme tax class.
        [DisplayName("Unit Cost(GST-MS)"), EditorAlias("SysaVelMarginSchemeEditorEditor"), Appearance("IsMarginScheme", Criteria = "TaxCode Is Null Or TaxCode.TaxClass != 'MarginScheme'", Enabled = false), VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MSUnitCost { get => _MSUnitCost; set => SetPropertyValue(nameof(MSUnitCost), ref _MSUnitCost, value); }

        private StockBatchNumbers fStockBatchNumber;

        // Choices are filtered by StockBatchNumberCriteria. The field is disabled when there is no
        // Stock or the stock does not use batch numbers, and it is not cloned.
        [DataSourceCriteriaProperty("StockBatchNumberCriteria"), Persistent("StockBatchNumberId"), ImmediatePostData, SysaVelModule2Member(ModuleValue2.BatchNo), ExcelTemplateMember, Appearance(nameof(StockBatchNumber), Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False"), EditorAlias("StockBatchNumberPropertyEditor"), NonCloneable, DisplayName("Batch No")]
        public StockBatchNumbers StockBatchNumber { get => fStockBatchNumber; set => SetPropertyValue<StockBatchNumbers>(nameof(StockBatchNumber), ref fStockBatchNumber, value); }

        // The criteria are rebuilt from the current Stock on every read, so changing Stock changes
        // the batch lookup list.
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria => StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);

        // A plain field set without SetPropertyValue, so changes raise no notification and are
        // never stored.
        private bool _IsBatchNoRequired;

        [NonPersistent, Browsable(false), ImmediatePostData]
        public bool IsBatchNoRequired
        {
            get => _IsBatchNoRequired;
            set => _IsBatchNoRequired = value;
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase PelriNo.Interfaces.IBatchNo.Doc => SalesOrder;

        string PelriNo.Interfaces.ISupportZoomIn.ZoomInObjectKey
        {
            get
            {
                // The zoom key is the parent order's Id as text, and reading it throws when the
                // line has no SalesOrder.
                return SalesOrder.Id.ToString();
            }
        }

        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.")]
        public bool DisallowSaveCancelledTransferredFrom
        {
            get
            {
                // The Save rule fails when this returns false. Only new lines are checked, and
                // saved lines always pass. When the link traces back to a quotation, that
                // quotation's IsCancelled flag is queried through the Session. If no row is found,
                // FirstOrDefault yields false and the line passes.
                bool result = true;
                if (Session.IsNewObject(this))
                {
                    if (TransferLink?.QuotationDetail?.Quotation != null)
                    {
                        result = !new XPQuery<Quotations>(Session).Where(o => o.Id == TransferLink.QuotationDetail.Quotation.Id).Select(o => o.IsCancelled).FirstOrDefault();
                    }
                }
                return result;
            }
        }

        [NonPersistent, SysaVelModule1Member(ModuleValue.NoticationSchdule), ModelDefault("AllowEdit", "false")]
        public decimal Point
        {
            get
            {
                decimal Points = 0;
                // Points stay zero unless the line has Stock, the order has ComputePoints set, and
                // the debtor is active and has a point category. SalesOrder is dereferenced once
                // Stock is set, so an orphan line with Stock throws here.
                if (Stock != null && SalesOrder.ComputePoints)
                {
                    Debtors mDebtor = SalesOrder.Debtor;
                    if (mDebtor != null && mDebtor.PointStatus == PointMngtStatus.ACTIVE && mDebtor.PointCategory != null)
                    {
                        // Awards PointMgtPointsPerQty once Qty reaches at least one full
                        // PointMgtQty block, then scales it by the category Ratio. For example,
                        // PointMgtQty 5, points per block 2, Ratio 1.5 and Qty 12 give floor(12/5)
                        // = 2 > 0, so the result is 2 × 1.5 = 3.
                        if (Stock.PointMgtQty > 0 && Math.Floor(Qty / Stock.PointMgtQty) > 0)
                            Points = Stock.PointMgtPointsPerQty;
                        Points = Points * mDebtor.PointCategory.Ratio;
                    }
                }
                return Points;
            }
        }

        [NonPersistent, SysaVelModule1Member(ModuleValue.NoticationSchdule), ModelDefault("AllowEdit", "false")]
        public decimal TotalPoint
        {
            get
            {
                // Multiplies Point by the number of whole blocks. Continuing the example, 3 ×
                // floor(12/5) = 6, while Qty 4 gives 0 blocks and so 0. A zero or negative
                // PointMgtQty returns 0 and avoids dividing by zero.
                if (Stock != null && Stock.PointMgtQty > 0)
                    return (Point * Math.Floor(Qty / Stock.PointMgtQty));

                return 0;
            }
        }
    }
}
