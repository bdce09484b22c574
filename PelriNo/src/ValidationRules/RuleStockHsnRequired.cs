/*
 * HSN check that runs only when GlobalData.CountryCode is "IN"; for any other country it passes
 * with no message. Otherwise the criteria-then-system-option logic of RuleCriteriaBySystemOption
 * decides the result, and the template is then replaced by MessageTemplateFailed from the
 * properties.
 */
using DevExpress.Persistent.Validation;
using System;

namespace PelriNo.ValidationRules
{
    public class RuleStockHsnRequired : RuleCriteriaBySystemOption
    {
        public RuleStockHsnRequired(IRuleStockHsnRequiredProperties properties) : base(properties)
        {
        }

        public new IRuleStockHsnRequiredProperties Properties => (IRuleStockHsnRequiredProperties)base.Properties;

        public override Type PropertiesType => typeof(RuleStockHsnRequiredProperties);

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            if (Sys.GlobalData.CountryCode != "IN")
            {
                errorMessageTemplate = null;
                return true;
            }

            var isValid = base.IsValidInternal(target, out errorMessageTemplate);
            errorMessageTemplate = this.Properties.MessageTemplateFailed;
            return isValid;
        }
    }
}
