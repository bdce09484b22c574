namespace PelriNo.Sys
{
    /// <summary>
    /// Sizes shared by the business objects' members.
    /// </summary>
    public static class CommonStatic
    {
        public const int Max250 = 250;
    }
}
