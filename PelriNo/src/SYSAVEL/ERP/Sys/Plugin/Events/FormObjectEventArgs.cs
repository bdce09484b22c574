/*
 * Carries a form event's type, data object and layout group, all three fixed at construction.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class FormObjectEventArgs : EventArgs
    {
        public FormEventType EventType { get; private set; }
        public object DataObject { get; private set; }
        public object LayoutGroup { get; private set; }

        /// <summary>
        /// The lcg argument is what LayoutGroup returns.
        /// </summary>
        public FormObjectEventArgs(FormEventType eventType, object dataObject, object lcg)
        {
            LayoutGroup = lcg;
            EventType = eventType;
            DataObject = dataObject;
        }
    }
}
