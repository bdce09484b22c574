/*
 * Extends XAF criteria rule properties with a required system option string and a default option
 * flag. Both appear under the Data category in the model editor.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{
    public interface IRuleCriteriaBySystemOptionProperties:IRuleCriteriaProperties
    {
        [Category("Data"), Required]
        string SystemOption { get; set; }
        [Category("Data")]
        bool DefaultOption { get; set; }
    }
}
