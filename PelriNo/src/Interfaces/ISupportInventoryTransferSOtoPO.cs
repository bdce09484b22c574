/*
 * Cancelled flag and transfer-to detail lines for SO-to-PO inventory transfer.
 */
using System.Collections.Generic;

namespace PelriNo.Interfaces
{
    public interface ISupportInventoryTransferSOtoPO
    {
        bool IsCancelled { get; }
        IList<IInventorySOtoPOTransferTo> Details { get; }
    }
}
