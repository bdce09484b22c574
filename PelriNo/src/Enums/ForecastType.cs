/*
 * Four forecast kinds numbered 0 to 3; CashBalanceBF shows as Cash Balance B/F.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.Enums
{
    public enum ForecastType
    {
        [XafDisplayName("Cash Balance B/F")]
        CashBalanceBF,
        Expenses,
        CashInflows,
        CashOutflows,
    }
}
