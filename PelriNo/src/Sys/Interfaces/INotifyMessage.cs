namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Object that shows a message to the user in its detail view.
    /// </summary>
    public interface INotifyMessage
    {
        string Message { get; set; }
    }
}
