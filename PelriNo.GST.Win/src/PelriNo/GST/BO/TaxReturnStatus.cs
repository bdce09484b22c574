/*
 * Status values stored by TaxReturns and SSTReturns in their Status property.
 */
namespace PelriNo.GST.BO
{
    public enum TaxReturnStatus
    {
        Draft,
        Inquiry,
        Submitted
    }
}
