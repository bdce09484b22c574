/*
 * Declares a property-level validation attribute that is checked when an object is saved. It links
 * the attribute to the RuleCompulsorySelectCostCentre rule type and reuses the required-field
 * rule's properties, so it takes the same settings as a required-field rule.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Sys.Interfaces;

namespace PelriNo.ValidationRules
{
    #region definition
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RuleCompulsorySelectCostCentreAttribute : RuleBaseAttribute
    {
        public RuleCompulsorySelectCostCentreAttribute() : base(DefaultContexts.Save) { }

        protected override Type RuleType
        {
            get { return typeof(RuleCompulsorySelectCostCentre); }
        }
        protected override Type PropertiesType
        {
            get { return typeof(RuleRequiredFieldProperties); }
        }

        protected IRuleRequiredFieldProperties Properties
        {
            // Casts the base settings to the required-field interface named in PropertiesType.
            get { return (IRuleRequiredFieldProperties)base.Properties; }
        }
    }
    #endregion
}
