/*
 * One stock-out line of a point redemption document. It belongs to a PointRedemption through an
 * association, and any change to its Stock or Qty makes the parent recompute its redemption
 * points. Explicit interface members expose the parent as the document for account, serial number
 * and batch handling. Serial numbers are kept as delayed unlimited text with derived display
 * properties. The batch reference is filtered by stock and becomes required on save when
 * IsBatchNoRequired is true.
 */
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.PointManagement
{
    [ProcessCurrentObject(true)]
    public class PointRedemptionDetail : PelriNo.BO.Base.InventoryDetailBaseObject, ITaxableAccountDetailItem, IStockBundle, INumbering, IBatchNoOut, IBatchNo, INegativeBatchNoItem, ISerialNumberStockOut, ISerialNumber, ISupportScaleBarcode, ISupportGroupFooter
    {
        private PointRedemption fPointRedemption;
        private StockInOutSerialNoType _StockType;
        private StockBatchNumbers fStockBatchNumber;
        private bool _IsBatchNoRequired;

        public PointRedemptionDetail(Session session)
            : base(session)
        {

        }

        /// <summary>
        /// The base call runs first, so the new value is recorded before the parent recalculates. A
        /// line with no parent triggers no recalculation.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if ((propertyName == "Stock" || propertyName == "Qty") && PointRedemption != null)
            {
                PointRedemption.RecalculateRedemptionPoint();
            }
        }

        #region MasterDetail

        [Association("PointRedemptionDetailsReferencesPointRedemption"), Persistent("PointRedemptionId")]
        public PointRedemption PointRedemption
        {
            get { return fPointRedemption; }
            set
            {
                SetPropertyValue<PointRedemption>("PointRedemption", ref fPointRedemption, value);
            }
        }

        /// <summary>
        /// The IAccountDetailItem, ISerialNumber and IBatchNo Doc members all return this same
        /// parent, so account, serial and batch logic see a single document.
        /// </summary>
        IDocBase IAccountDetailItem.Doc
        {
            get { return PointRedemption; }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase ISerialNumber.Doc
        {
            get { return PointRedemption; }
        }

        #region SerialNumberStockOut

        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        [ExcelTemplateMember]
        public StockInOutSerialNoType StockType

        {
            get { return _StockType; }
            set
            {
                SetPropertyValue("StockType", ref _StockType, value);
            }
        }

        /// <summary>
        /// Delayed means the text is read from the database only when first accessed rather than
        /// with the row.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]

        [Delayed(true)]
        [Size(SizeAttribute.Unlimited)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.PointRedemption)]
        [ExcelTemplateMember]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>("SerialNumber"); }
            set { SetDelayedPropertyValue<string>("SerialNumber", value); }
        }
        [VisibleInDetailView(false), VisibleInListView(false)]

        [Size(SizeAttribute.Unlimited)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.PointRedemption)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef1"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef1", value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.PointRedemption)]
        [Size(SizeAttribute.Unlimited)]

        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef2"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef2", value); }
        }

        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.PointRedemption)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                // Expands the stored serial number text through SerialNumberStringHelper and joins
                // the result with commas. Empty or null text gives an empty string, not null.
                if (!String.IsNullOrEmpty(SerialNumber))
                {
                    List<string> SelSerialNumberRange = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return String.Join(",", SelSerialNumberRange);
                }
                return "";
            }
        }

        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.PointRedemption)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [DevExpress.Xpo.DisplayName("Serial No")]
        [NonPersistent]
        public string SerialNoCol
        {
            // Returns Yes whenever any serial number text exists, otherwise empty. It is
            // recomputed from SerialNumber on each read, so a value passed to the setter is not
            // what the getter returns.
            get
            {
                if (!String.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else
                    return "";
            }
            set
            {
                SetPropertyValue("SerialNoCol", value);
            }
        }
        /// <summary>
        /// The appearance rule disables this field when there is no Stock or the stock has
        /// UseBatchNo false. The validation rule makes it required on save only while
        /// IsBatchNoRequired is true, and NonCloneable keeps it out of cloned lines.
        /// </summary>
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [NonCloneable]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.StockIn)]
        [RuleRequiredField("PointRedemptionDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]

        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set { SetPropertyValue<StockBatchNumbers>("StockBatchNumber", ref fStockBatchNumber, value); }

        }

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            // Rebuilt from the current Stock on every read, so the batch lookup follows stock
            // changes.
            get
            {
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
            }
        }
        /// <summary>
        /// A plain field that is not persisted and raises no change notification. It defaults to
        /// false, which keeps the batch rule above switched off until something sets it.
        /// </summary>
        [NonPersistent, Browsable(false), ImmediatePostData]
        public bool IsBatchNoRequired
        {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc
        {
            get
            {
                return PointRedemption;
            }
        }

        #endregion
        #endregion

        protected override PelriNo.Common.StockPostingType PostingType
        {
            get { return StockPostingType.StockOut; }
        }
        /// <summary>
        /// The setter uses as, so assigning a master of another type sets PointRedemption to null
        /// instead of throwing.
        /// </summary>
        protected override IMasterObject MasterObject
        {
            get
            {
                return this.PointRedemption;
            }
            set
            {
                this.PointRedemption = value as PointRedemption;
            }
        }


        /// <summary>
        /// Maps the inherited nullable IsBundled to a plain bool, treating null as false.
        /// </summary>
        bool IStockBundle.IsBundled
        {
            get
            {
                if (!IsBundled.HasValue) return false;
                return IsBundled.Value;
            }
        }
    }
}
