namespace PelriNo.Common
{
    /// <summary>
    /// Which date a transaction code takes as part of the document code.
    /// </summary>
    public enum DateType
    {
        [DevExpress.ExpressApp.DC.XafDisplayName("Transaction Date")]
        TransactionDate = 0,
        [DevExpress.ExpressApp.DC.XafDisplayName("Current Working Date")]
        CurrentWorkingDate = 1,
        [DevExpress.ExpressApp.DC.XafDisplayName("System Date")]
        SystemDate = 2
    }
}
