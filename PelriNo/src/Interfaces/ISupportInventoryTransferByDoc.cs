/*
 * Base contract for documents whose inventory detail lines transfer to other documents, with a
 * cancelled flag. The sales variant adds a debtor and the purchase variant adds a creditor.
 */
using System.Collections.Generic;
using PelriNo.BO.AP;
using PelriNo.BO.AR;

namespace PelriNo.Interfaces
{
    public interface ISupportInventoryTransferByDoc
    {
        bool IsCancelled { get;}
        IList<IInventoryTransferTo> Details { get;}
    }
    public interface ISupportInventorySalesTransferByDoc:ISupportInventoryTransferByDoc
    {
        Debtors Debtor { get;}
    }
    public interface ISupportInventoryPurchaseTransferByDoc : ISupportInventoryTransferByDoc
    {
        Creditors Creditor { get;}
    }
}
