/*
 * Rounds a quantity to the number of decimal places stored in system data. It picks the sales,
 * purchase or stock setting according to ObjectType and passes 0 as the default for each lookup.
 */
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System;

namespace PelriNo.Common
{
    public class QtyRounding : IRounding
    {
        #region IRounding Members

        public decimal Roundup(Session session, decimal value)
        {
            int decimalPlace = 0;
            // Matching is by exact type equality, so null or a concrete item class falls through
            // to the stock precision.
            if (ObjectType == typeof(BO.IStockSalesItem))
                decimalPlace = SystemData.GetSystemData<int>(session, "SalesQtyPrecision", 0);
            else if (ObjectType == typeof(BO.IStockPurchaseItem))
                decimalPlace = SystemData.GetSystemData<int>(session, "PurchaseQtyPrecision", 0);
            else
                decimalPlace = SystemData.GetSystemData<int>(session, "StockQtyPrecision", 0);

            return AdjustmentHelper.RoundUp(value, decimalPlace, MidpointRounding.AwayFromZero);
        }

        public Type ObjectType { get; set; }

        #endregion
    }
}
