/*
 * Finds the deposits knocked off against one document. Matched-payment rows are joined to their
 * deposits, filtered, and reduced to the amount, rate and tax fields needed for each knockoff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.BO.AP
{
    public class APDepositKnockoffInquiry
    {
        public IEnumerable<DepositKnockoffInfo> GetDepositKnockoffItems(Session session, Guid payForRefKey)
        {
            var matches = session.Query<APMatchedData>();
            var deposits = session.Query<APDeposits>();

            // Joins on APMatchedData.PaymentId = APDeposits.Id. It keeps only rows paid for
            // payForRefKey from deposits that are not cancelled and that carry a tax code, so
            // untaxed deposits never appear.
            var result = matches.Join(deposits,
                                    m => m.PaymentId,
                                    d => d.Id,
                                    (m, d) => new { m, d })
                                .Where(h => h.m.PayForId == payForRefKey
                                            && h.d.IsCancelled == false
                                            && h.d.TaxCode != null)
                                .Select(h => new DepositKnockoffInfo
                                {
                                    KnockoffAmount = h.m.Payment,
                                    CurrencyRate = h.d.CurrencyRate,
                                    TaxCode = h.d.TaxCode,
                                    TaxRate = h.d.TaxRate
                                });

            // ToArray runs the query now against the given session, giving callers a fixed result,
            // or an empty array when nothing matches.
            return result.ToArray();
        }
    }

    public class DepositKnockoffInfo
    {
        public decimal KnockoffAmount { get; set; }

        public decimal CurrencyRate { get; set; }

        public TaxCodes TaxCode { get; set; }

        public decimal TaxRate { get; set; }
    }
}
