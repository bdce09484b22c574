/*
 * Recurring document contract with a settable code and date and a read-only amount.
 */
using System;

namespace PelriNo.Interfaces
{
    public interface IRecurring
    {
        string DocCode { get; set; }
        decimal Amount { get; }
        DateTime DocDate { get; set; }
    }
}
