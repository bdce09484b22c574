namespace PelriNo.Sys.Common
{
    /// <summary>
    /// How often a transaction code's running number starts again. Stored by number: 0 and 1
    /// keep the values of the former yes/no "reset monthly" column.
    /// </summary>
    public enum ResetRunningNumber
    {
        Never = 0,
        Monthly = 1,
        Daily = 2,
        AlwaysNonResetable = 3
    }
}
