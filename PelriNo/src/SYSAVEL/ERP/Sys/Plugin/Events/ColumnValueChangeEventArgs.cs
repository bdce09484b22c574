/*
 * Carries one column value change: data source, entry, column name, new value and source index.
 */
using System;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Sys.Plugin.Events
{
    public class ColumnValueChangeEventArgs : EventArgs
    {
        public ColumnValueChangeEventArgs(IDbSetBase source, object dataEntry, string columnName, Object value, int sourceIndex)
        {
            DataSource = source;
            DataEntry = dataEntry;
            ColumnName = columnName;
            Value = value;
            SourceIndex = sourceIndex;
        }

        /// <summary>
        /// Cancel and Value have public setters while entry, column and index are fixed at
        /// construction, so a handler can veto the change or substitute the value.
        /// </summary>
        public bool Cancel { get; set; }
        public IDbSetBase DataSource { get; set; }
        public int SourceIndex { get; private set; }
        public object DataEntry { get; private set; }
        public object Value { get; set; }
        public string ColumnName { get; private set; }
    }
}
