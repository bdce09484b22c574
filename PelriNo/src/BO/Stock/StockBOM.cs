/*
 * Defines a persisted bill of material for a stock item, with its detail lines, attachments and a
 * calculated unit cost. When Stock is set on a new, undeleted BOM, OnChanged fills BOMCode from a
 * "<StockCode>-{n3}" mask and copies the stock's default location. A non-persistent check flags a
 * BOM whose detail lines use the finished stock itself, and save validation reports it as an
 * error. BOMUnitCostCalculator recomputes UnitCost from AssemblyCost and the detail lines whenever
 * the BOM or one of its details changes.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Both import keys and the save uniqueness rule identify a BOM by its stock code plus BOMCode,
    /// so one stock can have many BOMs but each code only once per stock.
    /// </summary>
    [ImportCompoundKey("Stock.StockCode=@BOMStock;BOMCode")]
    [ExcelImportCompoundKey("Stock.StockCode=@Stock,BOMCode=@BOM")]
    [RuleCombinationOfPropertiesIsUnique("Stock.StockCode;BOMCode", CustomMessageTemplate = "This BOMCode has been used", TargetContextIDs = "Save")]
    [UserDefaultValue("StockLocation", "Location")]
    [ShowInReportKey("Id")]
    [SysaVelModule(ModuleValue.Mfg)]
    [PelriNo.Sys.Security.SecurityType(typeof(StockBOM))]
    [System.ComponentModel.DisplayName("Bill Of Material")]
    [ImageName("Stocks")]
    [DefaultProperty("BOMCode")]
    [VisibleInReports(true)]
    [NavigationItem("Stocks")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    public class StockBOM : XPBaseObject, ISupportDefault, IStockItemDescription, IMasterObject, INotifyMessage, IDefaultStockListView, ISupportStockLastPrices
    {
        #region Properties
        private bool _IsDefault;
        private System.Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public System.Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue("Id", ref fId, value);
            }
        }

        #endregion Properties

        private Stocks fStock;

        /// <summary>
        /// ImmediatePostData posts a new selection at once, which lets OnChanged generate the code
        /// and location while the user edits; the lookup offers only active, non-bundled stocks
        /// with no item type code.
        /// </summary>
        [ImmediatePostData]
        [Persistent("StockId")]
        [RuleRequiredField("Required_BOM.Stock", DefaultContexts.Save)]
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
                SetPropertyValue("Stock", ref fStock, value);
            }
        }

        private string fBOMCode;

        [DevExpress.Xpo.DisplayName("BOM Code")]
        [RuleRequiredField("Required_BOM.BOMCode", DefaultContexts.Save)]
        [Size(200)]
        [ExcelTemplateMember]
        [SerializationKey]
        [NonCloneable]
        public string BOMCode
        {
            get { return fBOMCode; }
            set { SetPropertyValue("BOMCode", ref fBOMCode, value); }
        }

        private string fDescription;

        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }

        [XafDisplayName("Default")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonCloneable]
        public bool IsDefault
        {
            get { return _IsDefault; }
            set { SetPropertyValue("IsDefault", ref _IsDefault, value); }
        }

        private decimal fAssemblyCost;

        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal AssemblyCost
        {
            get { return fAssemblyCost; }
            set { SetPropertyValue("AssemblyCost", ref fAssemblyCost, value); }
        }

        private decimal fUnitCost;

        /// <summary>
        /// Filled by BOMUnitCostCalculator rather than typed in, which is why editing is turned
        /// off.
        /// </summary>
        [CalculatedValue(typeof(BOMUnitCostCalculator))]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        public decimal UnitCost
        {
            get { return fUnitCost; }
            set { SetPropertyValue("UnitCost", ref fUnitCost, value); }
        }

        private StockLocations fStockLocation;

        [Persistent("StockLocationId")]
        [ExcelTemplateMember]
        [PelriNo.ValidationRules.RuleCompulsorySelectLocation]
        [VisibleInListView(false)]
        public StockLocations StockLocation
        {
            get { return fStockLocation; }
            set { SetPropertyValue("StockLocation", ref fStockLocation, value); }
        }

        private XPCollection<AttachmentLink> _Files;

        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                // Created lazily on first access and then reused for the object's lifetime.
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }
        }

        private string _Notes;

        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        [VisibleInListView(false)]
        public string Notes
        {
            get
            {
                return _Notes;
            }
            // Assigned through SetPropertyValue, so a change notification is raised for
            // Notes.
            set
            {
                SetPropertyValue("Notes", ref _Notes, value);
            }
        }

        #region Collections

        /// <summary>
        /// Aggregated makes the detail lines owned by this BOM, so they are saved and deleted with
        /// it.
        /// </summary>
        [Association("BOMDetailsReferencesBOMs")]
        [DevExpress.Xpo.DisplayName("BOM Details")]
        [RuleRequiredField]
        [Aggregated]
        [ExcelTemplateMember]
        public XPCollection<StockBOMDetail> BOMDetails
        {
            get
            {
                return GetCollection<StockBOMDetail>("BOMDetails");
            }
        }
        #endregion

        #region Not Persistent

        /// <summary>
        /// InvertResult makes the rule fail when the property is true, and TargetCriteria limits
        /// the check to BOMs that have at least one detail line.
        /// </summary>
        [RuleFromBoolProperty(CustomMessageTemplate = "Finishing Goods Stock Code cannot exist as Material Stock Code.", ResultType = ValidationResultType.Error, TargetContextIDs = "Save", TargetCriteria = "BOMDetails.Count() > 0", InvertResult = true)]
        [NonPersistent]
        [Browsable(false)]
        public bool IsInvalidTransaction
        {
            get
            {
                // Returns true on the first detail whose Stock is the BOM's own stock; details
                // with no stock are skipped. Example: a BOM for stock A with lines B and A returns
                // true, and saving is blocked.
                foreach (var item in BOMDetails)
                {
                    if (item.Stock != null && item.Stock == Stock)
                        return true;
                }

                return false;
            }
        }

        #endregion NotPersistent

        public StockBOM(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        #region Methods

        /// <summary>
        /// Requires Stock to be set, since its StockCode is read without a null check; for
        /// StockCode "CHAIR" the mask passed to the generator is "CHAIR-{n3}".
        /// </summary>
        public void GetAutoGenerateBOMCode()
        {
            string name = Stock.StockCode;
            string mask = name + "-{n3}";
            BOMCode = Helpers.AutoCodeGenerator.Generate(Session, mask, "StockBOM", "BOMCode", 1, "0", null);
            RaisePropertyChangedEvent("BOMCode");
        }

        /// <summary>
        /// Also requires Stock, and replaces any location already chosen with the stock's default.
        /// </summary>
        public void GetLocationFromStock()
        {
            StockLocation = Stock.DefaultLocation;
            RaisePropertyChangedEvent("StockLocation");
        }
        #endregion Methods

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == "Stock")
            {
                // Only new objects are filled in, so changing Stock on a saved BOM keeps its
                // existing code and location.
                if (!IsDeleted && Session.IsNewObject(this) && Stock != null)
                {
                    GetAutoGenerateBOMCode();
                    GetLocationFromStock();
                }
            }

            // The base call comes after the generated values are set, so notification for Stock
            // follows the dependent changes.
            base.OnChanged(propertyName, oldValue, newValue);
        }

        public IList<ISupportDefault> GetCurrentDefaultObjects()
        {
            // Returns every default BOM of the same stock, which can include this object, so the
            // caller can decide which defaults to clear.
            return new XPQuery<StockBOM>(Session).Where(o => o.Stock == Stock && o.IsDefault == true).ToArray();
        }

        /// <summary>
        /// Only raises the change for UnitCost; the value itself is not recomputed here.
        /// </summary>
        internal void RaiseTotalCostChanged()
        {
            RaisePropertyChangedEvent("UnitCost");
        }

        /// <summary>
        /// Exposes the detail lines as a non-generic list for code that works through
        /// IMasterObject.
        /// </summary>
        IList IMasterObject.DetailsCollection
        {
            get { return BOMDetails; }
        }

        /// <summary>
        /// Holds a notification text in memory only; the WebNotifyMsg appearance rule styles it red
        /// and bold.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
    }

    public class BOMUnitCostCalculator : PelriNo.Calculators.CurrencyCalculator
    {
        public BOMUnitCostCalculator()
        {
            // Overhead and labour are added once per line, not multiplied by Qty. Example:
            // AssemblyCost 10 with lines (UnitCost 5, Qty 2, Overhead 1, Labour 3) and (4, 1, 0,
            // 0) gives 10 + 14 + 4 = 28.
            Expression = "AssemblyCost + BOMDetails.Sum(UnitCost * Qty + OverheadCost + LabourCost)";
        }

        protected override void OnObjectChanged(DevExpress.ExpressApp.IObjectSpace os, PelriNo.Sys.NotifyEvaluateEventArgs args)
        {
            StockBOM BOM = null;
            // On the BOM itself, only an AssemblyCost change triggers a recalculation.
            if (args.Object is StockBOM)
            {
                if (args.PropertyName == "AssemblyCost")
                    BOM = (StockBOM)args.Object;
            }

            if (args.Object is StockBOMDetail)
            {
                // Defaults to the detail's current owner, so any property change on a detail leads
                // to an update of that BOM.
                BOM = ((StockBOMDetail)args.Object).BOM;

                // When a detail is moved, the new BOM is preferred; the old BOM is used only when
                // the new value is not a StockBOM.
                if (args.PropertyName == "BOM")
                {
                    if (args.NewValue is StockBOM)
                        BOM = (StockBOM)args.NewValue;
                    else if (args.OldValue is StockBOM)
                        BOM = (StockBOM)args.OldValue;
                }
                else if (Expression.Contains(args.PropertyName))
                    BOM = ((StockBOMDetail)args.Object).BOM;
            }

            // Skips details with no BOM and BOMs already marked deleted, then lets the base
            // calculator recompute and store UnitCost.
            if ((BOM != null) && !os.IsDeletedObject(BOM))
                Update(BOM);
        }
    }
}
