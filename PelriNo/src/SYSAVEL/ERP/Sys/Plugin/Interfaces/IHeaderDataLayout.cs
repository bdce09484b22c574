/*
 * Pairs a header layout's row set with a read-only editable flag.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IHeaderDataLayout
    {
        IDbSetBase DbSet { get; }
        bool Editable { get; }
    }
}
