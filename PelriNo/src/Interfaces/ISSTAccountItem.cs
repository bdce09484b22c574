/*
 * Read-only SST account line: the company GL account, id, tax code and tax-inclusive flag,
 * description, local net and tax amounts, and the owning document.
 */
using System;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.Interfaces
{
    public interface ISSTAccountItem
    {
        GLAccount Company { get; }
        Guid Id { get;}
        TaxCodes TaxCode { get; }
        bool IsTaxInclusive { get; }
        string Description { get; }
        decimal NetTotalAmountLocal { get;}
        decimal TaxAmountLocal { get;}
        IDocBase Doc { get;}
    }
}
