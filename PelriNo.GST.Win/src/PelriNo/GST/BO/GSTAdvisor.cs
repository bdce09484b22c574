/*
 * A non-persistent date range shown before a new GST return. When the object is first constructed,
 * it asks GSTSetting for the taxable period of its own session and uses both ends as defaults. The
 * user can then change DateFrom and DateTo.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using PelriNo.BO.GST;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Wizard object run before a new GST return: the taxable period the return starts with,
    /// by default the current taxable period.
    /// </summary>
    [NonPersistent]
    public class GSTAdvisor : XPBaseObject
    {
        public GSTAdvisor(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            DateTime dateFrom, dateTo;
            // GetTaxablePeriod returns both ends through out parameters. AfterConstruction runs
            // when the object is newly created, so these defaults are applied once, not on later
            // reads.
            GSTSetting.GetTaxablePeriod(Session, out dateFrom, out dateTo);
            DateFrom = dateFrom;
            DateTo = dateTo;
        }

        int fId;
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        DateTime fDateFrom;
        public DateTime DateFrom
        {
            get { return fDateFrom; }
            set { SetPropertyValue<DateTime>(nameof(DateFrom), ref fDateFrom, value); }
        }

        DateTime fDateTo;
        public DateTime DateTo
        {
            get { return fDateTo; }
            set { SetPropertyValue<DateTime>(nameof(DateTo), ref fDateTo, value); }
        }
    }
}
