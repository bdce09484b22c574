/*
 * Carries the object being saved, fixed at construction, and a Cancel flag that starts false.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class SavingEventArgs : EventArgs
    {
        public SavingEventArgs(object currentObject)
        {
            CurrentObject = currentObject;
        }

        public object CurrentObject { get; private set; }
        public bool Cancel { get; set; }
    }
}
