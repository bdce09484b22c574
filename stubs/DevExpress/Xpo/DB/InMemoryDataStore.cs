// Stand-in for the vendor's object layer (DevExpress.Xpo.DB): the in-memory data store (rows per
// table, columns named as the mapping gives them) and the types of direct data access.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo.DB
{
    public enum AutoCreateOption { DatabaseAndSchema, SchemaOnly, None, SchemaAlreadyExists }

    public enum SortingDirection { Ascending, Descending }

    public interface IDataStore
    {
        AutoCreateOption AutoCreateOption { get; }
    }

    /// <summary>One stored row: column values by name (no case), the class that wrote it, a version.</summary>
    public sealed class StoreRow
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public Type ObjectType;
        public long Version;
        public object this[string column]
        {
            get => Values.TryGetValue(column, out object v) ? v : null;
            set => Values[column] = value;
        }
    }

    public sealed class StoreTable
    {
        public StoreTable(string name) { Name = name; }
        public string Name { get; }
        public string KeyColumn { get; set; }
        /// <summary>The type of an auto-generated integer key, which numbers the rows that direct SQL inserts without one; else null.</summary>
        public Type IdentityType { get; set; }
        public readonly List<StoreRow> Rows = new List<StoreRow>();
        /// <summary>The columns the schema gives the table (its class's persistent members), in their order.</summary>
        public readonly List<string> Columns = new List<string>();
        /// <summary>Default constraints by name: the column and the value an INSERT that leaves the column out gives it.</summary>
        public readonly Dictionary<string, (string Column, object Value)> Defaults = new Dictionary<string, (string, object)>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<object, StoreRow> byKey = new Dictionary<object, StoreRow>();

        public static object NormalizeKey(object key)
        {
            switch (key)
            {
                case null: return null;
                case string s: return s.Trim().ToLowerInvariant();
                case Enum e: return Convert.ToInt64(e);
                case int _: case long _: case short _: case byte _: case uint _: case ushort _: case sbyte _:
                    return Convert.ToInt64(key);
                case decimal d when d == Math.Truncate(d): return (long)d;
                default: return key;
            }
        }

        public StoreRow Find(object key)
        {
            if (key == null) return null;
            if (byKey.TryGetValue(NormalizeKey(key), out StoreRow row)) return row;
            if (KeyColumn == null) return null;
            // rows that direct SQL changed may carry a new key
            object nk = NormalizeKey(key);
            row = Rows.FirstOrDefault(r => Equals(NormalizeKey(r[KeyColumn]), nk));
            if (row != null) byKey[nk] = row;
            return row;
        }

        public void Put(object key, StoreRow row)
        {
            StoreRow old = Find(key);
            if (old != null) Rows.Remove(old);
            Rows.Add(row);
            byKey[NormalizeKey(key)] = row;
        }

        public void Remove(object key)
        {
            StoreRow old = Find(key);
            if (old == null) return;
            Rows.Remove(old);
            byKey.Remove(NormalizeKey(key));
        }

        /// <summary>Drops the key index after direct changes to rows.</summary>
        public void Reindex()
        {
            byKey.Clear();
            if (KeyColumn == null) return;
            foreach (StoreRow r in Rows)
            {
                object k = r[KeyColumn];
                if (k != null) byKey[NormalizeKey(k)] = r;
            }
        }

        public long NextNumber()
        {
            long max = 0;
            if (KeyColumn != null)
                foreach (StoreRow r in Rows)
                    if (r[KeyColumn] is IConvertible c && !(c is string) && !(r[KeyColumn] is Guid))
                        max = Math.Max(max, Convert.ToInt64(c));
            return Math.Max(max, lastNumber) + 1;
        }
        long lastNumber;
        public void UseNumber(long n) { if (n > lastNumber) lastNumber = n; }
    }

    /// <summary>The rows of one database, shared by every session of the data layers over it.</summary>
    public class InMemoryDataStore : IDataStore
    {
        static readonly Dictionary<string, InMemoryDataStore> byConnection = new Dictionary<string, InMemoryDataStore>();
        readonly Dictionary<string, StoreTable> tables = new Dictionary<string, StoreTable>(StringComparer.OrdinalIgnoreCase);
        long version;

        public InMemoryDataStore() : this(AutoCreateOption.DatabaseAndSchema) { }
        public InMemoryDataStore(AutoCreateOption autoCreateOption) { AutoCreateOption = autoCreateOption; }

        public AutoCreateOption AutoCreateOption { get; }
        public object SyncRoot { get; } = new object();
        public string ConnectionString { get; internal set; }

        /// <summary>The store of a connection string: one per string, so data layers over one string share rows.</summary>
        public static InMemoryDataStore ForConnection(string connectionString, AutoCreateOption option)
        {
            string key = connectionString ?? string.Empty;
            lock (byConnection)
            {
                if (!byConnection.TryGetValue(key, out InMemoryDataStore store))
                    byConnection[key] = store = new ConnectionProviderSql(option) { ConnectionString = connectionString };
                return store;
            }
        }

        public ICollection<string> TableNames { get { lock (SyncRoot) return tables.Keys.ToList(); } }

        public StoreTable GetTable(string name, bool create)
        {
            name = PlainName(name);
            lock (SyncRoot)
            {
                if (!tables.TryGetValue(name, out StoreTable table) && create)
                    tables[name] = table = new StoreTable(name);
                return table;
            }
        }

        /// <summary>A table name without schema ("dbo.") and brackets.</summary>
        public static string PlainName(string name)
        {
            name = name.Trim();
            int dot = name.LastIndexOf('.');
            if (dot >= 0) name = name.Substring(dot + 1);
            return name.Trim('[', ']', '"');
        }

        public long NextVersion() => ++version;
    }

    /// <summary>The in-memory store that a connection provider string names.</summary>
    public class ConnectionProviderSql : InMemoryDataStore
    {
        public ConnectionProviderSql(AutoCreateOption option) : base(option) { }
    }

    public class QueryParameterCollection : List<OperandValue>
    {
        public QueryParameterCollection() { }
        public QueryParameterCollection(params OperandValue[] parameters) : base(parameters) { }
    }

    public class SelectStatementResultRow
    {
        public SelectStatementResultRow(object[] values) { Values = values; }
        public object[] Values { get; }
    }

    public class SelectStatementResult
    {
        public SelectStatementResult() { Rows = new SelectStatementResultRow[0]; }
        public SelectStatementResult(SelectStatementResultRow[] rows) { Rows = rows; }
        public SelectStatementResult(ICollection rows) { Rows = rows.Cast<object>().Select(r => r as SelectStatementResultRow ?? new SelectStatementResultRow((object[])r)).ToArray(); }
        public SelectStatementResultRow[] Rows { get; }
    }

    public class SelectedData
    {
        public SelectedData(params SelectStatementResult[] resultSet) { ResultSet = resultSet; }
        public SelectStatementResult[] ResultSet { get; }
    }

    public class DBColumn
    {
        public string Name { get; set; }
    }
}
