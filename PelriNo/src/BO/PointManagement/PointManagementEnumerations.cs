/*
 * Two enums, each numbered 0 and 1: whether points are calculated, and two captioned point totals.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.PointManagement
{
    public enum CalculationOption
    {
        DoNotCalculatePoint,
        BasedOnItemQuantity,
    }
    public enum PointsCalculationBy
    {
        [XafDisplayName("Total Points")] TotalPoints,
        [XafDisplayName("Total Available Points (As full payment receive)")] TotalAvailablePoints
    }
}
