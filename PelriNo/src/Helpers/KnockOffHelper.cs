/*
 * Reads the matched receivable and payable records through XPO LINQ queries that run in the given
 * session, and also deletes them. The summary methods group matched rows by PayForId. For each
 * group they sum Payment as TotalPaid and PayForAmountLocal as TotalPaidLocal. Most of them leave
 * out the rows of one payment id and can narrow to one GL account. The WithWTax variants add the
 * withheld amounts from each row's child collections to those totals. The two clean-up methods
 * remove every matched row that refers to a given id on either side.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.Common;
using System;
using System.Linq;

namespace PelriNo.Helpers
{
    public static class KnockOffHelper
    {
        /// <summary>
        /// Filters to a single PayForId and then groups by that same key, so the array has one
        /// summary when rows exist and is empty otherwise. No payment is excluded here.
        /// </summary>
        public static KnockoffSummary[] GetReceivableSummary(Session session, Guid PayforId)
        {
            return session.Query<ARMatchedData>()
                .Where(o => o.PayForId == PayforId)
                .GroupBy(o => o.PayForId)
                .Select(g => new KnockoffSummary
                {
                    PayForId = g.Key,
                    TotalPaid = g.Sum(m => m.Payment),
                    TotalPaidLocal = g.Sum(m => m.PayForAmountLocal)
                }).ToArray();
        }

        /// <summary>
        /// Keeps only rows on the given debtor account whose PaymentId differs from
        /// excludePaymentFrom. A paid-for item matched only by that payment gets no entry at all,
        /// rather than an entry with a zero total.
        /// </summary>
        public static KnockoffSummary[] GetARKnockoffSummary(Session session, GLAccount debtorGLAccount, Guid excludePaymentFrom)
        {
            return session.Query<ARMatchedData>()
                .Where(o => o.PaymentId != excludePaymentFrom && o.GLAccount == debtorGLAccount)
                .GroupBy(o => o.PayForId)
                .Select(g => new KnockoffSummary
                {
                    PayForId = g.Key,
                    TotalPaid = g.Sum(m => m.Payment),
                    TotalPaidLocal = g.Sum(m => m.PayForAmountLocal)
                })
                .ToArray();
        }

        /// <summary>
        /// Each matched row adds the sums of its withholding-tax and withholding-VAT children to
        /// its own payment. The cast to decimal? with ?? 0 makes a row without children count as
        /// zero. For example, Payment 100 with WTax 5 and WVat 2 gives a TotalPaid of 107. The
        /// local totals follow the same pattern.
        /// </summary>
        public static KnockoffSummary[] GetARKnockoffSummaryWithWTax(Session session, GLAccount debtorGLAccount, Guid excludePaymentFrom)
        {
            return session.Query<ARMatchedData>()
                .Where(o => o.PaymentId != excludePaymentFrom && o.GLAccount == debtorGLAccount)
                .GroupBy(o => o.PayForId)
                .Select(g => new KnockoffSummary
                {
                    PayForId = g.Key,
                    TotalPaid = g.Sum(m => m.Payment) + g.Sum(m => m.ARMatchedDataByWTax.Sum(mm=> (decimal?)mm.WTaxAmount ?? 0)) + g.Sum(m => m.ARMatchedDataByWVat.Sum(mm=> (decimal?)mm.WVatAmount ?? 0)),
                    TotalPaidLocal = g.Sum(m => m.PayForAmountLocal) + g.Sum(m => m.ARMatchedDataByWTax.Sum(mm=> (decimal?)mm.WTaxAmountLocal ?? 0)) + g.Sum(m => m.ARMatchedDataByWVat.Sum(mm=> (decimal?)mm.WVatAmountLocal ?? 0)),
                })
                .ToArray();
        }

        public static KnockoffSummary[] GetAPKnockoffSummary(Session session, GLAccount creditorGLAccount, Guid excludePaymentFrom)
        {
            return session.Query<APMatchedData>()
                .Where(o => o.PaymentId != excludePaymentFrom && o.GLAccount == creditorGLAccount)
                .GroupBy(o => o.PayForId)
                .Select(g => new KnockoffSummary
                {
                    PayForId = g.Key,
                    TotalPaid = g.Sum(m => m.Payment),
                    TotalPaidLocal = g.Sum(m => m.PayForAmountLocal)
                })
                .ToArray();
        }

        /// <summary>
        /// Unlike the receivable version, only withholding-tax children are added here; the payable
        /// side has no VAT term.
        /// </summary>
        public static KnockoffSummary[] GetAPKnockoffSummaryWithWTax(Session session, GLAccount creditorGLAccount, Guid excludePaymentFrom)
        {
            return session.Query<APMatchedData>()
                .Where(o => o.PaymentId != excludePaymentFrom && o.GLAccount == creditorGLAccount)
                .GroupBy(o => o.PayForId)
                .Select(g => new KnockoffSummary
                {
                    PayForId = g.Key,
                    TotalPaid = g.Sum(m => m.Payment) + g.Sum(m => m.APMatchedDataByWTax.Sum(mm=> (decimal?)mm.WTaxAmount ?? 0)),
                    TotalPaidLocal = g.Sum(m => m.PayForAmountLocal) + g.Sum(m => m.APMatchedDataByWTax.Sum(mm=> (decimal?)mm.WTaxAmountLocal ?? 0)),
                })
                .ToArray();
        }
        /// <summary>
        /// Has no GL account filter, so it covers matched receivable rows on every account except
        /// those of excludePaymentFrom.
        /// </summary>
        public static KnockoffSummary[] GetAllReceivableSummary(Session session, Guid excludePaymentFrom)
        {
            return session.Query<ARMatchedData>()
                .Where(o => o.PaymentId != excludePaymentFrom)
                .GroupBy(o => o.PayForId)
                .Select(g => new KnockoffSummary
                {
                    PayForId = g.Key,
                    TotalPaid = g.Sum(m => m.Payment),
                    TotalPaidLocal = g.Sum(m => m.PayForAmountLocal)
                }).ToArray();
        }

        public static KnockoffSummary[] GetAllPayableSummary(Session session, Guid excludePaymentFrom)
        {
            return session.Query<APMatchedData>()
                .Where(o => o.PaymentId != excludePaymentFrom)
                .GroupBy(o => o.PayForId)
                .Select(g => new KnockoffSummary
                {
                    PayForId = g.Key,
                    TotalPaid = g.Sum(m => m.Payment),
                    TotalPaidLocal = g.Sum(m => m.PayForAmountLocal)
                }).ToArray();
        }

        public static void CleanUpARKnockoff(Session session, Guid guid)
        {
            // The OR condition matches rows where guid is the payment side as well as rows where
            // it is the paid-for side. Removing one document therefore clears its matches in both
            // roles.
            var filter = CriteriaOperator.Or(new BinaryOperator(nameof(ARMatchedData.PaymentId), guid), new BinaryOperator(nameof(ARMatchedData.PayForId), guid));
            var data = new XPCollection<ARMatchedData>(session, filter);
            session.Delete(data);
        }

        public static void CleanUpAPKnockoff(Session session, Guid guid)
        {
            var filter = CriteriaOperator.Or(new BinaryOperator(nameof(APMatchedData.PaymentId), guid), new BinaryOperator(nameof(APMatchedData.PayForId), guid));
            var data = new XPCollection<APMatchedData>(session, filter);
            session.Delete(data);
        }
    }
}
