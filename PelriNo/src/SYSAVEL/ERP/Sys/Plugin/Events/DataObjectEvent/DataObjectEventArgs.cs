/*
 * Carries a data event's type and data, both fixed at construction, plus an Entry that defaults to
 * null and can be set later.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events.DataObjectEvent
{
    public class DataObjectEventArgs : EventArgs
    {
        public DataEventType EventType { get; private set; }
        public object Data { get; private set; }
        public object Entry { get; set; }

        public DataObjectEventArgs(DataEventType dataEventType, object data, object entry = null)
        {
            EventType = dataEventType;
            Data = data;
            Entry = entry;
        }
    }
}
