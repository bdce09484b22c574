using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using System;

namespace PelriNo.ValidationRules;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RuleQtyGreaterOrEqualTransferredAttribute : RuleCriteriaAttribute
{
    #region Constructors	
    /// <summary>
    /// Initializes a new instance of the RuleQtyGreaterOrEqualTransferredAttribute class.
    /// </summary>
    public RuleQtyGreaterOrEqualTransferredAttribute() : base(DefaultContexts.Save, "Not IsNull(UOM) And UOM.Rate * Qty >= Transferred")
    {
        // Lines with nothing transferred are not checked, so their quantity can be lowered freely.
        TargetCriteria = "Transferred > 0";
        CustomMessageTemplate = "Qty already transferred, the current Qty cannot smaller than transferred Qty!";
    }
    #endregion
    #region Overrides

    /// <summary>
    /// Processes the OnSetDeclaringClass event and initializes the Rule.Properties.Id property value using the format "ClassName_RuleQtyGreaterOrEqualTransferred" if the property has not been initialized yet.
    /// </summary>
    /// <param name="classType">Provides the declaring type.</param>
    protected override void OnSetDeclaringClass(Type classType)
    {
        // Assign an Id derived from the class name only when none was given explicitly.
        if (string.IsNullOrEmpty(Rule.Properties.Id))
            Rule.Properties.Id = string.Format("{0}_RuleQtyGreaterOrEqualTransferred", classType.Name);
        base.OnSetDeclaringClass(classType);
    }
    #endregion
}
