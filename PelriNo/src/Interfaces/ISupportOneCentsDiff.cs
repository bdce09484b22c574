/*
 * Read-only net total, currency rate and account detail lines, used for one-cent difference
 * handling.
 */
using System.Collections.Generic;
using PelriNo.BO;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface ISupportOneCentsDiff
    {
        decimal NetTotalAmount { get;}
        decimal CurrencyRate { get; }
        IEnumerable<IAccountDetailItem> DetailsCollection { get;}
    }
}
