namespace PelriNo.Interfaces
{
    /// <summary>
    /// Stock-in line that can be imported from Excel.
    /// </summary>
    public interface IStockInExcelImport
    {
    }
}
