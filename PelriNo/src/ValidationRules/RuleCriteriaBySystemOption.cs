/*
 * Criteria rule whose criteria is enforced only while a named boolean system option is on. The
 * extra properties carry the option name and the default handed to SystemData.GetSystemData.
 * IsValidInternal evaluates the criteria first and reads the option only when the criteria fails.
 */
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using System;

namespace PelriNo.ValidationRules
{
    public class RuleCriteriaBySystemOptionProperties : RuleCriteriaProperties, IRuleCriteriaBySystemOptionProperties
    {
        public string SystemOption { get; set; }
        public bool DefaultOption { get; set; }
    }

    public class RuleCriteriaBySystemOption : RuleCriteria
    {
        public RuleCriteriaBySystemOption(IRuleCriteriaBySystemOptionProperties properties) : base(properties)
        {
        }

        public new IRuleCriteriaBySystemOptionProperties Properties => (IRuleCriteriaBySystemOptionProperties)base.Properties;

        public override Type PropertiesType => typeof(RuleCriteriaBySystemOptionProperties);

        /// <summary>
        /// Outcomes: if the criteria is true, the object is valid; if it is false and the option is
        /// off, the object is still valid; if it is false and the option is on, the object is
        /// invalid with the base rule's message. The cast requires an XPO object space.
        /// </summary>
        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            var isValid = base.IsValidInternal(target, out errorMessageTemplate);
            if (isValid)
                return true;

            var os = (XPObjectSpace)targetObjectSpace;
            Session session = os.Session;

            var isSelected = SystemData.GetSystemData<bool>(session, Properties.SystemOption, Properties.DefaultOption);
            if (!isSelected)
                return true;

            return false;
        }
    }
}
