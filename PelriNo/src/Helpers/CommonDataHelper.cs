/*
 * Turns precision settings read from SystemData into composite format strings for stock, sales and
 * purchase quantities and prices, and raises data object events through the shared dispatcher.
 * Each format getter reads its own precision key and builds the same "{0:nX}" pattern, which
 * callers pass to string.Format.
 */
using BS.BO.BatchNumber;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using SYSAVEL.ERP.Sys.Plugin.Events.DataObjectEvent;

namespace PelriNo.Helpers
{
    public static class CommonDataHelper
    {
        public static string GetStockQtyFormat()
        {
            // With a precision of 2 the result is "{0:n2}", which shows 1234.5 as 1,234.50 under
            // an English culture. A precision of 0 gives "{0:n0}", which shows whole numbers.
            int decimalPlace = SystemData.GetSystemData<int>(null, SystemData.SDC_StockQtyPrecision, 0);
            return "{0:n" + decimalPlace + "}";
        }

        public static string GetStockPriceFormat()
        {
            int decimalPlace = SystemData.GetSystemData<int>(null, SystemData.SDC_StockPricePrecision, 0);
            return "{0:n" + decimalPlace + "}";
        }

        public static string GetSalesQtyFormat()
        {
            int decimalPlace = SystemData.GetSystemData<int>(null, SystemData.SDC_SalesQtyPrecision, 0);
            return "{0:n" + decimalPlace + "}";
        }

        public static string GetSalesPriceFormat()
        {
            int decimalPlace = SystemData.GetSystemData<int>(null, SystemData.SDC_SalesPricePrecision, 0);
            return "{0:n" + decimalPlace + "}";
        }

        public static string GetPurchaseQtyFormat()
        {
            int decimalPlace = SystemData.GetSystemData<int>(null, SystemData.SDC_PurchaseQtyPrecision, 0);
            return "{0:n" + decimalPlace + "}";
        }

        public static string GetPurchasePriceFormat()
        {
            int decimalPlace = SystemData.GetSystemData<int>(null, SystemData.SDC_PurchasePricePrecision, 0);
            return "{0:n" + decimalPlace + "}";
        }

        public static void DispatchDataObjectEvent(DataEventType eventType, object sender, object data)
        {
            // Because the invoke is null-conditional, the event is dropped without error when no
            // handler is attached to DataEventHandler.
            var eventArg = new DataObjectEventArgs(eventType, data, null);
            Components.EventDispatchers.DataEventHandler?.Invoke(sender, eventArg);
        }
    }
}
