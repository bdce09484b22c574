/*
 * Exposes which CostCentreTypes mode applies.
 */
using PelriNo.Enums;

namespace PelriNo.Interfaces
{
    public interface ICostCentreSelection
    {
        CostCentreTypes CostCentreType { get; }
    }
}
