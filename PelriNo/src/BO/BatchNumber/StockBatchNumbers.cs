/*
 * Holds one batch number of a stock as a persistent XPO object, with its dates, balance and two
 * reference fields. The batch setting row is loaded both when an object is read and when a new one
 * is built, and three private flags derive from it and the batch number licence. Those flags feed
 * the TargetCriteria of the class-level uniqueness rule and the two date rules. Whether the batch
 * is referenced elsewhere is cached per load and drives the appearance rule on Delete.
 * AllowModifyStockBatchNo queries StockTransactions on each read and locks Stock and BatchNo once
 * any row points at this batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.Metadata;
using SYSAVEL.ERP.Sys.Plugin.Base;
using PelriNo.Attributes;
using PelriNo.BO.Stock;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp;

namespace PelriNo.BO.BatchNumber
{
    /// <summary>
    /// Stock and batch number must be unique together unless the batch setting allows duplicates;
    /// without the licence or setting, duplicates are refused.
    /// </summary>
    [RuleCombinationOfPropertiesIsUnique("Unique Stock Batch Number", DefaultContexts.Save, "Stock;BatchNo", TargetCriteria = "IsAllowDuplicateBatchNo = False")]
    [SysaVelModuleV2(ModuleValue2.BatchNumber)]
    [Appearance("StockBatchNumbers_HiddenActions", AppearanceItemType = "Action", TargetItems = "Delete", Criteria = "IsStockBatchNumberInUse", Enabled = false)]
    [Appearance("StockBatchNumbersClass_DisallowModify", TargetItems = "Stock;BatchNo", Criteria = "AllowModifyStockBatchNo = False", Enabled = false)]
    [NavigationItem("Stocks")]
    [FriendlyKeyProperty("BatchNo")]
    [ImportCompoundKey("Id,BatchNo")]
    [ExcelImportCompoundKey("Stock.StockCode=@Stock,BatchNo=@StockBatchNumber")]
    [DevExpress.Persistent.Base.DefaultClassOptions]
    [MasterMember("Stock")]
    [DefaultListViewOptions(true, NewItemRowPosition.None)]
    [DefaultProperty("BatchNo")]
    public class StockBatchNumbers : XPBaseObject, IPosition, IMasterDetailObject
    {
        /// <summary>
        /// Filter that picks batches of the same stock as the current object.
        /// </summary>
        public const string CURRENT_STOCK_BATCHNUMBER = "Stock = '@This.Stock'";
        /// <summary>
        /// Only active stocks with no item type code that use batch numbers can be chosen.
        /// </summary>
        public const string STOCK_BATCHNUMBER = "IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') AND UseBatchNo";

        public StockBatchNumbers(Session session) : base(session) { }
        /// <summary>
        /// Shared by the three private flag properties; it stays null when no setting row with Id 1
        /// exists, which turns every flag off.
        /// </summary>
        BS.BO.BatchNumber.BatchNumberSetting _batchNoSetting;

        /// <summary>
        /// Runs for objects read from the database; AfterConstruction covers new objects, so both
        /// paths load the setting.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            // The batch number rules come from the single setting row with Id 1; when it is
            // missing, every rule falls back to false.
            this._batchNoSetting = Session.FindObject<BS.BO.BatchNumber.BatchNumberSetting>(new DevExpress.Data.Filtering.BinaryOperator("Id", 1));

            // Clears the cached in-use result so each load checks it again.
            this._delayedValues.Clear();
        }

        /// <summary>
        /// Runs only for new objects, so without this lookup a new batch would have a null setting
        /// and every flag would read false until it is reloaded.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();

            this._batchNoSetting = Session.FindObject<BS.BO.BatchNumber.BatchNumberSetting>(new DevExpress.Data.Filtering.BinaryOperator("Id", 1));
        }

        Guid fId;
        /// <summary>
        /// Key(true) lets XPO generate the Guid itself, so callers need not assign Id.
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

        /// <summary>
        /// Choices are limited by STOCK_BATCHNUMBER, and ImmediatePostData pushes a new choice to
        /// the view at once.
        /// </summary>
        Stocks fStock;
        [DevExpress.Xpo.DisplayName(@"Stock Code")]
        [VisibleInListView(false), DataSourceCriteria(STOCK_BATCHNUMBER)]
        [Persistent("StockId"), RuleRequiredField()]
        [Association("BatchNumberReferencesStocks"), ImmediatePostData()]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get { return fStock; }
            // Sets the field directly and raises the change under "fStock", not "Stock".
            set {
                Stocks oldStock = this.fStock;
                // Assigning the stock already held returns here, so no change is raised.
                if (oldStock == value) return;
                this.fStock = value;
                base.OnChanged("fStock", oldStock, value);

            }
            
        }

        /// <summary>
        /// Together with Stock this is the pair checked by the class-level uniqueness rule; at most
        /// 30 characters are stored.
        /// </summary>
        string fBatchNo;
        [Size(30)]
        [RuleRequiredField]
        [ExcelTemplateMember]
        public string BatchNo
        {
            get { return fBatchNo; }
            set
            {
                SetPropertyValue(nameof(BatchNo), ref fBatchNo, value);
            }
        }

        string fDescription;
        [Size(100)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set
            {
                SetPropertyValue(nameof(Description), ref fDescription, value);
            }
        }

        /// <summary>
        /// Hidden from both views; it holds the row's position value.
        /// </summary>
        int fPos;
        [VisibleInListView(false), VisibleInDetailView(false)]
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

        DateTime fBatchNoManufacturingDate;
        /// <summary>
        /// The rule's TargetCriteria names the private IsManufacturingDateRequired flag, so the
        /// check runs only on save and only while that flag is true.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Manufacturing Date")]
        [RuleRequiredField("BatchNoManufacturingDate_Required", DefaultContexts.Save, TargetCriteria = "IsManufacturingDateRequired")]
        [ExcelTemplateMember]
        public DateTime BatchNoManufacturingDate
        {
            get { return fBatchNoManufacturingDate; }
            set { SetPropertyValue(nameof(BatchNoManufacturingDate), ref fBatchNoManufacturingDate, value); }
        }

        DateTime fBatchNoExpiryDate;
        /// <summary>
        /// Checked only on save while the private IsExpiryDateRequired flag is true.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Expiry Date")]
        [RuleRequiredField("BatchNoExpiryDate_Required", DefaultContexts.Save, TargetCriteria = "IsExpiryDateRequired")]
        [ExcelTemplateMember]
        public DateTime BatchNoExpiryDate
        {
            get { return fBatchNoExpiryDate; }
            set { SetPropertyValue(nameof(BatchNoExpiryDate), ref fBatchNoExpiryDate, value); }
        }

        /// <summary>
        /// Disabled in the UI by its own appearance rule; UpdateBalance is the only code here that
        /// fills it.
        /// </summary>
        decimal fBalanceQty;
        [DevExpress.Persistent.Base.EditorAlias("QtyPropertyEditor"), Rounding(typeof(Common.QtyRounding)), DevExpress.Xpo.DisplayName("Balance"), Appearance("BacthBalanceQty", Enabled = false, FontColor = "Blue")]
        public decimal BalanceQty
        {
            get { return fBalanceQty; }
            set
            {
                SetPropertyValue(nameof(BalanceQty), ref fBalanceQty, value);
            }
        }

        string fBatchNoRef1;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BatchNoRef1
        {
            get { return fBatchNoRef1; }
            set { SetPropertyValue(nameof(BatchNoRef1), ref fBatchNoRef1, value); }
        }

        string fBatchNoRef2;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BatchNoRef2
        {
            get { return fBatchNoRef2; }
            set { SetPropertyValue(nameof(BatchNoRef2), ref fBatchNoRef2, value); }
        }

        #region protected fileds
        /// <summary>
        /// Recomputed on every read from the current setting and licence, so a change to either
        /// takes effect at the next validation.
        /// </summary>
        [Browsable(false)]
        private bool IsManufacturingDateRequired
        {
            get
            {
                // Required only when the setting exists and the batch number licence is on.
                if (_batchNoSetting != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BatchNumber, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.License))
                    _IsManufacturingDateRequired = this._batchNoSetting.IsManufacturingDateRequired;
                else
                    _IsManufacturingDateRequired = false;
                return _IsManufacturingDateRequired;
            }
        }

        /// <summary>
        /// Holds the last result of the getter; it is overwritten on each read and not read
        /// anywhere else here.
        /// </summary>
        bool _IsManufacturingDateRequired;


        [Browsable(false)]
        private bool IsExpiryDateRequired
        {
            get
            {
                // Required only when the setting exists and the batch number licence is on.
                if (_batchNoSetting != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BatchNumber, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.License))
                    _IsExpiryDateRequired = this._batchNoSetting.IsExpiryDateRequired;
                else
                    _IsExpiryDateRequired = false;
                return _IsExpiryDateRequired;
            }
        }

        /// <summary>
        /// Holds the last result of the IsExpiryDateRequired getter only.
        /// </summary>
        bool _IsExpiryDateRequired;


        /// <summary>
        /// Read by the class-level uniqueness rule: when false, Stock plus BatchNo must be unique
        /// on save; when true, the rule skips this object.
        /// </summary>
        [Browsable(false)]
        private bool IsAllowDuplicateBatchNo
        {
            get
            {
                // Allowed only when the setting exists and the batch number licence is on;
                // otherwise uniqueness is enforced.
                if (this._batchNoSetting != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BatchNumber, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.License))
                    _IsAllowDuplicateBatchNo = _batchNoSetting.IsAllowDuplicateBatchNo;
                else
                    _IsAllowDuplicateBatchNo = false;
                return _IsAllowDuplicateBatchNo;
            }
        }

        bool _IsAllowDuplicateBatchNo;

        /// <summary>
        /// Exposes Stock as the master; assigning a master that is not a Stocks object leaves Stock
        /// null through the as cast.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject
        {
            get { return Stock; }
            set { Stock = value as Stocks; }
        }
        #endregion

        /// <summary>
        /// Cache of lazily computed values keyed by property name; OnLoaded empties it, so a
        /// reloaded object checks again.
        /// </summary>
        private readonly Dictionary<string, object> _delayedValues = new Dictionary<string, object>();

        /// <summary>
        /// Drives the appearance rule that disables Delete; once cached, the answer holds until the
        /// next load.
        /// </summary>
        [Browsable(false)]
        public bool IsStockBatchNumberInUse
        {
            get
            {
                // Checked once and cached, since the appearance rule reads this often and each
                // check queries many tables.
                if (!_delayedValues.ContainsKey("IsStockBatchNumberInUse")) _delayedValues["IsStockBatchNumberInUse"] = this.CheckIsStockBatchNumberInUse();
                return (bool)_delayedValues["IsStockBatchNumberInUse"];
            }
        }

        /// <summary>
        /// Asks ValidationHelper whether this object is referenced from any of the 13 listed
        /// tables.
        /// </summary>
        private bool CheckIsStockBatchNumberInUse()
        {
            var tableNames = new string[] {
                                 "CashPurchaseDetails", 
                                 "GoodsReceivedNoteDetails", 
                                 "PurchaseDNDetails", 
                                 "PurchaseInvoiceDetails", 
                                 "SalesCNDetails", 
                                 "StockAssembly",
                                 "StockDisassemblyDetail",
                                 "StockInDetails", 
                                 "StockTransactions",
                                 "StockAdjustmentDetails",
                                 "StockOBDetails", 
                                 "StockTakeAdjustmentDetails",
                                 "StockTransferDetails"
                             };
            // Any non-empty result, meaning a referencing table was named, counts as in use.
            string result = ValidationHelper.ObjectInUseBy(Session, this, tableNames);
            if (!string.IsNullOrEmpty(result)) return true;
            else return false;
        }

        /// <summary>
        /// Gets the balance for this batch from CurrentBalanceUpdater, passing the stock's Id and
        /// this batch's Id.
        /// </summary>
        public void UpdateBalance()
        {
            // Writes the field directly, so no change is raised and the object is not marked
            // modified; Stock must be set.
            this.fBalanceQty = CurrentBalanceUpdater.UpdateStockBatchNoBalance(this.Session, this.Stock.Id, this.Id);
        }

        /// <summary>
        /// Drives the class appearance rule that disables Stock and BatchNo; unlike
        /// IsStockBatchNumberInUse it is not cached and only StockTransactions is checked.
        /// </summary>
        [Browsable(false)]
        public bool AllowModifyStockBatchNo
        {
            get
            {
                // True only while no stock transaction row references this batch Id.
                var query = string.Format("SELECT 1 FROM StockTransactions WHERE StockBatchNumberId = '{0}'", this.Id);
                // ExecuteScalar gives null when no row matches, which is the only case that allows
                // edits.
                var result = this.Session.ExecuteScalar(query);
                return result == null;
            }
        }
    }
}
