/*
 * Defines the shared base for document lines built from a bill-of-materials line: it holds the
 * item, unit, quantity, location, project and three cost figures, and exposes them through the
 * stock, detail, amount and location interfaces. The copying constructor seeds a line from a
 * StockBOMDetail and keeps that line in DefaultBOMDetail. SubTotal later uses it to scale labour
 * and overhead to the quantity actually entered. Derived classes supply the posting type and the
 * owning document, and both the interface views and the amount come from the same stored fields.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Others;
using PelriNo.Sys.Attributes;
using PelriNo.Attributes;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Not mapped to a table of its own; each concrete subclass must implement PostingType and
    /// DocBase, and those two members tie the line to a document and to a stock posting direction.
    /// </summary>
    [NonPersistent]
    public abstract class BOMDetailBase : XPBaseObject, IStockItemBase, IStockTransactionItem, IDetailBase, IBaseObject, IMultiLocation, ISupportProject, ISupportAmount, IStockDetailWithUOM
    {
        Guid fId;
        string fNumbering;
        Stocks fStock;
        string fDescription;
        UOMs fUOM;
        decimal fQty;
        decimal fDefaultQty;
        decimal fUnitCost;
        decimal fLabourCost;
        decimal fOverheadCost;
        StockLocations fStockLocation;
        Project fProject;

        /// <summary>
        /// Reported to stock processing through the explicit IStockTransactionItem.PostingType
        /// below, so each subclass decides whether its lines post stock in or out.
        /// </summary>
        protected abstract PelriNo.Common.StockPostingType PostingType { get; }
        protected abstract BOMDocBase DocBase { get; set; }

        public BOMDetailBase(Session session)
            : base(session)
        { }

        /// <summary>
        /// Seeds a new line from a BOM template line; bomDtl must not be null, since its members
        /// are read without a check.
        /// </summary>
        public BOMDetailBase(Session session, StockBOMDetail bomDtl, BOMDocBase doc)
            : base(session)
        {
            // The template and the owning document are assigned before any value is copied, so
            // setters running in the steps below already see them.
            DefaultBOMDetail = bomDtl;
            DocBase = doc;

            // Stock, location and description are written straight to their fields, so the Stock
            // setter and its clearing logic do not run for these copied values.
            fStock = bomDtl.Stock;
            fStockLocation = bomDtl.StockLocation;
            fDescription = bomDtl.Description;
            // The BOM quantity is stored twice: Qty can be edited afterwards, while DefaultQty
            // keeps the template figure for reference.
            Qty = bomDtl.Qty;
            DefaultQty = bomDtl.Qty;
            UOM = bomDtl.UOM;
            // A cost is taken from the template only while it is still zero here; a nonzero value
            // already on the object is left as it is.
            if (UnitCost == 0) UnitCost = bomDtl.UnitCost;
            if (LabourCost == 0) LabourCost = bomDtl.LabourCost;
            if (OverheadCost == 0) OverheadCost = bomDtl.OverheadCost;
        }

        #region IStockItemBase Members

        [Key(true)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }
        [VisibleInDetailView(false), VisibleInListView(false), Size(5)]
        public string Numbering
        {
            get { return fNumbering; }
            set { SetPropertyValue("Numbering", ref fNumbering, value); }
        }
        [Persistent("StockId"), ImmediatePostData]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False")]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get { return fStock; }
            set
            {
                SetPropertyValue("Stock", ref fStock, value);
                // The reset below runs only for user or code changes, not while XPO is loading or
                // saving the object.
                if (!IsLoading && !IsSaving)
                {
                    // Removing the item clears every dependent value, DefaultQty included, so no
                    // cost or unit from the old item is left behind.
                    if (value == null)
                    {
                        Description = string.Empty;
                        Qty = decimal.Zero;
                        DefaultQty = decimal.Zero;
                        UnitCost = decimal.Zero;
                        LabourCost = decimal.Zero;
                        OverheadCost = decimal.Zero;
                        UOM = null;
                    }
                }
            }
        }
        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }
        [Persistent("UOMId")]
        [RuleRequiredField("Required_StockAssemblyDetail_UOM", DefaultContexts.Save, TargetCriteria = "Not IsNull(Stock)")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            get { return fUOM; }
            set { SetPropertyValue("UOM", ref fUOM, value); }
        }
        /// <summary>
        /// Not stored, so a line read back from the database has no template unless one is assigned
        /// again, and SubTotal then divides by 1.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public StockBOMDetail DefaultBOMDetail { get; set; }

        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(PelriNo.Common.QtyRounding))]
        [ExcelTemplateMember]
        public decimal Qty
        {
            get { return fQty; }
            set { SetPropertyValue("Qty", ref fQty, value); }
        }
        /// <summary>
        /// Read-only in the UI and stored with 8 decimal places; the copying constructor fills it
        /// from the template quantity.
        /// </summary>
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(PelriNo.Common.QtyRounding))]
        [ExcelTemplateMember]
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false)]
        [DbType("decimal(28,8)")]
        public decimal DefaultQty
        {
            get { return fDefaultQty; }
            set { SetPropertyValue("DefaultQty", ref fDefaultQty, value); }
        }
        [Appearance("UnitCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PelriNo.Common.PriceRounding))]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal UnitCost
        {
            get { return fUnitCost; }
            set { SetPropertyValue("UnitCost", ref fUnitCost, value); }
        }
        [Appearance("LabourCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        public decimal LabourCost
        {
            get { return fLabourCost; }
            set { SetPropertyValue("LabourCost", ref fLabourCost, value); }
        }
        [Appearance("OverheadCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        public decimal OverheadCost
        {
            get { return fOverheadCost; }
            set { SetPropertyValue("OverheadCost", ref fOverheadCost, value); }
        }
        [ModelDefault("AllowEdit", "false")]
        public decimal SubTotal
        {
            get
            {
                // Unit cost is charged per unit, but labour and overhead are charged per template
                // batch and scaled by Qty / template Qty. For example, with template Qty 2, Qty 4,
                // UnitCost 10, LabourCost 6 and OverheadCost 3, the result is 40 + 12 + 6 = 58. A
                // zero template quantity is treated as 1, which avoids dividing by zero.
                var defBOMQty = decimal.One;
                if (DefaultBOMDetail != null)
                    defBOMQty = DefaultBOMDetail.Qty == decimal.Zero ? decimal.One : DefaultBOMDetail.Qty;
                return fUnitCost * Qty
                    + fLabourCost * (Qty / defBOMQty)
                    + fOverheadCost * (Qty / defBOMQty);
            }
        }
        [DevExpress.Xpo.DisplayName("Location"), Persistent("StockLocationId")]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            get { return fStockLocation; }
            set { SetPropertyValue("StockLocation", ref fStockLocation, value); }
        }

        [Persistent("ProjectId"), ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get => fProject;
            set => SetPropertyValue(nameof(Project), ref fProject, value);
        }
        #endregion

        #region Event
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        #endregion

        #region IStockTransactionInterface Members
        Stocks IStockTransactionItem.Stock
        {
            get { return Stock; }
        }
        StockLocations IMultiLocation.StockLocation
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }
        /// <summary>
        /// Delegates to the subclass, so one base class can serve both issuing and receiving
        /// documents.
        /// </summary>
        PelriNo.Common.StockPostingType IStockTransactionItem.PostingType
        {
            get { return PostingType; }
        }
        UOMs IStockTransactionItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }
        /// <summary>
        /// The stock transaction's unit price reads and writes UnitCost directly, so a price set
        /// through the interface changes the line's cost.
        /// </summary>
        decimal IStockTransactionItem.UnitPrice
        {
            get { return UnitCost; }
            set { UnitCost = value; }
        }
        #endregion

        #region IDetailBase Members
        string IDetailBase.Description
        {
            get { return Description; }
        }
        /// <summary>
        /// These lines carry no reference number of their own, so the interface always gets an
        /// empty string.
        /// </summary>
        string IDetailBase.ReferenceNo
        {
            get { return string.Empty; }
        }
        #endregion

        #region ISupportAmount Members
        /// <summary>
        /// Amount and AmountLocal both return SubTotal unchanged, with no currency conversion
        /// between them.
        /// </summary>
        decimal ISupportAmount.Amount
        {
            get { return SubTotal; }
        }
        decimal ISupportAmount.AmountLocal
        {
            get { return SubTotal; }
        }
        #endregion

        decimal GetLastUOMPurchasePrice(UOMs uom)
        {
            decimal result = 0M;
            if (uom != null)
            {

                result = new XPQuery<PelriNo.BO.Stock.StockTransactions>(Session).Where(
                    o => (o.DocType == "PINV" || o.DocType == "CP") && o.Stock == uom.Stock
                    && o.Qty > 0
                 )
                    .OrderByDescending(o => o.TransactionDate)
                    .ThenByDescending(o => o.TransactionTime)
                    .Select(o => o.UOMPrice)
                    .FirstOrDefault();
            }
            return result;
        }
        decimal IStockDetailWithUOM.UnitPrice
        {
            get { return UnitCost; }
        }
    }
}
