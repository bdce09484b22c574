/*
 * Target for loading a stock item, with settable stock, numbering and description.
 */
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface ISupportLoadStock
    {
        Stocks Stock { get; set; }
        string Numbering { get; set; }
        string Description { get; set; }
    }
}
