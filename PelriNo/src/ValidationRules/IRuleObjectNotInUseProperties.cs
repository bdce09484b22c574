/*
 * Base rule settings for a rule that fails when an object is in use, with a localizable message
 * naming both the object and its user.
 */
using System.ComponentModel;
using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{
    public interface IRuleObjectNotInUseProperties : IRuleBaseProperties
    {
        [DefaultValue("\"{TargetObject}\" is being used in \"{InUseBy}\""),
        Localizable(true),
        Category("Format")]
        string MessageTemplateFailed { get; set; }

        /// <summary>
        /// InUseBy is hidden from the model editor; the failure template reads it through its
        /// {InUseBy} placeholder.
        /// </summary>
        string ExcludeTables { get; set; }
        [Browsable(false)]
        string InUseBy { get; set; }
    }
}
