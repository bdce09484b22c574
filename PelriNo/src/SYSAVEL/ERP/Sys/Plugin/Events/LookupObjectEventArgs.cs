/*
 * Carries a lookup event's type and data; the setters are protected, so only this class and its
 * subclasses can change them after construction.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class LookupObjectEventArgs : EventArgs
    {

        public LookupEventType EventType { get; protected set; }
        public object Data { get; protected set; }

        public LookupObjectEventArgs(LookupEventType _eventType, object data)
        {
            EventType = _eventType;
            Data = data;
        }
    }
}
