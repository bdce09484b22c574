using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// CreditorMailMerge: a report of Creditors rows (PelriNo.BO.AP.Creditors).
    /// </summary>
    public class CreditorMailMerge : XtraReport
    {
    }
}
