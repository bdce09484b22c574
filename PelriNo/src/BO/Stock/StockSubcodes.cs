/*
 * Defines subcode records hung off a Stocks item. Each has a required unique Subcode, an optional
 * unique barcode and its own selling and purchase prices. On a record that has not been saved yet,
 * choosing a Stock copies that stock's description. The last selling, last purchase and landed
 * purchase prices are looked up through StockPriceHelper on first read and then cached in nullable
 * fields for the life of the object.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using SYSAVEL.ERP.Sys.Plugin.Base;
using System.ComponentModel;

namespace PelriNo.BO.Stock
{
    [DefaultProperty(nameof(Subcode))]
    [FriendlyKeyProperty(nameof(Subcode))]
    [SysaVelModule(ModuleValue.SerialNo)]
    [SysaVelModuleV3(ModuleValue3.StockSubcode)]
    [ProcessCurrentObject(false)]
    public class StockSubcodes : XPBaseObject, IMasterDetailObject
    {
        #region Constructors

        public StockSubcodes(Session session) : base(session) { }
        #endregion


        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // Copies the description only when Stock changes on an unsaved record to a non-null
            // value. Saved records keep their own description, and clearing Stock leaves the
            // description unchanged.
            if (propertyName == nameof(Stock))
            {
                if (IsNew)
                {
                    if (newValue != null)
                    {
                        Description = ((Stocks)newValue).Description;
                    }
                }
            }
        }

        private int fId;
        [Key(true), Browsable(false)]
        public int Id
        {
            get
            {
                return fId;
            }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }
        [Browsable(false)]
        public bool IsNew { get { return this.Session.IsNewObject(this); } }
        private Stocks fStock;

        [Association("StockSubcodesReferencesStocks")]
        [ImmediatePostData]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '')")]
        [Persistent("StockId")]
        public Stocks Stock
        {
            get
            {
                return fStock;
            }
            set
            {
                SetPropertyValue(nameof(Stock), ref fStock, value);
            }
        }

        private string fSubcode;
        /// <summary>
        /// Uniqueness is enforced twice, by a validation rule and by a unique database index on the
        /// VARCHAR(50) column.
        /// </summary>
        [RuleRequiredField, RuleUniqueValue]
        [DbType("VARCHAR(50)"),
        Indexed(Name = "IX_StockSubcodes_Subcode", Unique = true)]
        public string Subcode
        {
            get
            {
                return fSubcode;
            }
            set
            {
                SetPropertyValue(nameof(Subcode), ref fSubcode, value);
            }
        }
        private string fDescription;
        [DbType("NVARCHAR(1000)")]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }
        private decimal fSellingPrice;
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [ExcelTemplateMember]
        [SellingPriceMember]
        [DbType("DECIMAL(28,8)")]
        public decimal SellingPrice
        {
            get
            {
                return fSellingPrice;
            }
            set
            {
                SetPropertyValue(nameof(SellingPrice), ref fSellingPrice, value);
            }
        }
        private decimal fPurchasePrice;
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [ExcelTemplateMember]
        [UnitCostMember]
        [DbType("DECIMAL(28,8)")]
        public decimal PurchasePrice
        {
            get
            {
                return fPurchasePrice;
            }
            set
            {
                SetPropertyValue("PurchasePrice", ref fPurchasePrice, value);
            }
        }
        private string fBarCode;
        [XafDisplayName("Barcode")]
        [RuleUniqueValue(TargetCriteria = "Not IsNullOrEmpty(" + nameof(BarCode) + ")")]
        [ExcelTemplateMember]
        [DbType("NVARCHAR(100)")]
        public string BarCode
        {
            get
            {
                return fBarCode;
            }
            set { SetPropertyValue(nameof(BarCode), ref fBarCode, value); }
        }
        private decimal? _lastSellingPrice;
        [NonPersistent]
        [EditorAlias("PricePropertyEditor")]
        [SellingPriceMember]
        [VisibleInListView(false)]
        public decimal LastSellingPrice
        {
            get
            {

                // The first read stores the result, and later reads reuse it. A subcode read while
                // still new caches 0, so that instance keeps returning 0 even after it is saved.
                if (!_lastSellingPrice.HasValue)
                {
                    decimal pricePreDiscountVatLocal = default;
                    if (!IsNew)
                    {
                        StockPriceHelper.GetLastSellingPrice(Session, this, out pricePreDiscountVatLocal);
                    }
                    _lastSellingPrice = pricePreDiscountVatLocal;
                }
                return _lastSellingPrice.Value;
            }
        }

        private decimal? _lastPurchasePrice;
        [NonPersistent]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember]
        [VisibleInListView(false)]
        public decimal LastPurchasePrice
        {
            get
            {

                // Follows the same caching as LastSellingPrice. New records report 0 without
                // asking StockPriceHelper.
                if (!_lastPurchasePrice.HasValue)
                {
                    decimal pricePreDiscountVatLocal = default;
                    if (!IsNew)
                    {
                       
                        StockPriceHelper.GetLastPurchasePrice(Session, this, out pricePreDiscountVatLocal);
                    }
                    _lastPurchasePrice = pricePreDiscountVatLocal;
                }
                return _lastPurchasePrice.Value;
            }
        }

        private decimal? _lastPurchasePriceWithLandingCost;
        [NonPersistent]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember]
        [XafDisplayName("Last Purchased Price With Landing Cost")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public decimal LastPurchasePriceWithLandingCost
        {
            get
            {

                if (!_lastPurchasePriceWithLandingCost.HasValue)
                {
                    decimal pricePreDiscountVatLocal = default;
                    if (!IsNew)
                    {
                        // With the landing cost module enabled, landing cost is included.
                        // Otherwise this falls back to the plain last purchase price, the same
                        // figure LastPurchasePrice gives.
                        if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.LandingCost, ModuleType.Main))
                            StockPriceHelper.GetLastPurchasePriceWithLandingCost(Session, this, out pricePreDiscountVatLocal);
                        else
                            StockPriceHelper.GetLastPurchasePrice(Session, this, out pricePreDiscountVatLocal);
                    }
                    _lastPurchasePriceWithLandingCost = pricePreDiscountVatLocal;
                }
                return _lastPurchasePriceWithLandingCost.Value;
            }
        }

        /// <summary>
        /// The setter casts with "as", so assigning a master that is not a Stocks instance clears
        /// Stock.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject { get => this.Stock; set => this.Stock = value as Stocks; }
    }
}
