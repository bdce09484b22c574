/*
 * Represents one persisted line of a sales debit note, tied to its parent SalesDN through an XPO
 * association and exposed to stock, tax, project, cost centre, location, serial number and batch
 * logic through many interfaces. Most interface members forward to the parent or to properties
 * inherited from the base class. The GL sales account is chosen when Stock changes and filled
 * again just before saving if it is still empty, and the VAT ATC code follows whichever GL account
 * is set. Loyalty points are derived on read from quantity, stock settings and the customer's
 * point category.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys.Attributes;
using PelriNo.ValidationRules;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.Sales
{
    /// <summary>
    /// Conditional appearance greys out Project, StockLocation and CostCentre whenever the parent
    /// supplies its own value, through the Master* properties below. It locks Stock and DebtorItem
    /// when the parent disallows changes after knock-off, and locks both tax codes on a non-tax
    /// invoice.
    /// </summary>
    [ProcessCurrentObject(true), PelriNo.Sys.Security.SalesPermissions, PelriNo.Sys.Security.ManagerPermissions("Navigate;Read")]    
    [XafDisplayName("Sales Debit Note Details")]
    [Appearance("Disable_Stock_KnockOff", FontColor = "Gray", Enabled = false, Criteria = "SalesDN.AllowChangeDetailItemAfterKnockoff = False", TargetItems = "Stock, DebtorItem")]
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "SalesDN.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [RuleStockHsnRequired(StockHsnTargetModule.SalesModule)]
    public class SalesDNDetails : AccountSalesDetailBaseObject, PelriNo.Sys.Interfaces.IPosition, ITaxableAccountDetailItem, IAccountDetailItem, IStockItemBase, IStockTransactionItem, IDetailBase, IBaseObject, IMultiLocation, IStockSalesItem, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockOut, IDetailLocation, IBatchNoOut, IBatchNo, IMarginScheme, INumbering, ISupportZoomIn, INegativeBatchNoItem, IReason, ISupportScaleBarcode, ISupportGroupFooter, IVatATCAccountDetailItem
    {
        public SalesDNDetails(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        SalesDN fSalesDN;
        // Parent side of the detail collection, stored in the SalesDNId column; SetPropertyValue
        // raises change notification so bound views refresh.
        [Association("SalesDNDetailsReferencesSalesDN")]
        [Persistent("SalesDNId")]
        public SalesDN SalesDN
        {
            get { return fSalesDN; }
            set { SetPropertyValue("SalesDN", ref fSalesDN, value); }
        }

        // Unit price in local currency, derived on read and never stored: with CurrencyRate 4.2
        // and UnitPrice 10 it yields 42. It reads SalesDN without a null check, so the line must
        // already belong to a debit note.
        [NonPersistent, VisibleInListView(false)]
        public decimal LUnitPrice
        {
            get { return SalesDN.CurrencyRate * UnitPrice; }
        }


        // Whether VAT is deferred is decided by the parent document, not per line.
        protected override bool IsDeferredVATTransaction()
        {
            return SalesDN.IsDeferredVAT;
        }

        #region IAccountDetailItem implementation
        IDocBase IAccountDetailItem.Doc
        {
            get { return SalesDN; }
        }

        // The posting account is filled before base saving runs, so anything the base does on save
        // already sees a GL account when one can be derived.
        protected override void OnSaving()
        {
            EnsurePostingAcount();
            base.OnSaving();
        }

        // When Stock changes, the debtor's posting group sales account wins, but only if the stock
        // also has an account preset. Otherwise the preset's sales account is used, and with no
        // preset the account is cleared. When GLAccount changes, its ATC code is copied, or
        // cleared for a null account. Both run before base.OnChanged so base processing sees the
        // derived values.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(Stock))
            {
                if (SalesDN?.Debtor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
                    GLAccount = SalesDN.Debtor.PostingAccountGroup.SalesAccount;
                else if (Stock?.StockAccountPreset != null)
                    GLAccount = Stock.StockAccountPreset.SalesAccount;
                else
                    GLAccount = null;                
            }
            else if (propertyName == nameof(GLAccount))
            {
                ATCCode = GLAccount != null ? GLAccount.ATCCode : null;
            }
            base.OnChanged(propertyName, oldValue, newValue);
        }
        // Same selection as OnChanged, but it acts only when GLAccount is empty. It never
        // overwrites an account the user picked and never clears one.
        internal void EnsurePostingAcount()
        {
            if (GLAccount == null)
            {
                if (SalesDN?.Debtor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
                    GLAccount = SalesDN.Debtor.PostingAccountGroup.SalesAccount;
                else if (Stock?.StockAccountPreset != null)
                    GLAccount = Stock.StockAccountPreset.SalesAccount;
            }
        }
        
        // Maps the generic master to SalesDN; assigning an object of another type sets SalesDN to
        // null because of the as cast.
        protected override IMasterObject MasterObject { get => SalesDN; set => SalesDN = value as SalesDN; }

        // The rule is checked only for a line with stock, a non-zero NetAmount and no GL account.
        // It then passes for subtotal items or when the stock preset has a sales account. The
        // debtor posting group is not consulted here.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(CustomMessageTemplate = "Stock preset account is not defined.", TargetCriteria = "Not IsNull(Stock) And NetAmount != 0 And IsNull(GLAccount)")]
        public bool IsSalesAccountValid
        {
            get
            {
                if (Stock is SubtotalItems)
                    return true;
                else if (Stock != null
                        && Stock.StockAccountPreset != null
                        && Stock.StockAccountPreset.SalesAccount != null)
                    return true;
                else
                    return false;
            }
        }
        #endregion

        #region IStockTransactionItem implementation
        // Every debit note line posts as stock leaving inventory.
        protected override StockPostingType PostingType
        {
            get { return StockPostingType.StockOut; }
        }

        #endregion

        #region IStockSalesItem implementation
        // The IStockSalesItem members let price lookup read this line as a DN-type sale. Debtor is
        // null-safe, but CurrencyRate and IsCancelled read SalesDN directly and need a parent.
        Stocks IStockSalesItem.Stock
        {
            get { return Stock; }
        }

        UOMs IStockSalesItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }

        decimal IStockSalesItem.Price
        {
            get { return UnitPrice; }
            set { UnitPrice = value; }
        }

        Debtors IStockSalesItem.Debtor
        {
            get { return SalesDN == null ? null : SalesDN.Debtor; }
        }

        IDocBase IStockSalesItem.Doc
        {
            get { return SalesDN; }
        }

        decimal IStockSalesItem.CurrencyRate
        {
            get { return SalesDN.CurrencyRate; }
        }


        StockSalesPriceType IStockSalesItem.PriceType
        {
            get { return StockSalesPriceType.DN; }
        }

        bool IStockSalesItem.IsCancelled
        {
            get { return SalesDN.IsCancelled; }
        }
        #endregion

        #region IDetailProject implementation

        // Parent's project, null when there is no parent; the UseMasterProject appearance rule
        // keys on it to lock the line's own Project.
        [NonPersistent, Browsable(false)]
        public Project MasterProject
        {
            get { return SalesDN == null ? null : SalesDN.Project; }
        }

        // Explicit mapping to the inherited Project so interface callers and the UI edit the same
        // value.
        Project IDetailProject.Project
        {
            get
            {
                return Project;
            }
            set
            {
                Project = value;
            }
        }

        IMasterProject IDetailProject.MasterObject
        {
            get { return SalesDN; }
        }
        #endregion

        #region IDetailCostCentre implementation
        // Parent's cost centre; when non-null, the UseMasterCostCentre rule makes the line's
        // CostCentre read-only.
        [NonPersistent, Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return SalesDN == null ? null : SalesDN.CostCentre; }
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
            get { return SalesDN; }
        }
        #endregion

        #region IDetailLocation implementation
        // Parent's stock location; when non-null, the UseMasterLocation rule locks the line's
        // StockLocation.
        [NonPersistent, Browsable(false)]
        public StockLocations MasterLocation
        {
            get { return SalesDN == null ? null : SalesDN.StockLocation; }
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
            get { return SalesDN; }
        }
        #endregion

        #region ISerialNumber/ISerialNumberStockOut implementation
        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase ISerialNumber.Doc
        {
            get { return SalesDN; }
        }

        // Hidden and read-only in views, but kept as an Excel template member so it can be
        // imported or exported.
        StockInOutSerialNoType _StockType;
        [ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false), Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue(nameof(StockType), ref _StockType, value); }
        }

        // Delayed loading keeps this unlimited-length text out of the initial fetch; it is read
        // from the database only when first accessed.
        [VisibleInListView(false), VisibleInDetailView(false), Delayed(true), Size(-1),
            Appearance("SerialNumber", Enabled = false),
            ExcelTemplateMember]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.DevExpress_BAI_WithSerialNumber)]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue(nameof(SerialNumber), value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false), Size(-1),
            Appearance("SerialNumberRef1", Enabled = false)]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.DevExpress_BAI_WithSerialNumber)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false), Size(-1),
            Appearance("SerialNumberRef2", Enabled = false)]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.DevExpress_BAI_WithSerialNumber)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }
        }

        // Built on each read by passing the stored serial numbers through SerialNumberStringHelper
        // and joining the result with commas. It yields an empty string when no serial number is
        // stored.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.DevExpress_BAI_WithSerialNumber)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var rangedSN = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", rangedSN);
                }
                else
                    return "";
            }
        }

        // Display column for the custom serial number editor. The getter returns "Yes" whenever
        // SerialNumber has text and an empty string otherwise, so what it shows depends only on
        // SerialNumber.
        [NonPersistent, ImmediatePostData, EditorAlias("SysaVelSerialNumberEditor")]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.DevExpress_BAI_WithSerialNumber)]
        [DevExpress.Xpo.DisplayName("Serial No")]
        public string SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else
                    return "";
            }
            set { SetPropertyValue(nameof(SerialNoCol), value); }
        }
        #endregion

        #region IBatchNoOut implementation

        // Stored in StockBatchNumberId. It is editable only for stock that uses batch numbers, is
        // not copied when the line is cloned, and is required on save only while IsBatchNoRequired
        // is true.
        BO.BatchNumber.StockBatchNumbers fStockBatchNumber;
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))
            , Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False"), ExcelTemplateMember, ImmediatePostData, NonCloneable]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [PelriNo.Sys.SysaVelModule2Member(PelriNo.Sys.ModuleValue2.BatchNo)]
        [RuleRequiredField("SalesDNDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public BO.BatchNumber.StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set { SetPropertyValue("StockBatchNumber", ref fStockBatchNumber, value); }
        }

        // Lookup filter built from the current session and Stock on each read, so changing Stock
        // changes which batches are offered.
        [Browsable(false)]
        public DevExpress.Data.Filtering.CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
            }
        }

        // Plain in-memory flag set by other code; it is not persisted, so after reload it is false
        // until set again, and the required-batch rule is then skipped.
        [NonPersistent, ImmediatePostData, Browsable(false)]
        public bool IsBatchNoRequired { get => _IsBatchNoRequired; set => _IsBatchNoRequired = value; }
        private bool _IsBatchNoRequired;

        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc
        {
            get { return SalesDN; }
        }
        #endregion

        #region IMarginScheme

        // Editable only when the tax code's class is MarginScheme; it is locked while no tax code
        // is set.
        [Appearance("IsMarginScheme", Enabled = false, Criteria = "TaxCode Is Null Or TaxCode.TaxClass != 'MarginScheme'")]
        [VisibleInListView(false), VisibleInDetailView(false), DevExpress.Xpo.DisplayName("Unit Cost(GST-MS)"), EditorAlias("SysaVelMarginSchemeEditorEditor")]
        public decimal MSUnitCost
        {
            get
            {
                return _MSUnitCost;
            }
            set
            {
                SetPropertyValue(nameof(MSUnitCost), ref _MSUnitCost, value);
            }
        }
        decimal _MSUnitCost;

        [VisibleInListView(false), VisibleInDetailView(false), Browsable(false)]
        public Guid MSReferenceID
        {
            get
            {
                return _MSReferenceID;
            }
            set
            {
                SetPropertyValue(nameof(MSReferenceID), ref _MSReferenceID, value);
            }
        }
        Guid _MSReferenceID;
        #endregion
        
        #region ISupportZoomIn implementation
        // Zooming in opens the parent document, so the key is the parent's Id; a parent is
        // required.
        string ISupportZoomIn.ZoomInObjectKey
        {
            get
            {
                return SalesDN.Id.ToString();
            }
        }
        #endregion

        #region IReason implementation

        [VisibleInListView(false), VisibleInDetailView(false), ExcelTemplateMember]
        public string Reason
        {
            get => GetPropertyValue<string>(nameof(Reason));
            set => SetPropertyValue(nameof(Reason), value);
        }
        #endregion

        // Stored in ATCCodeId and shown only for the PH country setting. OnChanged overwrites it
        // whenever GLAccount changes, so a manual choice lasts only until the account is changed.
        [Persistent("ATCCodeId")]
        [XafDisplayName("VAT ATC")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [Country("PH")]
        [ModelDefault("LookupProperty", "ATCCode")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public ATCCodes ATCCode
        {
            get => GetPropertyValue<ATCCodes>(nameof(ATCCode));
            set => SetPropertyValue(nameof(ATCCode), value);
        }

        #region OldReferece
        // In-memory snapshot of the earlier stock, description and tax code, filled only by
        // ReadOriginalValues and never persisted.
        Stocks _OldStock;
        [Browsable(false), NonPersistent]
        public Stocks OldStock
        {
            get { return _OldStock; }
            set { _OldStock = value; }
        }

        string _OldDescription;
        [Browsable(false), NonPersistent]
        public string OldDescription
        {
            get { return _OldDescription; }
            set { _OldDescription = value; }
        }

        TaxCodes _OldTaxCode;
        [Browsable(false), NonPersistent]
        public TaxCodes OldTaxCode
        {
            get { return _OldTaxCode; }
            set { _OldTaxCode = value; }
        }

        // Copies the current Stock, Description and TaxCode into the Old* fields. Callers must run
        // it before editing for later comparisons to mean anything, and the values are lost when
        // the object is reloaded.
        public void ReadOriginalValues()
        {
            _OldStock = this.Stock;
            _OldDescription = this.Description;
            _OldTaxCode = this.TaxCode;
        }
        #endregion

        #region IPosition implementation
        // Points per block of quantity, after the customer's ratio. It stays zero unless Stock is
        // set, the parent has ComputePoints on, and the customer is ACTIVE with a point category.
        // With PointMgtQty 5, Qty 12, PointMgtPointsPerQty 3 and Ratio 2, floor(12/5)=2>0, so
        // point=3*2=6. With Qty 4 the floor is 0 and point stays 0.
        [NonPersistent, PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.Posistion), ModelDefault("AllowEdit","false")]
        public decimal Point
        {
            get
            {
                decimal point = 0;
                if (Stock != null
                    && SalesDN.ComputePoints)
                {
                    Debtors customer = SalesDN.Debtor;
                    if(customer != null
                        && customer.PointStatus == PointMngtStatus.ACTIVE
                        && customer.PointCategory != null)
                    {
                        if (Stock.PointMgtQty > 0 
                            && Math.Floor(this.Qty / Stock.PointMgtQty) > 0)
                            point = Stock.PointMgtPointsPerQty;

                        point = point * customer.PointCategory.Ratio;
                    }    
                }

                return point;
            }
        }

        // Multiplies Point by the number of whole quantity blocks. Continuing the example, 6 *
        // floor(12/5) = 12. It returns 0 without stock or when PointMgtQty is not positive, which
        // also keeps the division from running with a zero divisor.
        [NonPersistent, PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.Posistion), ModelDefault("AllowEdit", "false")]
        public decimal TotalPoint
        {
            get
            {
                if (Stock != null
                    && Stock.PointMgtQty > 0)
                    return Point * Math.Floor(this.Qty / Stock.PointMgtQty);
                else
                    return 0;                    
            }
        }

        #endregion
    }
}
