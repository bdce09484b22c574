/*
 * Read-only data for an SST bad-debt recovery: the company GL account, id, local pay-for amount,
 * tax-inclusive flag and document.
 */
using System;
using PelriNo.BO;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface ISSTBadDebtRecover
    {
        GLAccount Company { get; }
        Guid Id { get; }
        decimal PayForAmountLocal { get; }
        bool IsTaxInclusive { get; }
        IDocBase Doc { get;}
    }
}
