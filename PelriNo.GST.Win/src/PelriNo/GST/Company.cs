namespace PelriNo.GST
{
    /// <summary>
    /// The GST audit file: company information, purchase and supply listings and general ledger.
    /// </summary>
    public class Company
    {
        public CompanyInformationCompany CompanyInfo { get; set; }
        public CompanyPurchase Purchase { get; set; }
        public CompanySupply Supply { get; set; }
        public CompanyGLData GLData { get; set; }
    }
}
