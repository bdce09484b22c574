/*
 * Carries only a Cancel flag, false until a handler sets it.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class LoadingEventArgs : EventArgs
    {
        public LoadingEventArgs()
        {

        }

        public bool Cancel { get; set; }
    }
}
