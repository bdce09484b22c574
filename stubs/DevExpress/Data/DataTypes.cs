// Stand-in for the vendor's object layer (DevExpress.Data): enums and column information that the
// program's grids and plug-in events name.
namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    public enum ColumnSortOrder { None, Ascending, Descending }

    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    /// <summary>A column of a data source, by name.</summary>
    public class DataColumnInfo
    {
        public DataColumnInfo(string name) { Name = name; }
        public string Name { get; }
    }
}
