/*
 * Holds one document's bad-debt figures, filled in by the caller. SetAge turns the tax date into
 * an age in whole months as of a given date, and SetUnclaimedTax takes the outstanding share of
 * the document's tax.
 */
using System;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Common;

namespace PelriNo.BO
{
    [DomainComponent, NonPersistent]
    public class BaddebtAccountOutstandingItem
    {
        public BaddebtAccountOutstandingItem(IAccountDoc Doc)
        {
            this.Doc = Doc;
        }

        public IAccountDoc Doc { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        public decimal Outstanding { get; set; }
        public DateTime DocumentDate { get; set; }
        public DateTime TaxDate { get; set; }
        [XafDisplayName("Age (Months)")]
        public int Age { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountLocal { get; set; }
        public decimal NetAmount { get; set; }
        public decimal NetAmountLocal { get; set; }
        public decimal TotalItemOutstanding { get; set; }
        public string JournalType { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TaxAmountLocal { get; set; }
        public decimal UnclaimedTax { get; set; }
        public decimal UnclaimedTaxLocal { get; set; }
        public CompanyProfile CompanyProfile { get; set; }

        public void SetAge(DateTime AsOfDate)
        {
            // A tax date on or after AsOfDate gives age 0 rather than a negative value.
            if (TaxDate >= AsOfDate)
            {
                Age = 0;
            }
            else
            { 
                // Counts calendar months, less one if the day of the month has not been reached.
                // For example, tax date month 1 day 15 and as-of month 4 day 10 of the same year
                // give 3 − 1 = 2.
                int m = ((AsOfDate.Year - TaxDate.Year) * 12) + AsOfDate.Month - TaxDate.Month;
                m += (AsOfDate.Day < TaxDate.Day) ? -1 : 0;
                Age = m;
            }
        }

        public void SetUnclaimedTax()
        {
            // Tax in proportion to the unpaid part: Outstanding 535 of NetAmount 1070 with
            // TaxAmount 70 gives 35. The local value reuses the same foreign ratio, and a
            // NetAmount of 0 throws a DivideByZeroException.
            UnclaimedTax = AdjustmentHelper.RoundUp(Outstanding/NetAmount*TaxAmount, 2, MidpointRounding.AwayFromZero);
            UnclaimedTaxLocal = AdjustmentHelper.RoundUp(Outstanding/NetAmount*TaxAmountLocal, 2, MidpointRounding.AwayFromZero);
        }
    }
}
