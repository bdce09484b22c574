using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys;

namespace PelriNo.BO.Stock
{
    // For more information: https://documentation.devexpress.com/Xaf/CustomDocument3248.htm.
    [DefaultClassOptions]
    [NavigationItem("Stocks"), ImageName("DiscountItem"), FriendlyKeyProperty(nameof(StockCode)), MapInheritance(MapInheritanceType.OwnTable), SysaVelModule(ModuleValue.Sales, ModuleValue.Purchases)]
    public class DiscountItems : Stocks
    {

        /// <summary>
        /// Discount items share the Stocks model but keep their own table through MapInheritance
        /// OwnTable.
        /// </summary>
        public DiscountItems(Session session)
            : base(session)
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place here code that is required for every new object creation within an Application.
            // Place the appropriate code in the loaded event handlers.

        }
        public override void AfterConstruction()
        {
            // The base defaults must run first so the two values below overwrite them.
            base.AfterConstruction();
            // Place here your initialization code.
            ItemTypeCode = "D";
            // Type "D" marks a discount item and keeps it out of every lookup that filters on an
            // empty ItemTypeCode; StockControl is off because these items are not counted in
            // stock.
            StockControl = false;
        }


    }
}
