using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Credit Notes": a report of APCN rows (PelriNo.BO.AP.APCN).
    /// </summary>
    public class CreditorCreditNote : XtraReport
    {
    }
}
