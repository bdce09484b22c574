using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using System;

namespace PelriNo.ValidationRules;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RuleTransferBalanceAttribute : RuleCriteriaAttribute
{
    #region Constructors	
    /// <summary>
    /// Initializes a new instance of the RuleTransferBalanceAttribute class.
    /// </summary>
    public RuleTransferBalanceAttribute() : base(DefaultContexts.Save, "(UOM.Rate * Qty <= TransferLink.Balance) OR (UOM.Rate * Qty > TransferLink.Balance And AllowTransferGreaterOutstandingQty = true)")
    {
        // Only lines with both a TransferLink and a UOM are checked, so the criteria never reads
        // through a null reference.
        TargetCriteria = "Not IsNull(TransferLink) And Not IsNull(UOM)";
        CustomMessageTemplate = "Transfer quantity must not be greater than outstanding quantity.";
    }
    #endregion
    #region Overrides
    protected override void EnsurePropertiesAreCorrectlyAssignedCore()
    {
        base.EnsurePropertiesAreCorrectlyAssignedCore();
    }

    /// <summary>
    /// Processes the OnSetDeclaringClass event and initializes the Rule.Properties.Id property value using the format "ClassName_Rule_Transfer_Balance" if the property has not been initialized yet.
    /// </summary>
    /// <param name="classType">Provides the declaring type.</param>
    protected override void OnSetDeclaringClass(Type classType)
    {
        // Keep a preset Id; otherwise build one from the class name so every class using the
        // attribute has a unique Id.
        if (string.IsNullOrEmpty(Rule.Properties.Id))
            Rule.Properties.Id = string.Format("{0}_Rule_Transfer_Balance", classType.Name);
        base.OnSetDeclaringClass(classType);
    }
    #endregion
}
