namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document whose items can be printed as barcode labels.
    /// </summary>
    public interface ISupportPrintBarcode
    {
    }
}
