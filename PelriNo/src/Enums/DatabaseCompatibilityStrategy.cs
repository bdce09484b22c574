/*
 * Warning is 0 and Error is 1 implicitly; None is pinned to 2, its implicit value too.
 */
namespace PelriNo.Enums
{
    public enum DatabaseCompatibilityStrategy
    {
        Warning,
        Error,
        None = 2,
    }
}
