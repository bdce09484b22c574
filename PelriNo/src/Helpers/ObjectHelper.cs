/*
 * Maps a table name to the business object type behind it, covering creditors, debtors, stock
 * master data and the AP, AR, GL, sales, purchase and stock documents. The lookup is a single
 * switch on the name.
 */
using System;

namespace PelriNo.Helpers
{
    public static class ObjectHelper
    {
        /// <summary>
        /// The match is exact and case-sensitive, so "stocks" or " Stocks" returns null, as does
        /// any name that is not listed. A null tableName matches no case and also returns null, so
        /// callers need to check the result before using it.
        /// </summary>
        public static Type GetObjectTypeByTableName(string tableName)
        {
            using (var session = new DevExpress.Xpo.Session())
            {
                // Most keys equal the class name, but a few differ: Payments maps to
                // BO.GL.Payment, Receipts to BO.GL.Receipt, GLAccounts to BO.GL.GLAccount and
                // Journals to BO.GL.Journal.
                switch (tableName)
                {
                    // Creditors, CreditorCategory and Purchasers resolve to AP master types;
                    // Bills, APDN and APCN further down resolve to AP documents.
                    case "Creditors":
                        return typeof(BO.AP.Creditors);
                    case "CreditorCategory":
                        return typeof(BO.AP.CreditorCategory);
                    case "Purchasers":
                        return typeof(BO.AP.Purchasers);
                    // Stock master tables come first. Stock documents such as StockAdjustments and
                    // StockTransfers are listed later, and FinishedGoodsProduces is the last
                    // entry.
                    case "Stocks":
                        return typeof(BO.Stock.Stocks);
                    case "StockCategories":
                        return typeof(BO.Stock.StockCategories);
                    case "StockGroups":
                        return typeof(BO.Stock.StockGroups);
                    case "StockClasses":
                        return typeof(BO.Stock.StockClasses);
                    case "StockLocations":
                        return typeof(BO.Stock.StockLocations);
                    // Debtor tables resolve to AR types, the counterpart of the creditor entries
                    // above.
                    case "Debtors":
                        return typeof(BO.AR.Debtors);
                    case "DebtorCategory":
                        return typeof(BO.AR.DebtorCategory);
                    case "SalesPersons":
                        return typeof(BO.AR.SalesPersons);
                    case "Bills":
                        return typeof(BO.AP.Bills);
                    case "APDN":
                        return typeof(BO.AP.APDN);
                    case "APCN":
                        return typeof(BO.AP.APCN);
                    case "Payments":
                        return typeof(BO.GL.Payment);
                    case "StockAdjustments":
                        return typeof(BO.Stock.StockAdjustments);
                    case "StockIns":
                        return typeof(BO.Stock.StockIns);
                    case "StockOuts":
                        return typeof(BO.Stock.StockOuts);
                    case "StockTransfers":
                        return typeof(BO.Stock.StockTransfers);
                    case "StockAssembly":
                        return typeof(BO.Stock.StockAssembly);
                    case "StockDisassembly":
                        return typeof(BO.Stock.StockDisassembly);
                    case "StockTakeAdjustment":
                        return typeof(BO.Stock.StockTakeAdjustment);
                    // Sales and purchase document names match the class names that
                    // FormHelper.OpenInventoryDocument accepts as type codes, so a table name from
                    // here can also be passed there as docTypeCode for those documents.
                    case "Quotations":
                        return typeof(BO.Sales.Quotations);
                    case "SalesOrders":
                        return typeof(BO.Sales.SalesOrders);
                    case "DeliveryOrders":
                        return typeof(BO.Sales.DeliveryOrders);
                    case "SalesInvoices":
                        return typeof(BO.Sales.SalesInvoices);
                    case "CashSales":
                        return typeof(BO.Sales.CashSales);
                    case "SalesDN":
                        return typeof(BO.Sales.SalesDN);
                    case "SalesCN":
                        return typeof(BO.Sales.SalesCN);
                    case "PurchaseRequisitions":
                        return typeof(BO.Purchase.PurchaseRequisitions);
                    case "PurchaseOrders":
                        return typeof(BO.Purchase.PurchaseOrders);
                    case "GoodsReceivedNotes":
                        return typeof(BO.Purchase.GoodsReceivedNotes);
                    case "PurchaseInvoices":
                        return typeof(BO.Purchase.PurchaseInvoices);
                    case "CashPurchases":
                        return typeof(BO.Purchase.CashPurchases);
                    case "PurchaseDN":
                        return typeof(BO.Purchase.PurchaseDN);
                    case "PurchaseReturns":
                        return typeof(BO.Purchase.PurchaseReturns);
                    // Invoices, ARDN and ARCN resolve to AR documents, separate from the
                    // SalesInvoices, SalesDN and SalesCN sales documents above.
                    case "Invoices":
                        return typeof(BO.AR.Invoices);
                    case "ARDN":
                        return typeof(BO.AR.ARDN);
                    case "ARCN":
                        return typeof(BO.AR.ARCN);
                    case "Receipts":
                        return typeof(BO.GL.Receipt);
                    case "GLAccounts":
                        return typeof(BO.GL.GLAccount);
                    case "Journals":
                        return typeof(BO.GL.Journal);
                    case "FinishedGoodsProduces":
                        return typeof(BO.Stock.FinishedGoodsProduces);
                }
            }
            // This line is reached only when no case returned, and null is the not-found result.
            return null;
        }
    }
}
