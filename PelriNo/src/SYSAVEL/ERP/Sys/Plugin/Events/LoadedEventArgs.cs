/*
 * Carries only a Cancel flag, false until a handler sets it.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class LoadedEventArgs : EventArgs
    {
        public LoadedEventArgs()
        {

        }

        public bool Cancel { get; set; }
    }
}
