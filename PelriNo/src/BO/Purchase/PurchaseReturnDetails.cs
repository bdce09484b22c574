/*
 * Represents one line of a purchase return as a persistent XPO object owned by a PurchaseReturns
 * header, and exposes that line to stock, project, cost-centre, location, serial-number and
 * batch-number logic through explicit interface members. Most of those members just read or write
 * the line's own fields or hand back the header as the document. When the Stock changes, and again
 * just before saving, the line picks its GL account from the creditor's posting account group or
 * from the stock's account preset. Project, cost centre, location, currency rate and deferred VAT
 * come from the header, so a line is expected to be attached to its header before those are used.
 */
namespace PelriNo.BO.Purchase
{
    using System;
    using DevExpress.Xpo;
    using PelriNo.BO.AP;
    using PelriNo.Common;
    using PelriNo.BO.Others;
    using PelriNo.BO.Stock;
    using PelriNo.Interfaces;
    using PelriNo.BO.Inventory;
    using PelriNo.Sys.Security;
    using DevExpress.Persistent.Base;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using PelriNo.Sys.Helpers;
    using PelriNo.Attributes;
    using DevExpress.Persistent.Validation;
    using PelriNo.ValidationRules;
    using DevExpress.Data.Filtering;
    using PelriNo.BO.BatchNumber;
    using PelriNo.Helpers;
    using System.Drawing;
    using System.Linq;
    using BrowsableAttribute = System.ComponentModel.BrowsableAttribute;

    /// <summary>
    /// The appearance rules grey out and lock the line's Project, StockLocation and CostCentre
    /// whenever the header supplies one, and lock both tax codes when the header is a non-tax
    /// invoice. Users therefore cannot override a value set at header level.
    /// </summary>
    [ProcessCurrentObject(true)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [RuleGLAccountRequired]
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "PurchaseReturn.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [RuleStockHsnRequired(StockHsnTargetModule.PurchasesModule)]
    public class PurchaseReturnDetails : AccountPurchaseDetailBaseObject, ITaxableAccountDetailItem, IStockPurchaseItem, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockOut, INumbering, ISupportZoomIn, IDetailLocation, IBatchNoOut, IBatchNo, IReason, ISupportGroupFooter
    {
        public PurchaseReturnDetails(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Backing field for the header link, stored in the PurchaseReturnId column; setting it
        /// through SetPropertyValue lets XPO keep the association in step and raise OnChanged.
        /// </summary>
        private PurchaseReturns fPurchaseReturn;
        [Association("PurchaseReturnDetailsReferencesPurchaseReturns")]
        [Persistent("PurchaseReturnId")]
        public PurchaseReturns PurchaseReturn
        {
            get
            {
                return fPurchaseReturn;
            }
            set
            {
                SetPropertyValue("PurchaseReturn", ref fPurchaseReturn, value);
            }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        public decimal LUnitPrice
        {
            get
            {
                // Converts the document-currency unit price to local currency by multiplying it by
                // the header's rate, e.g. rate 4.2 × UnitPrice 10 = 42. The header must be set
                // before this is read.
                return PurchaseReturn.CurrencyRate * UnitPrice;
            }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // On every Stock change the account is recomputed. The creditor group's account wins
            // only if the new stock also has a preset, so a stock without a preset clears
            // GLAccount even when the creditor has a group. Choosing no stock clears it as well.
            if (propertyName == nameof(Stock))
            {
                if (PurchaseReturn?.Creditor?.PostingAccountGroup is not null && Stock?.StockAccountPreset is not null)
                    GLAccount = PurchaseReturn.Creditor.PostingAccountGroup.PurchaseReturnAccount;
                else if (Stock?.StockAccountPreset is not null)
                    GLAccount = Stock.StockAccountPreset.PurchaseReturnAccount;
                else
                    GLAccount = null;
            }
        }

        protected override void OnSaving()
        {
            // Runs before base.OnSaving so the account is already filled when the base save logic
            // sees the line.
            EnsurePostingAccount();

            base.OnSaving();
        }

        /// <summary>
        /// Fills GLAccount only when it is empty, so an account chosen by hand survives saving. The
        /// precedence is the same as in OnChanged, but nothing is cleared when neither source is
        /// available; GLAccount then stays null.
        /// </summary>
        internal void EnsurePostingAccount()
        {
            if (GLAccount is null)
            {
                if (PurchaseReturn?.Creditor?.PostingAccountGroup is not null && Stock?.StockAccountPreset is not null)
                    GLAccount = PurchaseReturn.Creditor.PostingAccountGroup.PurchaseReturnAccount;

                else if (Stock?.StockAccountPreset is not null)
                    GLAccount = Stock.StockAccountPreset.PurchaseReturnAccount;
            }
        }

        IDocBase IAccountDetailItem.Doc
        {
            get
            {
                return PurchaseReturn;
            }
        }

        /// <summary>
        /// The setter uses 'as', so assigning any master object that is not a PurchaseReturns sets
        /// the header to null.
        /// </summary>
        protected override IMasterObject MasterObject
        {
            get => PurchaseReturn;
            set => PurchaseReturn = value as PurchaseReturns;
        }

        /// <summary>
        /// The rule is checked only when a stock is set, NetAmount is non-zero and GLAccount is
        /// still empty, and it fails when this property is false. Subtotal lines always pass.
        /// Otherwise the line passes only if the stock's preset defines a purchase return account,
        /// even when the creditor group could supply one.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetCriteria = "Not IsNull(Stock) And NetAmount != 0 And IsNull(GLAccount)", CustomMessageTemplate ="Stock preset account is not defined.")]
        public bool IsPurchaseReturnAccountValid
        {
            get
            {
                if (Stock is SubtotalItems)
                    return true;
                else if (Stock != null && Stock.StockAccountPreset != null && Stock.StockAccountPreset.PurchaseReturnAccount != null)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Returned goods leave the stock, so the line always posts as stock-out.
        /// </summary>
        protected override StockPostingType PostingType
        {
            get
            {
                return StockPostingType.StockOut;
            }
        }

        Stocks IStockPurchaseItem.Stock
        {
            get { return Stock; }
        }

        UOMs IStockPurchaseItem.UOM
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

        decimal IStockPurchaseItem.Price
        {
            get
            {
                return UnitPrice;
            }

            set
            {
                UnitPrice = value;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the line has no header yet.
        /// </summary>
        Creditors IStockPurchaseItem.Creditor
        {
            get
            {
                return PurchaseReturn == null ? null : PurchaseReturn.Creditor;
            }
        }

        IDocBase IStockPurchaseItem.Doc
        {
            get
            {
                return PurchaseReturn;
            }
        }

        /// <summary>
        /// Stock purchase logic always receives the fixed CCN price type for these lines.
        /// </summary>
        StockPurchasePriceType IStockPurchaseItem.PriceType
        {
            get
            {
                return StockPurchasePriceType.CCN;
            }
        }

        CreditorItems IStockPurchaseItem.CreditorItem
        {
            get
            {
                return CreditorItem;
            }
            set
            {
                CreditorItem = value;
            }
        }

        /// <summary>
        /// Null without a header. A non-null value triggers the UseMasterProject appearance rule
        /// that locks Project.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject
        {
            get { return PurchaseReturn == null ? null : PurchaseReturn.Project; }
        }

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
            get { return PurchaseReturn; }
        }

        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return (PurchaseReturn == null) ? null : PurchaseReturn.CostCentre; }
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
            get { return PurchaseReturn; }
        }

        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation
        {
            get { return (PurchaseReturn == null) ? null : PurchaseReturn.StockLocation; }
        }

        /// <summary>
        /// Stored through XPO's own value storage without a field, hidden in both views but offered
        /// to Excel templates.
        /// </summary>
        [VisibleInListView(false),VisibleInDetailView(false)]
        [ExcelTemplateMember()]
        public string Reason
        {
            get => GetPropertyValue<string>(nameof(Reason));
            set => SetPropertyValue(nameof(Reason), value);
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
            get { return PurchaseReturn; }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase ISerialNumber.Doc
        {
            get { return PurchaseReturn; }
        }

        /// <summary>
        /// Hidden and locked by appearance, so it is only set by code.
        /// </summary>
        private StockInOutSerialNoType _StockType;
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        [ExcelTemplateMember()]
        public StockInOutSerialNoType StockType
        {
            get
            {
                return _StockType;
            }
            set
            {
                SetPropertyValue(nameof(StockType), ref _StockType, value);
            }
        }

        /// <summary>
        /// Delayed loading with unlimited size keeps long serial lists out of the row fetch until
        /// SerialNumber is first read.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumber", Enabled = false)]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNumber)]
        [Delayed(true), Size(-1)]
        [ExcelTemplateMember()]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue(nameof(SerialNumber), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNumber)]
        [Size(-1)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNumber)]
        [Size(-1)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }
        }

        [NonPersistent]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNumber)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                // With serial numbers present, the helper expands them and the result is joined
                // with commas; with a null or empty SerialNumber an empty string is returned.
                if (!String.IsNullOrEmpty(SerialNumber))
                {
                    var snList = Helpers.SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return String.Join(",", snList);
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// The grid column shows "Yes" whenever SerialNumber is non-empty and blank otherwise.
        /// Whatever is assigned, the getter always derives its value from SerialNumber.
        /// </summary>
        [NonPersistent]
        [PelriNo.Sys.SysaVelModule1Member(PelriNo.Sys.ModuleValue.SerialNumber)]
        [ImmediatePostData]
        [EditorAlias("SysaVelSerialNumberEditor"), DisplayName("Serial No")]
        public string SerialNoCol
        {
            get
            {
                if (!String.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else
                    return "";
            }
            set
            {
                SetPropertyValue(nameof(SerialNoCol), value);
            }
        }

        /// <summary>
        /// The batch is locked when there is no stock or the stock does not use batch numbers. It
        /// is required on save only while IsBatchNoRequired is true, is not copied when the line is
        /// cloned, and its choices are limited by StockBatchNumberCriteria.
        /// </summary>
        private StockBatchNumbers fStockBatchNumber;
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ExcelTemplateMember()]
        [ImmediatePostData()]
        [NonCloneable()]
        [PelriNo.Sys.SysaVelModule2Member(PelriNo.Sys.ModuleValue2.BatchNumber)]
        [DisplayName("Batch No")]
        [RuleRequiredField("PurchaseReturnDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get
            {
                return fStockBatchNumber;
            }
            set
            {
                SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value);
            }
        }

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                // Rebuilt on every read from the current Stock, so the lookup list follows stock
                // changes.
                return Helpers.StockBatchNumberHelper.GetStockBatchNumberCriteria(this.Session, this.Stock);
            }
        }

        /// <summary>
        /// Neither persisted nor change-notifying; it holds whatever the last caller set, and its
        /// value alone decides whether the batch-number required rule applies.
        /// </summary>
        private bool _IsBatchNoRequired;
        [Browsable(false)]
        [NonPersistent()]
        [ImmediatePostData()]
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

        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc
        {
            get { return PurchaseReturn; }
        }

        /// <summary>
        /// The zoom key is the header's Id as text, so the line must belong to a header.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => PurchaseReturn.Id.ToString();

        protected override bool IsDeferredVATTransaction()
        {
            // Deferred VAT is decided for the whole document, so every line follows its header's
            // flag.
            return this.PurchaseReturn.IsDeferredVAT;
        }
    }
}
