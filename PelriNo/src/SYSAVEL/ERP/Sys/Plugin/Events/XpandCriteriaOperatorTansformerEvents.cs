/*
 * Delegate for handlers that take a sender and a CustomFilterStringEventArgs.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Events{
    public delegate void CustomFilterStringEventHandler(object sender, CustomFilterStringEventArgs e);
}
