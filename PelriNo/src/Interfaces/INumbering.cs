/*
 * Holds a settable numbering string tied to a stock item and a read-only position.
 */
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface INumbering
    {
        string Numbering { get; set; } 
        Stocks Stock { get; }
        int Pos { get;}
    }
}
