/*
 * Blocks saving or deleting an object when its tax date falls in the taxable period of a tax,
 * sales tax or service tax return with Status 2 and the object, as an ITaxableDoc, reports itself
 * taxable. IsValueValid first lets through objects with nothing to save or delete, and knockoff
 * objects where only UnmatchAmount changed, and then calls IsInValidCore, which returns false for
 * an invalid date. For objects already stored, IsInValidCore also reloads the stored copy and
 * checks its date, so moving a document out of such a period is caught too.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using System;

namespace PelriNo.ValidationRules
{
    public class RuleTaxableDate : RulePropertyValue<DateTime>
    {
        protected override bool IsValueValid(DateTime value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateFailed;

            IObjectSpace os = this.targetObjectSpace;

            IObjectSpace os2 = XPObjectSpace.FindObjectSpaceByObject(this.TargetObject);
            // Applies only when the target belongs to the rule's own object space; there, an
            // object that is neither to be saved nor to be deleted passes.
            if (object.ReferenceEquals(os, os2) && !os.IsObjectToSave(this.TargetObject) && !os.IsObjectToDelete(this.TargetObject))
                return true;

            //if some IKnockoff object modified KnockoffUnmatchedAmount with no tax related field modified (GL Reconciliation Posting), then skip checking
            if (this.TargetObject is IKnockoffObject && !TaxRelatedFieldsModified(((XPObjectSpace)os).Session, this.TargetObject))
                return true;

            Session session = ((XPObjectSpace)os).Session;

            // Years outside 1899 to 9000, DateTime.MinValue included, fail at once with the
            // template set above.
            if (value.Year < 1899 || value.Year > 9000)
            {
                return false;
            }
            if (!this.IsInValidCore(session, this.TargetObject, value, true))
            {
                errorMessageTemplate = Properties.MessageTemplateFailed;
                return false;
            }

            return true;
        }

        /// <summary>
        /// A class without an UnmatchAmount member counts as modified, so the check still runs.
        /// Otherwise, any modified member other than UnmatchAmount returns true.
        /// </summary>
        private bool TaxRelatedFieldsModified(Session session, object targetObject)
        {
            XPClassInfo classInfo = session.GetClassInfo(targetObject);
            XPMemberInfo knockoffMember = classInfo.FindMember("UnmatchAmount");

            if (knockoffMember == null)
                return true;

            foreach (XPMemberInfo aMemberInfo in classInfo.Members)
            {
                if (aMemberInfo.GetModified(targetObject) && (aMemberInfo != knockoffMember))
                    return true;
            }

            return false;
        }

        private bool IsInValidCore(Session session, object targetObject, DateTime targetDate, bool recursive)
        {
            // A missing date read from the reloaded copy is mapped to the first day of 1899 before
            // querying.
            if (targetDate == DateTime.MinValue)
                targetDate = new DateTime(1899, 1, 1);

            string sqlString = @"Select Top 1 TaxableStartDate, TaxableEndDate From TaxReturns Where @Date>=TaxableStartDate And @Date<=TaxableEndDate And Status=2
                                Union
                                Select Top 1 TaxableStartDate, TaxableEndDate From SalesTaxReturns Where @Date>=TaxableStartDate And @Date<=TaxableEndDate And Status=2
                                Union
                                Select Top 1 TaxableStartDate, TaxableEndDate From ServiceTaxReturns Where @Date>=TaxableStartDate And @Date<=TaxableEndDate And Status=2";

            // The date is passed as a parameter with its time cut off. Only the first row of the
            // combined result is used, and its period is stored in the properties; a later lookup,
            // such as the recursive one, overwrites it.
            SelectedData rows = session.ExecuteQuery(sqlString, new string[] { "@Date" }, new object[] { new DateTime(targetDate.Year, targetDate.Month, targetDate.Day) });
            bool found = false;
            if (rows.ResultSet.Length > 0 && rows.ResultSet[0].Rows.Length > 0)
            {
                this.Properties.TaxablePeriodFrom = (DateTime)rows.ResultSet[0].Rows[0].Values[0];
                this.Properties.TaxablePeriodTo = (DateTime)rows.ResultSet[0].Rows[0].Values[1];
                found = true;
            }

            if (found)
            {
                XPClassInfo classInfo = session.GetClassInfo(targetObject);

                // A matching period alone is not enough: the check fails here only for an
                // ITaxableDoc whose IsTaxable returns true, and it does so before the stored copy
                // is checked.
                if (targetObject is ITaxableDoc)
                {
                    XPMemberInfo memberInfo = classInfo.FindMember(this.TargetMember.Name);
                    bool docModified = memberInfo.GetModified(targetObject);

                    ITaxableDoc doc = (ITaxableDoc)targetObject;
                    if (doc.IsTaxable())
                        return false;
                }
            }

            {
                DevExpress.Xpo.XPBaseObject xobj = (DevExpress.Xpo.XPBaseObject)targetObject;
                bool isNew = ObjectSpaceHelper.IsNew(xobj);
                // Example: the stored date is inside a matched period and the new date is outside
                // it. The first lookup finds nothing, the reloaded copy's date matches, and if
                // that copy is taxable the result is false. New objects and the inner call skip
                // this step, and a missing stored row falls through to true.
                if (recursive && !isNew)
                {
                    object key = session.GetKeyValue(targetObject);
                    using (Session freshSession = new Session(session.DataLayer))
                    {
                        object refetchedObject = freshSession.GetObjectByKey(targetObject.GetType(), key);
                        var bObj = this.TargetMember.GetValue(refetchedObject);
                        if (refetchedObject != null)
                            return IsInValidCore(freshSession, refetchedObject, bObj != null ? (DateTime)bObj : DateTime.MinValue, false);
                    }
                }
            }

            if (!found)
                return true;

            return true;
        }

        public RuleTaxableDate(IRuleTaxableDateProperties properties) : base(properties)
        {
            Properties.TargetContextIDs = "Save;Delete"; // IRuleProperties.TargetContextIDs setting must be set.
        }

        public new IRuleTaxableDateProperties Properties => (IRuleTaxableDateProperties)base.Properties;

        public override Type PropertiesType => typeof(TaxDateProperties);
    }

    public class TaxableDocModifications
    {
        public DateTime OldTaxDate { get; set; }
        public DateTime NewTaxDate { get; set; }
    }
}
