using DevExpress.ExpressApp;
using PelriNo.Sys.Interfaces;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Sys
{
    /// <summary>
    /// What the running program knows: the application, its working date, registration, country
    /// and options. Instance is set when the base module is set up; before that every value is
    /// null.
    /// </summary>
    public static class GlobalData
    {
        public static IGlobalDataProvider Instance { get; set; }

        public static XafApplication Application => Instance?.Application;

        public static IAccountDateObject AccountDate => Instance?.AccountDate;

        public static IRegistrationInfo CompanyRegInfo => Instance?.CompanyRegInfo;

        /// <summary>
        /// The country set on the provider, else the CountryCode system option.
        /// </summary>
        public static string CountryCode => Instance == null ? null : Instance.CountryCode ?? Instance.SystemOptions["CountryCode"];
    }
}
