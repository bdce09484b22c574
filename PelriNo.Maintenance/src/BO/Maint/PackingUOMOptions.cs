/*
 * Groups the packing-unit settings for the sales, purchase and stock modules: a switch, a packing
 * decimal count, a packing-quantity decimal count and an auto-recalculate switch for each module,
 * plus two fixed caption strings. Every stored value lives in a backing field that is written
 * through SetPropertyValue under a property name given as a string literal. No setter checks or
 * changes its input.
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
	/// Settings page for packing units, with one switch and two precisions per module: sales,
	/// purchase and stock.
	/// </summary>
	[DevExpress.Xpo.NonPersistent]
	[DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
	public class PackingUOMOptions : BaseSystemOptions
	{
        /// <summary>
        /// Sets nothing, so all nine switches start false and all six decimal counts start at 0.
        /// That matches the declared defaults except for the three auto-recalculate switches, whose
        /// declared default is true.
        /// </summary>
        public PackingUOMOptions(Session session) : base(session) { }

		bool _UsePackingUOMInSales;
		[Category("Stocks")]
		[DisplayName("Use Packing UOM in Sales Module")]
		[DefaultValue(false)]
		[ImmediatePostData]
		public bool UsePackingUOMInSales
		{
			get { return _UsePackingUOMInSales; }
			set
			{
				// The name is a string literal, not nameof. If the property is renamed, this
				// literal has to be edited by hand, or change notifications will keep carrying the
				// old name.
				SetPropertyValue("UsePackingUOMInSales", ref _UsePackingUOMInSales, value);
			}
		}

		bool _UsePackingUOMInPurchase;
		[Category("Stocks")]
		[DisplayName("Use Packing UOM in Purchase Module")]
		[DefaultValue(false)]
		[ImmediatePostData]
		public bool UsePackingUOMInPurchase
		{
			get { return _UsePackingUOMInPurchase; }
			set
			{
				SetPropertyValue("UsePackingUOMInPurchase", ref _UsePackingUOMInPurchase, value);
			}
		}

		bool _UsePackingUOMInStock;
		[Category("Stocks")]
		[DisplayName("Use Packing UOM in Stock Module")]
		[DefaultValue(false)]
		[ImmediatePostData]
		public bool UsePackingUOMInStock
		{
			get { return _UsePackingUOMInStock; }
			set
			{
				SetPropertyValue("UsePackingUOMInStock", ref _UsePackingUOMInStock, value);
			}
		}

		/// <summary>
		/// The setter stores any int it is given. The 0 to 8 range is declared only through
		/// ValueRange, unlike the StockOptions precisions, which test the range in their setters.
		/// </summary>
		int _PackingDecimalPointInSales;
		[Category("Stocks")]
		[DefaultValue(0)]
		[ValueRange(0, 8)]
		public int PackingDecimalPointInSales
		{
			get { return _PackingDecimalPointInSales; }
			set
			{
				// Example: assigning 12 stores 12 here, because nothing stands between the value
				// and SetPropertyValue.
				SetPropertyValue("PackingDecimalPointInSales", ref _PackingDecimalPointInSales, value);
			}
		}

		int _PackingDecimalPointInPurchase;
		[Category("Stocks")]
		[DefaultValue(0)]
		[ValueRange(0, 8)]
		public int PackingDecimalPointInPurchase
		{
			get { return _PackingDecimalPointInPurchase; }
			set
			{
				SetPropertyValue("PackingDecimalPointInPurchase", ref _PackingDecimalPointInPurchase, value);
			}
		}

		int _PackingDecimalPointInStock;
		[Category("Stocks")]
		[DefaultValue(0)]
		[ValueRange(0, 8)]
		public int PackingDecimalPointInStock
		{
			get { return _PackingDecimalPointInStock; }
			set
			{
				SetPropertyValue("PackingDecimalPointInStock", ref _PackingDecimalPointInStock, value);
			}
		}

		/// <summary>
		/// Separate from PackingDecimalPointInSales: that one sets decimals for the packing value,
		/// this one for the packing quantity.
		/// </summary>
		int _PackingQtyDecimalPointInSales;
		[Category("Stocks")]
		[DefaultValue(0)]
		[ValueRange(0, 8)]
		public int PackingQtyDecimalPointInSales
		{
			get { return _PackingQtyDecimalPointInSales; }
			set
			{
				SetPropertyValue("PackingQtyDecimalPointInSales", ref _PackingQtyDecimalPointInSales, value);
			}
		}

		int _PackingQtyDecimalPointInPurchase;
		[Category("Stocks")]
		[DefaultValue(0)]
		[ValueRange(0, 8)]
		public int PackingQtyDecimalPointInPurchase
		{
			get { return _PackingQtyDecimalPointInPurchase; }
			set
			{
				SetPropertyValue("PackingQtyDecimalPointInPurchase", ref _PackingQtyDecimalPointInPurchase, value);
			}
		}

		int _PackingQtyDecimalPointInStock;
		[Category("Stocks")]
		[DefaultValue(0)]
		[ValueRange(0, 8)]
		public int PackingQtyDecimalPointInStock
		{
			get { return _PackingQtyDecimalPointInStock; }
			set
			{
				SetPropertyValue("PackingQtyDecimalPointInStock", ref _PackingQtyDecimalPointInStock, value);
			}
		}

		/// <summary>
		/// Fixed caption texts; read-only, so they are never stored.
		/// </summary>
		public string Lbl_Packing => "Packing";
		/// <summary>
		/// Both labels are expression-bodied, so they have no backing field and return the same
		/// literal on every read.
		/// </summary>
		public string Lbl_Qty => "P. Qty";

		/// <summary>
		/// The declared default is true, but the bool field starts false unless something else sets
		/// it.
		/// </summary>
		bool _AutoRecalculatePackingSales;
		[Category("Stocks")]
		[DisplayName("Automatically Re-Calculate Packing To Transfer Document in Sales Module")]
		[DefaultValue(true)]
		[ImmediatePostData]
		public bool AutoRecalculatePackingSales
		{
			get { return _AutoRecalculatePackingSales; }
			set
			{
				SetPropertyValue("AutoRecalculatePackingSales", ref _AutoRecalculatePackingSales, value);
			}
		}

		bool _AutoRecalculatePackingPurchase;
		[Category("Stocks")]
		[DisplayName("Automatically Re-Calculate Packing To Transfer Document in Purchase Module")]
		[DefaultValue(true)]
		[ImmediatePostData]
		public bool AutoRecalculatePackingPurchase
		{
			get { return _AutoRecalculatePackingPurchase; }
			set
			{
				SetPropertyValue("AutoRecalculatePackingPurchase", ref _AutoRecalculatePackingPurchase, value);
			}
		}

		bool _AutoRecalculatePackingStock;
		[Category("Stocks")]
		[DisplayName("Automatically Re-Calculate Packing To Transfer Document in Stock Module")]
		[DefaultValue(true)]
		[ImmediatePostData]
		public bool AutoRecalculatePackingStock
		{
			get { return _AutoRecalculatePackingStock; }
			set
			{
				// ImmediatePostData posts a toggle of this switch to the object at once, so
				// anything reacting to the change runs before the editor loses focus.
				SetPropertyValue("AutoRecalculatePackingStock", ref _AutoRecalculatePackingStock, value);
			}
		}
	}
}
