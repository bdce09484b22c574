/*
 * Holds application-wide data shared through IGlobalDataProvider: company and database details,
 * module values, a free-form property dictionary, a system-options cache and the local currency.
 * The currency is read lazily. LocalCurrencyId loads it through ReloadCurrency on first use and
 * keeps it until ReloadCurrency or Reload runs again. Reload first empties the options cache and
 * then re-queries the currency.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Maint;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Common
{
    public class GlobalDataProvider : IGlobalDataProvider
    {
        private CurrencyInfo _currency;

        public GlobalDataProvider(XafApplication application)
        {
            Application = application;
            SystemOptions = new SystemDataCache();
            Properties = new Dictionary<string, string>();

            AccountDate = new AccountDateObject(application);
        }

        public IAccountDateObject AccountDate { get; private set; }

        public int ActiveModulesValue1 { get; set; }

        public int ActiveModulesValue2 { get; set; }

        public int ActiveModulesValue3 { get; set; }

        public XafApplication Application { get; private set; }

        public string CompanyName { get; set; }

        public IRegistrationInfo CompanyRegInfo { get; set; }

        public string CountryCode { get; set; }

        public string Database { get; set; }

        public string DbVersion { get; set; }

        /// <summary>
        /// The first read triggers the query, and later reads return the cached id without touching
        /// the database.
        /// </summary>
        public int LocalCurrencyId
        {
            get
            {
                if (_currency == null)
                    ReloadCurrency();
                return _currency.CurrencyId;
            }
        }

        public SystemDataCache SystemOptions { get; private set; }

        public Dictionary<string, string> Properties { get; private set; }

        public void ReloadCurrency()
        {
            using (var os = Application.CreateObjectSpace(typeof(PelriNo.BO.Maint.Currencies)))
            {
                // Requires the object space to be an XPObjectSpace; for any other kind the cast
                // yields null and reading Session throws.
                var session = (os as XPObjectSpace).Session;
                // Takes the first currency whose IsForeign is false and keeps only its id and code
                // in a plain object, which stays usable after the object space is disposed. First
                // throws InvalidOperationException when no such currency exists.
                _currency = session.Query<PelriNo.BO.Maint.Currencies>()
                    .Where(o => o.IsForeign == false)
                    .Select(o => new CurrencyInfo() { CurrencyId = o.Id, CurrencyCode = o.CurrencyCode })
                    .First();
            }
        }

        public void ReloadSystemOptions()
        {
            // Only empties the cache; nothing is loaded back here.
            SystemOptions.Clear();
        }

        public void Reload()
        {
            ReloadSystemOptions();
            ReloadCurrency();
        }

        class CurrencyInfo
        {
            public int CurrencyId { get; set; }

            public string CurrencyCode { get; set; }
        }
    }
}
