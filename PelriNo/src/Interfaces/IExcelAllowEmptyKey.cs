namespace PelriNo.Interfaces
{
    /// <summary>
    /// Master record that can be imported from Excel without a key value.
    /// </summary>
    public interface IExcelAllowEmptyKey
    {
    }
}
