/*
 * Sums the Amount field over the owner's collection of IStockTransactionItem elements by giving
 * SumCalculator the field name and overriding how that collection is found.
 */
using DevExpress.ExpressApp.DC;
using PelriNo.BO;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    /// <summary>
    /// Sums Amount across the collection of stock transaction items.
    /// </summary>
    public class StockTotalAmountCalculator : SumCalculator
    {
        private const string sumField = "Amount";
        public StockTotalAmountCalculator() : base(sumField)
        {

        }
              
        protected override IMemberInfo GetSumCollectionMember()
        {
            // The collection is picked by its element type, not by its member name.
            return FindCollectionMemberByType(typeof(IStockTransactionItem));
        }
    }
}
