/*
 * Three point-management states with implicit values: NONE 0, ACTIVE 1, EXPIRED 2.
 */
namespace PelriNo.BO.AR
{
    public enum PointMngtStatus
    {
        NONE,
        ACTIVE,
        EXPIRED
    }
}
