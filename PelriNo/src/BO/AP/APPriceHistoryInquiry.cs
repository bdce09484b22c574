/*
 * Lists GL transactions on a creditor's GL account, optionally limited to a posting-date range.
 * Set DateFrom and DateTo, call Inquiry, then read History. History stays null until Inquiry has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.BO.GL;
using PelriNo.BO.Posting;


namespace PelriNo.BO.AP
{
    [DomainComponent]
    public class APPriceHistoryInquiry : IPriceHistoryInquiry
    {
        private IList<GLTransaction> _History;
        private Creditors _creditor;

        public APPriceHistoryInquiry(Creditors creditor)
        {
            _creditor = creditor;
        }
        public void Inquiry()
        {
            // A bound left at DateTime.MinValue is ignored. With both bounds unset, every
            // transaction on the creditor's account is returned, and both bounds are inclusive.
            _History = _creditor.Session.Query<GLTransaction>().Where(o => o.GLAccount == _creditor.GLAccount &&
                                                                           (DateFrom == DateTime.MinValue || o.PostingDate >= DateFrom) &&
                                                                           (DateTo == DateTime.MinValue || o.PostingDate <= DateTo)).ToArray();
        }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        /// <summary>
        /// Returns the array from the last Inquiry call. It does not change later until Inquiry
        /// runs again.
        /// </summary>
        public IList<GLTransaction> History { get { return _History; } }
    }

}
