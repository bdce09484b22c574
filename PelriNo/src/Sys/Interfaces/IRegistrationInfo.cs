namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Registration of the company's database: whether it is registered, its licence type and
    /// the number of postings it allows.
    /// </summary>
    public interface IRegistrationInfo
    {
        bool IsRegistered { get; }

        int TranxAllowed { get; }

        string Type { get; }
    }
}
