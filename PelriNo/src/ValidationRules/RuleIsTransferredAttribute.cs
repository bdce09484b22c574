using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using PelriNo.Interfaces;
using System;

namespace PelriNo.ValidationRules;

/// <summary>
/// Delete-time rule reported as a warning, so deleting an object with Transferred above zero raises
/// a warning result rather than an error.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RuleIsTransferredAttribute : RuleCriteriaAttribute
{
    #region Constructors	
    /// <summary>
    /// Initializes a new instance of the RuleIsTransferredAttribute class.
    /// </summary>
    public RuleIsTransferredAttribute() : base(DefaultContexts.Delete, "Transferred <= 0")
    {
        // The rule only targets objects with Transferred above zero, and the rule criteria
        // requires the opposite condition, so every targeted object raises the warning.
        TargetCriteria = "Transferred > 0";
        CustomMessageTemplate = "Item is already transferred!";
        ResultType = ValidationResultType.Warning;
    }
    #endregion
    #region Overrides

    /// <summary>
    /// Processes the OnSetDeclaringClass event and initializes the Rule.Properties.Id property value using the format "ClassName_RuleIsTransferred" if the property has not been initialized yet.
    /// </summary>
    /// <param name="classType">Provides the declaring type.</param>
    protected override void OnSetDeclaringClass(Type classType)
    {
        // Keep any Id already assigned; otherwise derive one from the declaring class name so each
        // class gets a distinct rule Id.
        if (string.IsNullOrEmpty(Rule.Properties.Id))
            Rule.Properties.Id = string.Format("{0}_RuleIsTransferred", classType.Name);
        base.OnSetDeclaringClass(classType);
    }
    #endregion
}
