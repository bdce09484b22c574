/*
 * Carries only a Cancel flag, which starts false.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class RowAddingEventArgs : EventArgs
    {
        public RowAddingEventArgs()
        {

        }

        public bool Cancel { get; set; }
    }
}
