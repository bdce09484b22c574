using System.Collections.Generic;

namespace PelriNo.GST
{
    /// <summary>
    /// Purchase listing of the GST audit file with its totals.
    /// </summary>
    public class CompanyPurchase
    {
        public List<PurchaseListingPurchase> PurchaseLines { get; set; }
        public decimal SumPurchaseValueMYR { get; set; }
        public decimal SumPurchaseGSTValueMYR { get; set; }
        public int CountPurchaseRecord { get; set; }
    }
}
