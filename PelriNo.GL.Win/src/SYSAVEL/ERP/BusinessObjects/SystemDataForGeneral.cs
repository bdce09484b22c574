namespace SYSAVEL.ERP.BusinessObjects
{
    /// <summary>
    /// Codes of the general system settings.
    /// </summary>
    public enum SystemDataForGeneral
    {
        RecordCaseSensitive,
        DescriptionToUpper
    }
}
