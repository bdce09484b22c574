/*
 * Defines a bindable, pageable set of rows that forms and documents work against. Rows are reached
 * by position, by row object or as the current row, and column values are read and written by
 * column name. The set carries a settable dataset mode and row state. It raises paired in-progress
 * and finished events around adding, deleting, saving and loading, and can suspend its events.
 * IDocumentBase, IDocumentDetailBase, IMasterDetailDbSet and IFeaturedObject all extend it.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using SYSAVEL.ERP.Sys.Plugin.Common;
using SYSAVEL.ERP.Sys.Plugin.Events;
using SYSAVEL.ERP.Sys.Plugin.Events.DataObjectEvent;
using PelriNo.Common;
using PelriNo.Common.Filtering;
using PelriNo.Sys.Interfaces;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IDbSetBase
    {
        FieldLayoutInfoCollection LayoutInfo { get; }
        TableType Table { get; }
        string TableName { get; }
        string UniqueCodeFieldName { set; get; }

        IBindingList Source { get; }
        object DataSource { get; }

        LookUpFieldCollection LookupFields { get; }

        DatasetMode CurrentDatasetMode { set; get; }
        DataSourceState CurrentRowState { set; get; }

        /// <summary>
        /// CurrentPage is read-only and LoadPage returns an int, so moving between pages goes
        /// through LoadPage rather than by assigning a page number.
        /// </summary>
        bool EnablePaging { get; set; }
        int PageSize { set; get; }
        string PageSorting { set; get; }
        int CurrentPage { get; }

        IValidationRules ValidationRules { get; }

        int Count { get; }
        int Position { get; set; }

        event Events.DataObjectEvent.ProgressChangedEventHandler ProgressChanged;

        event ColumnValueChangeEventHandler ColumnValueChanged;
        event ColumnValueChangingEventHandler ColumnValueChanging;

        event RowAddingEventHandler RowAdding;
        event RowAddEventHandler RowAdded;

        event RowDeleteEventHandler RowDeleted;
        event RowDeletingEventHandler RowDeleting;

        event EventHandler CurrentChanged;

        event SavingEventHandler Saving;
        event SavedEventHandler Saved;

        event DeletingEventHandler Deleting;
        event DeletedEventHandler Deleted;

        event LoadingEventHandler Loading;
        event LoadedEventHandler Loaded;

        object GetCurrentRow();
        object GetRow(int position);
        int GetRowPosition(object row);

        void SaveRecord();
        void CancelRecord();
        object NewRecord();
        void DeleteRecord();

        void RefreshData();
        void EndEdit();

        System.Collections.Generic.List<FieldErrorInfo> GetValidationErrors(object row);

        object Find(string propertyName, object key);

        void Clear();
        int LoadPage(int pageNo);
        int LocateTo(object idOrUniqueCode);
        void HideColumns(params string[] columns);
        void ShowColumns(params string[] columns);
        bool IsColumnExists(string columnName);

        string[] GetColumns();

        /// <summary>
        /// Each accessor comes in three forms: by position, by row object and on the current row.
        /// GetRow and GetRowPosition convert between the first two.
        /// </summary>
        object GetValue(int position, string columnName);
        object GetValue(object row, string columnName);
        object GetCurrentValue(string columnName);

        void SetValue(int position, string columnName, object value);
        void SetValue(object row, string columnName, object value);
        void SetCurrentValue(string columnName, object value);

        string GetUniqueCode();

        void RemoveAt(int position);
        void Remove(object row);
        void RemoveCurrent();

        void RefreshValidationRules();

        /// <summary>
        /// entry is optional and defaults to null, so an event can be dispatched without a row.
        /// </summary>
        void DispatchDataObjectEvent(DataEventType eventType, object entry = null);
        void SuspendEvents(bool suspend);
    }

    /// <summary>
    /// Unchanged is 0 and the default for an unassigned value. In DatasetMode the default is
    /// Inserting, not Browsing, because Inserting is its first member.
    /// </summary>
    public enum DataSourceState
    {
        Unchanged,
        Added,
        Modified,
        Edit,
    }

    public enum DatasetMode
    {
        Inserting,
        Editing,
        Browsing,
        FetchingData
    }
}
