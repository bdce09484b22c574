namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// A question shown before saving: which buttons it offers and what Accept does. OnConfirm
    /// returns true when the save may go on.
    /// </summary>
    public interface IConfirmation
    {
        bool AllowAccept { get; }
        bool AllowCancel { get; }
        string AcceptCaption { get; }
        string CancelCaption { get; }
        bool OnConfirm();
    }
}
