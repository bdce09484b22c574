/*
 * Validates, loads and caches the default values that user or role settings apply to new
 * documents. CheckValidDefaultValue passes each "Multi" list and its single default to
 * IsDefaultValueValid, which parses the list with GetMultiDefaultValues and loads the listed
 * objects by code. GetUserDefaultValues turns the user's UserSettings row, or failing that a
 * role's UserRoleSettings row, into one UserDefaultValues object. InitializeUserDefaultValues
 * stores that object through UserDefaultValueCacheHelper, and both GetUserDefaultValueSetting
 * overloads read it back, so initialization has to come before any read. The type-to-code-property
 * mapping appears in both IsDefaultValueValid and GetSingleDefaultValue, so the two must be kept
 * in step.
 */
using System;
using System.Data;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using PelriNo.BO.UserSetting;
using PelriNo.Common;

namespace PelriNo.Helper {
    /// <summary>
    /// Helpers that validate, load and cache the default values a user or role gets on new
    /// documents. Each "Multi" string lists the allowed choices, joined with ", ".
    /// </summary>
    public static class UserDefaultValueHelper {
        /// <summary>
        /// Throws UserFriendlyException on the first default that is not among its allowed choices.
        /// A field is only checked when both its list and its default are set, so an empty list or
        /// a null default always passes.
        /// </summary>
        public static void CheckValidDefaultValue(IUserSettings settings, IObjectSpace objectSpace) {
            // All sixteen checks share this one message, so the exception text is the same
            // whichever field fails. Because each check throws at once, the fields after the first
            // bad one are not examined in that call.
            var err = "Default value should be one of the multi-selection values.";

            // Settings that are neither UserSettings nor UserRoleSettings fall through without any
            // check.
            if (settings is UserSettings) {
                // The preceding is-test ensures this as-cast is never null, so US can be
                // dereferenced without a check.
                var US = settings as UserSettings;

                // The bool passed on is isCodeOnly. Locations, sales persons and purchasers are
                // stored as bare codes; the other lists may hold "code: text" entries that must be
                // cut back to the code before the lookup.
                if (!string.IsNullOrEmpty(US.MultiLocations) && US.Location != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(StockLocations), US.MultiLocations, true, US.Location))
                        throw new UserFriendlyException(err);

                // Projects pass isCodeOnly false. MultiProjects "P01: Main, P02: Branch" is cut to
                // ["P01", "P02"] and matched against ProjectCode. A default of the P02 project is
                // therefore found in the loaded set, and the check passes.
                if (!string.IsNullOrEmpty(US.MultiProjects) && US.Project != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(Project), US.MultiProjects, false, US.Project))
                        throw new UserFriendlyException(err);

                // Cost centre entries are cut at the colon like projects and then matched on
                // CostCentreCode. A default whose code is missing from the list makes Contains
                // false, and the exception is thrown.
                if (!string.IsNullOrEmpty(US.MultiCostCentres) && US.CostCentre != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(CostCentre), US.MultiCostCentres, false, US.CostCentre))
                        throw new UserFriendlyException(err);

                // Sales persons are matched on StaffCode using the whole entries. An entry written
                // as "S1: Ann" would be searched for literally, find no staff member, and so make
                // any default fail this check.
                if (!string.IsNullOrEmpty(US.MultiSalesPersons) && US.SalesPerson != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(SalesPersons), US.MultiSalesPersons, true, US.SalesPerson))
                        throw new UserFriendlyException(err);

                // Purchasers are also matched on StaffCode, but they are loaded as the Purchasers
                // type. A code here is looked up among purchasers only, never among sales persons.
                if (!string.IsNullOrEmpty(US.MultiPurchasers) && US.Purchaser != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(Purchasers), US.MultiPurchasers, true, US.Purchaser))
                        throw new UserFriendlyException(err);

                // The deposit list holds GL accounts, matched on GLAccountCode after the colon
                // cut. DepositTo must be one of those accounts.
                if (!string.IsNullOrEmpty(US.MultiDeposits) && US.DepositTo != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(GLAccount), US.MultiDeposits, false, US.DepositTo))
                        throw new UserFriendlyException(err);

                // Debtor categories are matched on CategoryCode within the DebtorCategory type
                // only.
                if (!string.IsNullOrEmpty(US.MultiDebtorCategories) && US.DebtorCategory != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(DebtorCategory), US.MultiDebtorCategories, false, US.DebtorCategory))
                        throw new UserFriendlyException(err);

                // Creditor categories use the same CategoryCode property, but on a different type.
                // The same code appearing in both lists therefore names two different objects.
                if (!string.IsNullOrEmpty(US.MultiCreditorCategories) && US.CreditorCategory != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(CreditorCategory), US.MultiCreditorCategories, false, US.CreditorCategory))
                        throw new UserFriendlyException(err);
            }

            else if (settings is UserRoleSettings) {
                // This branch repeats the user checks field for field, so a field added to one
                // branch must also be added here.
                var UR = settings as UserRoleSettings;

                // The role checks run in the same order as the user checks, and the first failing
                // field ends the method through the throw.
                if (!string.IsNullOrEmpty(UR.MultiLocations) && UR.Location != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(StockLocations), UR.MultiLocations, true, UR.Location))
                        throw new UserFriendlyException(err);

                // Same colon-cutting project check as for users, applied to the role's own lists
                // and defaults.
                if (!string.IsNullOrEmpty(UR.MultiProjects) && UR.Project != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(Project), UR.MultiProjects, false, UR.Project))
                        throw new UserFriendlyException(err);

                // Cost centre check for the role, cut at the colon as for users.
                if (!string.IsNullOrEmpty(UR.MultiCostCentres) && UR.CostCentre != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(CostCentre), UR.MultiCostCentres, false, UR.CostCentre))
                        throw new UserFriendlyException(err);

                // Sales person codes on a role are used whole, just as on a user.
                if (!string.IsNullOrEmpty(UR.MultiSalesPersons) && UR.SalesPerson != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(SalesPersons), UR.MultiSalesPersons, true, UR.SalesPerson))
                        throw new UserFriendlyException(err);

                // Purchaser codes are used whole and matched within Purchasers only.
                if (!string.IsNullOrEmpty(UR.MultiPurchasers) && UR.Purchaser != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(Purchasers), UR.MultiPurchasers, true, UR.Purchaser))
                        throw new UserFriendlyException(err);

                // The role's deposit default must be among the GL accounts whose codes appear in
                // MultiDeposits.
                if (!string.IsNullOrEmpty(UR.MultiDeposits) && UR.DepositTo != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(GLAccount), UR.MultiDeposits, false, UR.DepositTo))
                        throw new UserFriendlyException(err);

                // Debtor category check for the role, matched on CategoryCode.
                if (!string.IsNullOrEmpty(UR.MultiDebtorCategories) && UR.DebtorCategory != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(DebtorCategory), UR.MultiDebtorCategories, false, UR.DebtorCategory))
                        throw new UserFriendlyException(err);

                // This creditor category check is the last one; if it passes, the method returns
                // normally with nothing changed.
                if (!string.IsNullOrEmpty(UR.MultiCreditorCategories) && UR.CreditorCategory != null)
                    if (!IsDefaultValueValid(objectSpace, typeof(CreditorCategory), UR.MultiCreditorCategories, false, UR.CreditorCategory))
                        throw new UserFriendlyException(err);
            }
        }

        /// <summary>
        /// Calls to this method raise a compiler warning through the attribute. Unlike
        /// CheckValidDefaultValue, it overwrites every default whose list is non-empty with the
        /// first entry of that list, whatever default was set before.
        /// </summary>
        [Obsolete("Replaced by CheckValidDefaultValue")]
        public static void UpdateSingleDefaultValue(IUserSettings settings, IObjectSpace objectSpace) {
            // Settings of any other type are left untouched, as in CheckValidDefaultValue.
            if (settings is UserSettings) {
                // The is-test above guarantees this cast succeeds.
                var US = settings as UserSettings;

                // For MultiLocations "L01, L02", Location becomes the object with LocationCode
                // L01. If no location has that code, FindObject returns null, so Location is
                // cleared.
                if (!string.IsNullOrEmpty(US.MultiLocations))
                    US.Location = (StockLocations)GetSingleDefaultValue(objectSpace, typeof(StockLocations), US.MultiLocations, true);

                // For "P01: Main site, P02", the first entry is cut to "P01", and Project is set
                // to the project with that code, or to null if there is none.
                if (!string.IsNullOrEmpty(US.MultiProjects))
                    US.Project = (Project)GetSingleDefaultValue(objectSpace, typeof(Project), US.MultiProjects, false);

                // Only the first cost centre in the list is used; the remaining entries do not
                // affect the result.
                if (!string.IsNullOrEmpty(US.MultiCostCentres))
                    US.CostCentre = (CostCentre)GetSingleDefaultValue(objectSpace, typeof(CostCentre), US.MultiCostCentres, false);

                // The first sales person code is used whole as the StaffCode to look up.
                if (!string.IsNullOrEmpty(US.MultiSalesPersons))
                    US.SalesPerson = (SalesPersons)GetSingleDefaultValue(objectSpace, typeof(SalesPersons), US.MultiSalesPersons, true);

                // The first purchaser code is looked up among Purchasers by StaffCode.
                if (!string.IsNullOrEmpty(US.MultiPurchasers))
                    US.Purchaser = (Purchasers)GetSingleDefaultValue(objectSpace, typeof(Purchasers), US.MultiPurchasers, true);

                // DepositTo becomes the GL account named by the first entry after the colon cut.
                if (!string.IsNullOrEmpty(US.MultiDeposits))
                    US.DepositTo = (GLAccount)GetSingleDefaultValue(objectSpace, typeof(GLAccount), US.MultiDeposits, false);

                // DebtorCategory is replaced by the first listed category, or by null if none
                // matches.
                if (!string.IsNullOrEmpty(US.MultiDebtorCategories))
                    US.DebtorCategory = (DebtorCategory)GetSingleDefaultValue(objectSpace, typeof(DebtorCategory), US.MultiDebtorCategories, false);

                // The creditor category is the last field reset; fields whose list is empty keep
                // their old default.
                if (!string.IsNullOrEmpty(US.MultiCreditorCategories))
                    US.CreditorCategory = (CreditorCategory)GetSingleDefaultValue(objectSpace, typeof(CreditorCategory), US.MultiCreditorCategories, false);
            }

            else if (settings is UserRoleSettings) {
                // The role branch mirrors the user branch field for field.
                var UR = settings as UserRoleSettings;

                // As for users, the role's Location becomes the first listed location, or null if
                // the code is not found.
                if (!string.IsNullOrEmpty(UR.MultiLocations))
                    UR.Location = (StockLocations)GetSingleDefaultValue(objectSpace, typeof(StockLocations), UR.MultiLocations, true);

                // The role's Project is taken from the first entry, cut at the colon.
                if (!string.IsNullOrEmpty(UR.MultiProjects))
                    UR.Project = (Project)GetSingleDefaultValue(objectSpace, typeof(Project), UR.MultiProjects, false);

                // The role's CostCentre is taken from the first entry, cut at the colon.
                if (!string.IsNullOrEmpty(UR.MultiCostCentres))
                    UR.CostCentre = (CostCentre)GetSingleDefaultValue(objectSpace, typeof(CostCentre), UR.MultiCostCentres, false);

                // The role's SalesPerson is taken from the first code, used whole.
                if (!string.IsNullOrEmpty(UR.MultiSalesPersons))
                    UR.SalesPerson = (SalesPersons)GetSingleDefaultValue(objectSpace, typeof(SalesPersons), UR.MultiSalesPersons, true);

                // The role's Purchaser is taken from the first code, used whole.
                if (!string.IsNullOrEmpty(UR.MultiPurchasers))
                    UR.Purchaser = (Purchasers)GetSingleDefaultValue(objectSpace, typeof(Purchasers), UR.MultiPurchasers, true);

                // The role's DepositTo is taken from the first GL account entry.
                if (!string.IsNullOrEmpty(UR.MultiDeposits))
                    UR.DepositTo = (GLAccount)GetSingleDefaultValue(objectSpace, typeof(GLAccount), UR.MultiDeposits, false);

                // The role's DebtorCategory is taken from the first entry.
                if (!string.IsNullOrEmpty(UR.MultiDebtorCategories))
                    UR.DebtorCategory = (DebtorCategory)GetSingleDefaultValue(objectSpace, typeof(DebtorCategory), UR.MultiDebtorCategories, false);

                // The role's CreditorCategory is taken from the first entry.
                if (!string.IsNullOrEmpty(UR.MultiCreditorCategories))
                    UR.CreditorCategory = (CreditorCategory)GetSingleDefaultValue(objectSpace, typeof(CreditorCategory), UR.MultiCreditorCategories, false);
            }
        }

        /// <summary>
        /// Returns null for a non-persistent object space or a missing user. Otherwise the object
        /// space must be an XPObjectSpace, or the cast throws InvalidCastException.
        /// </summary>
        public static UserDefaultValues GetUserDefaultValueSetting(IObjectSpace objectSpace, object currentUser) {
            // A non-persistent object space is not an XPObjectSpace, so returning here keeps the
            // cast below from throwing for it.
            if (objectSpace is NonPersistentObjectSpace) {
                // A null here means "no defaults" to the caller, the same as an empty cache.
                return null;
            }

            // A missing user returns null before the cache is read, even if the cache holds
            // values.
            if (currentUser == null) {
                return null;
            }

            // The session is obtained only to pick the overload; the value returned does not
            // depend on it.
            var session = ((XPObjectSpace)objectSpace).Session;
            // This overload reads only the application-wide cache and ignores the session and
            // user, so InitializeUserDefaultValues must run first or the result is null.
            return GetUserDefaultValueSetting(session, currentUser);
        }

        /// <summary>
        /// Splits on ", " with empty entries dropped, so "A, , B" gives ["A", "B"]. A list using
        /// any other separator stays a single entry. Returns null, not an empty array, for a null
        /// or empty string.
        /// </summary>
        private static string[] GetMultiDefaultValues(string values, bool isCodeOnly) {
            // Callers in the projections may receive this null for an empty list, so a Multi
            // property on UserDefaultValues can be null rather than an empty array.
            if (string.IsNullOrEmpty(values))
                return null;

            else if (isCodeOnly) {
                // Code-only entries are kept exactly as split. "L01, L02" gives ["L01", "L02"],
                // and any colon text inside an entry stays part of the code.
                var multiDefaultValues = values.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
                // The array from Split is returned as is, with no trimming beyond the separator
                // removal.
                return multiDefaultValues;
            }

            else {
                // This is the same split as the code-only branch; only the colon handling below
                // differs.
                var multiDefaultValues = values.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

                // Keeps only the text before the first colon: "P01: Main site" becomes "P01", and
                // an entry with no colon is kept whole.
                for (int i = 0; i < multiDefaultValues.Count(); i++)
                    multiDefaultValues[i] = multiDefaultValues[i].Contains(":") ? multiDefaultValues[i].Substring(0, multiDefaultValues[i].IndexOf(':')) : multiDefaultValues[i];

                // The entries were rewritten in place, so the returned array is the one Split
                // produced.
                return multiDefaultValues;
            }
        }

        /// <summary>
        /// Loads every object whose code is in the list and checks whether the default is among
        /// them. Contains relies on object equality, so the default must come from the same object
        /// space. Types not listed here are always treated as valid.
        /// </summary>
        private static bool IsDefaultValueValid(IObjectSpace objectSpace, Type type, string values, bool isCodeOnly, object defaultValue) {
            // Every caller passes a non-empty string, so this array is never null here, though it
            // can hold entries that match no object.
            var multiDefaultValues = GetMultiDefaultValues(values, isCodeOnly);

            // InOperator builds a "LocationCode In (...)" criterion from the codes. For ["L01",
            // "L02"] the set holds at most those two locations, and the default passes only if it
            // is one of them.
            if (type == typeof(StockLocations))
                return objectSpace.GetObjects<StockLocations>(new InOperator("LocationCode", multiDefaultValues)).Contains(defaultValue);

            else if (type == typeof(Project))
                return objectSpace.GetObjects<Project>(new InOperator("ProjectCode", multiDefaultValues)).Contains(defaultValue);

            else if (type == typeof(CostCentre))
                return objectSpace.GetObjects<CostCentre>(new InOperator("CostCentreCode", multiDefaultValues)).Contains(defaultValue);

            else if (type == typeof(SalesPersons))
                return objectSpace.GetObjects<SalesPersons>(new InOperator("StaffCode", multiDefaultValues)).Contains(defaultValue);

            else if (type == typeof(Purchasers))
                return objectSpace.GetObjects<Purchasers>(new InOperator("StaffCode", multiDefaultValues)).Contains(defaultValue);

            else if (type == typeof(GLAccount))
                return objectSpace.GetObjects<GLAccount>(new InOperator("GLAccountCode", multiDefaultValues)).Contains(defaultValue);

            else if (type == typeof(DebtorCategory))
                return objectSpace.GetObjects<DebtorCategory>(new InOperator("CategoryCode", multiDefaultValues)).Contains(defaultValue);

            else if (type == typeof(CreditorCategory))
                return objectSpace.GetObjects<CreditorCategory>(new InOperator("CategoryCode", multiDefaultValues)).Contains(defaultValue);

            else return true;
        }

        /// <summary>
        /// Returns the object whose code equals the first list entry, or null when no object has
        /// that code or the type is not one of the eight handled here.
        /// </summary>
        private static object GetSingleDefaultValue(IObjectSpace objectSpace, Type type, string values, bool isCodeOnly) {
            // Uses only the first entry. Callers pass a non-empty string, so the split yields at
            // least one element unless the string holds nothing but ", " separators, in which case
            // [0] throws.
            var defaultValue = GetMultiDefaultValues(values, isCodeOnly)[0];

            // The ? placeholder passes the code as a criteria parameter, so a code containing
            // quotes or operators is compared as plain text rather than parsed as criteria syntax.
            if (type == typeof(StockLocations))
                return objectSpace.FindObject<StockLocations>(CriteriaOperator.Parse("LocationCode = ?", defaultValue));

            else if (type == typeof(Project))
                return objectSpace.FindObject<Project>(CriteriaOperator.Parse("ProjectCode = ?", defaultValue));

            else if (type == typeof(CostCentre))
                return objectSpace.FindObject<CostCentre>(CriteriaOperator.Parse("CostCentreCode = ?", defaultValue));

            else if (type == typeof(SalesPersons))
                return objectSpace.FindObject<SalesPersons>(CriteriaOperator.Parse("StaffCode = ?", defaultValue));

            else if (type == typeof(Purchasers))
                return objectSpace.FindObject<Purchasers>(CriteriaOperator.Parse("StaffCode = ?", defaultValue));

            else if (type == typeof(GLAccount))
                return objectSpace.FindObject<GLAccount>(CriteriaOperator.Parse("GLAccountCode = ?", defaultValue));

            else if (type == typeof(DebtorCategory))
                return objectSpace.FindObject<DebtorCategory>(CriteriaOperator.Parse("CategoryCode = ?", defaultValue));

            else if (type == typeof(CreditorCategory))
                return objectSpace.FindObject<CreditorCategory>(CriteriaOperator.Parse("CategoryCode = ?", defaultValue));

            else return null;
        }

        /// <summary>
        /// Per-user settings win outright. Role settings are used only when the user has no
        /// UserSettings row at all, not field by field.
        /// </summary>
        public static UserDefaultValues GetUserDefaultValues(Session session, object currentUser) {
            // The cast assumes the user's key is a Guid; any other key type throws
            // InvalidCastException.
            var userId = (Guid)session.GetKeyValue(currentUser);

            // GetMultiDefaultValues is a local method inside the projection. It still works
            // because XPO evaluates what it cannot turn into SQL on the client. Null references
            // such as o.Location are expected to yield null Ids and codes, which the receiving
            // properties must accept.
            var userDefaultValue = session.Query<UserSettings>()
              .Where(o => o.SystemUserId == userId)
              .Select(o => new UserDefaultValues {
                  LocationId = o.Location.Id,
                  LocationCode = o.Location.LocationCode,
                  MultiLocations = GetMultiDefaultValues(o.MultiLocations, true),
                  AllowChangeLocation = o.AllowChangeLocation,
                  FilterByLocation = o.FilterByLocation,
                  CompulsorySelectLocation = o.CompulsorySelectLocation,
                  CompulsorySelectDetailLocation = o.CompulsorySelectDetailLocation,

                  ProjectId = o.Project.Id,
                  ProjectCode = o.Project.ProjectCode,
                  MultiProjects = GetMultiDefaultValues(o.MultiProjects, false),
                  AllowChangeProject = o.AllowChangeProject,
                  FilterByProject = o.FilterByProject,
                  CompulsorySelectProject = o.CompulsorySelectProject,
                  CompulsorySelectDetailProject = o.CompulsorySelectDetailProject,

                  CostCentreId = o.CostCentre.Id,
                  CostCentreCode = o.CostCentre.CostCentreCode,
                  MultiCostCentres = GetMultiDefaultValues(o.MultiCostCentres, false),
                  AllowChangeCostCentre = o.AllowChangeCostCentre,
                  FilterByCostCentre = o.FilterByCostCentre,
                  CompulsorySelectCostCentre = o.CompulsorySelectCostCentre,

                  SalesPersonId = o.SalesPerson.Id,
                  SalesPersonCode = o.SalesPerson.StaffCode,
                  MultiSalesPersons = GetMultiDefaultValues(o.MultiSalesPersons, true),
                  AllowChangeSalesPerson = o.AllowChangeSalesPerson,
                  FilterBySalesPerson = o.FilterBySalesPerson,
                  CompulsorySelectSalesPerson = o.CompulsorySelectSalesPerson,

                  PurchaserId = o.Purchaser.Id,
                  PurchaserCode = o.Purchaser.StaffCode,
                  Purchaser = o.Purchaser,
                  MultiPurchasers = GetMultiDefaultValues(o.MultiPurchasers, true),
                  AllowChangePurchaser = o.AllowChangePurchaser,
                  FilterByPurchaser = o.FilterByPurchaser,
                  CompulsorySelectPurchaser = o.CompulsorySelectPurchaser,

                  DepositToId = o.DepositTo.Id,
                  DepositToCode = o.DepositTo.GLAccountCode,
                  MultiDeposits = GetMultiDefaultValues(o.MultiDeposits, false),
                  AllowChangeDepositTo = o.AllowChangeDepositTo,
                  FilterByDepositTo = o.FilterByDepositTo,

                  StockCategoryIdFrom = o.StockCategoryFrom.Id,
                  StockCategoryIdTo = o.StockCategoryTo.Id,
                  FilterByStockCategory = o.FilterByStockCategory,
                  CompulsorySelectCategory = o.CompulsorySelectCategory,

                  StockGroupIdFrom = o.StockGroupFrom.Id,
                  StockGroupIdTo = o.StockGroupTo.Id,
                  FilterByStockGroup = o.FilterByStockGroup,
                  CompulsorySelectGroup = o.CompulsorySelectGroup,

                  StockClassIdFrom = o.StockClassFrom.Id,
                  StockClassIdTo = o.StockClassTo.Id,
                  FilterByStockClass = o.FilterByStockClass,
                  CompulsorySelectClass = o.CompulsorySelectClass,

                  DebtorCategoryId = o.DebtorCategory.Id,
                  DebtorCategoryCode = o.DebtorCategory.CategoryCode,
                  MultiDebtorCategories = GetMultiDefaultValues(o.MultiDebtorCategories, false),
                  AllowChangeDebtorCategory = o.AllowChangeDebtorCategory,
                  FilterByDebtorCategory = o.FilterByDebtorCategory,
                  CompulsorySelectDebtorCategory = o.CompulsorySelectDebtorCategory,

                  CreditorCategoryId = o.CreditorCategory.Id,
                  CreditorCategoryCode = o.CreditorCategory.CategoryCode,
                  MultiCreditorCategories = GetMultiDefaultValues(o.MultiCreditorCategories, false),
                  AllowChangeCreditorCategory = o.AllowChangeCreditorCategory,
                  FilterByCreditorCategory = o.FilterByCreditorCategory,
                  CompulsorySelectCreditorCategory = o.CompulsorySelectCreditorCategory
              })
              .FirstOrDefault();

            // Users that do not implement ISecurityUserWithRoles get no role fallback and end up
            // with null.
            if (userDefaultValue == null && currentUser is ISecurityUserWithRoles securityUserWithRoles) {
                // The keys of all the user's roles are collected for the In test below. A user
                // with no roles yields an empty array, the query finds no rows, and the result
                // stays null.
                var roleIds = securityUserWithRoles.Roles.Select(r => session.GetKeyValue(r)).ToArray();

                // With several matching roles, FirstOrDefault takes whichever row the query
                // returns first. There is no ordering, so which role wins is not fixed.
                userDefaultValue = session.Query<UserRoleSettings>()
                  .Where(o => roleIds.Contains(o.SystemRoleId))
                  .Select(o => new UserDefaultValues {
                      LocationId = o.Location.Id,
                      LocationCode = o.Location.LocationCode,
                      MultiLocations = GetMultiDefaultValues(o.MultiLocations, true),
                      AllowChangeLocation = o.AllowChangeLocation,
                      FilterByLocation = o.FilterByLocation,
                      CompulsorySelectLocation = o.CompulsorySelectLocation,
                      CompulsorySelectDetailLocation = o.CompulsorySelectDetailLocation,

                      ProjectId = o.Project.Id,
                      ProjectCode = o.Project.ProjectCode,
                      MultiProjects = GetMultiDefaultValues(o.MultiProjects, false),
                      AllowChangeProject = o.AllowChangeProject,
                      FilterByProject = o.FilterByProject,
                      CompulsorySelectProject = o.CompulsorySelectProject,
                      CompulsorySelectDetailProject = o.CompulsorySelectDetailProject,

                      CostCentreId = o.CostCentre.Id,
                      CostCentreCode = o.CostCentre.CostCentreCode,
                      MultiCostCentres = GetMultiDefaultValues(o.MultiCostCentres, false),
                      AllowChangeCostCentre = o.AllowChangeCostCentre,
                      FilterByCostCentre = o.FilterByCostCentre,
                      CompulsorySelectCostCentre = o.CompulsorySelectCostCentre,

                      SalesPersonId = o.SalesPerson.Id,
                      SalesPersonCode = o.SalesPerson.StaffCode,
                      MultiSalesPersons = GetMultiDefaultValues(o.MultiSalesPersons, true),
                      AllowChangeSalesPerson = o.AllowChangeSalesPerson,
                      FilterBySalesPerson = o.FilterBySalesPerson,
                      CompulsorySelectSalesPerson = o.CompulsorySelectSalesPerson,

                      PurchaserId = o.Purchaser.Id,
                      PurchaserCode = o.Purchaser.StaffCode,
                      Purchaser = o.Purchaser,
                      MultiPurchasers = GetMultiDefaultValues(o.MultiPurchasers, true),
                      AllowChangePurchaser = o.AllowChangePurchaser,
                      FilterByPurchaser = o.FilterByPurchaser,
                      CompulsorySelectPurchaser = o.CompulsorySelectPurchaser,

                      DepositToId = o.DepositTo.Id,
                      DepositToCode = o.DepositTo.GLAccountCode,
                      MultiDeposits = GetMultiDefaultValues(o.MultiDeposits, false),
                      AllowChangeDepositTo = o.AllowChangeDepositTo,
                      FilterByDepositTo = o.FilterByDepositTo,

                      StockCategoryIdFrom = o.StockCategoryFrom.Id,
                      StockCategoryIdTo = o.StockCategoryTo.Id,
                      FilterByStockCategory = o.FilterByStockCategory,
                      CompulsorySelectCategory = o.CompulsorySelectCategory,

                      StockGroupIdFrom = o.StockGroupFrom.Id,
                      StockGroupIdTo = o.StockGroupTo.Id,
                      FilterByStockGroup = o.FilterByStockGroup,
                      CompulsorySelectGroup = o.CompulsorySelectGroup,

                      StockClassIdFrom = o.StockClassFrom.Id,
                      StockClassIdTo = o.StockClassTo.Id,
                      FilterByStockClass = o.FilterByStockClass,
                      CompulsorySelectClass = o.CompulsorySelectClass,

                      DebtorCategoryId = o.DebtorCategory.Id,
                      DebtorCategoryCode = o.DebtorCategory.CategoryCode,
                      MultiDebtorCategories = GetMultiDefaultValues(o.MultiDebtorCategories, false),
                      AllowChangeDebtorCategory = o.AllowChangeDebtorCategory,
                      FilterByDebtorCategory = o.FilterByDebtorCategory,
                      CompulsorySelectDebtorCategory = o.CompulsorySelectDebtorCategory,

                      CreditorCategoryId = o.CreditorCategory.Id,
                      CreditorCategoryCode = o.CreditorCategory.CategoryCode,
                      MultiCreditorCategories = GetMultiDefaultValues(o.MultiCreditorCategories, false),
                      AllowChangeCreditorCategory = o.AllowChangeCreditorCategory,
                      FilterByCreditorCategory = o.FilterByCreditorCategory,
                      CompulsorySelectCreditorCategory = o.CompulsorySelectCreditorCategory
                  })
                  .FirstOrDefault();
            }

            // Can be null when neither user nor role settings exist. Callers of the cache must
            // handle that.
            return userDefaultValue;
        }

        /// <summary>
        /// Clears the cache before loading. If the query throws, the cache stays empty rather than
        /// keeping the previous user's values.
        /// </summary>
        public static void InitializeUserDefaultValues(IObjectSpace os, object currentUser) {
            // There is no non-persistent guard here, so the object space must be an XPObjectSpace
            // or this cast throws before the cache is touched.
            var session = ((XPObjectSpace)os).Session;

            // The cache is cleared before the query runs, so values from an earlier call never
            // survive this one.
            UserDefaultValueCacheHelper.ClearCache();

            // The result can be null when neither user nor role settings exist; that null is
            // stored as well.
            var values = GetUserDefaultValues(session, currentUser);
            // From this point the GetUserDefaultValueSetting overloads return this object until
            // the next initialization.
            UserDefaultValueCacheHelper.SetCache(values);
        }

        /// <summary>
        /// Neither parameter is read. The result is whatever UserDefaultValueCacheHelper currently
        /// holds.
        /// </summary>
        public static UserDefaultValues GetUserDefaultValueSetting(Session session, object currentUser) {
            // Before InitializeUserDefaultValues has run, and after it has stored a null result,
            // this holds no values.
            var cache = UserDefaultValueCacheHelper.GetCache();
            // The cached object is returned directly, not a copy made here, so callers that change
            // it change what later reads return.
            return cache;
        }
    }
}
