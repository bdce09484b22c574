/*
 * Holds the sales settings on an XPO object whose setters all go through SetPropertyValue. The two
 * precision properties check their range in the setter and keep their values in fields, as do
 * UpdateDOUnitPrice and UpdateLastSellingPrice. The other options keep theirs in the base property
 * bag, read with GetPropertyValue by property name, so they have no field of their own. Three
 * options also carry SysaVelModule attributes.
 */
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.AR;
using PelriNo.Common;
using DevExpress.ExpressApp.DC;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Settings page for sales precision, discounts, barcode scanning and pricing options.
    /// </summary>
    [NonPersistent()]
    [ModelDefault("HideToolBar", "True")]
    public class SalesOptions : BaseSystemOptions
    {
        /// <summary>
        /// Only forwards the session; the field-backed options here start at their type defaults, 0
        /// or false, until they are loaded or set.
        /// </summary>
        public SalesOptions(Session session) : base(session)
        {

        }

        /// <summary>
        /// Both precision fields hold a count of decimal digits, and their setters keep that count
        /// within 0 to 8.
        /// </summary>
        private int _SalesQtyPrecision;
        private int _SalesPricePrecision;
        private bool _SalesUpdateDOUnitPrice;
        private bool _UpdateLastSellingPrice;

        [DisplayName("Qty Precision"), Category("Sales")]
        [DefaultValue(0)]
        public int SalesQtyPrecision
        {
            get
            {
                return _SalesQtyPrecision;
            }
            set
            {
                // Values outside 0 to 8 are ignored with no message and the old value stays.
                if (value >= 0 && value <= 8)
                {
                    // For example, setting 9 or -1 does nothing, while 3 shows a quantity as
                    // 1.000.
                    SetPropertyValue(nameof(SalesQtyPrecision), ref _SalesQtyPrecision, value);
                }
            }
        }

        [DisplayName("Price Precision"), Category("Sales")]
        [DefaultValue(2)]
        public int SalesPricePrecision
        {
            get
            {
                return _SalesPricePrecision;
            }
            set
            {
                // Same 0 to 8 range as quantity precision; 2 shows a price as 10.00.
                if (value >= 0 && value <= 8)
                    SetPropertyValue(nameof(SalesPricePrecision), ref _SalesPricePrecision, value);
            }
        }

        /// <summary>
        /// ImmediatePostData pushes each toggle to the object at once.
        /// </summary>
        [DisplayName("Automatically Update Unit Price In Delivery Order"), Category("Sales")]
        [ImmediatePostData()]
        public bool UpdateDOUnitPrice
        {
            // The backing field has a different name from the property, so renames must change
            // both by hand.
            get { return _SalesUpdateDOUnitPrice; }
            set { SetPropertyValue(nameof(UpdateDOUnitPrice), ref _SalesUpdateDOUnitPrice, value); }
        }

        /// <summary>
        /// The bag key comes from nameof here and in the options below, so the key follows a
        /// property rename, unlike a string literal.
        /// </summary>
        [DisplayName("Discount Method"), Category("Sales")]
        [DefaultValue(DiscountMethod.Value)]
        public DiscountMethod SalesDiscountMethod
        {
            // Kept in the base property bag; DefaultValue only affects the model, not the stored
            // value.
            get { return GetPropertyValue<DiscountMethod>(nameof(SalesDiscountMethod)); }
            set { SetPropertyValue(nameof(SalesDiscountMethod), value); }
        }

        [DisplayName("Allow use Discount per unit"), Category("Sales")]
        [DefaultValue(false)]
        [ToolTip("If this option is enabled, system will allow you update the Discount per quantity of unit price.")]
        [ImmediatePostData()]
        public bool AllowSalesDiscountPerUnitPrice
        {
            get { return GetPropertyValue<bool>(nameof(AllowSalesDiscountPerUnitPrice)); }
            set { SetPropertyValue(nameof(AllowSalesDiscountPerUnitPrice), value); }
        }

        /// <summary>
        /// Carries SysaVelModule2Member with ItemAdvancedBarcoding; the serial number and packing
        /// options below carry the 1 and 3 variants, each with its own value.
        /// </summary>
        [DisplayName("Allow Scan Batch No."), Category("Sales")]
        [SysaVelModule2Member(ModuleValue2.ItemAdvancedBarcoding)]
        [DefaultValue(false)]
        [ToolTip("If this option is enabled, system will allow you to scan Batch No. as Barcode.")]
        [ImmediatePostData()]
        public bool AllowScanBatchNo
        {
            get { return GetPropertyValue<bool>(nameof(AllowScanBatchNo)); }
            set { SetPropertyValue(nameof(AllowScanBatchNo), value); }
        }

       

        [DisplayName("Allow Scan Serial No."), Category("Sales")]
        [SysaVelModule1Member(ModuleValue.ItemSerialNo)]
        [DefaultValue(false)]
        [ToolTip("If this option is enabled, system will allow you to scan Serial No. as Barcode.")]
        [ImmediatePostData()]
        public bool AllowScanSerialNo
        {
            get { return GetPropertyValue<bool>(nameof(AllowScanSerialNo)); }
            set { SetPropertyValue(nameof(AllowScanSerialNo), value); }
        }

        [DisplayName("Selling Price Verification Checking on Save"), Category("Sales")]
        [DefaultValue(false)]
        [ToolTip("If this option is enabled, system will verify the selling prices when saving.")]
        [ImmediatePostData()]
        public bool SellingPriceVerificationOnSave
        {
            get { return GetPropertyValue<bool>(nameof(SellingPriceVerificationOnSave)); }
            set { SetPropertyValue(nameof(SellingPriceVerificationOnSave), value); }
        }

        /// <summary>
        /// The only option on this page whose DefaultValue is true.
        /// </summary>
        [DisplayName("Allow use Service Cost per unit"), Category("Sales")]
        [DefaultValue(true)]
        [ImmediatePostData()]
        public bool AllowServiceCostPerUnit
        {
            get { return GetPropertyValue<bool>(nameof(AllowServiceCostPerUnit)); }
            set { SetPropertyValue(nameof(AllowServiceCostPerUnit), value); }
        }

        [DisplayName("Packing UOM Summary"), Category("Sales")]
        [DefaultValue(false)]
        [SysaVelModule3Member(ModuleValue3.ItemPackingUOM)]
        [ImmediatePostData()]
        public bool SalesPackingUOMSummary
        {
            get { return GetPropertyValue<bool>(nameof(SalesPackingUOMSummary)); }
            set { SetPropertyValue(nameof(SalesPackingUOMSummary), value); }
        }

        /// <summary>
        /// Field-backed, unlike its bag-backed neighbours, so it starts false in a fresh instance.
        /// </summary>
        [DisplayName("Update Last Selling Price when search Stock item in transaction"), Category("Sales")]
        [DefaultValue(false)]
        [ImmediatePostData()]
        public bool UpdateLastSellingPrice
        {
            get => _UpdateLastSellingPrice;
            set
            {
                SetPropertyValue(nameof(UpdateLastSellingPrice), ref _UpdateLastSellingPrice, value);
            }
        }

    }
}
