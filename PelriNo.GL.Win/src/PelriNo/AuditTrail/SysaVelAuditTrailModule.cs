using DevExpress.ExpressApp;

namespace PelriNo.AuditTrail
{
    /// <summary>
    /// The audit trail: its records and where they tell the user works from (none until a client
    /// address provider is set).
    /// </summary>
    public sealed class SysaVelAuditTrailModule : ModuleBase
    {
        public static IClientAddressProvider ClientAddressProvider { get; set; }
    }
}
