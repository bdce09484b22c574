/*
 * Two zoom-in contracts: one gives a string key and the other gives the object itself.
 */
namespace PelriNo.Interfaces
{
    public interface ISupportZoomIn
    {
        string ZoomInObjectKey { get; }
    }

    public interface ISupportZoomInMaster
    {
        object ZoomInObject { get; }
    }
}
