/*
 * Records an amount paid, in document and local currency, against one pay-for document line, which
 * is identified by line id, document id and type.
 */
using System;
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IMatchedDetailData
    {
        Guid Id { get; set; }
        decimal PayAmount { get; set; }
        decimal PayAmountLocal { get; set; }
        Guid PayForDocDetailId { get; set; }
        Guid PayForId { get; set; }
        string PayForType { get; set; }
        ITaxableAccountDetailItem TaxableAccountDetailItem { get; set; }
    }
}
