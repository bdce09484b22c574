using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.Maint;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Checks shared by the validation rules and the documents: whether an object is still
    /// referenced, and whether a date lies in a valid posting period.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// The table of the first persistent object that refers to the target as the session leaves
        /// it (objects it deletes no longer count), leaving out the
        /// tables named in excludeTables; null when nothing refers to it.
        /// </summary>
        public static string ObjectInUseBy(Session session, object target, params string[] excludeTables)
        {
            if (target == null) return null;
            foreach (XPClassInfo classInfo in session.Dictionary.Classes)
            {
                if (classInfo.TableName == null || excludeTables.Any(t => string.Equals(t.Trim(), classInfo.TableName, StringComparison.OrdinalIgnoreCase)))
                    continue;
                foreach (XPMemberInfo member in classInfo.PersistentProperties)
                {
                    if (!member.MemberType.IsInstanceOfType(target))
                        continue;
                    if (session.FindObject(PersistentCriteriaEvaluationBehavior.InTransaction, classInfo.ClassType, new BinaryOperator(member.Name, target)) != null)
                        return classInfo.TableName;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the date lies in one of the current user's active posting periods, or, when
        /// the user has none, in the company's active period. No first-level period means posting
        /// periods are not in use and every date passes. On failure message names the document.
        /// </summary>
        public static bool IsValidPostingPeriod(DateTime date, Session session, string docCode, ref string message)
        {
            var targetDate = new DateTime(date.Year, date.Month, date.Day);
            bool valid;
            if (session.Query<ValidPostingPeriods>().Where(o => o.IsFirstLevel == true).FirstOrDefault() is null)
                valid = true;
            else
            {
                var userId = session.GetKeyValue(SecuritySystem.CurrentUser)?.ToString();
                var items = session.Query<ValidPostingPeriods>().Where(o => o.UserId == userId && o.IsActive == true)
                    .Select(o => new { o.ValidDateFrom, o.ValidDateTo }).ToArray();
                if (items.Length > 0)
                    valid = items.Any(o => targetDate >= o.ValidDateFrom && targetDate <= o.ValidDateTo);
                else
                {
                    var company = session.Query<ValidPostingPeriods>().Where(o => o.IsFirstLevel == true && o.IsActive == true)
                        .Select(o => new { o.ValidDateFrom, o.ValidDateTo }).FirstOrDefault();
                    valid = company is null || (targetDate >= company.ValidDateFrom && (company.ValidDateTo == DateTime.MinValue || targetDate <= company.ValidDateTo));
                }
            }
            if (!valid)
                message = string.Format("The posting date of \"{0}\" is not in valid posting period.", docCode);
            return valid;
        }
    }
}
