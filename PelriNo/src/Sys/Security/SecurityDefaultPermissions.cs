namespace PelriNo.Sys.Security
{
    /// <summary>
    /// Operations every user role is given on a class (see DefaultPermissionsAttribute).
    /// </summary>
    [System.Flags]
    public enum SecurityDefaultPermissions
    {
        Read = 1,
        Write = 2,
        Create = 4,
        Delete = 8
    }
}
