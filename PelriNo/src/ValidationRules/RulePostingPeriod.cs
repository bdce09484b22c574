/*
 * Checks that a date property falls inside a posting period allowed for the current user or,
 * failing that, for the company. RulePostingPeriodAttribute marks the property and
 * RulePostingPeriod does the work in IsValueValid. It first lets certain unchanged or partly
 * changed records pass, then picks the date to test. Finally it compares that date and the
 * record's DefaultTransactionDate against ValidPostingPeriods rows. The private helpers read XPO
 * member modification state to decide those early passes and whether a bounced cheque date
 * replaces the value.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.Maint;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Interfaces;
using System;
using System.Linq;

namespace PelriNo.ValidationRules;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class RulePostingPeriodAttribute : RuleBaseAttribute
{
    #region Constructors

    public RulePostingPeriodAttribute() : base(DefaultContexts.Save)
    {
    }
    #endregion
    protected override Type RuleType { get { return typeof(RulePostingPeriod); } }
    protected override Type PropertiesType { get { return typeof(RulePropertyValueProperties); } }
    protected IRulePropertyValueProperties Properties { get { return (IRulePropertyValueProperties)base.Properties; } }
}

public class RulePostingPeriod : RulePropertyValue<DateTime>
{
    private const string defaultTemplate = "The \"{TargetPropertyName}\" is not in valid posting period.";
    private static IValueManager<string> defaultMessageTemplateFailed;

    /// <summary>
    /// The getter creates the value manager and fills in the default text on first read.
    /// </summary>
    public static string DefaultMessageTemplateStringLengthComparisonFailed {
        get {
            if (defaultMessageTemplateFailed == null) {
                defaultMessageTemplateFailed = new SimpleValueManager<string>();
            }
            if (defaultMessageTemplateFailed.Value == null) {
                defaultMessageTemplateFailed.Value = defaultTemplate;
            }
            return defaultMessageTemplateFailed.Value;
        }
        set { defaultMessageTemplateFailed.Value = value; }
    }

    protected override bool IsValueValid(DateTime value, out string errorMessageTemplate)
    {
        // A custom template set on the rule takes precedence over the built-in text.
        if (!string.IsNullOrEmpty(Properties.CustomMessageTemplate))
            errorMessageTemplate = Properties.CustomMessageTemplate;
        else
            errorMessageTemplate = defaultTemplate;
        
        var session = ((XPObjectSpace)targetObjectSpace).Session;

        //if target object space is different from current object space (, it means we are in detail view or some child view.
        //then checking should not skip by allowing transferring/linking to get double check.
        IObjectSpace currentObjectSpace = XPObjectSpace.FindObjectSpaceByObject(TargetObject);
        // A new knockoff object whose only change, if any, is UnmatchAmount passes without a
        // period check; classes lacking that member never take this path.
        if (TargetObject is IKnockoffObject && !KnockoffRelatedFieldsModified(session, TargetObject) && session.IsNewObject(TargetObject))
            return true;

        else if (targetObjectSpace == currentObjectSpace)
        {
            // Inside the object's own object space, records to be saved with no modified members
            // pass: for the listed document types only those not implementing ITransferToInfo, for
            // all other types only those implementing it. In any other object space an unmodified
            // ITransferToInfo record passes.
            if (TargetObject is not GoodsReceivedNotes and not PurchaseOrders and not PurchaseRequisitions and not DeliveryOrders
                and not Quotations and not SalesOrders and not StockAssemblyOrder and not StockOuts)
            {
                if (targetObjectSpace.IsObjectToSave(TargetObject) && TargetObject is ITransferToInfo && !NonTransferRelatedFieldsModified(session, TargetObject))
                    return true;
            }
            else
            {
                if (targetObjectSpace.IsObjectToSave(TargetObject) && TargetObject is not ITransferToInfo && !NonTransferRelatedFieldsModified(session, TargetObject))
                    return true;
            }
        }
        else if (TargetObject is ITransferToInfo && !NonTransferRelatedFieldsModified(session, TargetObject))
            return true;

        var defaultDate = DateTime.MinValue;

        // DefaultTransactionDate is optional; if the class lacks it or it is null, defaultDate
        // stays MinValue and is later treated as no second date to check.
        var defaultDateMember = session.GetClassInfo(TargetObject).FindMember("DefaultTransactionDate");
        if (defaultDateMember != null && defaultDateMember.GetValue(TargetObject) != null)
            defaultDate = (DateTime)defaultDateMember.GetValue(TargetObject);

        var bouncedCheque = false;
        DateTime cheque = value;
        if (TargetObject is IBouncedCheque)
        {
            // The bounced cheque date replaces the value only when the helper reports changes
            // including that date and its year lies from 1900 to 8999.
            if (BouncedChequeRelatedFieldsModified(session, TargetObject, out bool bouncedDateOnly, out cheque) && bouncedDateOnly)
            {
                if (cheque.Year > 1899 && cheque.Year < 9000)
                    bouncedCheque = true;
            }
        }

        // Years 1899 and 9000 still pass this bound; anything outside fails at once.
        if (value.Year < 1899 || value.Year > 9000)
            return false;

        var targetDate = new DateTime(value.Year, value.Month, value.Day);
        if (bouncedCheque)
            targetDate = cheque;

        // Without any first-level period row, active or not, every date passes.
        var result = session.Query<ValidPostingPeriods>().Where(o => o.IsFirstLevel == true).FirstOrDefault();

        // Case no valid posting period has ever been set.
        if (result is null)
            return true;

        // If the current user cannot be resolved in this session, validation fails.
        var currentUser = session.GetObjectByKey<SecuritySystemUser>(session.GetKeyValue(SecuritySystem.CurrentUser));

        if (currentUser == null)
            return false;

        // User rows are matched by comparing key values as strings.
        var queryResult = session.Query<ValidPostingPeriods>().Where(o => o.UserId.ToString() == session.GetKeyValue(SecuritySystem.CurrentUser).ToString() && o.IsActive == true);

        var items = queryResult.Select(o => new { o.ValidDateFrom, o.ValidDateTo }).ToArray();
        if (items.Length > 0)
        {
            // The two checks may be met by different user periods; since && binds tighter than ||,
            // a MinValue defaultDate lets any row satisfy resultTo.
            var resultFrom = items.Where(o => targetDate >= o.ValidDateFrom && targetDate <= o.ValidDateTo).FirstOrDefault();
            var resultTo = items.Where(o => defaultDate >= o.ValidDateFrom && defaultDate <= o.ValidDateTo || defaultDate == DateTime.MinValue).FirstOrDefault();

            return resultFrom is not null && resultTo is not null;
        }
        else
        {
            // With no active user periods, the first active first-level row is the company period,
            // and if there is none every date passes.
            var queryVal = session.Query<ValidPostingPeriods>().Where(o => o.IsFirstLevel == true && o.IsActive == true);
            var resultCompany = queryVal.Select(o => new { o.ValidDateFrom, o.ValidDateTo }).FirstOrDefault();

            // If total company has no active posting period
            if (resultCompany is null) return true;

            // A ValidDateTo of MinValue means open-ended: with ValidDateFrom in year 2020 and no
            // end, any later targetDate passes and an earlier one fails.
            return targetDate >= resultCompany.ValidDateFrom && (resultCompany.ValidDateTo == DateTime.MinValue || targetDate <= resultCompany.ValidDateTo)
                && (defaultDate == DateTime.MinValue || (defaultDate >= resultCompany.ValidDateFrom && (resultCompany.ValidDateTo == DateTime.MinValue || defaultDate <= resultCompany.ValidDateTo)));
        }
    }

    /// <summary>
    /// Check whether any fields modified.
    /// </summary>
    private bool NonTransferRelatedFieldsModified(Session session, object targetObject)
    {
        // Returns true at the first member of any kind that reports a change, so any edit counts.
        var classInfo = session.GetClassInfo(targetObject);

        foreach (XPMemberInfo memberInfo in classInfo.Members)
        {
            if (memberInfo.GetModified(targetObject))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Check whether any fields modified, excluding the knockoff unmatch amount field.
    /// </summary>
    private bool KnockoffRelatedFieldsModified(Session session, object targetObject)
    {
        var classInfo = session.GetClassInfo(targetObject);

        XPMemberInfo unmatchAmount = classInfo.FindMember(nameof(IKnockoffPayment.UnmatchAmount));

        // A class without UnmatchAmount is treated as modified.
        if (unmatchAmount is null)
            return true;

        foreach (XPMemberInfo memberInfo in classInfo.Members)
        {
            // Any other modified member counts; a change to UnmatchAmount alone does not.
            if (memberInfo.GetModified(targetObject) && memberInfo != unmatchAmount)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Check whether any fields modified, excluding the bounced cheque flag field.
    /// </summary>
    private bool BouncedChequeRelatedFieldsModified(Session session, object targetObject, out bool bouncedDateOnly, out DateTime bouncedDate)
    {
        var classInfo = session.GetClassInfo(targetObject);

        XPMemberInfo isBouncedCheque = classInfo.FindMember(nameof(IBouncedCheque.IsBouncedCheque));
        XPMemberInfo bouncedChequeDate = classInfo.FindMember(nameof(IBouncedCheque.BouncedChequeDate));

        bouncedDateOnly = false;
        // The out date is always filled with the date part of BouncedChequeDate, even when the
        // method returns false.
        bouncedDate = new DateTime((TargetObject as IBouncedCheque).BouncedChequeDate.Year, (TargetObject as IBouncedCheque).BouncedChequeDate.Month, (TargetObject as IBouncedCheque).BouncedChequeDate.Day);

        // With neither member on the class the result is true while bouncedDateOnly stays false,
        // so the caller keeps the property value.
        if (isBouncedCheque is null && bouncedChequeDate is null)
            return true;

        foreach (XPMemberInfo memberInfo in classInfo.Members)
        {
            // Checked before the return below, so a modified BouncedChequeDate both sets the flag
            // and ends the loop with true; a different changed member met earlier ends it with the
            // flag still false.
            if (memberInfo.GetModified(targetObject) && memberInfo == bouncedChequeDate)
            {
                bouncedDateOnly = true;
            }

            if (memberInfo.GetModified(targetObject) && memberInfo != isBouncedCheque)
                return true;
        }

        return false;
    }
    #region Constructors

    public RulePostingPeriod(IRulePropertyValueProperties properties) : base(properties)
    {
        // Although the attribute registers for Save, the rule also runs in the Delete context.
        Properties.TargetContextIDs = "Save;Delete";
    }

    new public IRulePropertyValueProperties Properties { get { return (IRulePropertyValueProperties)base.Properties; } }
    public override Type PropertiesType { get { return typeof(RulePropertyValueProperties); } }
    #endregion
}
