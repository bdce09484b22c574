/*
 * Explicit values 0 to 4 keep stored integers stable even if members are reordered.
 */
namespace SYSAVEL.ERP.BusinessObjects
{
    public enum DataFieldType : int
    {
        PrimaryKey = 0,
        Identity = 1,
        ForeignKey = 2,
        Nullable = 3,
        Unique = 4,
    }
}
