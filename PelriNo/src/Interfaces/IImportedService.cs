/*
 * A settable posted flag for an imported service plus a read-only sequence of taxable detail
 * items.
 */
using PelriNo.BO;
using System.Collections.Generic;

namespace PelriNo.Interfaces
{
    public interface IImportedService
    {
        bool IsImportedServicePosted { get; set; }
        IEnumerable<ITaxableAccountDetailItem> DetailItems { get; }
    }
}
