/*
 * A settable description plus the read-only code of its owner.
 */
namespace PelriNo.Interfaces
{
    public interface ISupportDescriptionList
    {
        string Description { get; set; }
        string OwnerCode { get; }
    }
}
