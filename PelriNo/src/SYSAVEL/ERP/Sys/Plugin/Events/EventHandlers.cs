/*
 * Declares the delegate types raised by forms, lookups and data sets, each taking the sender and a
 * matching event-args class. Two enums name the stages at which form and lookup events fire.
 * Loading, saving, deleting, and row adding and deleting each have a pair of delegates, one for
 * the step in progress and one for the finished step. IDbSetBase exposes these pairs as events.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public delegate void CustomMaintainFormEventHandler(object sender, CustomMaintainFromEventArgs e);
    public delegate void DeletedEventHandler(object sender, DeletedEventArgs e);
    public delegate void DeletingEventHandler(object sender, DeletingEventArgs e);
    public delegate void FormObjectEventHandler(object sender, FormObjectEventArgs e);
    public delegate void LayoutElementEventHandler(object sender, LayoutElementEventArgs e);
    public delegate void LoadedEventHandler(object sender, LoadedEventArgs e);
    public delegate void LoadingEventHandler(object sender, LoadingEventArgs e);
    public delegate void LookupObjectEventHandler(object sender, LookupObjectEventArgs e);
    public delegate void PositionSwitchedEventHandler(object sender, PositionSwitchedEventArgs e);
    public delegate void RowAddEventHandler(object sender, RowAddEventArgs e);
    public delegate void RowAddingEventHandler(object sender, RowAddingEventArgs e);
    public delegate void RowDeleteEventHandler(object sender, RowDeleteEventArgs e);
    public delegate void RowDeletingEventHandler(object sender, RowDeletingEventArgs e);
    public delegate void SavedEventHandler(object sender, SavedEventArgs e);
    public delegate void SavingEventHandler(object sender, SavingEventArgs e);
    public delegate void SetupditorEventHandler(object sender, LayoutItemEventArgs e);

    /// <summary>
    /// Members take implicit values from 0. BeforeLoad, OnLoad and AfterLoad are 0 to 2 both here
    /// and in LookupEventType, so compare these enums by type, never by number.
    /// </summary>
    public enum FormEventType
    {
        BeforeLoad,
        OnLoad,
        AfterLoad,
        BeforeRefresh,
        OnRefresh,
        AfterRefresh,
        OnRegisterControllers,
        BeforeDataBinding,
        AfterDataBinding,
        Retrieving,
        Retrieved,
    }

    public enum LookupEventType
    {
        BeforeLoad,
        OnLoad,
        AfterLoad,
        OnDisposed,
        BeforeSetValue,
        OnSetValue,
        AfterSetValue,
        OnGetLookupEditor,
        OnPostionChanged,
        OnNewRow
    }
}
