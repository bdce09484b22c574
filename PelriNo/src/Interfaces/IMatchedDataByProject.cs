/*
 * Splits a matched-data row by pay-for project, holding each project's payment and pay-for amounts
 * plus read-only forex gain or loss and paid totals.
 */
using System;
using PelriNo.BO.Others;

namespace PelriNo.Interfaces
{
    public interface IMatchedDataByProject
    {
        Guid Id { get; set; }
        IMatchedData MatchedData { get; }
        Project PayForProject { get; set; }
        decimal Payment { get; set; }
        decimal PaymentLocal { get; set; }
        decimal PayForAmountLocal { get; set; }
        decimal ForexGainLoss { get; }
        decimal TotalPaid { get; }
        decimal TotalPaidLocal { get; }
    }
}
