/*
 * Reports whether the CountryTax system option contains the given tax, returning false when that
 * option is null.
 */
using PelriNo.Sys;
using System;
using System.Linq;

namespace PelriNo.Helpers
{
    public static class CountryTaxHelper
    {
        public static bool IsTaxApplicable(string tax)
        {
            if (GlobalData.Instance.SystemOptions["CountryTax"] != null)
                return GlobalData.Instance.SystemOptions["CountryTax"].Contains(tax);
            return false;
        }
    }
}
