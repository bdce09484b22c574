/*
 * Holds one payable item's identifier and the total amount claimed against it.
 */
using System;

namespace PelriNo.Common
{
    public class BadDebtGSTClaimedSummary
    {
        public Guid PayableItemId { get; set; }
        public decimal TotalClaimed { get; set; }
    }
}
