using System.Collections.ObjectModel;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// The field filters of a listing filter, found by their field path.
    /// </summary>
    public class FieldRangeFilterCollection : KeyedCollection<string, FieldRangeFilter>
    {
        protected override string GetKeyForItem(FieldRangeFilter item)
        {
            return item.FieldName;
        }
    }
}
