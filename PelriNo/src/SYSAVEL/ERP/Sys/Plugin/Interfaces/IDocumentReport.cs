/*
 * Supplies three report types for a document as System.Type values.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IDocumentReport
    {
        System.Type VoucherReport { get; }
        System.Type ListingReport { get; }
        System.Type JournalsReport { get; }
    }
}
