namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Object stored as a key-in-value string.
    /// </summary>
    public interface IKivSerializable
    {
        string Serialize();

        void Deserialize(string valueAsString);
    }
}
