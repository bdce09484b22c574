/*
 * Renewal status with two implicit values: ACTIVE is 0, INACTIVE is 1.
 */
namespace PelriNo.BO.AR
{
    public enum RenewalTypeStatus
    {
        ACTIVE,
        INACTIVE,
    }
}
