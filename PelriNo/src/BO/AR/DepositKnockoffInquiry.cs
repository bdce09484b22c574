/*
 * Lists the deposit payments matched against one document. ARMatchedData rows whose PayForId
 * equals the given key are joined to Deposits on PaymentId, and each pair becomes a
 * DepositKnockoffInfo with the matched payment amount and the deposit's currency rate, tax code
 * and tax rate.
 */
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Data.Filtering;

namespace PelriNo.BO.AR
{
    public class DepositKnockoffInquiry
    {
        public IEnumerable<DepositKnockoffInfo> GetDepositKnockoffItems(Session session, Guid payForRefKey)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // Cancelled deposits and deposits without a tax code are dropped, so a document whose
            // deposits all lack a tax code gives an empty array.
            var q = session.Query<ARMatchedData>().Join(session.Query<Deposits>(), m => m.PaymentId, d => d.Id, (m, d) => new { m, d })
                .Where(j => j.m.PayForId == payForRefKey && j.d.IsCancelled == false && j.d.TaxCode != null)
                .Select(p => new DepositKnockoffInfo
                {
                   KnockoffAmount= p.m.Payment,
                   CurrencyRate=p.d.CurrencyRate,
                   TaxCode=p.d.TaxCode,
                   TaxRate=p.d.TaxRate
                });
#pragma warning restore CS0618 // Type or member is obsolete
            // ToArray runs the query right away, so the caller gets finished rows rather than a
            // deferred query tied to the session.
            return q.ToArray();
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
