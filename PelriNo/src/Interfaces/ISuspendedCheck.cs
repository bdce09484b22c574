/*
 * Loads and clears company info for a suspended check; both methods return nothing.
 */
namespace PelriNo.Interfaces
{
    public interface ISuspendedCheck
    {
        void LoadCompanyInfo();
        void ClearCompanyInfo();
    }
}
