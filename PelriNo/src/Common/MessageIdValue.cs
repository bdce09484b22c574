namespace PelriNo.Common
{
    /// <summary>
    /// Keys of the localized messages (see PelriNo.Localization.MessagesLocalizer).
    /// </summary>
    public enum MessageIdValue
    {
        SelectCustomer,
        SelectSupplier
    }
}
