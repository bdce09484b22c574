namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Object whose detail view opens in edit mode.
    /// </summary>
    public interface IDefaultEditMode
    {
    }
}
