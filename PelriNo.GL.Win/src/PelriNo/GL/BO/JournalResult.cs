using System;
using System.ComponentModel;
using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of a posting's journal as its report lists it; each kind of document has its own
    /// (named kind + "JournalResult(s)").
    /// </summary>
    [NonPersistent]
    public class JournalResult : XPBaseObject
    {
        public JournalResult(Session session) : base(session) { }

        Guid fId;
        [Key, Browsable(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<Guid>(nameof(Id), ref fId, value); }
        }
    }
}
