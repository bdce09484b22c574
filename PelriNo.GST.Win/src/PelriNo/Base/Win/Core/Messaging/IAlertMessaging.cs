using System;

namespace PelriNo.Base.Win.Core.Messaging
{
    /// <summary>
    /// Messaging that can also show an alert with a link to review what it is about.
    /// </summary>
    public interface IAlertMessaging
    {
        void ShowAlert(string caption, string text, Action reviewHandler);
    }
}
