/*
 * Links a record to its source document by type name and Guid.
 */
using System;

namespace PelriNo.Interfaces
{
    public interface ISourceDoc
    {
        string FromDocType { get; set; }
        Guid FromDoc { get; set; }
    }
}
