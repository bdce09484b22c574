/*
 * Settable flag that lets a record skip knock-off validation.
 */
namespace PelriNo.Interfaces
{
    public interface ISupportKnockoffValidation
    {
        bool CanSkipKnockoffValidation { get; set; }
    }
}
