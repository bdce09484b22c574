/*
 * Persistent record that pairs one stock cost price type with a priority position and an on/off
 * switch, shown in a list view with no inline new-item row. Pos and PriceType are read-only in
 * generated views, so users only toggle Enabled, and ImmediatePostData pushes that change to the
 * object as soon as the editor changes it. All three values live in XPO's property store rather
 * than in backing fields.
 */
using System;

using DevExpress.Xpo;
using DevExpress.Persistent.Base;

using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

using DevExpress.Persistent.BaseImpl;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.BO.Inventory {
    [DefaultListViewOptions(true, NewItemRowPosition.None)]
    [ImageName("BO_PriceBook_Priority")]
    [NavigationItem("Stocks")]
    [DevExpress.ExpressApp.DC.XafDisplayName("Stock Cost Priority")]
    [SysaVelModule(ModuleValue.StockCost)]
    [Attributes.ProcessCurrentObject(false)]
    public class StockEntriesPricePriority : BaseObject, IStockPricePriority, IPosition {
        public StockEntriesPricePriority(Session session) : base(session) { }
        [DevExpress.ExpressApp.DC.XafDisplayName("Priority")]
        [ModelDefault("AllowEdit", "False")]
        public int Pos {
            get { return GetPropertyValue<int>(nameof(Pos)); }
            set { SetPropertyValue<int>(nameof(Pos), value); }
        }
        [ModelDefault("AllowEdit", "False")]
        public StockEntriesPriceType PriceType {
            get { return GetPropertyValue<StockEntriesPriceType>(nameof(PriceType)); }
            set { SetPropertyValue<StockEntriesPriceType>(nameof(PriceType), value); }
        }
        [ImmediatePostData]
        public Boolean Enabled {
            get { return GetPropertyValue<Boolean>(nameof(Enabled)); }
            set { SetPropertyValue<Boolean>(nameof(Enabled), value); }
        }
    }
}
