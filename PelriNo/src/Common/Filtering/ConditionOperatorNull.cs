/*
 * Custom filter condition, named Null unless given another name. It turns any field filter into an
 * Is Null test on that filter's field name, and the filter's value is not used.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.Exceptions;

namespace PelriNo.Common.Filtering
{
    public class ConditionOperatorNull : ConditionOperator
    {
        #region Constructors
        public ConditionOperatorNull()
            : this("Null")
        { }

        public ConditionOperatorNull(string name)
            : base(ConditionType.Custom, name)
        {            
        }

        #endregion

        #region Overrides Methods
        public override CriteriaOperator GetCriteria(IFieldFilter filterInfo)
        {
            return new NullOperator(filterInfo.FieldName);
        }
        #endregion

    }
}
