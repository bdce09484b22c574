namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// A registration held by the database itself rather than by the licence server.
    /// </summary>
    public interface IDbRegistration : IRegistrationInfo
    {
    }
}
