namespace PelriNo.Interfaces
{
    /// <summary>
    /// Stock document shown in the default stock list view.
    /// </summary>
    public interface IDefaultStockListView
    {
    }
}
