/*
 * Persistent GST return for a taxable period, optionally linked to a GST group. Inquiry asks
 * VATDetailInquiry for every taxable ledger line posted between the two dates, sales and purchases
 * alike. It splits the summed local tax by the tax code's IsOutputTax flag into OutputTax and
 * InputTax. NetTax is their difference, evaluated from a persistent alias.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GST;
using PelriNo.GST.Reports.Filters;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// GST return of a taxable period (of one company, or of a GST group): Inquiry totals the tax
    /// of the amounts posted to the general ledger in the period, output tax and input tax.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("GST")]
    public class TaxReturns : XPBaseObject
    {
        public TaxReturns(Session session) : base(session) { }

        Guid fId;
        [Key(true), Browsable(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<Guid>(nameof(Id), ref fId, value); }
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

        TaxReturnStatus fStatus;
        public TaxReturnStatus Status
        {
            get { return fStatus; }
            set { SetPropertyValue<TaxReturnStatus>(nameof(Status), ref fStatus, value); }
        }

        GSTGroupProfile fGSTGroup;
        public GSTGroupProfile GSTGroup
        {
            get { return fGSTGroup; }
            set { SetPropertyValue<GSTGroupProfile>(nameof(GSTGroup), ref fGSTGroup, value); }
        }

        decimal fOutputTax;
        [EditorAlias("TaxReturnLinkPropertyEditor")]
        public decimal OutputTax
        {
            get { return fOutputTax; }
            set { SetPropertyValue<decimal>(nameof(OutputTax), ref fOutputTax, value); }
        }

        decimal fInputTax;
        [EditorAlias("TaxReturnLinkPropertyEditor")]
        public decimal InputTax
        {
            get { return fInputTax; }
            set { SetPropertyValue<decimal>(nameof(InputTax), ref fInputTax, value); }
        }

        /// <summary>
        /// The alias lets XPO evaluate NetTax in queries as well as in code; for example, OutputTax
        /// 1000 and InputTax 400 give 600, and a negative result means more input than output tax.
        /// </summary>
        [PersistentAlias("OutputTax - InputTax")]
        public decimal NetTax
        {
            get { return Convert.ToDecimal(EvaluateAlias(nameof(NetTax))); }
        }

        /// <summary>
        /// Unlike SSTReturns, the dates given are not stored in TaxableStartDate or TaxableEndDate,
        /// and GSTGroup is not consulted: only this object's session is queried.
        /// </summary>
        public void Inquiry(DateTime dateFrom, DateTime dateTo)
        {
            // transactionType stays 0, so lines of both output and input codes come back; the end
            // date counts in full.
            var lines = new VATDetailInquiry(Session).GetTaxDetail(new GSTDetailFilter { TaxDateFrom = dateFrom, TaxDateTo = dateTo }).ToList();
            // Each line's tax is already signed for its side (credit minus debit for output), so
            // reversing entries lower the totals.
            OutputTax = lines.Where(o => o.TaxCode.IsOutputTax).Sum(o => o.TaxAmountLocal);
            InputTax = lines.Where(o => !o.TaxCode.IsOutputTax).Sum(o => o.TaxAmountLocal);
        }
    }
}
