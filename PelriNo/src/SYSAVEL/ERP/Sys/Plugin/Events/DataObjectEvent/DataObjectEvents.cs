/*
 * Declares the delegates for data-object and progress notifications, and DataEventType. Its
 * members run Before, On and After for add, edit, delete, save, refresh and cancel, plus two
 * standalone events.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Events.DataObjectEvent
{
    public delegate void DataObjectEventHandler(object sender, DataObjectEventArgs e);
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

    public enum DataEventType
    {
        BeforeAdd,
        OnAdd,
        AfterAdd,
        BeforeEdit,
        OnEdit,
        AfterEdit,
        BeforeDelete,
        OnDelete,
        AfterDelete,
        BeforeSave,
        OnSave,
        AfterSave,
        BeforeRefresh,
        OnRefresh,
        AfterRefresh,
        BeforeCancel,
        OnCancel,
        AfterCancel,
        OnColumnChanged,
        OnGLTransaction
    }
}
