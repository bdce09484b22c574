/*
 * Settable IsCheckValid flag for records that support rule posting.
 */
namespace PelriNo.Interfaces
{
    public interface ISupportRulePosting
    {
        bool IsCheckValid { get; set; }
    }
}
