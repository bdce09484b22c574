/*
 * Carries the two objects of a position switch, in constructor order, both fixed afterwards.
 */
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class PositionSwitchedEventArgs : EventArgs
    {
        public PositionSwitchedEventArgs(object object1, object object2)
        {
            Object1 = object1;
            Object2 = object2;
        }

        public object Object1 { get; private set; }
        public object Object2 { get; private set; }
    }
}
