/*
 * Persists one line of a stock take adjustment: a stock item, its unit, a counted quantity and the
 * book balance, with the adjustment quantity kept as counted minus book. Outside loading and
 * saving, choosing a stock makes OnChanged sum StockTransactions up to the parent's adjustment
 * date at the parent's location, filtered by batch number when the batch module is on, and store
 * the result in CurrentBalance. Any change to CurrentBalance or StockTakeQty then recomputes Qty,
 * and Amount is declared as calculated from UnitPrice * Qty. The many explicit interface members
 * forward to the parent document, Amount or negated Qty, so posting, negative stock, serial and
 * batch features can treat the row generically. The parent must be assigned before Stock is set,
 * because OnChanged reads its location and date.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ExpressApp.Editors;
using PelriNo.Sys.Attributes;
using PelriNo.ValidationRules;
using PelriNo.Common;
using PelriNo.BO.Others;
using PelriNo.BO.Inventory;
using DevExpress.Persistent.Base.General;
using PelriNo.Helpers;
using PelriNo.Sys;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.Calculators;
using SYSAVEL.ERP.Sys.Plugin.Base;

using PelriNo.Sys.Interfaces;
using PelriNo.Interfaces;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Hides the new, delete, save, navigation and resave actions on views of this object.
    /// </summary>
    [Appearance("StockTakeAdjustmentDetails_HiddenActions", AppearanceItemType = "Action", TargetItems = "New;Delete;Save;SaveAndClose;SaveAndNew;PreviousObject,NextObject,Cancel;Resave", Visibility = ViewItemVisibility.Hide)]
    [ProcessCurrentObject(false)]
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    public class StockTakeAdjustmentDetails : XPBaseObject, IPosition, IStockItemDescription, IMasterDetailObject, INumbering, ISupportZoomIn, IStockPostingItem, IBaseObject, IStockTransactionItem, IReferenceSimple, IMultiLocation,
        ISupportProject, ISupportCostCentre, ISupportAmount, ISupportNetAmount, ISupportTaxExclusiveAmount, ISerialNumber, ISerialNumberStockInOut, INegativeStockControlItem, IBatchNo, INegativeBatchNoItem, IStockItemBase, IDetailBase, IStockTakeAdjustment, IStockEntriesItem
    {
        /// <summary>
        /// Backing field for IsBatchNoRequired; it is not persisted, so it starts false on every
        /// new or reloaded object.
        /// </summary>
        bool _IsBatchNoRequired;
        /// <summary>
        /// Backing field for StockAgingDate, written through the ref overload of SetPropertyValue
        /// in that property's setter.
        /// </summary>
        DateTime? fStockAgingDate;

        public StockTakeAdjustmentDetails(Session session) : base(session) { }
        /// <summary>
        /// XPO calls AfterConstruction only for newly created objects, so only new rows get a fresh
        /// Guid key and loaded rows keep their stored Id.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
        }

        [Key(true), VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>(nameof(Id)); }
            set { SetPropertyValue(nameof(Id), value); }
        }

        /// <summary>
        /// Limited to 10 characters in the database column.
        /// </summary>
        [Size(10), VisibleInDetailView(false), VisibleInListView(false)]
        public string Numbering
        {
            get { return GetPropertyValue<string>(nameof(Numbering)); }
            set { SetPropertyValue(nameof(Numbering), value); }
        }

        /// <summary>
        /// Link to the owning adjustment, stored in column StockTakeAdjustmentId; OnChanged and
        /// most interface members dereference it.
        /// </summary>
        [Association("StockTakeAdjustmentDetailsReferencesStockTakeAdjustment"), Persistent("StockTakeAdjustmentId")]
        public StockTakeAdjustment StockTakeAdjustment
        {
            get { return GetPropertyValue<StockTakeAdjustment>(nameof(StockTakeAdjustment)); }
            set { SetPropertyValue(nameof(StockTakeAdjustment), value); }
        }

        /// <summary>
        /// Lookup offers only active, non-bundled items with no item type code; ImmediatePostData
        /// posts a pick at once, so the balance lookup in OnChanged runs while the user edits.
        /// </summary>
        [ImmediatePostData, DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False"), Persistent("StockId"), ExcelTemplateMember, ModelDefault("AllowEdit", "false")]
        public Stocks Stock
        {
            get { return GetPropertyValue<Stocks>(nameof(Stock)); }
            set
            {
                SetPropertyValue(nameof(Stock), value);
                // Runs only for edits, so rows being loaded or saved are not altered.
                if (!IsLoading && !IsSaving)
                {
                    // Clearing the stock clears Description and UOM only; CurrentBalance and Qty
                    // keep their previous values because OnChanged does nothing when Stock is
                    // null.
                    if (value == null)
                    {
                        Description = string.Empty;
                        UOM = null;
                    }
                }
            }
        }

        [Size(250), ExcelTemplateMember]
        public string Description
        {
            get { return GetPropertyValue<string>(nameof(Description)); }
            set { SetPropertyValue(nameof(Description), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public int Pos
        {
            get => GetPropertyValue<int>(nameof(Pos));
            set => SetPropertyValue(nameof(Pos), value);
        }

        /// <summary>
        /// Required only when a stock is chosen; the lookup lists active units that belong to this
        /// row's stock.
        /// </summary>
        [Persistent("UOMId"), RuleRequiredField(TargetCriteria = "Not IsNull(Stock)"), DataSourceCriteria("Stock = '@This.Stock' And IsActive = True"), ExcelTemplateMember, ModelDefault("AllowEdit", "false")]
        public UOMs UOM
        {
            get => GetPropertyValue<UOMs>(nameof(UOM));
            set => SetPropertyValue(nameof(UOM), value);
        }

        /// <summary>
        /// Adjustment quantity, set by OnChanged as StockTakeQty minus CurrentBalance; with a count
        /// of 8 and a balance of 10 it becomes -2.
        /// </summary>
        [EditorAlias("QtyPropertyEditor"), Rounding(typeof(QtyRounding)), ExcelTemplateMember, ModelDefault("AllowEdit", "false"), XafDisplayName("Adj. Qty")]
        public decimal Qty
        {
            get => GetPropertyValue<decimal>(nameof(Qty));
            set => SetPropertyValue(nameof(Qty), value);
        }

        /// <summary>
        /// Book quantity as of the parent's adjustment date, filled by the StockTransactions query
        /// in OnChanged.
        /// </summary>
        [EditorAlias("QtyPropertyEditor"), Rounding(typeof(QtyRounding)), ModelDefault("AllowEdit", "false")]
        public decimal CurrentBalance
        {
            get => GetPropertyValue<decimal>(nameof(CurrentBalance));
            set => SetPropertyValue(nameof(CurrentBalance), value);
        }

        /// <summary>
        /// Counted quantity; any change recomputes Qty in OnChanged.
        /// </summary>
        [EditorAlias("QtyPropertyEditor"), Rounding(typeof(QtyRounding)), ExcelTemplateMember, ModelDefault("AllowEdit", "false")]
        public decimal StockTakeQty
        {
            get => GetPropertyValue<decimal>(nameof(StockTakeQty));
            set => SetPropertyValue(nameof(StockTakeQty), value);
        }

        [EditorAlias("PricePropertyEditor"), Rounding(typeof(PriceRounding)), ExcelTemplateMember]
        public decimal UnitPrice
        {
            get => GetPropertyValue<decimal>(nameof(UnitPrice));
            set => SetPropertyValue(nameof(UnitPrice), value);
        }

        /// <summary>
        /// Follows the sign of Qty: a unit price of 2.50 with Qty -2 gives -5.00.
        /// </summary>
        [CalculatedValue(typeof(CurrencyCalculator), "UnitPrice * Qty"), UnitCostMember, ModelDefault("AllowEdit", "false")]
        public decimal Amount
        {
            get => GetPropertyValue<decimal>(nameof(Amount));
            set => SetPropertyValue(nameof(Amount), value);
        }

        /// <summary>
        /// Aggregated, so the links are deleted with this row; the required-field rule also applies
        /// to this collection.
        /// </summary>
        [Association("StockTakeLinksReferencesStockTakeAdjustmentDetails", typeof(StockTakeLinks)), Aggregated, RuleRequiredField, ExcelTemplateMember]
        public XPCollection<StockTakeLinks> StockTakeLinksCollection
        {
            get
            {
                return GetCollection<StockTakeLinks>(nameof(StockTakeLinksCollection));
            }
        }

        /// <summary>
        /// Keeps CurrentBalance and Qty in step; setting CurrentBalance here raises OnChanged
        /// again, which then recomputes Qty, while setting Qty matches neither branch, so the chain
        /// stops there.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == nameof(Stock))
                {
                   
                    if (Stock != null)
                    {
                     
                        object obj;
                        // Reads the parent adjustment, which must already be set when a stock is
                        // chosen.
                        var stockLocation = StockTakeAdjustment.StockLocation;
                        // With the batch number module on, the balance counts only transactions of
                        // this row's batch; otherwise it spans all batches.
                        if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AddBatchNumberModule, ModuleType.Stock))
                        {
                            // A null parent location uses "LocationId is null" because an equality
                            // test against NULL in SQL matches no rows.
                            if (stockLocation != null)
                                obj = Session.ExecuteScalar("SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @StockId AND LocationId = @LocationId AND TransactionDate <= @TransactionDate AND StockBatchNumberId = @StockBatchNumberId",
                                new[] { "@StockId", "@LocationId", "@TransactionDate", "@StockBatchNumberId" },
                                new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(stockLocation.Id), new OperandValue(StockTakeAdjustment.StockTakeAdjustmentDate), new OperandValue(StockBatchNumber.Id)));
                            else
                                obj = Session.ExecuteScalar("SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @StockId AND LocationId is null AND TransactionDate <= @TransactionDate AND StockBatchNumberId = @StockBatchNumberId",
                                new[] { "@StockId", "@TransactionDate", "@StockBatchNumberId" },
                                new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(StockTakeAdjustment.StockTakeAdjustmentDate), new OperandValue(StockBatchNumber.Id)));

                            // A null scalar result becomes a balance of 0; otherwise the value is
                            // parsed from its string form with the current culture.
                            CurrentBalance = decimal.Parse(obj == null ? "0" : obj.ToString());


                        }
                        else
                        {
                            // Same location and date filter as above, but without a batch
                            // condition.
                            if (stockLocation != null)
                                obj = Session.ExecuteScalar("SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @StockId AND LocationId = @LocationId AND TransactionDate <= @TransactionDate",
                                new[] { "@StockId", "@LocationId", "@TransactionDate" },
                                new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(stockLocation.Id), new OperandValue(StockTakeAdjustment.StockTakeAdjustmentDate)));
                            else
                                obj = Session.ExecuteScalar("SELECT SUM(Qty) FROM StockTransactions WHERE StockId = @StockId AND LocationId is null AND TransactionDate <= @TransactionDate",
                                new[] { "@StockId", "@TransactionDate" },
                                new QueryParameterCollection(new OperandValue(Stock.Id), new OperandValue(StockTakeAdjustment.StockTakeAdjustmentDate)));

                            CurrentBalance = decimal.Parse(obj == null ? "0" : obj.ToString());
                        }
                    }
                }
                else if (propertyName == nameof(StockTakeQty) || propertyName == nameof(CurrentBalance))
                {
                    // Example: a counted 7 against a balance of 10 gives Qty = -3.
                    Qty = StockTakeQty - CurrentBalance;
                }
            }
        }

        #region ISerialNO

        /// <summary>
        /// Hidden and disabled, so it is only set from code.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get => GetPropertyValue<StockInOutSerialNoType>(nameof(StockType));
            set => SetPropertyValue(nameof(StockType), value);
        }

        /// <summary>
        /// Serial number handling reaches the parent document through this.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        public IDocBase Doc
        {
            get => StockTakeAdjustment;
        }

        /// <summary>
        /// Delayed, so the unlimited-size text loads only when first read.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), Delayed(true), Size(SizeAttribute.Unlimited), Appearance("SerialNumber", Enabled = false)]
        public string SerialNumber
        {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumber));
            set => SetDelayedPropertyValue(nameof(SerialNumber), value);
        }

        [VisibleInDetailView(false), VisibleInListView(false), Size(SizeAttribute.Unlimited), Appearance("SerialNumberRef1", Enabled = false)]
        public string SerialNumberRef1
        {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef1));
            set => SetDelayedPropertyValue(nameof(SerialNumberRef1), value);
        }

        [VisibleInDetailView(false), VisibleInListView(false), Size(SizeAttribute.Unlimited), Appearance("SerialNumberRef2", Enabled = false)]
        public string SerialNumberRef2
        {
            get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef2));
            set => SetDelayedPropertyValue(nameof(SerialNumberRef2), value);
        }

        /// <summary>
        /// Shown only when its module is enabled; expands the stored serial numbers through the
        /// helper and joins them with commas, or returns an empty string when none are stored.
        /// </summary>
        [NonPersistent, SysaVelModule1MemberAttribute(ModuleValue.AddSerialNumberRangeInInvDocsToDetails), VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    List<string> tempList = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", tempList);
                }
                else
                    return "";
                
            }
        }

        /// <summary>
        /// Flag column for list views: "Yes" when serial numbers are stored, otherwise empty.
        /// </summary>
        [EditorAlias("SysaVelSerialNumberEditor"), DevExpress.Xpo.DisplayName("Serial No"), NonPersistent]
        public string SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else
                    return "";
            }
        }

        #endregion

        #region IBatchNo

        /// <summary>
        /// Not copied when the row is cloned; disabled when no stock is chosen or the stock does
        /// not use batch numbers, and required on save only while IsBatchNoRequired is true.
        /// Changing it does not rerun the balance lookup, which OnChanged performs only when Stock
        /// changes.
        /// </summary>
        [NonCloneable, ExcelTemplateMember]
        [Persistent("StockBatchNumberId"), DevExpress.Xpo.DisplayName("Batch No")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria"), ImmediatePostData]
        [Appearance("StockBatchNumber", Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False", Enabled = false)]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        [SysaVelModule2Member(ModuleValue2.AddBatchNumberModule)]
        [RuleRequiredField("StockTakeAdjustmentDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return GetPropertyValue<StockBatchNumbers>(nameof(StockBatchNumber)); }
            set { SetPropertyValue(nameof(StockBatchNumber), value); }
        }

        /// <summary>
        /// Rebuilt from the current Stock on every read, so the batch lookup follows the chosen
        /// item.
        /// </summary>
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
            }
        }

        /// <summary>
        /// Drives the TargetCriteria of the batch number required rule.
        /// </summary>
        [NonPersistent, ImmediatePostData, Browsable(false)]
        public bool IsBatchNoRequired
        {
            get => _IsBatchNoRequired;
            set => _IsBatchNoRequired = value;
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc
        {
            get => StockTakeAdjustment;
        }

        #endregion

        /// <summary>
        /// Every row reports StockIn, whatever the sign of Qty.
        /// </summary>
        StockPostingType IStockTransactionItem.PostingType => StockPostingType.StockIn;

        string IReferenceSimple.ReferenceNo => StockTakeAdjustment.ReferenceNo;

        /// <summary>
        /// Setting the location through this interface writes to the parent, so it affects every
        /// row of the same adjustment.
        /// </summary>
        StockLocations IMultiLocation.StockLocation { get => StockTakeAdjustment.StockLocation; set => StockTakeAdjustment.StockLocation = value; }

        Project ISupportProject.Project => StockTakeAdjustment.Project;

        CostCentre ISupportCostCentre.CostCentre => StockTakeAdjustment.CostCentre;

        /// <summary>
        /// This and the net and tax-exclusive members below all return Amount, so local and
        /// document values are identical.
        /// </summary>
        decimal ISupportAmount.AmountLocal => Amount;

        decimal ISupportNetAmount.NetAmount => Amount;

        decimal ISupportNetAmount.NetAmountLocal => Amount;

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmount => Amount;

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmountLocal => Amount;

        string IDetailBase.ReferenceNo => StockTakeAdjustment.ReferenceNo;

        #region IStockItemDescription

        Stocks IStockItemDescription.Stock => Stock;

        string IStockItemDescription.Description => Description;

        #endregion

        #region IMasterDetailObject

        /// <summary>
        /// The setter casts with "as", so a master of another type sets the parent to null.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject { get => StockTakeAdjustment; set => StockTakeAdjustment = value as StockTakeAdjustment; }

        #endregion

        #region ISupportZoomIn

        /// <summary>
        /// Zooming in opens the parent adjustment, keyed by its Id.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => StockTakeAdjustment.Id.ToString();

        #endregion

        #region INegativeStockControlItem

        /// <summary>
        /// Negated so a shortfall counts as stock out: Qty -3 gives 3 out, while Qty 4 gives -4.
        /// </summary>
        decimal INegativeStockControlItem.StockOutQty => -Qty;

        StockLocations INegativeStockControlItem.StockLocation => StockTakeAdjustment.StockLocation;

        #endregion

        #region INegativeBatchNoItem

        /// <summary>
        /// Negated on the same basis as StockOutQty for batch-level checks.
        /// </summary>
        decimal INegativeBatchNoItem.Qty => -Qty;

        #endregion

        /// <summary>
        /// Shown only with the stock aging module; stored in a date-only column.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), SysaVelModule3Member(ModuleValue3.EnableStockAging), DbType("date")]
        public DateTime? StockAgingDate
        {
            get { return fStockAgingDate; }
            set { SetPropertyValue(nameof(StockAgingDate), ref fStockAgingDate, value); }
        }

        Stocks IStockEntriesItem.Stock
        {
            get
            {
                return Stock;
            }
        }

        UOMs IStockEntriesItem.UOM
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

        /// <summary>
        /// Maps the generic price to UnitPrice in both directions.
        /// </summary>
        decimal IStockEntriesItem.Price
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

        IDocBase IStockEntriesItem.Doc => StockTakeAdjustment;

        /// <summary>
        /// Marks prices from these rows with the STA price type.
        /// </summary>
        StockEntriesPriceType IStockEntriesItem.PriceType => StockEntriesPriceType.STA;
    }
}
