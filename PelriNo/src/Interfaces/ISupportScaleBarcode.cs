/*
 * Settable flag marking whether a record uses a scale barcode.
 */
namespace PelriNo.Interfaces
{
    public interface ISupportScaleBarcode
    {
        bool IsScaleBarcode { get;set; }
    }
}
