using System.Collections.Generic;

namespace PelriNo.GST
{
    /// <summary>
    /// Supply listing of the GST audit file with its totals.
    /// </summary>
    public class CompanySupply
    {
        public List<SupplyListingSupply> SupplyLines { get; set; }
        public decimal SumSupplyValueMYR { get; set; }
        public decimal SumSupplyGSTValueMYR { get; set; }
        public int CountSupplyRecord { get; set; }
    }
}
