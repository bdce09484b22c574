/*
 * Two delegates with the same signature and argument type. They are still distinct types and
 * cannot be assigned to each other.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public delegate void ColumnValueChangeEventHandler(object sender, ColumnValueChangeEventArgs e);

    public delegate void ColumnValueChangingEventHandler(object sender, ColumnValueChangeEventArgs e);
}
