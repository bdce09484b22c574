/*
 * Defines one component line of a bundled stock item as an XPO persistent row, linked to its
 * master Stock and pointing at a SubItem with quantity, unit of measure, prices, project and
 * location. The master's StockBundle collection holds the sibling rows, and Pos mirrors each row's
 * place in that collection. OnSaving recomputes Pos and swaps the UOM for the sub item's own unit
 * with the same code. OnDeleting renumbers the remaining siblings. UnitPrice and UnitCost are
 * pass-through views over SalesPrice and PurchasesCost, which are the stored values.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.SecurityService;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using System;
using System.ComponentModel;
using System.Linq;
using PelriNo.Attributes;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{

    [DefaultProperty(nameof(SubItem))]
    [DefaultListViewOptions(true, NewItemRowPosition.None)]
    [SysaVelModule(ModuleValue.BOM), Persistent("StockBundles"), MasterMember(nameof(Stock)), ProcessCurrentObject(false)]
    [ImportCompoundKey("Stock.StockCode,SubItem.StockCode"), ExcelImportCompoundKey("Stock.StockCode=@Stock,SubItem.StockCode=@SubItem")]
    public class StockBundle : XPBaseObject, IPosition, IMasterDetailObject, ISupportZoomInMaster
    {
        /// <summary>
        /// Points zoom at the master Stock, so zooming from this row opens the parent item rather
        /// than the bundle line.
        /// </summary>
        [Browsable(false)]
        public object ZoomInObject { get => Stock;  }

        Guid fId;
        /// <summary>
        /// Key(true) lets XPO generate the Guid for new rows; the column is hidden from both views.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue(nameof(Id), ref fId, value);
            }
        }
        Stocks fStock;
        [
        Association("BundleReferencesStocks"),
        Persistent("StockId"),
        DisplayName("Stock Code"),
        ModelDefault("AllowEdit", "false"),
        DataSourceCriteria("IsNull(IsActive, True) = True"),
        VisibleInListView(false),
        ImmediatePostData,
            ExcelTemplateMember
        ]
        public Stocks Stock
        {
            get { return fStock; }

            set
            {
                // The same-reference check returns before OnChanged, so assigning the current
                // Stock again raises no change notification and does not mark the object modified.
                var oldStock = fStock;
                if (oldStock == value) return;
                fStock = value;
                OnChanged(nameof(Stock), oldStock, value);
            }
        }
        Stocks fSubItem;

        /// <summary>
        /// The lookup is limited to active items with no item type code that are not bundles
        /// themselves; discount items ("D") and bundled items cannot be picked as components.
        /// </summary>
        [
        DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False"),
        LookupEditorMode(LookupEditorMode.AllItems),
        RuleRequiredField(CustomMessageTemplate = "Please select Sub Item"),
        Persistent("SubItemId"),
        ImmediatePostData,
            ExcelTemplateMember
        ]
        public Stocks SubItem
        {
            get { return fSubItem; }

            set
            {
                // Same pattern as Stock: store the field, then raise OnChanged with the old and
                // new values, skipping both when nothing changed.
                var oldSubItem = fSubItem;
                if (oldSubItem == value) return;
                fSubItem = value;
                OnChanged(nameof(SubItem), oldSubItem, value);
            }
        }
        /// <summary>
        /// Holds a 1-based position within the master's StockBundle collection. OnSaving and
        /// OnDeleting assign it, so values set by hand are overwritten.
        /// </summary>
        int fPos;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue(nameof(Pos), ref fPos, value); }
        }
        string fDescription;
        [
         ExcelTemplateMember
        ]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }
        decimal fQty;
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [ExcelTemplateMember]
        public decimal Qty
        {
            get { return fQty; }
            set
            {
                SetPropertyValue(nameof(Qty), ref fQty, value);
            }
        }
        UOMs fUOM;
        /// <summary>
        /// Units are offered from the chosen sub item's own UOMsCollection. A unit is required only
        /// when a sub item is set and that item has an empty item type code.
        /// </summary>
        [Persistent("UOMId")]
        [DataSourceProperty("SubItem.UOMsCollection"), RuleRequiredField(TargetCriteria = "Not IsNull(SubItem) And IsNullOrEmpty(SubItem.ItemTypeCode)")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            get { return fUOM; }

            set
            {
                var oldUnit = fUOM;
                if (oldUnit == value) return;
                fUOM = value;
                OnChanged(nameof(UOM), oldUnit, value);
            }
        }
        [NonPersistent]
        decimal fUnitPrice;
        [EditorAlias("PricePropertyEditor"),]
        [SellingPriceMember]
        [ExcelTemplateMember]
        public decimal UnitPrice
        {
            // The getter returns SalesPrice, so a value written here is also passed on to
            // SalesPrice to be read back through this property.
            get { return fSalesPrice; }
            set
            {
                // The field write records UnitPrice's change, and the SalesPrice assignment that
                // follows supplies the value the getter reads back.
                SetPropertyValue(nameof(UnitPrice), ref fUnitPrice, value);
                SalesPrice = value;
            }
        }
        [NonPersistent]
        decimal fUnitCost;
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal UnitCost
        {
            // The getter returns PurchasesCost, so a value written here is also passed on to
            // PurchasesCost to be read back through this property.
            get { return fPurchasesCost; }
            set
            {
                // Same pairing as UnitPrice: the field write notifies UnitCost, while
                // PurchasesCost carries the value that is read back.
                SetPropertyValue(nameof(UnitCost), ref fUnitCost, value);
                PurchasesCost = value;
            }
        }


        decimal fSalesPrice;
        [EditorAlias("PricePropertyEditor")]
        [SellingPriceMember]
        [ExcelTemplateMember]
        public decimal SalesPrice
        {
            get { return fSalesPrice; }
            set
            {
                SetPropertyValue(nameof(SalesPrice), ref fSalesPrice, value);
            }
        }
        decimal fPurchasesCost;
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal PurchasesCost
        {
            get { return fPurchasesCost; }
            set
            {
                SetPropertyValue(nameof(PurchasesCost), ref fPurchasesCost, value);
            }
        }

        Project fProject;
        [DataSourceCriteria("IsActive = True")]
        [Persistent("ProjectId")]
        [ExcelTemplateMember]
        public Project Project
        {
            get { return fProject; }
            set
            {
                var oldProject = fProject;
                if (oldProject == value) return;
                fProject = value;
                OnChanged(nameof(Project), oldProject, value);
            }
        }

        StockLocations fStockLocation;
        [DisplayName("Location"), Persistent("StockLocationId")]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue(nameof(StockLocation), ref fStockLocation, value);
            }
        }        

        public StockBundle(Session session)
            : base(session)
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place here code that is required for every new object creation within an Application.
            // Place the appropriate code in the loaded event handlers.

        }
        /// <summary>
        /// Binds to XPO's Session.DefaultSession instead of a session supplied by the caller.
        /// </summary>
        public StockBundle() : base(DevExpress.Xpo.Session.DefaultSession)
        {

        }
        public override void AfterConstruction()
        {
            // Place code that is executed each time a new object is created in this constructor.
            // You cannot place such a code in the constructor of a public persistent class.

            base.AfterConstruction();
        }
        protected override void OnSaving()
        {
            // Pos becomes the 1-based index in the master's collection. With three lines where
            // this one sits at index 2, Pos becomes 3.
            if (this.Stock != null && this.Stock.StockBundle.Count > 0) this.Pos = this.Stock.StockBundle.IndexOf(this) + 1;
            // A UOM picked while another sub item was selected can belong to that item's
            // collection. It is replaced here by the current sub item's unit that has the same
            // UOMCode.
            if (this.SubItem != null && this.UOM != null && !this.SubItem.UOMsCollection.Contains(this.UOM))
            {
                string uom = this.UOM.UOMCode;
                // FirstOrDefault yields null when the sub item has no unit with that code, so UOM
                // is cleared in that case.
                this.UOM = this.SubItem.UOMsCollection.Where(o => o.UOMCode == uom).FirstOrDefault();
            }
            base.OnSaving();
        }
        protected override void OnDeleting()
        {
            // Renumbers every sibling except this row from 1 upward. For [A, this, C], A gets Pos
            // 1 and C gets Pos 2, which closes the gap left by the deleted line.
            int i = 1;
            foreach (StockBundle bundle in this.Stock.StockBundle)
            {
                if (bundle != this) bundle.Pos = i++;
            }
            base.OnDeleting();
        }
        /// <summary>
        /// Exposes Stock as the master for the IMasterDetailObject contract. The setter's "as" cast
        /// turns any master that is not a Stocks into null.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject
        {
            get => Stock;
            set => Stock = value as Stocks;
        }
    }


}
