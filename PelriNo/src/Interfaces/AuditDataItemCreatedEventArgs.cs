/*
 * Carries a newly created audit item and its old values to handlers. Operation is copied from the
 * item at construction, and a handler can set Cancel.
 */
using System;
using System.Collections.Generic;
using DevExpress.Persistent.AuditTrail;

namespace PelriNo.Interfaces
{
    public class AuditDataItemCreatedEventArgs : EventArgs
    {
        public AuditDataItemCreatedEventArgs(AuditDataItem item, List<ObjectValue> oldValues)
        {
            Item = item;
            OldValues = oldValues;
            Operation = item.OperationType;
        }
        public AuditDataItem Item { get; }
        public List<ObjectValue> OldValues { get; }
        public AuditOperationType Operation { get; }
        public bool Cancel { get; set; }
    }
}
