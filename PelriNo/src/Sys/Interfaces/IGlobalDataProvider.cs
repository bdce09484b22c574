/*
 * Gathers the values shared across the session, from the working date to cached system options,
 * behind get-only properties, so callers through this interface read them but cannot replace them.
 */
using DevExpress.ExpressApp;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Application-wide data handed out through GlobalData.Instance.
    /// </summary>
    public interface IGlobalDataProvider
    {
        IAccountDateObject AccountDate { get; }

        XafApplication Application { get; }

        IRegistrationInfo CompanyRegInfo { get; }

        string CountryCode { get; }

        int LocalCurrencyId { get; }

        SystemDataCache SystemOptions { get; }
    }
}
