/*
 * Holds the settings of a criteria rule gated by a system option, adding a failure message
 * template.
 */
using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{
    public class RuleStockHsnRequiredProperties : RuleCriteriaBySystemOptionProperties, IRuleStockHsnRequiredProperties
    {
        public string MessageTemplateFailed { get; set; }
    }
}
