/*
 * Holds one persisted line of a sales credit note, linked to its owning SalesCN header through an
 * association, and books its stock as incoming. The line's GL account is chosen from the header
 * debtor's posting account group or the stock's account preset. This happens again on every Stock
 * change, and once more just before saving if the account is still empty. Many members read header
 * values (currency rate, project, cost centre, location, deferred VAT, points settings) straight
 * from SalesCN. Most of them assume the line is already attached to a header. It also carries
 * serial numbers, batch number, margin-scheme cost and loyalty point calculations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using Xpand.Persistent.Base.General.Model.Attributes;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;
namespace PelriNo.BO.Sales
{
    /// <summary>
    /// The Appearance rules grey out and lock the line's Project, StockLocation and CostCentre
    /// whenever the header supplies one. They also lock the tax codes when the credit note is
    /// flagged as a non-tax invoice.
    /// </summary>
    [XafDisplayName("Sales Credit Note Details")]
    [Attributes.ProcessCurrentObject(true)]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "SalesCN.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [RuleStockHsnRequired(StockHsnTargetModule.SalesModule)]
    public class SalesCNDetails : AccountSalesDetailBaseObject, IPosition, ITaxableAccountDetailItem, IStockSalesItem, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockIn, INumbering, ISupportZoomIn, IDetailLocation, IMarginScheme, IBatchNoIn, IBatchNo, IReason, ISupportScaleBarcode, ISupportGroupFooter
    {
        public SalesCNDetails(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Each Stock change re-picks GLAccount and overwrites any earlier choice. The debtor
        /// group's sales return account wins, but only when the stock also has an account preset.
        /// With a preset but no debtor group, the preset's account is used. With no preset, the
        /// account is cleared, even if the debtor has a group.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            
            if (propertyName == nameof(Stock))
            {
                if (SalesCN?.Debtor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
                    GLAccount = SalesCN.Debtor.PostingAccountGroup.SalesReturnAccount;
                else if (Stock?.StockAccountPreset != null)
                    GLAccount = Stock.StockAccountPreset.SalesReturnAccount;
                else
                    GLAccount = null;
            }
            // Runs after the GL account assignment, so the base handling of the Stock change sees
            // the new account.
            base.OnChanged(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Uses the same selection order as OnChanged, but only fills an empty GLAccount and never
        /// clears one. If the stock has no account preset, the account stays null and the
        /// validation rule on IsSalesReturnAccountValid applies.
        /// </summary>
        internal void SetDefaultPostingAcount()
        {
            if (GLAccount == null)
            {
                if (SalesCN?.Debtor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
                    GLAccount = SalesCN.Debtor.PostingAccountGroup.SalesReturnAccount;
                else if (Stock?.StockAccountPreset != null)
                    GLAccount = Stock.StockAccountPreset.SalesReturnAccount;
            }
        }

        protected override void OnSaving()
        {
            // Called before the base save so the stored row carries the defaulted account.
            SetDefaultPostingAcount();
            base.OnSaving();
        }

        /// <summary>
        /// The owning credit note header; the association keeps the header's detail collection in
        /// step with this reference.
        /// </summary>
        private SalesCN fSalesCN;
        [Association("SalesCNDetailsReferencesSalesCN")]
        [Persistent("SalesCNId")]
        public SalesCN SalesCN
        {
            get { return fSalesCN; }
            set
            {
                SetPropertyValue(nameof(SalesCN), ref fSalesCN, value);
            }
        }
        /// <summary>
        /// Unit price in local currency: header rate times UnitPrice, e.g. rate 3.5 and price 10
        /// gives 35. It reads SalesCN without a null check, so it is only usable once the line is
        /// attached.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice
        {
            get { return SalesCN.CurrencyRate * UnitPrice; }
        }

        IDocBase IAccountDetailItem.Doc
        {
            get { return SalesCN; }
        }

        /// <summary>
        /// Lets base-class logic reach the header. Assigning any object that is not a SalesCN sets
        /// the header to null through the as cast.
        /// </summary>
        protected override IMasterObject MasterObject
        {
            get
            {
                return SalesCN;
            }
            set
            {
                SalesCN = value as SalesCN;
            }
        }

        /// <summary>
        /// The rule fires only for lines with a stock, a non-zero net amount and no GL account.
        /// Such a line passes if the stock is a subtotal item or its preset defines a sales return
        /// account; otherwise saving is blocked with the preset message.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "Stock preset account is not defined.", TargetCriteria = "Not IsNull(Stock) And NetAmount != 0 And IsNull(GLAccount)")]
        public bool IsSalesReturnAccountValid
        {
            get
            {
                if (Stock is SubtotalItems)
                    return true;
                else if (Stock != null && Stock.StockAccountPreset != null && Stock.StockAccountPreset.SalesReturnAccount != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Credit note lines move quantity into stock rather than out of it.
        /// </summary>
        protected override StockPostingType PostingType
        {
            get
            {
                return StockPostingType.StockIn;
            }
        }

        Stocks IStockSalesItem.Stock
        {
            get { return Stock; }
        }

        UOMs IStockSalesItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }

        /// <summary>
        /// Shared pricing code that works through IStockSalesItem writes its result straight into
        /// the line's UnitPrice.
        /// </summary>
        decimal IStockSalesItem.Price
        {
            get { return UnitPrice; }
            set { UnitPrice = value; }
        }

        /// <summary>
        /// Null-safe, unlike CurrencyRate and IsCancelled below, which dereference SalesCN
        /// directly.
        /// </summary>
        Debtors IStockSalesItem.Debtor
        {
            get { return SalesCN == null ? null : SalesCN.Debtor; }
        }

        IDocBase IStockSalesItem.Doc
        {
            get { return SalesCN; }
        }

        decimal IStockSalesItem.CurrencyRate
        {
            get { return SalesCN.CurrencyRate; }
        }

        /// <summary>
        /// Tells shared pricing logic that this item belongs to a credit note, so credit-note
        /// pricing rules apply.
        /// </summary>
        StockSalesPriceType IStockSalesItem.PriceType
        {
            get { return StockSalesPriceType.CN; }
        }
             
        DebtorItems IStockSalesItem.DebtorItem
        {
            get { return DebtorItem; }
            set { DebtorItem = value; }
        }

        bool IStockSalesItem.IsCancelled
        {
            get { return SalesCN.IsCancelled; }
        }

        /// <summary>
        /// The header's project; when it is non-null, the UseMasterProject appearance rule disables
        /// the line's own Project.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public Project MasterProject
        {
            get { return SalesCN == null ? null : SalesCN.Project; }
        }

        Project IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }

        IMasterProject IDetailProject.MasterObject
        {
            get { return SalesCN; }
        }

        /// <summary>
        /// The header's cost centre; when it is non-null, the line's CostCentre is disabled.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public CostCentre MasterCostCentre
        {
            get { return SalesCN == null ? null : SalesCN.CostCentre; }
        }

        CostCentre IDetailCostCentre.CostCentre
        {
            get { return CostCentre; }
            set { CostCentre = value; }
        }

        IMasterCostCentre IDetailCostCentre.MasterObject
        {
            get { return SalesCN; }
        }

        /// <summary>
        /// The header's stock location; when it is non-null, the line's StockLocation is disabled.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public StockLocations MasterLocation
        {
            get { return SalesCN == null ? null : SalesCN.StockLocation; }
        }

        StockLocations IDetailLocation.Location
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }

        IMasterLocation IDetailLocation.MasterObject
        {
            get { return SalesCN; }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase ISerialNumber.Doc
        {
            get { return SalesCN; }
        }

        /// <summary>
        /// Stored serial-number direction for the line, hidden and read-only in views.
        /// </summary>
        private StockInOutSerialNoType _StockType;
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        [ExcelTemplateMember]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set
            {
                SetPropertyValue(nameof(StockType), ref _StockType, value);
            }
        }

        /// <summary>
        /// Delayed loading fetches this unbounded text only when first read, keeping ordinary line
        /// loads light.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Delayed(true), Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNumber)]
        [Size(-1)]
        [ExcelTemplateMember]
        public String SerialNumber
        {
            get { return GetDelayedPropertyValue<String>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue<String>(nameof(SerialNumber), value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNumber)]
        [Size(-1)]
        public String SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<String>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue<String>(nameof(SerialNumberRef1), value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNumber)]
        [Size(-1)]
        public String SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<String>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue<String>(nameof(SerialNumberRef2), value); }
        }


        /// <summary>
        /// Expands the stored SerialNumber text through SerialNumberStringHelper into individual
        /// numbers joined by commas, and returns an empty string when none are stored.
        /// </summary>
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.SerialNumber)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    List<string> sn=  SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", sn);
                }
                return "";
            }
        }

        /// <summary>
        /// The getter derives its text only from SerialNumber: "Yes" if any are stored, otherwise
        /// empty. The value passed to the setter is never what is displayed; setting it goes
        /// through SetPropertyValue and raises the change for the serial number editor.
        /// </summary>
        [NonPersistent,ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.SerialNumber)]
        [DisplayName("Serial No")]
        [EditorAlias("SysaVelSerialNumberEditor")]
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
                SetPropertyValue(nameof(SerialNoCol),value);
            }
        }

        /// <summary>
        /// The zoom key is the header's Id, so zooming in from a line opens its credit note.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey
        {
            get { return SalesCN.Id.ToString(); }
        }

        /// <summary>
        /// Margin-scheme unit cost, editable only when the line's tax code has the MarginScheme tax
        /// class.
        /// </summary>
        private decimal _MSUnitCost;
        [DisplayName("Unit Cost(GST-MS)")]
        [EditorAlias("SysaVelMarginSchemeEditorEditor")]
        [Appearance("IsMarginScheme", Enabled = false, Criteria = "TaxCode Is Null Or TaxCode.TaxClass != 'MarginScheme'")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal MSUnitCost
        {
            get { return _MSUnitCost; }
            set
            {
                SetPropertyValue(nameof(MSUnitCost), ref _MSUnitCost, value);
            }
        }

        /// <summary>
        /// Hidden margin-scheme reference; Guid.Empty when it has not been assigned.
        /// </summary>
        private Guid _MSReferenceID;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Browsable(false)]
        public Guid MSReferenceID
        {
            get { return _MSReferenceID; }
            set
            {
                SetPropertyValue(nameof(MSReferenceID), ref _MSReferenceID, value);
            }
        }

        /// <summary>
        /// Lookup choices are limited by StockBatchNumberCriteria. The field is disabled without a
        /// stock or when the stock does not use batch numbers, and it is required on save only
        /// while IsBatchNoRequired is true. NonCloneable keeps a copied line from taking the same
        /// batch.
        /// </summary>
        private StockBatchNumbers fStockBatchNumber;
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Persistent("StockBatchNumberId")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [NonCloneable]
        [DisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.BatchNo)]
        [RuleRequiredField("SalesCNDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set
            {
                SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value);
            }
        }

        /// <summary>
        /// Recomputed on each read from the current Stock, so the batch list follows stock changes.
        /// </summary>
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get { return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock); }
        }

        /// <summary>
        /// Not persisted, so it starts false each time the object is loaded. The required-field
        /// rule on StockBatchNumber only applies after this is set true during the object's
        /// lifetime.
        /// </summary>
        private bool _IsBatchNoRequired;
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase IBatchNo.Doc
        {
            get { return SalesCN; }
        }

        /// <summary>
        /// Up to 50 characters. The setter assigns the field directly rather than through
        /// SetPropertyValue, so no property change notification is raised.
        /// </summary>
        private string _matchedSalesInvoice;
        [Size(50)]
        [Persistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string MatchedSalesInvoice
        {
            get
            {
                return _matchedSalesInvoice;
            }
            set
            {
                _matchedSalesInvoice = value;
            }
        }

        /// <summary>
        /// The value is rounded through PriceRounding, and the field stays disabled until a stock
        /// is chosen.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [ExcelTemplateMember]
        [Appearance("UnitCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [ImmediatePostData]
        public decimal UnitCost
        {
            get => GetPropertyValue<decimal>();
            set
            {
                SetPropertyValue(nameof(UnitCost), value);
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        public string Reason
        {
            get => GetPropertyValue<string>();
            set => SetPropertyValue(nameof(Reason), value);
        }

        /// <summary>
        /// Deferred VAT is decided by the header, not per line.
        /// </summary>
        protected override bool IsDeferredVATTransaction()
        {
            return SalesCN.IsDeferredVAT;
        }

        /// <summary>
        /// Point rate for the line. It applies only when the header computes points, a stock is
        /// set, and the debtor is ACTIVE with a point category. E.g. PointMgtQty 5 and Qty 12 give
        /// Floor 2 &gt; 0, so the rate is PointMgtPointsPerQty, say 10, times a category ratio of
        /// 1.5, giving 15. Qty 4 gives Floor 0, so the result is 0.
        /// </summary>
        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.QPoint)]
        public decimal Point
        {
            get
            {
                decimal point = 0;
                if (Stock != null && SalesCN.ComputePoints)
                {
                    Debtors customer = SalesCN.Debtor;
                    if (customer != null && customer.PointStatus == PointMngtStatus.ACTIVE && customer.PointCategory != null)
                    {
                        if (Stock.PointMgtQty > 0 && Math.Floor(Qty / Stock.PointMgtQty) > 0)
                            point = Stock.PointMgtPointsPerQty;

                        // The multiplication runs even when the quantity test failed, but 0 times
                        // the ratio stays 0.
                        point *= customer.PointCategory.Ratio;
                    }
                }
                return point;
            }
        }

        /// <summary>
        /// Total points are the rate times whole multiples of PointMgtQty. With the example above,
        /// 15 × Floor(12 / 5) = 30, and the leftover 2 units earn nothing. Without a stock, or with
        /// a non-positive PointMgtQty, the total is 0, which also avoids dividing by zero.
        /// </summary>
        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.QPoint)]
        public decimal TotalPoint
        {
            get
            {
                if (Stock != null && Stock.PointMgtQty > 0)
                    return Point * Math.Floor(Qty / Stock.PointMgtQty);
                else
                    return 0;
            }
        }

        /// <summary>
        /// Stored in a date-only column, so any time of day is not kept in the database.
        /// </summary>
        private DateTime? fStockAgingDate;
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [SysaVelModule3Member(ModuleValue3.Extra)]
        [DbType("date")]
        public DateTime? StockAgingDate
        {
            get
            {
                return fStockAgingDate;
            }
            set
            {
                SetPropertyValue(nameof(StockAgingDate), ref fStockAgingDate, value);
            }
        }
    }
}
