/*
 * Looks up general ledger transactions on a debtor's GL account within an optional date range. Set
 * the dates, then call Inquiry; History stays null until Inquiry has run.
 */
using PelriNo.BO.Posting;
using PelriNo.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;



namespace PelriNo.BO.AR
{


  [DevExpress.ExpressApp.DC.DomainComponent]
  public class PriceHistoryInquiry : IPriceHistoryInquiry
  {
    IList<GLTransaction> _History;
    Debtors _debtor;
    public PriceHistoryInquiry(Debtors debtor)
    {
      _debtor = debtor;

    }
    public void Inquiry()
    {
      // A date left at DateTime.MinValue drops that bound, so with both dates unset every
      // transaction on the account is returned.
      _History = _debtor.Session.Query<GLTransaction>().Where(o => o.GLAccount == _debtor.GLAccount && (DateFrom == DateTime.MinValue || o.PostingDate >= DateFrom) && (DateTo == DateTime.MinValue || o.PostingDate <= DateTo)).ToArray();
    }

    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public IList<GLTransaction> History
    {
      get { return _History; }
    }

  }
}
