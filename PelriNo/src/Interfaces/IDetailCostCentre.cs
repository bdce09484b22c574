/*
 * A detail's settable cost centre plus its IMasterCostCentre master object.
 */
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IDetailCostCentre
    {
        CostCentre CostCentre { get; set; }
        IMasterCostCentre MasterObject { get; }
    }
}
