/*
 * Holds one persisted stock-out line under a StockOuts header, with the item, unit of measure,
 * quantity, unit price, amount, and a location, project and cost centre that the UI locks whenever
 * the header already supplies them. Packing entry works through OnChanged: choosing a PackingUOM
 * copies its Rate into PackingQty, and any change to PackingQty or Packing rewrites Qty as their
 * product. Many explicit interface members map this line onto posting, serial number, batch,
 * bundle, balance and amount contracts, and most of them just return Qty, Amount, Description or
 * the StockOut header. The packing display members split the quantity into whole units of the
 * item's highest-rate active UOM plus remaining base units. They query the session on each read,
 * except while the object is loading, saving or invalidated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Utils;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;

using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Maint;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.Calculators;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
    #region StockOutDetails
    /// <summary>
    /// Class-level UI rules: Project, StockLocation and CostCentre go grey when the header has a
    /// value. Stock and TransferLink lock once Transferred is above zero. Qty and UOM lock after
    /// transfer unless a system setting allows edits, and UnitPrice locks after transfer unless the
    /// user may change unit cost. Sub-items lock Stock and UOM, and bundled lines show every item
    /// in bold green.
    /// </summary>
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [Appearance("Disable_Stock_Transferred", "Transferred > 0", Enabled = false, FontColor = "Gray", TargetItems = "Stock, TransferLink")]
    [Appearance("StockOutDetails_IsTransfered", "Transferred > 0 And AllowModifyTransferQty = false", Enabled = false, FontColor = "Gray", TargetItems = "Qty,UOM")]
    [Appearance("Disable_UnitPrice", Enabled = false, Criteria = "Transferred > 0 And AllowChangeUnitCost = false", TargetItems = "UnitPrice", FontColor = "Gray")]
    [Appearance("SubItem_Disabled", "IsSubItem = True", Enabled = false, FontColor = "Gray", TargetItems = "Stock;UOM")]
    [Appearance("Bundled_Green", "IsBundled = True", FontColor = "Green", FontStyle = FontStyle.Bold, TargetItems = "*")]
    [ProcessCurrentObject(true)]
    [CopyAliasAttribute("StkDocDtl")]
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    public class StockOutDetails : XPBaseObject, IStockItemBase, IStockTransactionItem, IDetailBase, IBaseObject, IMultiLocation, IMasterDetailObject, IStockPostingItem, IStockItemDescription, IPosition, IReferenceSimple, ISupportProject, ISupportCostCentre, ISupportAmount, ISupportNetAmount, ISupportTaxExclusiveAmount, IDetailProject, ISerialNumber, ISerialNumberStockOut, INumbering, IStockDetailWithUOM, INegativeStockControlItem, ISupportZoomIn, IDetailLocation, IDetailCostCentre, IBatchNoOut, IBatchNo, IStockReorderLevelControlItem, INegativeBatchNoItem, IStockBalanceByLocation, IInventoryTransferFrom, IStockBundle, IStockEntriesItem, ISupportGroupFooter, IPackingUOMStock, IPackingUOM
    {
        #region SystemHelper
        // Backing field for Transferred; any value above zero drives the locking rules declared on
        // the class.
        private decimal _Transferred;
        private StockInOutSerialNoType _StockType;
        #endregion
        #region BatchNumberHelper
        // Backing field for StockBatchNumber, stored under the column StockBatchNumberId.
        private StockBatchNumbers fStockBatchNumber;
        // Held in memory only, so it reads false again after the object is reloaded; it switches
        // the batch-number required rule on and off.
        private bool _IsBatchNoRequired;
        #endregion
        #region StockBundlingHelper
        // Nullable on purpose; AfterConstruction sets it to false, and the IStockBundle view
        // treats null as false.
        private Nullable<bool> _IsBundled;
        private bool _IsSubItem;
        private Guid _BundledTransactionId;
        #endregion
        #region PackingUOMStockHelper
        // Stored snapshots of the packing figures; the getters prefer a freshly computed value
        // when they are allowed to query.
        private decimal fPackingUOM1;
        private decimal fPackingUOM2;
        private string fHighestPackingUOM;
        #endregion

        // Key value, filled with a new Guid when the object is first constructed.
        private Guid fId;
        private StockOuts fStockOut;
        private int fPos;
        private string fNumbering;
        private Stocks fStock;
        private string fDescription;
        private string fNote;
        private UOMs fUOM;
        private UOMs fPackingUOM;
        private decimal fPacking;
        private decimal fPackingQty;
        private decimal fQty;
        private decimal fPrice;
        private decimal fAmount;
        private CostCentre fCostCentre;
        private BO.Others.Project fProject;
        private StockLocations fStockLocation;
        private string fItemTypeCode;
        private string fRef1;
        private string fRef2;
        private string fRef3;
        private string fRef4;
        private string fRef5;

        public StockOutDetails(Session session) : base(session) { }

        // Runs when a new line is created, not when an existing one is loaded.
        public override void AfterConstruction()
        {
            // Sets the key at once, so code reading Id on an unsaved line, such as the header's
            // zoom-in or document links, gets a real value.
            Id = System.Guid.NewGuid();
            // Starts new lines as explicitly not bundled instead of null.
            IsBundled = false;
            base.AfterConstruction();
        }
        #region Helper
        // Chains the packing fields together. Setting PackingUOM assigns PackingQty, and that
        // assignment comes back here as "PackingQty", which then rewrites Qty. Example: a
        // PackingUOM with Rate 12 and Packing 3 gives PackingQty 12 and then Qty 36.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == "PackingUOM")
            {
                // Clearing PackingUOM to null leaves PackingQty and Qty as they were.
                if (PackingUOM != null)
                    PackingQty = PackingUOM.Rate;
            }

            else if (propertyName == "PackingQty" || propertyName == "Packing")
            {
                // Any Qty typed by hand is replaced the next time Packing or PackingQty changes;
                // for example, Packing 0 forces Qty to 0.
                Qty = PackingQty * Packing;
            }
            // The base call comes after the derived assignments, so the change notice for this
            // property goes out once the dependent values are already updated.
            base.OnChanged(propertyName, oldValue, newValue);
        }
        #endregion

        #region ReferenceSimpleHelper
        // The line has no reference number of its own, so both reference interfaces report an
        // empty string.
        string IReferenceSimple.ReferenceNo
        {
            get { return string.Empty; }
        }
        #endregion

        #region StockTransactionItemHelper

        // Marks every posting from this line as a stock-out movement.
        StockPostingType IStockTransactionItem.PostingType
        {
            get { return StockPostingType.StockOut; }
        }

        #endregion

        #region DetailBaseHelper

        Guid IBaseObject.Id
        {
            get { return Id; }
        }

        string IDetailBase.Description
        {
            get { return Description; }
        }


        string IDetailBase.ReferenceNo
        {
            get { return string.Empty; }
        }
        #endregion

        #region MultiLocationHelper
        StockLocations IMultiLocation.StockLocation
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }
        #endregion

        #region StockItemDescriptionHelper
        Stocks IStockItemDescription.Stock { get { return Stock; } }
        string IStockItemDescription.Description { get { return Description; } }
        #endregion

        #region MasterDetailHelper
        // The setter uses "as": a master that is not a StockOuts sets StockOut to null rather than
        // throwing.
        IMasterObject IMasterDetailObject.MasterObject
        {
            get { return StockOut; }
            set { StockOut = value as StockOuts; }
        }

        #endregion

        #region SupportAmountHelper

        // Every net, local and tax-exclusive amount returns the same Amount, so this line applies
        // no currency conversion or tax split of its own.
        decimal ISupportNetAmount.NetAmount
        {
            get { return this.Amount; }
        }

        decimal ISupportNetAmount.NetAmountLocal
        {
            get { return this.Amount; }
        }

        decimal ISupportAmount.AmountLocal
        {
            get { return this.Amount; }
        }

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmount
        {
            get { return this.Amount; }
        }

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmountLocal
        {
            get { return this.Amount; }
        }

        #endregion

        #region SupportProjectHelper
        // Gives null when the line has no header; a non-null value triggers the class rule that
        // greys out and locks the line's own Project.
        [NonPersistent]
        [Browsable(false)]
        public BO.Others.Project MasterProject
        {
            get
            {
                return this.StockOut == null ? null : this.StockOut.Project;
            }
        }
        #endregion

        #region SupportLocationHelper
        // Gives null without a header; when it is set, the line's StockLocation is locked by the
        // class appearance rule.
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation
        {
            get
            {
                return this.StockOut == null ? null : this.StockOut.StockLocation;
            }
        }
        #endregion

        #region SupportCostCentreHelper
        // Gives null without a header; when it is set, the line's CostCentre is locked by the
        // class appearance rule.
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get
            {
                return this.StockOut == null ? null : this.StockOut.CostCentre;
            }
        }
        #endregion

        #region SystemHelper
        // Hidden and excluded from cloning and from the marked audit. It is assigned outside this
        // class, and any positive value locks Stock, Qty, UOM and UnitPrice as the class rules
        // describe.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [NonKIVAuditable]
        [EditorAlias("QtyPropertyEditor")]
        public decimal Transferred
        {
            get { return _Transferred; }
            set { SetPropertyValue("Transferred", ref _Transferred, value); }
        }

        #endregion

        #region StockOutDetailsHelper
        // Read from system settings on every access, defaulting to false. When false, Qty and UOM
        // stay locked after any transfer.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowModifyTransferQty
        {
            get
            {
                return SystemData.GetSystemData<bool>(this.Session, "AllowModifyStockOutTransferQty", false);
            }
        }


        // Looks up the object space that owns this line and asks the unit-cost security helper
        // about the StockOuts type, so the answer follows the current user's rights.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            get
            {
                IObjectSpace os = XPObjectSpace.FindObjectSpaceByObject(this);
                return PelriNo.Security.UnitCostSecurityHelper.CanChangeUnitCost(os, typeof(StockOuts));
            }
        }


        #endregion


        #region DetailProjectHelper
        // The detail-project, location and cost-centre interfaces all read and write the line's
        // own fields and expose the StockOut header as their master.
        Others.Project IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }

        PelriNo.Interfaces.IMasterProject IDetailProject.MasterObject
        {
            get { return this.StockOut; }
        }

        #endregion

        #region DetailLocationHelper
        StockLocations IDetailLocation.Location
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }

        IMasterLocation IDetailLocation.MasterObject
        {
            get { return StockOut; }
        }

        #endregion

        #region DetailCostCentreHelper
        CostCentre IDetailCostCentre.CostCentre
        {
            get { return CostCentre; }
            set { CostCentre = value; }
        }

        IMasterCostCentre IDetailCostCentre.MasterObject
        {
            get { return StockOut; }
        }

        #endregion

        #region SerialNumberHelper

        // Serial number records are tied to the header document, not to the line.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        IDocBase ISerialNumber.Doc
        {
            get
            {
                return StockOut;
            }
        }
        // Read-only in the UI; it is set from outside this class.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue<StockInOutSerialNoType>("StockType", ref _StockType, value); }
        }

        // Delayed loading means the possibly long serial text is fetched from the database only
        // when this property is first read.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Delayed(true)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.Serial)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>("SerialNumber"); }
            set { SetDelayedPropertyValue<string>("SerialNumber", value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.Serial)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef1"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef1", value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.Serial)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef2"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef2", value); }
        }

        // Expands the stored serial text through the helper and joins the resulting list with
        // commas; it gives an empty string when no serial numbers are stored.
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.Serial)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(this.SerialNumber))
                {
                    List<string> lsSerialNumber = SerialNumberStringHelper.GetSerialNumbersRange(this.SerialNumber);
                    return string.Join(",", lsSerialNumber);
                }
                return "";

            }
        }

        // Column flag for the serial editor. Immediate post sends edits back at once so the grid
        // can refresh.
        [NonPersistent]
        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.Serial)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [DevExpress.Xpo.DisplayName("Serial No")]
        public string SerialNoCol
        {
            // Reads only SerialNumber, so it shows "Yes" whenever serial numbers exist and blank
            // otherwise.
            get
            {
                if (!string.IsNullOrEmpty(this.SerialNumber))
                    return "Yes";
                else
                    return "";
            }
            set
            {
                SetPropertyValue<string>("SerialNoCol", value);
            }
        }

        #endregion

        #region BatchNumberHelper

        // Disabled until the item uses batch numbers, limited to the choices from
        // StockBatchNumberCriteria, and required on save only while IsBatchNoRequired is true. It
        // is not copied when the line is cloned.
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [NonCloneable]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.Batch)]
        [RuleRequiredField("StockOutDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get
            {
                return fStockBatchNumber;
            }
            set
            {
                SetPropertyValue<StockBatchNumbers>("StockBatchNumber", ref fStockBatchNumber, value);
            }
        }

        // Rebuilt from the session and the current Stock on each read, so the batch choices follow
        // the selected item.
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(this.Session, this.Stock);
            }
        }

        // A transient switch set by outside code; it has no effect until the save-time required
        // rule checks it.
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            get
            {
                return _IsBatchNoRequired;
            }
            set
            {
                _IsBatchNoRequired = value;
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc
        {
            get
            {
                return StockOut;
            }
        }

        #endregion

        #region NegativeStockControlItemHelper
        // Negative-stock and reorder checks receive Qty as entered, in the line's own UOM, with no
        // conversion to base units.
        decimal INegativeStockControlItem.StockOutQty
        {
            get { return Qty; }
        }
        #endregion

        #region StockReorderLevelControlItemHelper

        decimal IStockReorderLevelControlItem.StockOutQty
        {
            get { return Qty; }
        }

        #endregion

        #region SupportZoomInHelper
        // Expects the line to be attached to a StockOut; the zoom-in key is the header's Id as
        // text.
        string ISupportZoomIn.ZoomInObjectKey
        {
            get
            {
                return StockOut.Id.ToString();
            }
        }

        #endregion

        #region StockBalanceByLocationHelper
        Stocks IStockBalanceByLocation.Stock
        {
            get { return this.Stock; }
        }

        // Returns Guid.Empty when the line has no header or the header is not an IDocBase.
        Guid IStockBalanceByLocation.DocumentId
        {
            get
            {
                if (MasterObject is IDocBase)
                {
                    return ((IDocBase)MasterObject).Id;
                }
                return Guid.Empty;
            }
        }

        // Together with the setters below, this lets balance-by-location code fill a line.
        // SetStock(null) runs the Stock setter's reset, which zeroes Qty and clears UOM, so a null
        // stock should not be set after those values.
        void IStockBalanceByLocation.SetMaster(IMasterObject master)
        {
            MasterObject = master;
        }

        void IStockBalanceByLocation.SetLocation(StockLocations location)
        {
            StockLocation = location;
        }

        void IStockBalanceByLocation.SetStock(Stocks stock)
        {
            Stock = stock;
        }

        void IStockBalanceByLocation.SetQuitity(decimal qty)
        {
            Qty = qty;
        }

        void IStockBalanceByLocation.SetUOM(UOMs uom)
        {
            UOM = uom;
        }

        // Same mapping as IMasterDetailObject: a non-StockOuts value clears StockOut.
        protected IMasterObject MasterObject
        {
            get { return StockOut; }
            set { StockOut = value as StockOuts; }
        }

        #endregion

        #region StockBundlingHelper
        // Shown through the green bold class rule rather than as an editable field.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public Nullable<bool> IsBundled
        {
            get { return _IsBundled; }
            set { SetPropertyValue("IsBundled", ref _IsBundled, value); }
        }

        // When true, the class rule locks Stock and UOM on this line.
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool IsSubItem
        {
            get { return _IsSubItem; }
            set { SetPropertyValue("IsSubItem", ref _IsSubItem, value); }
        }

        [Browsable(false)]
        public Guid BundledTransactionId
        {
            get { return _BundledTransactionId; }
            set { SetPropertyValue<Guid>("BundledTransactionId", ref _BundledTransactionId, value); }
        }

        // Collapses null to false, so callers of IStockBundle never see an unset state.
        bool IStockBundle.IsBundled
        {
            get { if (IsBundled == null) return false; else return (bool)IsBundled; }
        }
        #endregion

        #region StockEntriesItemHelper

        Stocks IStockEntriesItem.Stock
        {
            get { return Stock; }
        }

        UOMs IStockEntriesItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }

        // Reads and writes go straight to UnitPrice, so stock-entry pricing code can overwrite the
        // user's price.
        decimal IStockEntriesItem.Price
        {
            get { return UnitPrice; }
            set { UnitPrice = value; }
        }

        IDocBase IStockEntriesItem.Doc
        {
            get { return StockOut; }
        }

        // Tells stock-entry pricing which price rule applies to this line.
        StockEntriesPriceType IStockEntriesItem.PriceType
        {
            get { return StockEntriesPriceType.SOut; }
        }

        #endregion

        #region PackingUOMStockHelper
        // Returns the live count of highest-UOM units when the object is not invalidated, saving
        // or loading and that count differs from the stored field; otherwise it returns the stored
        // field. Example: Qty 30 in a UOM of Rate 1 with a highest Rate of 12 gives 2.
        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {

                    decimal pUOM1 = GetDisplayPacking(1);
                    if (pUOM1 != fPackingUOM1)
                    {
                        return pUOM1;
                    }
                }
                return fPackingUOM1;
            }
            set
            {
                SetPropertyValue<decimal>("PackingUOM1", ref fPackingUOM1, value);
            }
        }

        // Same live-or-stored pattern as PackingUOM1, but for the base units left over. Example:
        // 30 base units with a highest Rate of 12 leave 6.
        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {

                    decimal pUOM2 = GetDisplayPacking(2);
                    if (pUOM2 != fPackingUOM2)
                    {
                        return pUOM2;
                    }
                }
                return fPackingUOM2;
            }
            set
            {
                SetPropertyValue<decimal>("PackingUOM2", ref fPackingUOM2, value);
            }
        }

        // Picks the code of the item's active UOM with the largest Rate, and gives null when the
        // item has none. It follows the same live-or-stored pattern as the packing counts.
        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    string highestUOM = (from u in this.Session.Query<UOMs>()
                                         where u.Stock == this.Stock && u.IsActive
                                         orderby u.Rate descending
                                         select u.UOMCode).FirstOrDefault();
                    if (highestUOM != fHighestPackingUOM)
                    {
                        return highestUOM;
                    }
                }
                return fHighestPackingUOM;
            }
            set
            {
                SetPropertyValue<string>("HighestPackingUOM", ref fHighestPackingUOM, value);
            }
        }

        // Truncates the count to a whole number and appends the highest UOM code, for example "2
        // BOX"; a zero or negative count shows blank.
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.PackingUOM)]
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]
        public string DisplayPackingUOM1
        {
            get
            {
                if (PackingUOM1 > 0)
                {

                    return ((int)PackingUOM1).ToString() + " " + HighestUOM;
                }
                return "";
            }
        }

        // Shows the leftover count in the item's base UOM, for example "6 PCS"; a zero or negative
        // count shows blank.
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.PackingUOM)]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        public string DisplayPackingUOM2
        {
            get
            {
                if (PackingUOM2 > 0)
                {
                    // A line without an item shows no unit after the count.
                    return ((int)PackingUOM2).ToString() + " " + this.Stock?.BaseUOM.UOMCode;
                }
                return "";
            }
        }
        #endregion

        // Splits the line quantity into whole units of the highest-rate active UOM (slot 1) and
        // the base-unit remainder (slot 2). With only one active UOM or none, slot 1 is 0 and slot
        // 2 is Qty unconverted.
        private decimal GetDisplayPacking(int PackingUOMNo)
        {
            decimal qtyToReturn = 0;
            IQueryable<UOMs> uoms = from u in this.Session.Query<UOMs>()
                                    where u.Stock == this.Stock && u.IsActive
                                    select u;
            // Count() and the later ordered FirstOrDefault each send their own query to the
            // session.
            if (uoms.Count() > 1)
            {

                UOMs baseUOM = this.Stock.BaseUOM;
                UOMs greatestUOM = (from u in uoms
                                    orderby u.Rate descending
                                    select u).FirstOrDefault();

                // This needs Stock to be set, and a line without a UOM counts as zero base units.
                // It runs only when the item has more than one active UOM.
                decimal TotalBaseQty = UOM == null ? 0 : Qty * UOM.Rate;
                // The cast truncates toward zero. Example: 7 base units with a greatest Rate of
                // 2.5 gives (int)2.8 = 2.
                int pUOM1 = (int)(TotalBaseQty / greatestUOM.Rate);
                // Continuing the example: 7 - 2 × 2.5 = 2, and any fractional remainder is
                // truncated as well.
                int pUOM2 = (int)(TotalBaseQty - pUOM1 * greatestUOM.Rate);
                if (PackingUOMNo == 1)
                    qtyToReturn = pUOM1;
                else
                    qtyToReturn = pUOM2;

            }
            else
            {
                // In the single-UOM case, the whole Qty is reported as leftover units and slot 1
                // stays 0.
                if (PackingUOMNo == 2)
                    qtyToReturn = Qty;
            }
            return qtyToReturn;
        }

        // Primary key; AfterConstruction gives it its value.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Key(true)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref fId, value);
            }
        }

        // Links the line to its header through the named association, stored in the column
        // StockOutId; every master-facing interface member returns this value.
        [Association("StockOutDetailsReferencesStockOuts"), Persistent("StockOutId")]
        public StockOuts StockOut
        {
            get
            {
                return fStockOut;
            }
            set
            {
                SetPropertyValue<StockOuts>("StockOut", ref fStockOut, value);
            }
        }

        // Position of the line within its document.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int Pos
        {
            get
            {
                return fPos;
            }
            set
            {
                SetPropertyValue<int>("Pos", ref fPos, value);
            }
        }

        // Line numbering text, limited to five characters.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(5)]
        public string Numbering
        {
            get
            {
                return fNumbering;
            }
            set
            {
                SetPropertyValue<string>("Numbering", ref fNumbering, value);
            }
        }

        // Offers only active items whose ItemTypeCode is null or empty. Immediate post lets
        // dependent choice lists such as UOM and batch refresh at once.
        [ImmediatePostData]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '')")]
        [Persistent("StockId")]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get
            {
                return fStock;
            }
            set
            {
                SetPropertyValue<Stocks>("Stock", ref fStock, value);
                // Only user edits reset the line; assignments made while loading or saving keep
                // the stored values, and choosing a non-null item leaves existing fields as they
                // are.
                if (!IsLoading && !IsSaving)
                {
                    // Clears every item-dependent value. Setting Packing and PackingQty to 0 also
                    // passes through OnChanged, so Qty ends at 0 regardless of the order.
                    if (value == null)
                    {
                        this.Description = string.Empty;
                        this.Qty = 0;
                        this.UnitPrice = 0;
                        this.UOM = null;
                        this.PackingUOM = null;
                        this.Packing = 0;
                        this.PackingQty = 0;
                    }
                }
            }
        }

        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue<string>("Description", ref fDescription, value);
            }
        }

        [XafDisplayName("Further Desc")]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("RichTextPopopPropertyEditor")]
        [ExcelTemplateMember]
        public string Note
        {
            get
            {
                return fNote;
            }
            set
            {
                SetPropertyValue<string>("Note", ref fNote, value);
            }
        }

        // Choices are limited to active UOMs of the same item; the UOM is required only when an
        // item is selected, and the field stays disabled until then.
        [Persistent("UOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock)")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            get
            {
                return fUOM;
            }
            set
            {
                SetPropertyValue<UOMs>("UOM", ref fUOM, value);
            }
        }

        // Immediate post makes OnChanged copy the chosen UOM's Rate into PackingQty while the user
        // is still editing.
        [Persistent("PackingUOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("PackingUOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [XafDisplayName("P UOM")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public UOMs PackingUOM
        {
            get
            {
                return fPackingUOM;
            }
            set
            {
                SetPropertyValue<UOMs>("PackingUOM", ref fPackingUOM, value);
            }
        }

        // Number of packs entered; multiplied by PackingQty in OnChanged to give Qty, and stored
        // with eight decimal places.
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingStockPropertyEditor")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public decimal Packing
        {
            get
            {
                return fPacking;
            }
            set
            {
                SetPropertyValue<decimal>("Packing", ref fPacking, value);
            }
        }

        // Base units per pack, filled from PackingUOM.Rate and not editable in the UI.
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingQtyStockPropertyEditor")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [XafDisplayName("PQty")]
        [ModelDefault("AllowEdit", "false")]
        public decimal PackingQty
        {
            get
            {
                return fPackingQty;
            }
            set
            {
                SetPropertyValue<decimal>("PackingQty", ref fPackingQty, value);
            }
        }

        // Builds text like "3 BOX x 12 PCS" from Packing, the PackingUOM code, PackingQty and the
        // base UOM code. The decimal places come from two system settings that default to 0, and
        // the text is blank unless both the item and PackingUOM are set.
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string PackingUOMInfo
        {
            get
            {
                if (this.Stock != null && PackingUOM != null)
                {
                    int decimalPointPacking = SystemData.GetSystemData<int>(this.Session, "PackingDecimalPointInStock", 0);
                    int decimalPointPackingQty = SystemData.GetSystemData<int>(this.Session, "PackingQtyDecimalPointInStock", 0);

                    return Packing.ToString(string.Format("N{0}", decimalPointPacking)) + " " + PackingUOM.UOMCode + " x " + PackingQty.ToString(string.Format("N{0}", decimalPointPackingQty))
                        + " " + this.Stock.BaseUOM.UOMCode;
                }
                return "";
            }
        }

        // Save fails unless Qty is above zero; the field stays disabled until an item is chosen.
        [ImmediatePostData]
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [ExcelTemplateMember]
        [RuleValueComparison(DefaultContexts.Save, ValueComparisonType.GreaterThan, 0, CustomMessageTemplate = "Negative Qty is not allow.")]
        public decimal Qty
        {
            get
            {
                return fQty;
            }
            set
            {
                SetPropertyValue<decimal>("Qty", ref fQty, value);
            }
        }

        // Stored in the column Price; marked as a unit-cost member, which matches the
        // AllowChangeUnitCost lock on the class.
        [Persistent("Price")]
        [Appearance("UnitPrice", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal UnitPrice
        {
            get
            {
                return fPrice;
            }
            set
            {
                SetPropertyValue<decimal>("UnitPrice", ref fPrice, value);
            }
        }

        // Declared as UnitPrice * Qty through CurrencyCalculator and not editable in the UI;
        // nothing in this class assigns it.
        [ModelDefault("AllowEdit", "false")]
        [UnitCostMember]
        [CalculatedValue(typeof(CurrencyCalculator), "UnitPrice * Qty")]
        public decimal Amount
        {
            get
            {
                return fAmount;
            }
            set
            {
                SetPropertyValue<decimal>("Amount", ref fAmount, value);
            }
        }

        // Only active cost centres are offered; the class rule locks this field when the header
        // has a cost centre.
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get
            {
                return fCostCentre;
            }
            set
            {
                SetPropertyValue<CostCentre>("CostCentre", ref fCostCentre, value);
            }
        }

        // Only active projects are offered; a project is compulsory only once an item is selected.
        [Persistent("ProjectId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(Stock)")]
        public BO.Others.Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue<BO.Others.Project>("Project", ref fProject, value);
            }
        }
        // Shown as "Location"; the compulsory-location rule applies only when an item is selected.
        [DevExpress.Xpo.DisplayName("Location")]
        [Persistent("StockLocationId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectDetailLocation(TargetCriteria = "Not IsNull(Stock)")]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue<StockLocations>("StockLocation", ref fStockLocation, value);
            }
        }

        // Hidden and limited to 20 characters.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(20)]
        public string ItemTypeCode
        {
            get
            {
                return fItemTypeCode;
            }
            set
            {
                SetPropertyValue<string>("ItemTypeCode", ref fItemTypeCode, value);
            }
        }

        // Ref1 to Ref5 are hidden free-text references of up to 50 characters each.
        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref1
        {
            get
            {
                return fRef1;
            }
            set
            {
                SetPropertyValue<string>("Ref1", ref fRef1, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref2
        {
            get
            {
                return fRef2;
            }
            set
            {
                SetPropertyValue<string>("Ref2", ref fRef2, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref3
        {
            get
            {
                return fRef3;
            }
            set
            {
                SetPropertyValue<string>("Ref3", ref fRef3, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref4
        {
            get
            {
                return fRef4;
            }
            set
            {
                SetPropertyValue<string>("Ref4", ref fRef4, value);
            }
        }

        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref5
        {
            get
            {
                return fRef5;
            }
            set
            {
                SetPropertyValue<string>("Ref5", ref fRef5, value);
            }
        }
    }
    #endregion
}
