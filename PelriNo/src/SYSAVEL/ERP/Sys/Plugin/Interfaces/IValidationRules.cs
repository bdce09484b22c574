namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// Validation rules a data set checks before it is saved.
    /// </summary>
    public interface IValidationRules
    {
    }
}
