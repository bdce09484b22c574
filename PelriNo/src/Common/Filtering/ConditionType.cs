/*
 * Four condition kinds, Exactly, Between, AnyOf and Custom, numbered 0 to 3.
 */
namespace PelriNo.Common.Filtering
{
    public enum ConditionType
    {
        Exactly,
        Between,
        AnyOf,
        Custom
    }
}
