namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    /// <summary>
    /// A validation error found on one field of a row.
    /// </summary>
    public class FieldErrorInfo
    {
    }
}
