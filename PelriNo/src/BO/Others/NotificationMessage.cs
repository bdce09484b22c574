/*
 * Holds a string key for a notification, equal to its name.
 */
namespace PelriNo.BO.Others
{
    public static class NotificationMessage
    {
        public const string NewSSTFeature = "NewSSTFeature";
    }
}
