/*
 * Carries the saved object, fixed at construction, with no Cancel flag.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class SavedEventArgs : EventArgs
    {
        public SavedEventArgs(object currentObject)
        {
            CurrentObject = currentObject;
        }

        public object CurrentObject { get; private set; }
    }
}
