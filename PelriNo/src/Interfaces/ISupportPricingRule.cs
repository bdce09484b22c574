/*
 * Gives pricing rules a debtor and the concrete list of non-account inventory detail lines.
 */
using System.Collections.Generic;
using PelriNo.BO.AR;
using PelriNo.BO.Base;

namespace PelriNo.Interfaces
{
    public interface ISupportPricingRule
    {
        Debtors Debtor { get; }
        List<NonAccountInventoryDetailBaseObject> DetailItems { get;}
    }
}
