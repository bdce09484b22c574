/*
 * Pairs a master record's cost centre with its list of cost-centre detail lines.
 */
using System.Collections.Generic;
using PelriNo.BO;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface IMasterCostCentre
    {
        CostCentre CostCentre { get; } 
        IList<IDetailCostCentre> Details { get; }
    }
}
