using System;

namespace SYSAVEL.ERP.Sys.Utils.Interfaces
{
    /// <summary>
    /// Arguments of a form action's execution.
    /// </summary>
    public class ActionExecuteEventArgs : EventArgs
    {
    }
}
