namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// One filter parameter of a report model: the range it takes and whether it applies.
    /// </summary>
    public interface IReportFilterParam
    {
        object StartValue { get; set; }

        object EndValue { get; set; }

        bool Included { get; set; }
    }
}
