// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Updating): the base of the
// modules' database updaters, with the direct SQL steps they run through the object space's session.
using System;
using System.Linq;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.DB;

namespace DevExpress.ExpressApp.Updating
{
    public class ModuleUpdater
    {
        public ModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion)
        {
            ObjectSpace = objectSpace;
            CurrentDBVersion = currentDBVersion;
        }

        public IObjectSpace ObjectSpace { get; }
        public Version CurrentDBVersion { get; }

        public virtual void UpdateDatabaseBeforeUpdateSchema() { }
        public virtual void UpdateDatabaseAfterUpdateSchema() { }

        /// <summary>Runs a statement on the store; with suppressExceptions a statement the store refuses is passed over.</summary>
        protected int ExecuteNonQueryCommand(string commandText, bool suppressExceptions)
        {
            try { return ((XPObjectSpace)ObjectSpace).Session.ExecuteNonQuery(commandText); }
            catch (Exception) when (suppressExceptions) { return 0; }
        }

        protected object ExecuteScalarCommand(string commandText, bool suppressExceptions)
        {
            try { return ((XPObjectSpace)ObjectSpace).Session.ExecuteScalar(commandText); }
            catch (Exception) when (suppressExceptions) { return null; }
        }

        InMemoryDataStore Store => ((XPObjectSpace)ObjectSpace).Session.DataLayer.ConnectionProvider as InMemoryDataStore;

        /// <summary>Whether the store has the table.</summary>
        protected bool IsTableExists(string tableName) => Store?.GetTable(tableName, false) != null;

        /// <summary>Whether the store's table has the column: a persistent member is mapped to it there, or a row holds it.</summary>
        protected bool IsColumnExists(string tableName, string columnName)
        {
            StoreTable table = Store?.GetTable(tableName, false);
            if (table == null) return false;
            bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            lock (Store.SyncRoot)
                return ((XPObjectSpace)ObjectSpace).Session.Dictionary.Classes.Cast<XPClassInfo>()
                        .Any(c => c.StorageMap.Any(m => Same(m.Value, table.Name) && Same(m.Key.MappingField, columnName)))
                    || table.Rows.Any(r => r.Values.Keys.Any(k => Same(k, columnName)));
        }

        /// <summary>Drops a table the store has (the store may refuse; with check its refusal is passed over).</summary>
        protected void DropTable(string tableName, bool check)
        {
            if (IsTableExists(tableName)) ExecuteNonQueryCommand("DROP TABLE [" + tableName + "]", check);
        }

        /// <summary>Renames a table the store has (through the store's SQL, which may refuse it).</summary>
        protected void RenameTable(string tableName, string newTableName)
        {
            if (IsTableExists(tableName))
                ((XPObjectSpace)ObjectSpace).Session.ExecuteNonQuery("EXEC sp_rename @objname, @newname", new[] { "@objname", "@newname" }, new object[] { tableName, newTableName });
        }

        /// <summary>The in-memory store keeps no constraints or indexes: there is none to drop.</summary>
        protected void DropConstraint(string tableName, string constraintName) { }

        protected void DropIndex(string tableName, string indexName) { }

        /// <summary>Moves a column's values to the new column name in every row of the table.</summary>
        protected void RenameColumn(string tableName, string columnName, string newColumnName)
        {
            StoreTable table = Store?.GetTable(tableName, false);
            if (table == null) return;
            lock (Store.SyncRoot)
                foreach (StoreRow row in table.Rows)
                    if (row.Values.TryGetValue(columnName, out object value))
                    {
                        row.Values.Remove(columnName);
                        row.Values[newColumnName] = value;
                    }
        }

        /// <summary>Removes a column's values from every row of the table.</summary>
        protected void DropColumn(string tableName, string columnName)
        {
            StoreTable table = Store?.GetTable(tableName, false);
            if (table == null) return;
            lock (Store.SyncRoot)
                foreach (StoreRow row in table.Rows) row.Values.Remove(columnName);
        }
    }
}
