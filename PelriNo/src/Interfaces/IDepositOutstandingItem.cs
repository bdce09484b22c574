/*
 * An outstanding-item row exposing its account document, Id and document date. Its invoice date,
 * taken, invoice and outstanding amounts, transfer and check flags, and forex posting date are all
 * settable.
 */
using PelriNo.BO;

using System;

namespace PelriNo.Interfaces
{
    public interface IDepositOutstandingItem
    {
        IAccountDoc AccountDoc { get; }
        Guid Id { get; }
        DateTime DocumentDate { get; }
        DateTime InvDate { get; set; }
        decimal TakenAmt { get; set; }
        decimal InvAmount { get; set; }
        decimal Outstanding { get; set; }
        bool IsTransferred { get; set; }
        bool Checked { get; set; }
        DateTime ForexPostingDate { get; set; }

    }
}
