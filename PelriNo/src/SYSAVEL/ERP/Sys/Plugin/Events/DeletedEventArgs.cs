/*
 * Carries the deleted object, fixed at construction, and a Cancel flag that starts false.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class DeletedEventArgs : EventArgs
    {
        public DeletedEventArgs(object currentObject)
        {
            CurrentObject = currentObject;
        }

        public object CurrentObject { get; private set; }
        public bool Cancel { get; set; }
    }
}
