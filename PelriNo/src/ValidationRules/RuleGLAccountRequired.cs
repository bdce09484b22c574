using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using System;


namespace PelriNo.ValidationRules;
/// <summary>
/// Class-level rule applied on save: any object whose NetAmount is non-zero must have a GLAccount.
/// Zero-amount lines are not checked at all.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RuleGLAccountRequired : RuleCriteriaAttribute
{
    #region Constructors	
    /// <summary>
    /// Initializes a new instance of the RuleGLAccountRequired class.
    /// </summary>
    public RuleGLAccountRequired() : base(DefaultContexts.Save, "Not IsNull(GLAccount)")
    {
        // TargetCriteria limits which objects the rule is evaluated for; objects outside it always
        // pass.
        TargetCriteria = "NetAmount != 0";
        CustomMessageTemplate = "GLAccount is required.";
    }
    #endregion

    #region Overrides
    protected override void EnsurePropertiesAreCorrectlyAssignedCore()
    {
        base.EnsurePropertiesAreCorrectlyAssignedCore();
    }

    /// <summary>
    /// Processes the OnSetDeclaringClass event and initializes the Rule.Properties.Id property value using the format "ClassName_Rule_GLAccount_Required" if the property has not been initialized yet.
    /// </summary>
    /// <param name="classType">Provides the declaring type.</param>
    protected override void OnSetDeclaringClass(Type classType)
    {
        // Only fill in the Id when none was supplied, so an explicit Id on the attribute is kept
        // and the rule can still be referenced by that name.
        if (string.IsNullOrEmpty(Rule.Properties.Id))
            Rule.Properties.Id = string.Format("{0}_Rule_GLAccount_Required", classType.Name);
        base.OnSetDeclaringClass(classType);
    }
    #endregion
}
