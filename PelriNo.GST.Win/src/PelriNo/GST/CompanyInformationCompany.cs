/*
 * Plain holder for the audit file's company header: name, BRN and GST numbers, the covered period,
 * the creation date, and the product and GAF versions.
 */
using System;

namespace PelriNo.GST
{
    /// <summary>
    /// Company part of the GST audit file.
    /// </summary>
    public class CompanyInformationCompany
    {
        public string CompanyName { get; set; }
        public string CompanyBRN { get; set; }
        public string CompanyGSTNo { get; set; }
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
        public DateTime GAFCreationDate { get; set; }
        public string ProductVersion { get; set; }
        public string GAFVersion { get; set; }
    }
}
