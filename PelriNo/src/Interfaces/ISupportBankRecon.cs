/*
 * Base contract linking a record to its bank reconciliation, with a flag saying whether that
 * reconciliation needs updating. Three variants each add one settable default: a creditor, a
 * debtor or a GL account.
 */
using System;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface ISupportBankRecon
    {
        BankReconciliation BankRecon { get; }
        bool UpdateBankReconNeeded { get; }
        Guid Id { get; }
    }

    public interface ISupportBankReconAP:ISupportBankRecon
    {
        Creditors DefaultCreditor { get; set; }
    }

    public interface ISupportBankReconAR : ISupportBankRecon
    {
        Debtors DefaultDebtor { get; set; }
    }


    public interface ISupportBankReconGL : ISupportBankRecon
    {
        GLAccount DefaultGLAccount { get; set; }
    }
}
