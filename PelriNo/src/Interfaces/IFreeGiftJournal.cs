/*
 * Read-only free gift line data: tax code, stock, unit price, quantity, amount and recipient name.
 */
using DevExpress.Xpo;
using PelriNo.BO.GST;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IFreeGiftJournal
    {
        TaxCodes TaxCode { get;}
        Stocks Stock { get; }
        decimal UnitPrice { get; }
        decimal Qty { get; }
        decimal Amount { get; }
        string RecipientName { get;}
    }
}
