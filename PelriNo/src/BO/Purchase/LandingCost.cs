/*
 * Landing-cost matrix item kinds, proportional bases, and four string codes equal to their names.
 */
namespace PelriNo.BO.Purchase
{
    public enum LandingCostMatrixItemType
    {
        [DevExpress.Xpo.DisplayName("Enable")] EnableCost = 0,
        DisplayName = 1,
        Proportional = 2,
        InForeignCurrency = 3,
    }

    /// <summary>
    /// With no zero member, an unset field holds 0, which names none.
    /// </summary>
    public enum LandingCostProportional
    {
        Manual = 1,
        Value = 2,
        Weight = 3,
        Volume = 4,
        NonApplicable = 5,
    }

    public static class LandingCostTypes
    {
        public const string CostA = "CostA";
        public const string CostB = "CostB";
        public const string CostC = "CostC";
        public const string CostD = "CostD";
    }
}
