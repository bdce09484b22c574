/*
 * Withholding agent category: Private is 1, Government is 2; no member is 0.
 */
namespace PelriNo.BO.GST
{
    public enum WithholdingAgentCategory
    {
        Private = 1,

        Government = 2
    }
}
