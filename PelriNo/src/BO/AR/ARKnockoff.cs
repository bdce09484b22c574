/*
 * Provides the receivables side of the knockoff process: it supplies the open debit documents for
 * a GL account, the matched-data rows already linked to a payment or to a document, and a
 * per-account summary. The base Knockoff class receives the payment and the ARMatchedData
 * collection. Every lookup of matched data runs through that collection's Session, so all reads
 * share one unit of work. The summary picks one of two KnockOffHelper routines based on stored
 * system settings.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using System.Linq;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.BO.Base;
using PelriNo.Interfaces;
using PelriNo.Sys;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Registered under the Receivables module and also flagged as a free and starter-pack module.
    /// </summary>
    [DevExpress.ExpressApp.DC.DomainComponent]
    [SysaVelModule(PelriNo.Sys.ModuleValue.Receivables)]
    [SysaVelFreeModule]
    [SysaVelStarterPackModule("")]
    public class ARKnockoff : Knockoff
    {
        public ARKnockoff(IPayment knockoffObject, XPCollection<ARMatchedData> matchedData) :
            base(knockoffObject, matchedData)
        {
        }

        /// <summary>
        /// Builds the candidates to knock off from three sources: journal lines with a positive
        /// foreign net debit on the account whose journal is not cancelled, plus invoices and debit
        /// notes whose debtor posts to this account, with a positive net total, that are not
        /// cancelled.
        /// </summary>
        protected override KnockoffDetailItem[] GetKnockoffDetails(Session session, Guid paymentId, GLAccount glaccount)
        {
            IQueryable<KnockoffDetailItem> jrnItems = (from o in (new XPQuery<JournalDetail>(session)) where o.GLAccount == glaccount && o.NetDebitForeign > 0 && o.Journal.IsCancelled == false select new KnockoffDetailItem(session, o));
            // Invoices and debit notes are read into arrays here and then appended to the journal
            // query, so the result is journal lines first, then invoices, then debit notes.
            KnockoffDetailItem[] inVoiceItems = (from o in (new XPQuery<Invoices>(session)) where o.Debtor.GLAccount == glaccount && o.NetTotalAmount > 0 && o.IsCancelled == false select new KnockoffDetailItem(session, o)).ToArray();
            KnockoffDetailItem[] dnItems = (from o in (new XPQuery<ARDN>(session)) where o.Debtor.GLAccount == glaccount && o.NetTotalAmount > 0 && o.IsCancelled == false select new KnockoffDetailItem(session, o)).ToArray();
            IQueryable<KnockoffDetailItem> result = jrnItems.Concat(inVoiceItems).Concat(dnItems);
            return result.ToArray()
                 ;
        }

        /// <summary>
        /// Returns every matched row recorded against the given payment, read through the
        /// matched-data collection's session; an unknown id gives an empty array.
        /// </summary>
        public override IMatchedData[] GetPaymentData(Guid paymentId)
        {
            IMatchedData[] matchedData = _MatchedDataSource.Session.Query<ARMatchedData>()
                .Where(o => o.PaymentId == paymentId)
                .ToArray();

            return matchedData;
        }

        /// <summary>
        /// Returns the matched rows whose PayForId equals the given document id, as an XPCollection
        /// that loads its rows when it is first enumerated.
        /// </summary>
        public override IEnumerable<IMatchedData> GetPayForData(Guid payforId)
        {

            Session session = this._MatchedDataSource.Session;

            XPCollection<ARMatchedData> result = new XPCollection<ARMatchedData>(session,
            new BinaryOperator("PayForId", payforId));


            return result;
        }

        /// <summary>
        /// Chooses the summary routine from two system settings read through the session.
        /// </summary>
        protected override KnockoffSummary[] GetKnockoffSummary(Session session, GLAccount knockoffAccount, Guid excludePaymentFrom)
        {
            // ActiveModulesValue2 holds module flags as an integer bit mask; a missing setting
            // gives 0, which clears every flag.
            int v = SystemData.GetSystemData<int>(session, "ActiveModulesValue2", 0);
            bool otax = (ModuleValue.OffboardTaxCode & (ModuleValue)v) == ModuleValue.OffboardTaxCode;
            string country = SystemData.GetSystemData<string>(session, "CountryCode", "MY");
            // Both conditions are needed: the OffboardTaxCode bit must be set and the country code
            // must be exactly "PH". Otherwise, including when the country setting is missing and
            // defaults to "MY", the plain summary is used.
            if (otax && country == "PH")
            {
                return KnockOffHelper.GetARKnockoffSummaryWithWTax(session, knockoffAccount, excludePaymentFrom);
            }
            else
            {
                return KnockOffHelper.GetARKnockoffSummary(session, knockoffAccount, excludePaymentFrom);
            }
        }
    }
}
