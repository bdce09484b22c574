/*
 * Stores one purchase price priority entry: a price type, its position (shown as Priority and
 * read-only in views) and an on/off switch. The entries are listed under Purchases in a list view
 * with no new-item row. The class only persists these three fields and has no logic of its own.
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
	[NavigationItem("Purchases")]
	[SysaVelModule(new[] { ModuleValue.Purchase_Cost })]
	[DefaultListViewOptions(true, NewItemRowPosition.None)]
	[XafDisplayName("Purchase Cost Priority")]
	[ImageName("BO_PriceBook_Priority")]
	[ProcessCurrentObject(false)]
	public class StockPurchasePricePriority : BaseObject, IStockPricePriority, IPosition
	{
		private int _Pos;
		
		private bool _Enabled;
		private StockPurchasePriceType _PriceType;

		public StockPurchasePricePriority(Session session) : base(session) { }

		[XafDisplayName("Priority")]
		[ModelDefault("AllowEdit", "False")]
		public int Pos
		{
			get { return _Pos; }
			set { SetPropertyValue("Pos", ref _Pos, value); }
		}

		[ModelDefault("AllowEdit", "False")]
		public StockPurchasePriceType PriceType
		{
			get { return _PriceType; }
			set { SetPropertyValue<StockPurchasePriceType>("PriceType", ref _PriceType, value); }
		}

		// ImmediatePostData posts each toggle to the object right away instead of waiting for the
		// editor to lose focus.
		[ImmediatePostData]
		public bool Enabled
		{
			get { return _Enabled; }
			set { SetPropertyValue("Enabled", ref _Enabled, value); }
		}

		
	}
}
