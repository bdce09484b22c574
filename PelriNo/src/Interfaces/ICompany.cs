/*
 * XAF domain component for company details. Only CompanyName and GSTRegNo have setters. Code,
 * registration number, the four address lines, phones, faxes and email are read-only through this
 * interface.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.Interfaces
{
    [DomainComponent]
    public interface ICompany
    {
        #region Main Tab

        string CompanyCode { get; }

        string CompanyName { get; set; }

        string RegistrationNo { get; }

        string GSTRegNo { get; set; }

        string Address1 { get; }

        string Address2 { get; }

        string Address3 { get; }

        string Address4 { get; }

        string PhoneNo1 { get; }
        string PhoneNo2 { get; }
        string FaxNo1 { get; }
        string FaxNo2 { get; }
        string Email { get; }

        #endregion
    }
}
