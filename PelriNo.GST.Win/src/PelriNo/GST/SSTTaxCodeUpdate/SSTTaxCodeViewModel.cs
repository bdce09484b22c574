namespace PelriNo.GST.SSTTaxCodeUpdate
{
    /// <summary>
    /// A tax code as the official list gives it; OldTaxCode is the code it had before, if it was
    /// renamed.
    /// </summary>
    public class SSTTaxCodeViewModel
    {
        public string TaxCode { get; set; }
        public string OldTaxCode { get; set; }
        public string Description { get; set; }
        public bool IsOutputTax { get; set; }
        public decimal TaxRate { get; set; }
        public bool IsActive { get; set; }
    }
}
