/*
 * Base for stock documents that build one stock item from a bill of materials. It holds the
 * assembled stock, its BOM, unit, quantity, location and project, and derives costs from the BOM's
 * assembly cost plus the detail items that subclasses supply. Picking a stock selects that stock's
 * default BOM. OnChanged then reacts to BOM, Qty and UOM edits by reloading detail lines through
 * LoadBOM, rescaling item quantities and recomputing Cost. Subclasses must provide LoadBOM,
 * GetDetailItems and PostingType. IsTransferring stops BOM reloads and quantity rescaling of the
 * detail lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using System.ComponentModel;
using System.Drawing;
using PelriNo.BO;
using PelriNo.BO.Maint;
using PelriNo.Interfaces;
using DevExpress.XtraEditors;
using PelriNo.ValidationRules;
using PelriNo.Helpers;
using PelriNo.Sys;
using DevExpress.ExpressApp.Utils;
using PelriNo.BO.Inventory;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.BO.BatchNumber;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.Others;
using PelriNo.Sys.Attributes;
using PelriNo.Attributes;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("StockLocation", "Location")]
    [NonPersistent]
    public abstract class BOMDocBase : XPBaseObject, IStockTransactionItem, IMultiLocation, ISupportProject, ISupportAmount, ICancellable, PelriNo.Common.IObjectStatus, PelriNo.Sys.Interfaces.INotifyMessage
    {
        // Fields...
        private decimal _TotalCost;
        /// <summary>
        /// Id is declared Key(true), so XPO generates this Guid for new objects.
        /// </summary>
        private System.Guid fId;
        private Stocks fStock;
        private StockBOM fBOM;
        private UOMs fUOM;
        private string fDescription;
        private decimal fQty;
        private string fReferenceNo;
        private Project fProject;
        private StockLocations fStockLocation;
        private bool fIsCancelled;
        /// <summary>
        /// Assembly cost only: BOM assembly cost × unit rate × quantity. Detail item costs are kept
        /// apart and added in GetTotalCost.
        /// </summary>
        private decimal fCost;

        public BOMDocBase(Session session) : base(session)
        {
        }

        [NonPersistent]
        [Browsable(false)]
        public bool IsNew
        {
            get
            {
                // True until the session has saved this object.
                return Session.IsNewObject(this);
            }
        }

        [Key(true)]
        [VisibleInDetailView(false)]
        public System.Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<System.Guid>(nameof(Id), ref fId, value);
            }
        }

        [Persistent("StockId")]
        [ImmediatePostData]
        [RuleRequiredField("Required_BOMDocBase.Stock", DefaultContexts.Save)]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False")]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get
            {
                return fStock;
            }
            set
            {
                SetPropertyValue<Stocks>(nameof(Stock), ref fStock, value);
                // Side effects run only for edits, not while XPO loads or saves, so restoring
                // stored values does not clear BOM or UOM.
                if (!IsLoading && !IsSaving)
                {
                    // A unit or BOM from the previous stock would not match the new stock, so
                    // they are cleared before the default BOM is looked up.
                    if (UOM != null && UOM.Stock != fStock) UOM = null;
                    // Clearing BOM goes through OnChanged, so LoadBOM(null) runs and Cost drops to
                    // 0 before any default BOM is applied.
                    BOM = null;
                    if (fStock != null)
                    {
                        // Takes the first BOM of this stock flagged IsDefault; if there is none,
                        // BOM stays null and Cost stays 0.
                        var d = Session.Query<StockBOM>().Where(o => o.Stock == Stock && o.IsDefault).FirstOrDefault();
                        if (d != null)
                        {
                            BOM = d;
                            // Same formula as UpdateCost: AssemblyCost 12.345, Rate 2, Qty 3 gives
                            // 74.07, rounded to 2 decimals. It is skipped when no unit is set,
                            // because the UOM of the old stock may just have been cleared.
                            if (UOM != null)
                                Cost = PelriNo.Common.AdjustmentHelper.RoundUp(d.AssemblyCost * UOM.Rate * Qty, 2, MidpointRounding.AwayFromZero);
                        }
                    }

                }
            }
        }

        [Persistent("BOMId")]
        [ImmediatePostData]
        [DataSourceCriteria("Stock = '@This.Stock'")]
        [Appearance("BOMDocBase_BOM", Criteria = "Not HasBOM And IsNull(BOM)", Enabled = false)]
        [ExcelTemplateMember]
        public StockBOM BOM
        {
            get
            {
                return fBOM;
            }
            set
            {
                SetPropertyValue<StockBOM>(nameof(BOM), ref fBOM, value);
            }
        }

        [Persistent("UOMId")]
        [RuleRequiredField("Required_BOMDocBase.UOM", DefaultContexts.Save)]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            get
            {
                return fUOM;
            }
            set
            {
                SetPropertyValue<UOMs>(nameof(UOM), ref fUOM, value);
            }
        }

        [NonPersistent, Browsable(false)]
        public bool HasBOM
        {
            get
            {
                if (Stock != null)
                {
                    // Queried on every read. The BOM Appearance uses it to disable the BOM editor
                    // when the stock has no BOMs and none is chosen.
                    var b = Session.Query<StockBOM>().Where(o => o.Stock == Stock);
                    if (b.Count() > 0) return true;
                }
                return false;
            }
        }

        [ExcelTemplateMember]
        [Size(250)]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue<string>(nameof(Description), ref fDescription, value);
            }
        }

        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(PelriNo.Common.QtyRounding)), ExcelTemplateMember]
        public decimal Qty
        {
            get
            {
                return fQty;
            }
            set
            {
                SetPropertyValue<decimal>(nameof(Qty), ref fQty, value);
            }
        }

        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PelriNo.Common.PriceRounding))]
        public decimal UnitCost
        {
            get
            {
                // Zero quantity yields 0 instead of dividing by zero. Example: TotalCost 100 and
                // Qty 3 give 33.33 after rounding to 2 decimals.
                if (Qty == 0) return 0;
                return PelriNo.Common.AdjustmentHelper.RoundUp(TotalCost / Qty, 2, MidpointRounding.AwayFromZero);
            }
        }

        public string ReferenceNo
        {
            get
            {
                return fReferenceNo;
            }
            set
            {
                SetPropertyValue<string>(nameof(ReferenceNo), ref fReferenceNo, value);
            }
        }

        [Persistent("ProjectId")]
        [ValidationRules.RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        public Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue<Project>(nameof(Project), ref fProject, value);
            }
        }

        [Persistent("StockLocationId")]
        [ExcelTemplateMember]
        [DisplayName("Location")]
        [ValidationRules.RuleCompulsorySelectLocation]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue<StockLocations>(nameof(StockLocation), ref fStockLocation, value);
            }
        }

        [DisplayName("Cancelled")]
        [ExcelTemplateMember]
        public bool IsCancelled
        {
            get
            {
                return fIsCancelled;
            }
            set
            {
                SetPropertyValue<bool>(nameof(IsCancelled), ref fIsCancelled, value);
            }
        }

        public decimal Cost
        {
            get
            {
                return fCost;
            }
            set
            {
                SetPropertyValue<decimal>(nameof(Cost), ref fCost, value);
            }
        }

        public decimal ItemTotalCost
        {
            get
            {
                // Sums the SubTotal of the detail lines the subclass returns; an empty list gives
                // 0.
                return GetDetailItems().Sum(o => o.SubTotal);
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal TotalCost
        {
            get
            {
                // Recomputed on each read except while invalidated, loading or saving, when the
                // stored value is returned. A value set through the setter is therefore replaced
                // on the next normal read.
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsLoading && !IsSaving) _TotalCost = GetTotalCost();
                return _TotalCost;
            }
            set
            {
                SetPropertyValue(nameof(TotalCost), ref _TotalCost, value);
            }
        }

        protected virtual decimal GetTotalCost()
        {
            // Overridable total: detail items 50 plus assembly Cost 20 gives 70.
            return ItemTotalCost + Cost;
        }

        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool IsTransferring { get; set; }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Sets the field directly so the default quantity of 1 fires no OnChanged and does not
            // touch detail lines.
            fQty = 1;
            IsTransferring = false;
        }

        internal void RaiseTotalCostChanged()
        {
            // Lets detail lines signal that their sum has changed so bound views re-read
            // ItemTotalCost.
            RaisePropertyChangedEvent(nameof(ItemTotalCost));
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == nameof(BOM))
                {
                    // While transferring, the detail lines already present are kept instead of
                    // being rebuilt from the BOM. Cost is still recomputed.
                    if (!IsTransferring) LoadBOM(fBOM);
                    UpdateCost();
                    // Announces Cost even when UpdateCost left its value unchanged.
                    RaisePropertyChangedEvent(nameof(Cost));
                }

                if (propertyName == nameof(Qty) || propertyName == nameof(UOM))
                {
                    // Item quantities follow the header quantity and unit unless a transfer is in
                    // progress. Cost always follows.
                    if (!IsTransferring) UpdateItemsDefaultQty();
                    UpdateCost();
                }

                if (propertyName == nameof(Cost))
                {
                    // TotalCost depends on Cost, so views are told to read it again.
                    RaisePropertyChangedEvent(nameof(TotalCost));
                }
            }
        }

        protected virtual void UpdateCost()
        {
            if (BOM != null && UOM != null)
            {
                // Example: AssemblyCost 5, UOM.Rate 12, Qty 2 gives Cost 120.
                Cost = PelriNo.Common.AdjustmentHelper.RoundUp(BOM.AssemblyCost * UOM.Rate * Qty, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                // Without both a BOM and a unit there is no assembly cost.
                Cost = 0;
            }
        }

        protected virtual void UpdateItemsDefaultQty()
        {
            foreach (var i in GetDetailItems())
            {
                // Lines linked to a BOM detail take that detail's unit and scale its quantity.
                // Example: header Rate 12, Qty 2, detail Qty 3 gives 72.
                if (UOM != null && i.DefaultBOMDetail != null)
                {
                    i.UOM = i.DefaultBOMDetail.UOM;
                    i.Qty = UOM.Rate * Qty * i.DefaultBOMDetail.Qty;
                }
                else if (UOM != null)
                {
                    // Lines without a BOM detail scale their own DefaultQty instead. With no
                    // header unit, no line is changed.
                    i.Qty = UOM.Rate * Qty * i.DefaultQty;
                }
            }
        }

        /// <summary>
        /// Rebuilds the detail lines from the given BOM. It receives null when the BOM is cleared.
        /// </summary>
        protected abstract void LoadBOM(StockBOM bom);

        /// <summary>
        /// Source of the detail lines for ItemTotalCost and UpdateItemsDefaultQty.
        /// </summary>
        protected abstract IList<BOMDetailBase> GetDetailItems();

        #region IStockTransactionItem

        Stocks IStockTransactionItem.Stock
        {
            get { return Stock; }
        }

        StockLocations IMultiLocation.StockLocation
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }

        PelriNo.Common.StockPostingType IStockTransactionItem.PostingType
        {
            get { return PostingType; }
        }
        protected abstract PelriNo.Common.StockPostingType PostingType { get; }

        UOMs IStockTransactionItem.UOM
        {
            // Reports no unit while no stock is chosen, even if the field still holds one.
            get { return Stock == null ? null : UOM; }
            set { UOM = value; }
        }

        decimal IStockTransactionItem.UnitPrice
        {
            get { return UnitCost; }
            // Writes are ignored; the unit price always comes from TotalCost divided by Qty.
            set { }
        }

        decimal ISupportAmount.Amount
        {
            // Amount and AmountLocal both report TotalCost, so no currency conversion is applied
            // here.
            get { return TotalCost; }
        }

        decimal ISupportAmount.AmountLocal
        {
            get { return TotalCost; }
        }

        #endregion

        #region IObjectStatus

        public virtual string GetObjectStatus()
        {
            // Cancelled documents show the display text of the Cancelled status; all others show
            // an empty string.
            return IsCancelled ? CaptionHelper.GetDisplayText(PelriNo.Common.ObjectStatus.Cancelled) : string.Empty;
        }

        #endregion

        #region INotifyMessage

        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontStyle = FontStyle.Bold, FontColor = "Red")]
        public string Message { get; set; }

        #endregion
    }
}
