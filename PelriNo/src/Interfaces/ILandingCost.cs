/*
 * Holds landing costs in four slots, A to D, each kept in document and local currency, plus the
 * read-only currency rate and owning document.
 */
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface ILandingCost
    {
        decimal CostA { get; set; }
        decimal CostB { get; set; }
        decimal CostC { get; set; }
        decimal CostD { get; set; }
        decimal CostALocal { get; set; }
        decimal CostBLocal { get; set; }
        decimal CostCLocal { get; set; }
        decimal CostDLocal { get; set; }
        decimal CurrencyRate { get; }
        IDocBase Doc { get; }
    }
}
