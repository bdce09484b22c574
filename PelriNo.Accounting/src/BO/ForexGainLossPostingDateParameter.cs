/*
 * Non-persistent parameter object holding a single date, labelled Posting Date, for forex gain and
 * loss posting.
 */
using DevExpress.ExpressApp.DC;
using System;
namespace PelriNo.Accounting.BO
{
    [DomainComponent]
    [XafDisplayName("Forex Gain Loss Posting Date")]
    public class ForexGainLossPostingDateParameter
    {
        [XafDisplayName("Posting Date")]
        public DateTime Date { get; set; }
    }
}
