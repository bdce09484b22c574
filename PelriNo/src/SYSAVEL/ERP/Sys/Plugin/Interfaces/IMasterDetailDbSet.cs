/*
 * Row set that adds a foreign key name and a detail set.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IMasterDetailDbSet : IDbSetBase
    {
        string ForeignKey { get; }
        IDbSetBase Details { get; }
    }
}
