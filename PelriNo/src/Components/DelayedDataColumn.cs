/*
 * Loads a DataTable column's values on demand from the database instead of with the rest of its
 * table. The four-argument constructor builds a query for the key and this column over rows where
 * the column is not null. LoadValues runs that query through a new XPO object space and merges the
 * rows into the owning table. IsLoading is true only during a load, and IsLoaded becomes true only
 * when a load finishes without throwing.
 */
using System;
using System.Data;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.Xpo;

namespace PelriNo.Components
{
    public class DelayedDataColumn : DataColumn, IDelayedColumn
    {
        public DelayedDataColumn() : base() { }
        public DelayedDataColumn(string columnName) : base(columnName) { }
        public DelayedDataColumn(string columnName, Type dataType, string tableName, string primaryKey) : base(columnName, dataType)
        {
            Sql = String.Format("Select {0}, {1} From {2} Where {1} Is Not Null", primaryKey, columnName, tableName); 
        }
        public string Sql { get; set; }

        public bool IsLoaded { get; internal set; }

        public bool IsLoading { get; internal set; }
        /// <summary>
        /// Table must already be set, so the column has to be added to a table before this is
        /// called.
        /// </summary>
        public virtual void LoadValues()
        {
            IsLoading = true;
            try
            {
                using (XPObjectSpace objectSpace = (XPObjectSpace)GlobalData.Application.CreateObjectSpace())
                {
                    var cmd = objectSpace.Connection.CreateCommand();
                    cmd.CommandText = Sql;
                    using (var reader = cmd.ExecuteReader())
                    {
                        var dtData = new DataTable();
                        dtData.Load(reader);
                        // Merge matches rows by the table's primary key when one is set, and
                        // incoming values overwrite current ones; AcceptChanges then keeps the
                        // loaded values from showing as pending edits.
                        Table.Merge(dtData, false);
                        Table.AcceptChanges();
                    }
                }
                IsLoaded = true;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
