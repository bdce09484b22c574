namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// Controller that a plug-in form feature provides.
    /// </summary>
    public interface IController
    {
    }
}
