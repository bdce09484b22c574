using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Supplier Categories Listing": a report of CreditorCategory rows (PelriNo.BO.AP.CreditorCategory).
    /// </summary>
    public class CreditorCategoriesListing : XtraReport
    {
    }
}
