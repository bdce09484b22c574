// Stand-in for the vendor's base persistent class (DevExpress.Persistent.BaseImpl): a persistent
// object keyed by a generated Guid "Oid".
using System;
using System.ComponentModel;
using DevExpress.Xpo;

namespace DevExpress.Persistent.BaseImpl
{
    [NonPersistent]
    public abstract class BaseObject : XPCustomObject
    {
        private Guid oid = Guid.Empty;

        protected BaseObject() { }
        protected BaseObject(Session session) : base(session) { }

        [Persistent("Oid"), Key(true), Browsable(false)]
        public Guid Oid
        {
            get => oid;
            set => SetPropertyValue(nameof(Oid), ref oid, value);
        }
    }
}
