/*
 * Four customer fields a reference can be taken from, implicitly numbered 0 to 3, each with a
 * caption.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    public enum RefFromCustomerMain
    {
        [XafDisplayName("Customer #")] CompanyCode,
        [XafDisplayName("Phone #")] PhoneNo1,
        [XafDisplayName("Phone 2 #")] PhoneNo2,
        [XafDisplayName("Email Address")] Email
    }
}
