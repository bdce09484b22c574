namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// Detail data set kept in order by position.
    /// </summary>
    public interface ISupportPosition
    {
    }
}
