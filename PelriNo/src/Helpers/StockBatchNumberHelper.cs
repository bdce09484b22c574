/*
 * Builds the filter used to list the batch numbers of one stock item, adding BalanceQty > 0 when
 * the batch number setting hides zero balances.
 */
using BS.BO.BatchNumber;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.Stock;

namespace PelriNo.Helpers
{
    public static class StockBatchNumberHelper
    {
        public static CriteriaOperator GetStockBatchNumberCriteria(Session session, Stocks stock)
        {
            CriteriaOperator criteri = CriteriaOperator.Parse("");
            var batchNumberSetting = BatchNumberSetting.GetInstance(session);
            if (batchNumberSetting is not null && batchNumberSetting.HideZeroBalanceBatchNo)
                criteri = new BinaryOperator("BalanceQty", 0, BinaryOperatorType.Greater);

            // Without a stock, the balance condition is discarded and an empty parse is returned
            // instead of the combined filter.
            if (stock is not null)
                return CriteriaOperator.And(CriteriaOperator.Parse($"Stock.Id = ?", stock.Id), criteri);
            else
                return CriteriaOperator.Parse("");
        }
    }
}
