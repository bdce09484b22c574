using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{

    public interface IRuleStockHsnRequiredProperties : IRuleCriteriaBySystemOptionProperties
    {
        /// <summary>
        /// The message used for every HSN failure, in place of the criteria rule's own message.
        /// </summary>
        string MessageTemplateFailed { get; set; }
    }

    public class RuleStockHsnRequiredProperties : RuleCriteriaBySystemOptionProperties, IRuleStockHsnRequiredProperties
    {
        public string MessageTemplateFailed { get; set; }
    }
}
