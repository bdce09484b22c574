/*
 * Collects the stock-item settings: the code pattern, costing method, six numeric precisions, the
 * default unit code and several switches. Most values sit in backing fields written through
 * SetPropertyValue. StocksPackingUOMSummary instead keeps its value in the base class's property
 * store, read and written by name. The precision setters and the unit-code setter filter their
 * input before storing it, while the other setters store whatever they receive.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Common;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
	/// <summary>
	/// Settings page for stock items: code format, costing, precisions and default unit.
	/// </summary>
	[DevExpress.Xpo.NonPersistent]
	[DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
	public class StockOptions : BaseSystemOptions
	{
        /// <summary>
        /// Only three fields have initialisers: the costing method (WA), the unit price precision
        /// (2) and the UOM code (UNIT(S)). The rest start at false, 0 or null. So the code format
        /// starts null rather than A-000, StockPricePrecision and StockValuePrecision start at 0
        /// rather than 2, and AllowUpdatePriceFromPriceInquiry starts false rather than true.
        /// </summary>
        public StockOptions(Session session) : base(session) { }

		private string _AutoGenerateStockCodeFormat;
		[Category("Stocks")]
		[DisplayName("Stock Code Format")]
		[CasingAttribute(CharacterCasing.Upper)]
        [ DefaultValue("A-000")]
        [ToolTip("A: an alphanumeric character, will be copied from its category/group/class code.\r\n0...0: auto generated running number.")]
		public string AutoGenerateStockCodeFormat
		{
			get { return _AutoGenerateStockCodeFormat; }
			// Upper-casing is requested only through the Casing attribute. A value assigned in
			// code is stored exactly as given, because the setter neither changes its case nor
			// checks its pattern.
			set
			{
				SetPropertyValue("AutoGenerateStockCodeFormat", ref _AutoGenerateStockCodeFormat, value);

			}
		}

		/// <summary>
		/// Field is initialised to WA so the runtime value matches the declared default.
		/// </summary>
		CostingMethod _costingMethod = CostingMethod.WA;
		[Category("Stocks")]
		[DisplayName("Costing Method")]
		[DefaultValue(CostingMethod.WA)]
		[ToolTip("Choose stock costing method.")]
		public CostingMethod StockCostingMethod
		{
			get { return _costingMethod; }
			set
			{
				SetPropertyValue(nameof(StockCostingMethod), ref _costingMethod, value);
			}
		}

		/// <summary>
		/// No DefaultValue is declared here, unlike the other precisions; the field starts at 0.
		/// </summary>
		int _StockQtyPrecision;
		[Category("Stocks")]
		[DisplayName("Qty Precision")]
		public int StockQtyPrecision
		{
			get { return _StockQtyPrecision; }
			set
			{
				// Out-of-range values from 0 to 8 are ignored silently, keeping the previous
				// value.
				if (value >= 0 && value <= 8) SetPropertyValue("StockQtyPrecision", ref _StockQtyPrecision, value);

			}
		}

		int _StockPricePrecision;
		[Category("Stocks")]
		[DefaultValue(2)]
		[DisplayName("Price Precision")]
		public int StockPricePrecision
		{
			// Trace: with 0 stored, assigning 4 stores 4; assigning 9 next fails the test, and 4
			// remains.
			get { return _StockPricePrecision; }
			set
			{
				if (value >= 0 && value <= 8) SetPropertyValue("StockPricePrecision", ref _StockPricePrecision, value);

			}
        }

        /// <summary>
        /// Hidden from the UI and starts at 2; the lower bound is 2, not 0, so setting 0 or 1 is
        /// ignored.
        /// </summary>
        int _unitPricePrecision = 2;
        [Category("Stocks")]
        [Browsable(false)]
        public int StockUnitPricePrecision
        {
            get { return _unitPricePrecision; }
            set
            {
                if (value >= 2 && value <= 8) SetPropertyValue("StockUnitPricePrecision", ref _unitPricePrecision, value);

            }
        }

        int _StockWeightPrecision;
		[Category("Stocks")]
		[DefaultValue(0)]
		[DisplayName("Weight Precision")]
		public int StockWeightPrecision
		{
			get { return _StockWeightPrecision; }
			set
			{
				if (value >= 0 && value <= 8)
				{
					SetPropertyValue("StockWeightPrecision", ref _StockWeightPrecision, value);
				}
			}
		}

		/// <summary>
		/// The string passed to SetPropertyValue repeats the property's own spelling,
		/// StockVolumnPrecision, so the literal and the property name must stay identical.
		/// </summary>
		int _StockVolumnPrecision;
		[Category("Stocks")]
		[DefaultValue(0)]
		[DisplayName("Volume Precision")]
		public int StockVolumnPrecision
		{
			get { return _StockVolumnPrecision; }
			set
			{
				if (value >= 0 && value <= 8)
				{
					SetPropertyValue("StockVolumnPrecision", ref _StockVolumnPrecision, value);
				}
			}
		}

        /// <summary>
        /// Starts as "UNIT(S)" to match the declared default.
        /// </summary>
        string _stockUOMCode = "UNIT(S)";
        [Category("Stocks")]
        [DisplayName("Default UOM")]
        [DefaultValue("UNIT(S)")]
        public string StockUOMCode
        {
            get { return _stockUOMCode; }
            set
            {
                // Null or empty input is ignored, so the default unit can never be cleared to
                // blank.
                if (!string.IsNullOrEmpty(value))
                {
                    SetPropertyValue("StockUOMCode", ref _stockUOMCode, value);
                }
            }
        }

        /// <summary>
        /// Read-only constant exposed as a property; it has no setter, so it is never stored.
        /// </summary>
        [Category("Stocks")]
        public string Digit { get { return "1234567890."; } }

        /// <summary>
        /// The setter stores the string as given, whatever its length; the figure 11 appears only
        /// in the Size attribute.
        /// </summary>
        string _SecretCode;
		[Category("Stocks")]
		[DisplayName("Code")]
		[Size(11)]
		public string SecretCode
		{
			get { return _SecretCode; }
			set
			{
				SetPropertyValue("SecretCode", ref _SecretCode, value);
			}
		}

		bool _ShowStockSubcodes;
		[Category("Stocks")]
		[DisplayName("Show Stock Sub-Code")]
		[DefaultValue(false)]
		[SysaVelModule3Member(ModuleValue3.OtherVersion2)]
		[ImmediatePostData]
		public bool ShowStockSubcodes
		{
			get { return _ShowStockSubcodes; }
			set
			{
				SetPropertyValue("ShowStockSubcodes", ref _ShowStockSubcodes, value);
			}
		}

		bool _AllowedMultipleRowTransfers;
		[Category("Stocks")]
		[DisplayName("Allowed Multiple Row Transfers")]
		[DefaultValue(false)]
		[ImmediatePostData]
		public bool AllowedMultipleRowTransfers
		{
			get { return _AllowedMultipleRowTransfers; }
			set
			{
				SetPropertyValue("AllowedMultipleRowTransfers", ref _AllowedMultipleRowTransfers, value);
			}
		}

		/// <summary>
		/// The declared default is true, but the field has no initialiser and so starts false.
		/// </summary>
		bool _AllowUpdatePriceFromPriceInquiry;
		[Category("Stocks")]
		[DisplayName("Update Price from Price Inquiry (F2)")]
		[DefaultValue(true)]
		[ImmediatePostData]
		public bool AllowUpdatePriceFromPriceInquiry
		{
			get { return _AllowUpdatePriceFromPriceInquiry; }
			set
			{
				SetPropertyValue("AllowUpdatePriceFromPriceInquiry", ref _AllowUpdatePriceFromPriceInquiry, value);
			}
		}

		bool _AllowEditStockBundle;
		[Category("Stocks")]
		[DisplayName("Allow to edit Stock Bundle")]
		[DefaultValue(false)]
		[ImmediatePostData]
		public bool AllowEditStockBundle
		{
			get { return _AllowEditStockBundle; }
			set
			{
				SetPropertyValue("AllowEditStockBundle", ref _AllowEditStockBundle, value);
			}
		}

		/// <summary>
		/// This property has no backing field and is read and written by name through the base
		/// class's property store. It names System.ComponentModel.DisplayName and DefaultValue
		/// explicitly, whereas the bare DisplayName used elsewhere in this file resolves to
		/// DevExpress.Xpo's attribute through the using alias.
		/// </summary>
		[Category("Stocks")]
		[SysaVelModule3Member(ModuleValue3.OtherVersion)]
        [System.ComponentModel.DisplayName("Packing UOM Summary")]
        [System.ComponentModel.DefaultValue(false)]
        [ImmediatePostData]
        public bool StocksPackingUOMSummary
        {
            get { return GetPropertyValue<bool>(nameof(StocksPackingUOMSummary)); }
            set { SetPropertyValue(nameof(StocksPackingUOMSummary), value); }
        }

        int _StockValuePrecision;
        [Category("Stocks")]
        [DefaultValue(2)]
        [DisplayName("Stock Value Precision")]
        public int StockValuePrecision
        {
            get { return _StockValuePrecision; }
            set
            {
                // Both bounds are inclusive: 0 and 8 are stored, while -1 and 9 are dropped.
                if (value >= 0 && value <= 8) 
					SetPropertyValue("StockValuePrecision", ref _StockValuePrecision, value);

            }
        }

        /// <summary>
        /// No Category attribute, so this appears outside the "Stocks" group.
        /// </summary>
        bool _NotAllowedModifyQuantityInStockAssembly;
        [DefaultValue(false)]
        [DisplayName("Not Allowed to edit quantity - Stock Assembly")]
        [ImmediatePostData]
        public bool NotAllowedModifyQuantityInStockAssembly
        {
            get { return _NotAllowedModifyQuantityInStockAssembly; }
            set
            {
                SetPropertyValue("NotAllowedModifyQuantityInStockAssembly", ref _NotAllowedModifyQuantityInStockAssembly, value);
            }
        }

        /// <summary>
        /// Counterpart of the assembly switch above for disassembly. It also has no Category, and
        /// it starts false, matching its declared default.
        /// </summary>
        bool _NotAllowedModifyQuantityInStockDisassembly;
        [DefaultValue(false)]
        [DisplayName("Not Allowed to edit quantity - Stock Disassembly")]
        [ImmediatePostData]
        public bool NotAllowedModifyQuantityInStockDisassembly
        {
            get { return _NotAllowedModifyQuantityInStockDisassembly; }
            set
            {
                SetPropertyValue("NotAllowedModifyQuantityInStockDisassembly", ref _NotAllowedModifyQuantityInStockDisassembly, value);
            }
        }
    }
}
