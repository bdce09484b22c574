/*
 * Pairs a master record's stock location with its list of location detail lines.
 */
using System.Collections.Generic;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IMasterLocation
    {
        StockLocations Location { get; }
        IList<IDetailLocation> Details { get; } 
    }
}
