namespace PelriNo.Sys
{
    /// <summary>
    /// Starter pack modules a class belongs to (see SysaVelStarterPackModuleAttribute).
    /// </summary>
    public enum StarterPackModules
    {
        None = 0
    }
}
