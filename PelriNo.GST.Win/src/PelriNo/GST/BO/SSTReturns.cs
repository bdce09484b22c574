/*
 * Persistent SST return whose tax payable is worked out in two steps. Inquiry(dateFrom, dateTo,
 * sstBadDebtOnly) only stores the period and the flag. The parameterless Inquiry reads them back,
 * asks VATDetailInquiry for the output-tax lines posted in the period and sums their local tax
 * into TaxPayable. The first overload must therefore run before the second, or the second works on
 * default dates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.GST.Reports.Filters;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// SST return of a taxable period: the first Inquiry sets the period (and whether only SST bad
    /// debts count), the second totals the output tax of the amounts posted in it.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("GST")]
    public class SSTReturns : XPBaseObject
    {
        public SSTReturns(Session session) : base(session) { }

        Guid fId;
        /// <summary>
        /// Key(true) lets XPO generate the Guid when the object is saved.
        /// </summary>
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

        bool fSstBadDebtOnly;
        public bool SstBadDebtOnly
        {
            get { return fSstBadDebtOnly; }
            set { SetPropertyValue<bool>(nameof(SstBadDebtOnly), ref fSstBadDebtOnly, value); }
        }

        TaxReturnStatus fStatus;
        /// <summary>
        /// Defaults to Draft, the first TaxReturnStatus value; neither Inquiry changes it.
        /// </summary>
        public TaxReturnStatus Status
        {
            get { return fStatus; }
            set { SetPropertyValue<TaxReturnStatus>(nameof(Status), ref fStatus, value); }
        }

        decimal fTaxPayable;
        public decimal TaxPayable
        {
            get { return fTaxPayable; }
            set { SetPropertyValue<decimal>(nameof(TaxPayable), ref fTaxPayable, value); }
        }

        public void Inquiry(DateTime dateFrom, DateTime dateTo, bool sstBadDebtOnly)
        {
            TaxableStartDate = dateFrom;
            TaxableEndDate = dateTo;
            SstBadDebtOnly = sstBadDebtOnly;
        }

        public void Inquiry()
        {
            // transactionType 1 keeps only lines whose tax code is output tax; the end date counts
            // in full, since VATDetailInquiry compares against the day after it.
            var lines = new VATDetailInquiry(Session) { transactionType = 1 }
                .GetTaxDetail(new GSTDetailFilter { TaxDateFrom = TaxableStartDate, TaxDateTo = TaxableEndDate }).ToList();
            // A line then stays only if its document is a journal flagged IsSSTBadDebt, so lines
            // from any other document type drop out.
            if (SstBadDebtOnly)
            {
                var badDebtIds = new XPQuery<Journal>(Session).Where(o => o.IsSSTBadDebt).Select(o => o.Id).ToList();
                lines = lines.Where(o => badDebtIds.Contains(o.DocumentId)).ToList();
            }
            // An empty list sums to 0; for example, tax amounts of 60 and -10 give TaxPayable 50.
            TaxPayable = lines.Sum(o => o.TaxAmountLocal);
        }
    }
}
