/*
 * Non-persistent holder for the GST return values that go into the return text file: the
 * registration number, the taxable period, and the output and input tax totals. It has no logic of
 * its own, so the properties keep whatever values are assigned to them.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// The values of a GST return written to the GST-03 text file.
    /// </summary>
    [NonPersistent]
    public class TapReturnFile : XPBaseObject
    {
        public TapReturnFile(Session session) : base(session) { }

        int fId;
        /// <summary>
        /// Key needed by XPO for a non-persistent object; nothing here assigns it.
        /// </summary>
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        string fGSTRegNo;
        public string GSTRegNo
        {
            get { return fGSTRegNo; }
            set { SetPropertyValue<string>(nameof(GSTRegNo), ref fGSTRegNo, value); }
        }

        DateTime fTaxableStartDate;
        public DateTime TaxableStartDate
        {
            get { return fTaxableStartDate; }
            set { SetPropertyValue<DateTime>(nameof(TaxableStartDate), ref fTaxableStartDate, value); }
        }

        DateTime fTaxableEndDate;
        public DateTime TaxableEndDate
        {
            get { return fTaxableEndDate; }
            set { SetPropertyValue<DateTime>(nameof(TaxableEndDate), ref fTaxableEndDate, value); }
        }

        decimal fOutputTax;
        /// <summary>
        /// Unlike TaxReturns, no net tax is derived here: OutputTax and InputTax are stored
        /// separately, exactly as given.
        /// </summary>
        public decimal OutputTax
        {
            get { return fOutputTax; }
            set { SetPropertyValue<decimal>(nameof(OutputTax), ref fOutputTax, value); }
        }

        decimal fInputTax;
        public decimal InputTax
        {
            get { return fInputTax; }
            set { SetPropertyValue<decimal>(nameof(InputTax), ref fInputTax, value); }
        }
    }
}
