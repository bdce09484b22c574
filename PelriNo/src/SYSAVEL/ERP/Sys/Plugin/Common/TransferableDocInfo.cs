namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    /// <summary>
    /// A document type that a document can be transferred from or to.
    /// </summary>
    public class TransferableDocInfo
    {
    }
}
