/*
 * Exposes a list of batch number lines and a settable in-use flag.
 */
using System.Collections.Generic;

namespace PelriNo.Interfaces
{
    public interface IBatchNoInDoc
    {
        IList<IBatchNo> BatchNumbers { get; }
        bool IsBatchNoInUsed { get; set; }

    }
}
