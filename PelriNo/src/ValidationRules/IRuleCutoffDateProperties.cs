/*
 * Property-value rule settings whose failure message compares the target property against a cutoff
 * date.
 */
using System.ComponentModel;
using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{
    public interface IRuleCutoffDateProperties:IRulePropertyValueProperties
    {
        /// <summary>
        /// The localizable template fills {TargetPropertyName} and {ComparisonModeString} from the
        /// rule's own target and comparison mode.
        /// </summary>
        [DefaultValue("The \"{TargetPropertyName}\" must {ComparisonModeString} cutoff date."),
        Localizable(true),
        Category("Format")]
        string MessageTemplateFailed { get; set; }
    }
}
