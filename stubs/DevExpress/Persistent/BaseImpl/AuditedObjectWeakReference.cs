// Stand-in for the vendor's audit trail (DevExpress.Persistent.BaseImpl): the stored reference to an
// audited object, with its id and display name.
using System;
using DevExpress.Xpo;

namespace DevExpress.Persistent.BaseImpl
{
    public class AuditedObjectWeakReference : BaseObject
    {
        private Guid guidId;
        private string displayName;

        public AuditedObjectWeakReference(Session session) : base(session) { }

        public Guid GuidId
        {
            get => guidId;
            set => SetPropertyValue(nameof(GuidId), ref guidId, value);
        }

        [Size(SizeAttribute.Unlimited)]
        public string DisplayName
        {
            get => displayName;
            set => SetPropertyValue(nameof(DisplayName), ref displayName, value);
        }
    }
}
