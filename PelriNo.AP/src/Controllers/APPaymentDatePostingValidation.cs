/*
 * Guards saving of an existing AP payment against the posting periods assigned to the current
 * user. On activation it checks the loaded DocDate against the user's active ValidPostingPeriods
 * rows and stores the outcome in IsValidPosting. ObjectSaving reads that flag to either let the
 * save go ahead or throw. For existing payments it also suppresses RulePostingPeriod validation on
 * DocDate, TaxDate and WTaxDate until the user edits that field, and restores the suppression
 * after each commit. For a new payment none of the handlers are attached, so the check result is
 * not consulted on save.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Validation;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Security.Strategy;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.ValidationRules;

namespace PelriNo.AP.Controllers
{
    public class APPaymentDatePostingValidation : ViewController<DetailView>
    {
        bool IsNewTransaction;
        /// <summary>
        /// Names of date properties whose RulePostingPeriod rules are skipped. A field leaves the
        /// list when it is edited, and all three come back after a commit.
        /// </summary>
        private List<string> DateFieldToNotValidate = new List<string>();
        DateTime date;

        public APPaymentDatePostingValidation()
        {

            TargetObjectType = typeof(APPayment);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            var APPAyment = View.CurrentObject as APPayment;
            // The assignment records whether the object was new at activation, so OnDeactivated
            // detaches exactly the handlers attached here.
            if ((IsNewTransaction = APPAyment.IsNew) == false)
            {
                RuleSet.CustomNeedToValidateRule += RuleSet_CustomNeedToValidateRule;
                ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
                ObjectSpace.Committed += ObjectSpace_Committed;
                ObjectSpace.ObjectSaving += ObjectSpace_ObjectSaving; ;
                DateFieldToNotValidate.Clear();
                DateFieldToNotValidate.AddRange( new string[] {"DocDate", "TaxDate", "WTaxDate" });
            }
            IsValidPosting = true;
            checkPosting();
        }

        private void checkPosting()
        {
            var APPAyment = View.CurrentObject as APPayment;
            date = APPAyment.DocDate;

            Session session = new Session();
            SecuritySystemUser currentUser = session.GetObjectByKey<SecuritySystemUser>(session.GetKeyValue(SecuritySystem.CurrentUser));
            // Null when the table has no active row with a UserId. In that case the period check
            // is skipped and IsValidPosting stays true.
            var checkvalue = session.ExecuteScalar("Select * from ValidPostingPeriods where UserId is not null and IsActive = 1");

            if (currentUser != null && checkvalue != null)
            {
                var data = session.Query<ValidPostingPeriods>().Where(o => o.UserId == session.GetKeyValue(currentUser).ToString() && o.IsActive == true)
                   .Select(o => new
                   {
                       ValidDateFrom = o.ValidDateFrom,
                       ValidDateTo = o.ValidDateTo
                   }).ToArray();

                // A user with no active periods of their own is not restricted, even when other
                // users have some.
                if (data.Count() > 0)
                {
                    // && binds tighter than ||, so an unset DocDate (DateTime.MinValue) always
                    // passes. Otherwise the date passes if it lies inclusively within any row; for
                    // example, a row from the 1st to the 31st of a month accepts the 15th but
                    // rejects the 5th of the next month.
                    var validdate = data.Where(o => date >= o.ValidDateFrom && date <= o.ValidDateTo || date == DateTime.MinValue).FirstOrDefault();
                    if (validdate == null)
                        IsValidPosting = false;
                }

            }
        }

        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            DateFieldToNotValidate.Clear();
            DateFieldToNotValidate.AddRange(new string[] { "DocDate", "TaxDate", "WTaxDate" });
        }

        void RuleSet_CustomNeedToValidateRule(object sender, CustomNeedToValidateRuleEventArgs e)
        {

            if (e.Rule is RulePostingPeriod)
            {
                // Any listed field used by the rule switches the rule off. Setting Handled makes
                // the framework take NeedToValidateRule as set here.
                foreach (string field in DateFieldToNotValidate)
                {
                    if (e.Rule.UsedProperties.Contains(field))
                    {
                        e.NeedToValidateRule = false;
                        e.Handled = true;
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            if (IsNewTransaction == false)
            {
                ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
                ObjectSpace.ObjectSaving -= ObjectSpace_ObjectSaving;
                ObjectSpace.Committed -= ObjectSpace_Committed;
                RuleSet.CustomNeedToValidateRule -= RuleSet_CustomNeedToValidateRule;
            }
            base.OnDeactivated();
        }
        protected void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Editing a date clears the flag and re-enables that field's posting rule, so the
            // rule, not the activation check, decides whether the new date can be saved.
            // checkPosting is not re-run.
            if ((e.PropertyName == "DocDate") || (e.PropertyName == "TaxDate") || (e.PropertyName == "WTaxDate"))
            {
                IsValidPosting = true;
                DateFieldToNotValidate.Remove(e.PropertyName);
            }
        }
        bool IsValidPosting = true;

        /// <summary>
        /// Runs only for existing payments. A false flag means the date loaded at activation fell
        /// outside the user's periods and no date field has been edited since; throwing here stops
        /// the save with a message.
        /// </summary>
        protected void ObjectSpace_ObjectSaving(object sender, ObjectManipulatingEventArgs e)
        {
            if (IsValidPosting == true)
            {
                // A separate UnitOfWork on the same data layer is created and committed, with no
                // changes of its own.
                var session = ((XPObjectSpace)this.ObjectSpace).Session;
                using (UnitOfWork puow = new UnitOfWork(session.DataLayer))
                {
                    puow.CommitChanges();
                }
            }
            else
            {
                throw new UserFriendlyException("Couldn't Save Invalid Posting Period.");
            }
        }
    }
     
}
