using DevExpress.Xpo;
using System;

namespace PelriNo.Interfaces
{
    public interface IBIRClassification
    {
        /// <summary>
        /// Key(true): XPO generates the key value.
        /// </summary>
        [Key(true)]
        Guid Id { get; }
        string Address { get; }
        string DistrictCode { get; }
        string ZipCode { get; }
        string RegTIN { get; }
        string CompanyName { get; }
        string BranchCode { get; }
    }
}
