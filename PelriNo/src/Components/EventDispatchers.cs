/*
 * Holds app-wide static handler slots that other code fills in, plus dispatch methods that wrap
 * their arguments in the matching event-args type and call the slot. When a slot is null,
 * dispatching does nothing, and assigning a slot with = replaces the handler that was there.
 */
using SYSAVEL.ERP.Sys.Plugin.Events;
using SYSAVEL.ERP.Sys.Plugin.Events.DataObjectEvent;
using DevExpress.ExpressApp.Xpo;

namespace PelriNo.Components
{
    public static class EventDispatchers
    {
        public static DataObjectEventHandler DataEventHandler;
        public static FormObjectEventHandler FormEventHandler;
        public static LookupObjectEventHandler LookupEventHandler;
        public static System.EventHandler OpenCompanyProfileHandler;

        public static void DispatchDataObjectEvent(object sender, DataEventType eventType, object data)
        {
            var args = new DataObjectEventArgs(eventType, data, null);
            if (DataEventHandler != null)
                DataEventHandler(sender, args);

        }

        public static void DispatchLookupEvent(object sender, LookupEventType eventType, object data = null)
        {
            var args = new LookupObjectEventArgs(eventType, data);
            if (LookupEventHandler != null) LookupEventHandler(sender, args);
        }

        /// <summary>
        /// Has the EventHandler signature, so it can be subscribed directly to another event, and
        /// passes sender and args on unchanged.
        /// </summary>
        public static void OpenCompanyRegistration(object sender, System.EventArgs e)
        {
            if (OpenCompanyProfileHandler != null)
                OpenCompanyProfileHandler(sender, e);
        }

    }
}
