using DevExpress.Data.Filtering;

namespace PelriNo.Common.Filtering
{
    /// <summary>
    /// A named condition a field filter can apply; GetCriteria builds its criteria for the
    /// filter's field and values.
    /// </summary>
    public abstract class ConditionOperator
    {
        protected ConditionOperator(ConditionType type, string name)
        {
            Type = type;
            Name = name;
        }

        public ConditionType Type { get; private set; }

        public string Name { get; private set; }

        public abstract CriteriaOperator GetCriteria(IFieldFilter filterInfo);
    }
}
