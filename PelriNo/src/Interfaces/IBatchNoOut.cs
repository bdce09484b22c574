namespace PelriNo.Interfaces
{
    /// <summary>
    /// Line that takes stock out of a batch number.
    /// </summary>
    public interface IBatchNoOut : IBatchNo
    {
    }
}
