namespace PelriNo.Interfaces
{
    // the Tansferred transaction of the transferable doc can be modified
    public interface ITransferableDoc
    {
        /// <summary>
        /// When true, transferred transactions may still be modified.
        /// </summary>
        bool AllowModifyTransferredTransaction { get; }
    }
}
