/*
 * Revaluation scope, numbered implicitly as GL 0, AR 1 and AP 2.
 */
namespace PelriNo.BO.AdvanceCurrency
{
    public enum RevaluateType
    {
        GL,
        AR,
        AP,
    }
}
