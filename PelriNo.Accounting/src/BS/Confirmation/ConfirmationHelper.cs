using System;

namespace BS.Confirmation
{
    /// <summary>
    /// One shared instance: controllers attach to CustomizeComfirmation to add the confirmations
    /// an object space needs before its changes are saved.
    /// </summary>
    public class ConfirmationHelper
    {
        public static readonly ConfirmationHelper Instance = new ConfirmationHelper();

        public event EventHandler<ConfirmationEventArgs> CustomizeComfirmation;
    }
}
