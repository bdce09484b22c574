/*
 * Supplies the accounts-payable side of a payment-matching base class. It gathers candidate items
 * for a creditor GL account from three sources: journal lines, bills and APDN records. It looks up
 * stored matches by payment or by the item paid, and picks a summary routine by module and
 * country. All queries run through the session passed in or through the one held by the
 * matched-data collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.BO.GL;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Model;
using PelriNo.Interfaces;
using PelriNo.Sys;
using DevExpress.Xpo.DB;
using PelriNo.BO.SharedPart;
using PelriNo.BO.AP;
using PelriNo.Helpers;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.BO.AP
{
    [DomainComponent]
    [SysaVelModule(ModuleValue.Basic)]
    [SysaVelFreeModule]
    [SysaVelStarterPackModule]
    public class APKnockoff : Knockoff
    {
        public APKnockoff(IPayment knockoffObject, XPCollection<APMatchedData> matchedData) : base(knockoffObject, matchedData)
        {

        }

        protected override KnockoffDetailItem[] GetKnockoffDetails(Session session, Guid paymentId, GLAccount glaccount)
        {
            // Journal lines qualify on their own GL account with a positive foreign net credit,
            // while bills and APDN records qualify through their creditor's GL account and a
            // positive net total; cancelled entries are skipped in all three.
            KnockoffDetailItem[] JournalDetails = session.Query<JournalDetail>().Where(o => o.GLAccount == glaccount && o.NetCreditForeign > 0 && !o.Journal.IsCancelled).Select(o => new KnockoffDetailItem(session, o)).ToArray();
            KnockoffDetailItem[] BillsDetails = session.Query<Bills>().Where(o => o.Creditor.GLAccount == glaccount && o.NetTotalAmount > 0 && !o.IsCancelled).Select(o => new KnockoffDetailItem(session, o)).ToArray();
            KnockoffDetailItem[] ADNDetails = session.Query<APDN>().Where(o => o.Creditor.GLAccount == glaccount && o.NetTotalAmount > 0 && !o.IsCancelled).Select(o => new KnockoffDetailItem(session, o)).ToArray();


            // The combined array keeps source order: journal lines first, then bills, then APDN
            // records.
            var saleKnockoff  = JournalDetails.Concat(BillsDetails).Concat(ADNDetails);

            return saleKnockoff.ToArray();
        }

        public override IMatchedData[] GetPaymentData(Guid paymentId)
        {
            // ToArray runs the query immediately, so later matches saved to the session are not
            // reflected in the returned array.
            IMatchedData[] data = _MatchedDataSource.Session.Query<APMatchedData>().Where(o => o.PaymentId == paymentId).ToArray();

            return data;
        }

        public override IEnumerable<IMatchedData> GetPayForData(Guid payforId)
        {
            var matchedDatasSource = _MatchedDataSource.Session.Query<APMatchedData>();
            // The query is returned unexecuted, so it runs again each time the caller enumerates
            // it.
            return matchedDatasSource.Where(o => o.PayForId == payforId);
        }

        protected override KnockoffSummary[] GetKnockoffSummary(Session session, GLAccount knockoffAccount, Guid excludePaymentFrom)
        {
            // The withholding-tax summary is used only when the Philippines core module is enabled
            // and the country code is "PH"; either condition failing selects the plain summary.
            if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Philippines, ModuleType.Core) && GlobalData.CountryCode == "PH")
                return KnockOffHelper.GetAPKnockoffSummaryWithWTax(session, knockoffAccount, excludePaymentFrom);
            else
                return KnockOffHelper.GetAPKnockoffSummary(session, knockoffAccount, excludePaymentFrom);
        }
    }
}
