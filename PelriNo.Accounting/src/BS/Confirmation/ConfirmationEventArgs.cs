using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using PelriNo.Sys.Interfaces;

namespace BS.Confirmation
{
    /// <summary>
    /// Carries the object space being saved; handlers add to Confirmations what must be confirmed.
    /// </summary>
    public class ConfirmationEventArgs : EventArgs
    {
        public ConfirmationEventArgs(IObjectSpace objectSpace)
        {
            ObjectSpace = objectSpace;
        }

        public IObjectSpace ObjectSpace { get; private set; }

        public IList<IConfirmation> Confirmations { get; } = new List<IConfirmation>();
    }
}
