using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Remittance Advices": a report of RemittanceAdvicesMasterData rows (SYSAVEL.ERP.Reports.Creditors.BO.RemittanceAdvicesMasterData).
    /// </summary>
    public class RemittanceAdvices : XtraReport
    {
    }
}
