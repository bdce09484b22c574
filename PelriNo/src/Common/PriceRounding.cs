/*
 * Rounds a price to the number of decimal places stored in system data. It picks the sales,
 * purchase or stock setting according to ObjectType and passes 2 as the default for each lookup.
 */
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System;

namespace PelriNo.Common
{
    public class PriceRounding : IRounding
    {
        #region IRounding Members

        public decimal Roundup(Session session, decimal value)
        {
            int decimalPlace = 0;
            // ObjectType must be exactly the interface type; any other type, including null or a
            // concrete class, uses the stock setting.
            if (ObjectType == typeof(BO.IStockSalesItem))
                decimalPlace = SystemData.GetSystemData<int>(session, "SalesPricePrecision", 2);
            else if (ObjectType == typeof(BO.IStockPurchaseItem))
                decimalPlace = SystemData.GetSystemData<int>(session, "PurchasePricePrecision", 2);
            else
                decimalPlace = SystemData.GetSystemData<int>(session, "StockPricePrecision", 2);

            return AdjustmentHelper.RoundUp(value, decimalPlace, MidpointRounding.AwayFromZero);
        }

        public Type ObjectType { get; set; }

        #endregion
    }
}
