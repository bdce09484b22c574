/*
 * Builds SQL text for the creditor and debtor lookups, narrowed by the current user's
 * default-value setting. Each method fetches that setting through UserDefaultValueHelper. When the
 * purchaser or sales person filter is on and a staff code list is present, the query joins to that
 * staff table and keeps only those codes. Otherwise it selects every creditor or debtor.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.Xpo;
using System;
using System.Linq;
using PelriNo.BO.Sales;
using PelriNo.BO.Purchase;
using PelriNo.BO.Inventory;
using DevExpress.Xpo.Metadata;
using PelriNo.Helper;

namespace PelriNo.Helpers
{
    public static class UserSettingsFilterHelper
    {
        public static string GetCreditorLookupSql(IObjectSpace objectSpace)
        {
            var currentUser = SecuritySystem.CurrentUser as ISecurityUserWithRoles;
            // Null, not the unfiltered query, is returned when the current user does not implement
            // ISecurityUserWithRoles.
            if (currentUser == null)
                return null;
            var setting = UserDefaultValueHelper.GetUserDefaultValueSetting(objectSpace, currentUser);

            if(setting != null)
            {
                // Each staff code is wrapped in single quotes with any inner quotes doubled, and a
                // null code becomes ''.
                if (setting.MultiPurchasers != null && setting.FilterByPurchaser)
                    return $"SELECT CompanyCode,CompanyName FROM Creditors CR JOIN Purchasers P ON P.Id = CR.PurchaserId WHERE P.StaffCode IN ({ string.Join(",", setting.MultiPurchasers.Select(o => "'" + (o ?? string.Empty).Replace("'", "''") + "'"))})";
            }
            
            return $"SELECT CompanyCode,CompanyName FROM Creditors";
        }

        public static string GetDebtorLookupSql(IObjectSpace objectSpace)
        {
            var currentUser = SecuritySystem.CurrentUser as ISecurityUserWithRoles;
            if (currentUser == null)
                return null;
            var setting = UserDefaultValueHelper.GetUserDefaultValueSetting(objectSpace, currentUser);

            if (setting != null)
            {
                if (setting.MultiSalesPersons != null && setting.FilterBySalesPerson)
                {
                    return $"SELECT CompanyCode,CompanyName FROM Debtors DR JOIN SalesPersons P ON P.Id = DR.SalesPersonId WHERE P.StaffCode IN ({ string.Join(",", setting.MultiSalesPersons.Select(o => "'" + (o ?? string.Empty).Replace("'", "''") + "'"))})";
                }
            }

            return $"SELECT CompanyCode,CompanyName FROM Debtors";
        }
    }
}
