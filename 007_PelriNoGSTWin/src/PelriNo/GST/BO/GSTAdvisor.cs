using System;
using System.ComponentModel;
using DevExpress.Xpo;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Wizard object run before a new GST return: the taxable period the return starts with.
    /// </summary>
    [NonPersistent]
    public class GSTAdvisor : XPBaseObject
    {
        public GSTAdvisor(Session session) : base(session) { }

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
