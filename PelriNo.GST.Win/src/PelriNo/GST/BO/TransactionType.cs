/*
 * Three transaction kinds, numbered 0, 1 and 2 in declaration order.
 */
namespace PelriNo.GST.BO
{
    public enum TransactionType
    {
        VATSales,
        VATPurchases,
        Importation
    }
}
