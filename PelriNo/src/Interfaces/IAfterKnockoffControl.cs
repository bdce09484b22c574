/*
 * Exposes a settable tax date, AR document detail and stock detail lists, and a settable total
 * service amount.
 */
using PelriNo.BO.Base;
using PelriNo.BO.SharedPart;
using System;
using System.Collections.Generic;

namespace PelriNo.Interfaces
{
    public interface IAfterKnockoffControl
    {
        DateTime TaxDate { get; set; }
        List<ARDocDetail> ARDocDetails { get; }
        List<DetailBaseObject> StockItemDetails { get; }
        decimal TotalServiceAmount { get; set; }
    }
}
