/*
 * A stock item kind for subtotal rows, stored in the Stocks table; after the base defaults are
 * applied, construction sets item type T, turns stock control off and clears the account preset.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.Sys;

namespace PelriNo.BO.Stock
{
    [SysaVelModule(ModuleValue.Sales, ModuleValue.Inventory)]
    [NavigationItem("Stocks")]
    [FriendlyKeyProperty("StockCode")]
    [ImageName("Action_Totals_Row")]
    [DefaultClassOptions]
    [MapInheritance(MapInheritanceType.ParentTable)]
    public class SubtotalItems : Stocks
    {
        public SubtotalItems(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            this.ItemTypeCode = "T";
            this.StockControl = false;
            this.StockAccountPreset = null;
        }

    }
}
