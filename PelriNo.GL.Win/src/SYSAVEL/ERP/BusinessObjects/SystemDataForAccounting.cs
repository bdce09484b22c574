namespace SYSAVEL.ERP.BusinessObjects
{
    /// <summary>
    /// Codes of the accounting system settings.
    /// </summary>
    public enum SystemDataForAccounting
    {
        GLAccountCode
    }
}
