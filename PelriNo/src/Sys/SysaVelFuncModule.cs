namespace PelriNo.Sys
{
    /// <summary>
    /// Functional module groups a class can be licensed under (see SysaVelModuleAttribute).
    /// </summary>
    public enum SysaVelFuncModule
    {
        AccountsReceivable = 1,
        SalesMarketing = 2
    }
}
