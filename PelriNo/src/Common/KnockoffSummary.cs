/*
 * Plain data holder: an id paired with two paid totals, plain and local.
 */
using System;

namespace PelriNo.Common
{
    public class KnockoffSummary
    {
        public Guid PayForId { get; set; }

        public decimal TotalPaid { get; set; }

        public decimal TotalPaidLocal { get; set; }
    }
}
