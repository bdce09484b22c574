// Stand-in for the vendor's object layer (DevExpress.Data): column information that the program's
// plug-in events name.
namespace DevExpress.Data
{
    /// <summary>A column of a data source, by name.</summary>
    public class DataColumnInfo
    {
        public DataColumnInfo(string name) { Name = name; }
        public string Name { get; }
    }
}
