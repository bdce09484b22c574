/*
 * A non-persistent settings object for one BIR .DAT file. On creation it defaults the taxable
 * month and year to the program's current working date. It also holds the transaction type and the
 * input tax figures. UpdateCreditableAmount stores a total input tax and derives the creditable
 * part from the non-creditable amount already entered.
 */
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Settings of the BIR .DAT file of one taxable month (by default the working month): its kind
    /// and, for purchases, the input tax split into creditable and non-creditable amounts.
    /// </summary>
    [NavigationItem("GST")]
    [NonPersistent]
    public class GenerateBIRDAT : XPBaseObject
    {
        public GenerateBIRDAT(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Month and year are copied separately from the working date, so TaxableMonth is
            // always a month number from 1 to 12.
            var workingDate = GlobalData.AccountDate.CurrentWorkingDate;
            TaxableMonth = workingDate.Month;
            TaxableYear = workingDate.Year;
        }

        int fId;
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        int fTaxableMonth;
        public int TaxableMonth
        {
            get { return fTaxableMonth; }
            set { SetPropertyValue<int>(nameof(TaxableMonth), ref fTaxableMonth, value); }
        }

        int fTaxableYear;
        public int TaxableYear
        {
            get { return fTaxableYear; }
            set { SetPropertyValue<int>(nameof(TaxableYear), ref fTaxableYear, value); }
        }

        TransactionType fTransactionType;
        /// <summary>
        /// ImmediatePostData makes the editor commit a new value as soon as it changes, so the view
        /// can react without the user leaving the field.
        /// </summary>
        [ImmediatePostData]
        public TransactionType TransactionType
        {
            get { return fTransactionType; }
            set { SetPropertyValue<TransactionType>(nameof(TransactionType), ref fTransactionType, value); }
        }

        decimal fTotalInputTax;
        public decimal TotalInputTax
        {
            get { return fTotalInputTax; }
            set { SetPropertyValue<decimal>(nameof(TotalInputTax), ref fTotalInputTax, value); }
        }

        decimal fNonCreditableAmount;
        /// <summary>
        /// NonCreditableAmount also posts immediately, but its setter does not recompute
        /// CreditableAmount; only UpdateCreditableAmount does.
        /// </summary>
        [ImmediatePostData]
        public decimal NonCreditableAmount
        {
            get { return fNonCreditableAmount; }
            set { SetPropertyValue<decimal>(nameof(NonCreditableAmount), ref fNonCreditableAmount, value); }
        }

        decimal fCreditableAmount;
        public decimal CreditableAmount
        {
            get { return fCreditableAmount; }
            set { SetPropertyValue<decimal>(nameof(CreditableAmount), ref fCreditableAmount, value); }
        }

        /// <summary>
        /// Takes the month's input tax; what is not non-creditable is creditable.
        /// </summary>
        public void UpdateCreditableAmount(decimal totalInputTax)
        {
            // For example, a total input tax of 1000.00 with NonCreditableAmount 250.00 gives
            // CreditableAmount 750.00. A non-creditable amount above the total gives a negative
            // creditable amount.
            TotalInputTax = totalInputTax;
            CreditableAmount = totalInputTax - NonCreditableAmount;
        }
    }
}
