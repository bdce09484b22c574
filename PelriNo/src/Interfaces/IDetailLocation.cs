/*
 * A detail's settable stock location plus its IMasterLocation master object.
 */
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IDetailLocation
    {
        StockLocations Location { get; set; }

        IMasterLocation MasterObject { get; }
    }
}
