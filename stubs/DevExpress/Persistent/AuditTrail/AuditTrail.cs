// Stand-in for the vendor's audit trail (DevExpress.Persistent.AuditTrail): audit items that code
// adds for a session, saved (to the trace log) or dropped with the session.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Persistent.AuditTrail
{
    /// <summary>
    /// Only three operation types exist in this stub; the vendor's AuditOperationType has more,
    /// such as values for objects added to or removed from a collection and for custom data.
    /// </summary>
    public enum AuditOperationType { ObjectCreated, ObjectChanged, ObjectDeleted }

    public class AuditDataItem
    {
        public AuditDataItem(object auditObject, XPMemberInfo memberInfo, object oldValue, object newValue, AuditOperationType operationType)
        {
            AuditObject = auditObject;
            MemberInfo = memberInfo;
            OldValue = oldValue;
            NewValue = newValue;
            OperationType = operationType;
        }
        public object AuditObject { get; }
        public XPMemberInfo MemberInfo { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }
        public AuditOperationType OperationType { get; }
    }

    /// <summary>A member of an audited object, with the value it held.</summary>
    public class ObjectValue
    {
        public ObjectValue(XPMemberInfo memberInfo, object propertyValue)
        {
            MemberInfo = memberInfo;
            PropertyValue = propertyValue;
        }
        public XPMemberInfo MemberInfo { get; }
        public object PropertyValue { get; }
    }

    public class AuditTrailService
    {
        private readonly Dictionary<Session, List<AuditDataItem>> pending = new Dictionary<Session, List<AuditDataItem>>();

        public static AuditTrailService Instance { get; } = new AuditTrailService();

        public void AddCustomAuditData(Session session, AuditDataItem item)
        {
            lock (pending)
            {
                if (!pending.TryGetValue(session, out List<AuditDataItem> items)) pending[session] = items = new List<AuditDataItem>();
                items.Add(item);
            }
        }

        public void SaveAuditData(Session session)
        {
            lock (pending)
            {
                if (!pending.TryGetValue(session, out List<AuditDataItem> items)) return;
                foreach (AuditDataItem item in items)
                    Trace.TraceInformation("Audit {0}: {1} {2}: {3} -> {4}", item.OperationType, item.AuditObject, item.MemberInfo?.Name, item.OldValue, item.NewValue);
                items.Clear();
            }
        }

        public void EndSessionAudit(Session session)
        {
            lock (pending) pending.Remove(session);
        }
    }
}
