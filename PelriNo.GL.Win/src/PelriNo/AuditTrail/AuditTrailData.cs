/*
 * Maps one audit record onto the AuditDataItemPersistent table, keyed by the Guid Oid;
 * AuditedObject holds the audited object's key as a Guid, not a reference.
 */
using System;
using DevExpress.Xpo;

namespace PelriNo.AuditTrail
{
    /// <summary>
    /// One audit trail record: who changed which object how, when and from where.
    /// </summary>
    [Persistent("AuditDataItemPersistent")]
    public class AuditTrailData : XPBaseObject
    {
        public AuditTrailData(Session session) : base(session) { }

        /// <summary>
        /// The key has no AutoGenerate, so XPO does not fill Oid and it must be set before saving.
        /// </summary>
        [Key]
        public Guid Oid { get; set; }
        public string UserName { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string OperationType { get; set; }
        public string Description { get; set; }
        public Guid AuditedObject { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string PropertyName { get; set; }
        public string IpAddress { get; set; }
        public string MachineName { get; set; }
    }
}
