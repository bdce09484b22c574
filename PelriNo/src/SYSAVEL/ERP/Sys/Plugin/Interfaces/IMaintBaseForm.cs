/*
 * Exposes a maintenance form's grid, detail layout and row set.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IMaintBaseForm
    {
        object MasterGridView { get; }
        object DetailLayout { get; }
        IDbSetBase DataSource { get; }
    }
}
