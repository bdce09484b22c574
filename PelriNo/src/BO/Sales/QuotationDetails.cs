/*
 * Represents one persisted quotation line, linked to its Quotations master through an XPO
 * association and exposed to stock, tax, project, cost centre and location code through many
 * interfaces. Most interface members forward either to the master quotation or to inherited
 * properties such as Stock, UOM, DebtorItem and UnitPrice. Derived quantities come from Qty,
 * CancelledQty and Transferred. BalanceQty and ExcludeTaxAmount shrink as quantity is cancelled,
 * and OnChanged limits cancellation by what remains untransferred. Appearance rules read
 * Transferred and two permission flags to gray out fields, deleting a line first deletes its
 * SalesTransferLink rows, and loyalty points are computed on each read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Purchase;
using PelriNo.BO.Report;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Enums;
using PelriNo.Helper;
using PelriNo.Interfaces;
using PelriNo.Report;
using PelriNo.Security;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using Convert = System.Convert;



namespace PelriNo.BO.Sales
{
    /// <summary>
    /// Once Transferred is above zero, Stock and DebtorItem are locked. Qty and UOM are locked
    /// unless the system setting allows them, and UnitPrice is locked unless the unit cost
    /// permission allows it. A project, location or cost centre set on the master locks the
    /// matching detail field, and a non-tax quotation locks both tax codes.
    /// </summary>
    [ProcessCurrentObject(true)]
    [SalesPermissionsAttribute]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("Disable_Stock_Transferred", Criteria = "Transferred > 0", TargetItems = "Stock, DebtorItem", Enabled = false, FontColor = "Gray")]
    [Appearance("UseMasterProject", Criteria = "Not IsNull(MasterProject)", TargetItems = "Project", Enabled = false, FontColor = "Gray")]
    [Appearance("UseMasterLocation", Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation", Enabled = false, FontColor = "Gray")]
    [Appearance("QuotationDetails_IsTransfered", Criteria = "Transferred > 0 And AllowModifyTransferQty = false", TargetItems = "Qty,UOM", Enabled = false, FontColor = "Gray")]
    [Appearance("UseMasterCostCentre", Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre", Enabled = false, FontColor = "Gray")]
    [Appearance("Disable_UnitPrice", Criteria = "Transferred > 0 And AllowChangeUnitCost = false", TargetItems = "UnitPrice", Enabled = false, FontColor = "Gray")]
    [Appearance("IsNonTaxInvoice_DisableTax", Criteria = "Quotation.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;", Enabled = false, FontColor = "Gray")]
    [RuleStockHsnRequired(StockHsnTargetModule.SalesModule)]
    [RuleIsTransferred]
    public class QuotationDetails : NonAccountSalesDetailBaseObject, IMarginScheme, ITaxableAccountDetailItem, IAccountDetailItem, PelriNo.Interfaces.ITaxInclusive, PelriNo.Interfaces.IInventoryTransferFrom, IStockTransactionItem, IStockPostingItem, IBaseObject, IStockItemDescription, PelriNo.Sys.Interfaces.IPosition, IReferenceSimple, IMultiLocation, ISupportProject, ISupportCostCentre, ISupportAmount, ISupportNetAmount, ISupportTaxExclusiveAmount, IStockSalesItem, PelriNo.Interfaces.IDetailProject, PelriNo.Interfaces.IDetailCostCentre, PelriNo.Interfaces.INumbering, PelriNo.Interfaces.ISupportZoomIn, PelriNo.Interfaces.IDetailLocation, IStockItemBase, IDetailBase, ISupportCancelledQty, PelriNo.Interfaces.ISupportScaleBarcode, PelriNo.Interfaces.ISupportGroupFooter
    {
        #region Attributes

        // Read from system data on every access, with false passed as the fallback. It only feeds
        // the Qty/UOM appearance rule on transferred lines.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowModifyTransferQty
        {
            get
            {
                return SystemData.GetSystemData<bool>(Session, "AllowModifyQuotationTransferQty", false);
            }
        }

        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            get
            {
                // The object space that owns this line is passed along with typeof(Quotations), so
                // the permission answer depends on the document type rather than on the individual
                // line.
                var os = XPObjectSpace.FindObjectSpaceByObject(this);
                return UnitCostSecurityHelper.CanChangeUnitCost(os, typeof(Quotations));
            }
        }



        IDocBase IAccountDetailItem.Doc
        {
            get { return Quotation; }
        }
        // Owning side of the QuotationDetailsReferencesQuotations association, stored in the
        // QuotationId column. Many members below dereference it without a null check.
        private Quotations fQuotation;
        [Association("QuotationDetailsReferencesQuotations")]
        [Persistent("QuotationId")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public Quotations Quotation
        {
            get
            {
                return fQuotation;
            }
            set
            {
                SetPropertyValue("Quotation", ref fQuotation, value);

            }
        }


        #region LUnitPrice
        // Converts the unit price into local currency using the master's rate. For example, a rate
        // of 4.2 and a UnitPrice of 10 give 42. It throws when Quotation is null.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice
        {
            get { return Quotation.CurrencyRate * UnitPrice; }
        }

        #endregion


        #region Cancalled Qty

        // Excluded from cloning, so a copied line does not carry over cancelled quantity. Changes
        // are validated in OnChanged.
        private decimal fCancelledQty;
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
                SetPropertyValue("CancelledQty", ref fCancelledQty, value);
            }
        }

        #endregion

        #region BalanceQty

        // Clamped at zero. Qty 10 with CancelledQty 3 gives 7, while Qty 5 with CancelledQty 7
        // gives 0 rather than -2.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal BalanceQty
        {
            get
            {
                if ((Qty - CancelledQty) < 0) return 0; else return Qty - CancelledQty;
            }


        }

        #endregion

        #region ExcludeTaxAmount

        // Computed as the remaining quantity times UnitPrice, with no tax or discount applied
        // here. For example, BalanceQty 7 at 2.50 gives 17.50, and any zero balance gives 0.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal ExcludeTaxAmount
        {
            get
            {
                if (BalanceQty > 0) return BalanceQty * UnitPrice; else return 0;
            }
        }

        #endregion

        // Compared against Qty times UOM.Rate in OnChanged, so it is held in the same base units.
        // It is not cloned, and any positive value triggers the locking appearance rules.
        private decimal _Transferred;
        [VisibleInDetailView(false), VisibleInListView(false)]
        [NonCloneable]
        [NonKIVAuditable]
        [EditorAlias("QtyPropertyEditor")]
        public decimal Transferred
        {
            get { return _Transferred; }
            set { SetPropertyValue("Transferred", ref _Transferred, value); }
        }


        // Stored as a fraction between 0 and 1 and shown as a percentage, so 0.25 displays as 25%.
        // It has no explicit backing field and goes through the XPO property value store, and it
        // is read-only in the UI.
        [ModelDefault("DisplayFormat", "p0"), ModelDefault("EditMask", "p0")]
        [ModelDefault("AllowEdit", "false")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Progress %")]
        [NonCloneable]
        [ValueRange(0, 1)]
        [ExcelTemplateMember(NumberFormat = "0%")]
        [SysaVelModule2Member(ModuleValue2.Outright)]
        public decimal ProgressInvoicingRate
        {
            get => GetPropertyValue<decimal>(nameof(ProgressInvoicingRate));

            set => SetPropertyValue(nameof(ProgressInvoicingRate), value);
        }
        #endregion Attributes

        #region Constructors
        public QuotationDetails(Session session)
            : base(session)
        {
        }

        // Adds nothing beyond base initialisation. New lines get their defaults from the base
        // class.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        #endregion Constructors

        #region Implementation of IMasterObject

        // Maps the base class's generic master onto Quotation. Assigning a master that is not a
        // Quotations sets Quotation to null because of the as cast.
        protected override IMasterObject MasterObject
        {
            get { return Quotation; }
            set { this.Quotation = value as Quotations; }
        }

        // Reports no stock posting type to the base class, so quotation lines are not treated as
        // stock movements there.
        protected override StockPostingType PostingType
        {
            get { return StockPostingType.None; }
        }
        #endregion

        #region Service


        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == "CancelledQty")
            {
                // A cancelled quantity is rejected, and the old value restored without raising a
                // new change, when it exceeds the line quantity or exceeds what remains
                // untransferred in base units. Example: Qty 10, UOM.Rate 12, Transferred 60 leaves
                // 120 - 60 = 60 base units, so at most 5 may be cancelled. Without a UOM only the
                // Qty limit applies; a null old value throws here.
                if (CancelledQty > Qty || (UOM != null && CancelledQty * UOM.Rate > Qty * UOM.Rate - Transferred)) this.fCancelledQty = decimal.Parse(oldValue.ToString());
            }
            // The base still receives the original newValue even when the field was restored
            // above. The restore writes the field directly, so no second change notification is
            // raised.
            base.OnChanged(propertyName, oldValue, newValue);
        }


        protected override void OnDeleting()
        {
            // Every SalesTransferLink whose QuotationDetail is this line is deleted in the same
            // session before base deletion runs, so no link is left pointing at a removed line.
            XPCollection<SalesTransferLink> removeLinks = new XPCollection<SalesTransferLink>(Session, new BinaryOperator("QuotationDetail", this));
            Session.Delete(removeLinks);
            base.OnDeleting();
        }

        #endregion



        #region ISupportSourceDetailItem 成員

        // Null-safe, unlike CurrencyRate and IsCancelled below, which throw when the line has no
        // quotation.
        Debtors IStockSalesItem.Debtor
        {
            get { return Quotation == null ? null : Quotation.Debtor; }
        }

        IDocBase IStockSalesItem.Doc
        {
            get { return Quotation; }
        }

        decimal IStockSalesItem.CurrencyRate
        {
            get { return Quotation.CurrencyRate; }
        }

        decimal IStockSalesItem.Price
        {
            get { return UnitPrice; }
            set
            {
                UnitPrice = value;
            }
        }

        // Tags prices passed through this interface as quotation prices.
        StockSalesPriceType IStockSalesItem.PriceType
        {
            get { return StockSalesPriceType.QT; }
        }

        Stocks IStockSalesItem.Stock
        {
            get
            {
                return Stock;
            }
        }

        UOMs IStockSalesItem.UOM
        {
            get
            {
                return UOM;
            }
            set
            {
                UOM = value;
            }
        }

        DebtorItems IStockSalesItem.DebtorItem
        {
            get
            {
                return DebtorItem;
            }
            set
            {
                DebtorItem = value;
            }
        }

        bool IStockSalesItem.IsCancelled
        {
            get
            {
                return Quotation.IsCancelled;
            }
        }

        #endregion

        #region ISupportMasterProject 成員
        // Null when there is no quotation. A non-null value disables the line's own Project
        // through the UseMasterProject appearance rule.
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject
        {
            get { return Quotation == null ? null : Quotation.Project; }
        }

        #endregion

        #region IDetailProject 成員

        IMasterProject IDetailProject.MasterObject
        {
            get { return Quotation; }
        }

        Project IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }

        #endregion

        #region IDetailCostCentre 成員
        // Same pattern as MasterProject, driving the UseMasterCostCentre rule.
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return Quotation == null ? null : Quotation.CostCentre; }
        }

        CostCentre IDetailCostCentre.CostCentre
        {
            get
            {
                return CostCentre;
            }
            set
            {
                CostCentre = value;
            }
        }

        IMasterCostCentre IDetailCostCentre.MasterObject
        {
            get
            {
                return Quotation;
            }
        }

        #endregion

        #region IDetailLocation 成員
        // Same pattern, driving the UseMasterLocation rule that disables StockLocation.
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation
        {
            get { return Quotation == null ? null : Quotation.StockLocation; }
        }

        StockLocations IDetailLocation.Location
        {
            get
            {
                return StockLocation;
            }
            set
            {
                StockLocation = value;
            }
        }

        IMasterLocation IDetailLocation.MasterObject
        {
            get { return Quotation; }
        }

        #endregion

        #region MS

        // Hidden from every view and set only through code.
        private Guid _MSReferenceID;
        [VisibleInListView(false), VisibleInDetailView(false), Browsable(false)]
        public Guid MSReferenceID
        {
            get { return _MSReferenceID; }
            set { SetPropertyValue(nameof(MSReferenceID), ref _MSReferenceID, value); }
        }


        // Editable only when TaxCode's TaxClass is 'MarginScheme'; it is disabled when TaxCode is
        // null or has any other class.
        private decimal _MSUnitCost;
        [VisibleInListView(false), VisibleInDetailView(false), Appearance("IsMarginScheme", Enabled = false, Criteria = "TaxCode Is Null Or TaxCode.TaxClass != 'MarginScheme'")]
        [DevExpress.Xpo.DisplayName("Unit Cost(GST-MS)")]
        [EditorAlias("SysaVelMarginSchemeEditorEditor")]
        public decimal MSUnitCost
        {
            get { return _MSUnitCost; }
            set { SetPropertyValue(nameof(MSUnitCost), ref _MSUnitCost, value); }
        }
        #endregion
        #region Implementation of ISupportZoomIn
        string ISupportZoomIn.ZoomInObjectKey
        {
            get
            {
                // The zoom key is the master quotation's Id, so zooming in targets the document
                // rather than the line. It throws when Quotation is null.
                return Quotation.Id.ToString();
            }
        }

        #endregion

        #region Implementation of IInventoryTransferFrom

        StockBatchNumbers IInventoryTransferFrom.StockBatchNumber
        {
            // Quotation lines supply no batch number to inventory transfers.
            get { return null; }
        }

        [NonPersistent, SysaVelModule1Member(ModuleValue.PointMgt), ModelDefault("AllowEdit", "false")]
        public decimal Point
        {
            get
            {
                // Points per full block of PointMgtQty units, scaled by the debtor's category
                // ratio. For example, PointMgtQty 3, PointMgtPointsPerQty 5, Qty 7 and Ratio 2
                // give floor(7/3) = 2 blocks, which is greater than 0, so the result is 5 × 2 =
                // 10. With Qty 2 there is no full block and the result is 0. It requires
                // ComputePoints on the quotation and an ACTIVE debtor with a point category.
                decimal result = 0;
                if (Stock != null && Quotation.ComputePoints)
                {
                    var d = Quotation.Debtor;
                    if (d?.PointStatus == PointMngtStatus.ACTIVE && d.PointCategory != null)
                    {
                        if (Stock.PointMgtQty > 0 && Math.Floor(Qty / Stock.PointMgtQty) > 0)
                            result = Stock.PointMgtPointsPerQty;
                        result *= d.PointCategory.Ratio;
                    }
                }
                return result;
            }
        }

        [NonPersistent, SysaVelModule1Member(ModuleValue.PointMgt), ModelDefault("AllowEdit", "false")]
        public decimal TotalPoint
        {
            get
            {
                // Multiplies Point by the number of full blocks. Continuing the example, 10 ×
                // floor(7/3) = 20. A missing stock or a non-positive PointMgtQty gives 0, which
                // also avoids dividing by zero.
                if (Stock != null && Stock.PointMgtQty > 0)
                    return Point * Math.Floor(Qty / Stock.PointMgtQty);
                return 0;
            }
        }
        #endregion
    }
}
