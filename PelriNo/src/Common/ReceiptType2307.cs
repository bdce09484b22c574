namespace PelriNo.Common
{
    /// <summary>
    /// Which withholding tax certificates (BIR form 2307) a supplier payment covers.
    /// </summary>
    public enum ReceiptType2307
    {
        Both = 0
    }
}
