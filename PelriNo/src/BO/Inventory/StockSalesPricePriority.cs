/*
 * Stores one selling price priority entry: a price type, its position (shown as Priority and
 * read-only in views) and an on/off switch. StockSalesPriceHistory.GetSellingPrice counts only
 * enabled rows, orders them by Pos, and uses the UOM and PricingRules rows as cutoffs. History of
 * types at or behind a cutoff is ignored, and a missing cutoff row counts as position 0, meaning
 * no cutoff.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

namespace PelriNo.BO.Inventory
{
	[NavigationItem("Sales")]
	[SysaVelModule(new[] { ModuleValue.Sales })]
	[DefaultListViewOptions(true, NewItemRowPosition.None)]
	[XafDisplayName("Selling Price Priority")]
	[ImageName("BO_PriceBook_Priority")]
	[ProcessCurrentObject(false)]
	public class StockSalesPricePriority : BaseObject, IStockPricePriority, IPosition
	{
		private bool _Enabled;

		
		private int _Pos;

		private StockSalesPriceType _PriceType;

		public StockSalesPricePriority(Session session) : base(session) { }

		[XafDisplayName("Priority")]
		[ModelDefault("AllowEdit", "False")]
		public int Pos
		{
			get { return _Pos; }
			set { SetPropertyValue("Pos", ref _Pos, value); }
		}

		[ModelDefault("AllowEdit", "False")]
		public StockSalesPriceType PriceType
		{
			get { return _PriceType; }
			set { SetPropertyValue<StockSalesPriceType>("PriceType", ref _PriceType, value); }
		}

		// ImmediatePostData posts each toggle to the object at once rather than when the editor
		// loses focus.
		[ImmediatePostData]
		public bool Enabled
		{
			get { return _Enabled; }
			set { SetPropertyValue("Enabled", ref _Enabled, value); }
		}
	}
}
