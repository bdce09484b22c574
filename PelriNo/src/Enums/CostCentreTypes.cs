/*
 * Cost centre selection modes AllCostCentres, NoCostCentre and CostCentres, numbered 0 to 2.
 */
namespace PelriNo.Enums
{
    public enum CostCentreTypes
    {
        AllCostCentres,
        NoCostCentre,
        CostCentres,
    }
}
