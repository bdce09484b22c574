/*
 * Carries a filter string that a handler may read and replace through the settable FilterString.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class CustomFilterStringEventArgs : EventArgs
    {
        public CustomFilterStringEventArgs(string filter)
        {
            FilterString = filter;
        }

        public string FilterString { get; set; }
    }
}
