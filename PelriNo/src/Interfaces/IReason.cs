/*
 * Exposes a read-only reason text for the implementing record.
 */
namespace PelriNo.Interfaces
{
    public interface IReason
    {
        string Reason { get; }
    }
}
