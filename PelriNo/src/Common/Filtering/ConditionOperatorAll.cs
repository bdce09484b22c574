/*
 * Custom filter condition, named All unless given another name. Its GetCriteria returns null,
 * which DevExpress criteria treat as no condition on the field.
 */
using DevExpress.Data.Filtering;

namespace PelriNo.Common.Filtering
{
    public class ConditionOperatorAll : ConditionOperator
    {
        #region Constructors
        public ConditionOperatorAll()
            : this("All")
        { }

        public ConditionOperatorAll(string name)
            : base(ConditionType.Custom, name)
        {            
        }

        #endregion

        #region Overrides Methods
        public override CriteriaOperator GetCriteria(IFieldFilter filterInfo)
        {
            return null;
        }
        #endregion

    }
}
