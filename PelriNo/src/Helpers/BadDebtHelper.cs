/*
 * Sums the local-currency tax amounts on bad debt relief and recovery detail rows for one detail
 * row, matched both by its own Id and by the source document line it came from. Each method builds
 * an XPO LINQ query over the session, filters by the journal's document date, groups by the detail
 * Id and projects each group into a BadDebtGSTClaimedSummary. The query runs only when ToArray is
 * called. Because Id pins a single detail row, the array holds zero or one summary, and it is
 * empty when nothing matches.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using PelriNo.BO;
using PelriNo.BO.AR;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;
using PelriNo.Interfaces;
using PelriNo.Common;
using PelriNo.BO.GL;


namespace PelriNo.Helpers
{
    public static class BadDebtHelper
    {
        /// <summary>
        /// Counts only relief posted strictly before fromDate, which gives what was claimed in
        /// earlier periods. A relief whose journal is dated exactly at fromDate is left out here,
        /// but the ranged overload picks it up when fromDate is its start.
        /// </summary>
        public static BadDebtGSTClaimedSummary[] GetTotalGSTClaimed(Session session, Guid Id, Guid fromId, DateTime fromDate)
        {
            IEnumerable<BadDebtGSTClaimedSummary> list = session.Query<BadDebtReliefDetail>()
                      .Where(o => (o.FromInvoiceDetail.Id == fromId || o.FromAPDNDetail.Id == fromId
                      || o.FromBillDetail.Id == fromId || o.FromARDNDetail.Id == fromId
                      || o.FromJournalDetail.Id == fromId
                      || o.FromPastInvoice.Id == fromId || o.FromPastAPDN.Id == fromId
                      || o.FromPastBill.Id == fromId || o.FromPastAPDN.Id == fromId
                      || o.FromBill.Id == fromId || o.FromCashSalesDetail.Id == fromId)
                      && o.Id == Id && o.BadDebtRelief.Journal.DocDate < fromDate)
                      .GroupBy(o => o.Id)
                      .Select(g => new BadDebtGSTClaimedSummary()
                      {
                          PayableItemId = g.Key,
                          TotalClaimed = g.Sum(m => m.ReliefTaxAmountLocal)
                      });
            return list.ToArray();
        }

        /// <summary>
        /// Both bounds are inclusive and compare full DateTime values, so a journal on the last day
        /// with a time of day later than toDate's falls outside the range.
        /// </summary>
        public static BadDebtGSTClaimedSummary[] GetTotalGSTClaimed(Session session, Guid Id, Guid fromId, DateTime fromDate, DateTime toDate)
        {
            IEnumerable<BadDebtGSTClaimedSummary> list = session.Query<BadDebtReliefDetail>()
                      .Where(o => (o.FromInvoiceDetail.Id == fromId || o.FromAPDNDetail.Id == fromId
                      || o.FromBillDetail.Id == fromId || o.FromARDNDetail.Id == fromId
                      || o.FromJournalDetail.Id == fromId
                      || o.FromPastInvoice.Id == fromId || o.FromPastAPDN.Id == fromId
                      || o.FromPastBill.Id == fromId || o.FromPastAPDN.Id == fromId
                      || o.FromBill.Id == fromId || o.FromCashSalesDetail.Id == fromId)
                      && o.Id == Id && o.BadDebtRelief.Journal.DocDate >= fromDate && o.BadDebtRelief.Journal.DocDate <= toDate)
                      .GroupBy(o => o.Id)
                      .Select(g => new BadDebtGSTClaimedSummary()
                      {
                          PayableItemId = g.Key,
                          TotalClaimed = g.Sum(m => m.ReliefTaxAmountLocal)
                      });
            return list.ToArray();
        }

        /// <summary>
        /// Same shape as the relief queries, but for bad debt recovery rows: the source can only be
        /// a journal detail line, and the amount summed is RecoverTaxAmountLocal.
        /// </summary>
        public static BadDebtGSTClaimedSummary[] GetTotalRecoverGSTClaimed(Session session, Guid Id, Guid fromId, DateTime fromDate, DateTime toDate)
        {
            IEnumerable<BadDebtGSTClaimedSummary> list = session.Query<BadDebtRecoverDetail>()
                .Where(o => o.FromJournalDetail.Id == fromId && o.Id == Id
                && o.BadDebtRecover.Journal.DocDate >= fromDate && o.BadDebtRecover.Journal.DocDate <= toDate)
                .GroupBy(o => o.Id)
                .Select(g => new BadDebtGSTClaimedSummary()
                {
                    PayableItemId = g.Key,
                    TotalClaimed = g.Sum(m => m.RecoverTaxAmountLocal)
                });
            return list.ToArray();
        }
    }
}
