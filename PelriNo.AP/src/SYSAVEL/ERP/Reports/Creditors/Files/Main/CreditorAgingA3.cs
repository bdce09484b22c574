using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging A3 Format": a report of CreditorAgingResult rows (PelriNo.AP.BO.CreditorAgingResult).
    /// </summary>
    public class CreditorAgingA3 : XtraReport
    {
    }
}
