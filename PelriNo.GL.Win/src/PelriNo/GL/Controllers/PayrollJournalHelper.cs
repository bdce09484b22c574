/*
 * Creates the journal header and its detail lines in the caller's object space, so the caller
 * decides when they are committed. Each line's account is looked up by its code, and a missing
 * account stops the import with a message to the user.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using PelriNo.BO.GL;

namespace PelriNo.GL.Controllers
{
    /// <summary>
    /// Builds the general journal of a payroll export; each line's account is found by its GL
    /// account code.
    /// </summary>
    public static class PayrollJournalHelper
    {
        public static Journal CreateJournal(IObjectSpace objectSpace, DateTime date, string description)
        {
            var journal = objectSpace.CreateObject<Journal>();
            journal.DocDate = date;
            journal.Description = description;
            return journal;
        }

        public static void AddLine(IObjectSpace objectSpace, Journal journal, string accountCode, string description, decimal debit, decimal credit)
        {
            var account = objectSpace.FindObject<GLAccount>(new BinaryOperator(nameof(GLAccount.GLAccountCode), accountCode));
            // The check comes before the detail is created, so a failed lookup leaves no
            // half-filled line.
            if (account == null)
                throw new UserFriendlyException($"GL account {accountCode} of the payroll journal does not exist.");
            var detail = objectSpace.CreateObject<JournalDetail>();
            detail.Journal = journal;
            detail.GLAccount = account;
            detail.Description = description;
            // Amounts go to the foreign-currency fields exactly as given, so a line may carry both
            // a debit and a credit, or neither.
            detail.DebitForeign = debit;
            detail.CreditForeign = credit;
        }
    }
}
