using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// CreditorMailingLabels: a report of Creditors rows (PelriNo.BO.AP.Creditors).
    /// </summary>
    public class CreditorMailingLabels : XtraReport
    {
    }
}
