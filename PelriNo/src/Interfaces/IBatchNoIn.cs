namespace PelriNo.Interfaces
{
    /// <summary>
    /// Line that brings stock in under a batch number.
    /// </summary>
    public interface IBatchNoIn : IBatchNo
    {
    }
}
