/*
 * Exposes two Guids, FromDocId and FromDtlId.
 */
using System;

namespace PelriNo.Interfaces
{
    public interface IItemTransfer
    {
        Guid FromDocId { get; }
        Guid FromDtlId { get; }
    }
}
