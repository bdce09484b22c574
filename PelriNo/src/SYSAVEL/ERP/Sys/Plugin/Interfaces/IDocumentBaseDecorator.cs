namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// Interface to implement Document base
    /// </summary>
    public interface IDocumentBaseDecorator
    {
        void Decorate();
    }
}
