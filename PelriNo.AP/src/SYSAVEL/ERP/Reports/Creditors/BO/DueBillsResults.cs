using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the due bills: one row per bill due.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class DueBillsResults : XPLiteObject
    {
        public DueBillsResults(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DueDate { get; set; }
        public Int32 Age { get; set; }
    }
}
