// Stand-in for the vendor's object layer (DevExpress.Xpo.DB.Helpers): the session's direct SQL,
// answered from the in-memory store's rows (the same rows the sessions read and write).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.DB.Helpers
{
    /// <summary>Runs SELECT, UPDATE, INSERT and DELETE statements over the store's tables.</summary>
    internal sealed class Sql
    {
        readonly Session session;
        readonly InMemoryDataStore store;
        readonly ExpressionEvaluator values = new ExpressionEvaluator(null, null, false);
        Dictionary<string, object> parameters;
        readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, (List<string> Columns, List<IDictionary<string, object>> Rows)> tableVariables =
            new Dictionary<string, (List<string>, List<IDictionary<string, object>>)>(StringComparer.OrdinalIgnoreCase);
        string text;

        Sql(Session session) { this.session = session; store = session.Store; }

        public static Sql Answer(Session session) => new Sql(session);

        sealed class Result
        {
            public List<string> Columns = new List<string>();
            public List<object[]> Rows = new List<object[]>();
        }

        /// <summary>A binding of the sources in scope: alias to row values, plus the scope outside (for correlated sub-selects) and the group (for aggregates).</summary>
        sealed class Ctx
        {
            public readonly List<(string Alias, string Table, IDictionary<string, object> Row)> Sources = new List<(string, string, IDictionary<string, object>)>();
            public Ctx Outer;
            public List<Ctx> Group;
            public Dictionary<string, object> Output;
            public Dictionary<FuncExpr, object> Windows;
            public Ctx Copy()
            {
                var c = new Ctx { Outer = Outer, Group = Group, Output = Output, Windows = Windows };
                c.Sources.AddRange(Sources);
                return c;
            }
        }

        #region entry points

        void Prepare(string sql, string[] names, object[] args)
        {
            text = sql;
            parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (args == null) return;
            for (int i = 0; i < args.Length; i++)
            {
                string name = names != null && i < names.Length ? names[i] : "@p" + i;
                if (!name.StartsWith("@", StringComparison.Ordinal)) name = "@" + name;
                object v = args[i] is OperandValue ov ? ov.Value : args[i];
                if (v is Enum) v = Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()), CultureInfo.InvariantCulture);
                if (v is IXPSimpleObject) v = session.GetKeyValue(v);
                parameters[name] = v;
            }
        }

        List<Result> RunAll(string sql, string[] names, object[] args, out int affected)
        {
            Prepare(sql, names, args);
            List<SqlStmt> statements = SqlParser.Parse(sql);
            var results = new List<Result>();
            affected = 0;
            lock (store.SyncRoot) affected = Execute(statements, results);
            return results;
        }

        int Execute(List<SqlStmt> statements, List<Result> results)
        {
            int affected = 0;
            foreach (SqlStmt st in statements)
            {
                switch (st)
                {
                    case SelectStmt s:
                        Result r = Select(s, null);
                        if (!s.Items.Any(i => i.AssignTo != null)) results.Add(r);
                        break;
                    case UpdateStmt u: affected += Update(u); break;
                    case AlterStmt a: affected += Alter(a); break;
                    case InsertStmt i: affected += Insert(i); break;
                    case DeleteStmt d: affected += Delete(d); break;
                    case DeclareStmt d:
                        if (d.TableColumns != null) tableVariables[d.Name] = (d.TableColumns, new List<IDictionary<string, object>>());
                        else variables[d.Name] = d.Initial == null ? null : Eval(d.Initial, new Ctx());
                        break;
                    case SetStmt set: variables[set.Name] = Eval(set.Value, new Ctx()); break;
                    case IfStmt ifs: affected += Execute(IsTrue(Eval(ifs.Condition, new Ctx())) ? ifs.Then : ifs.Else, results); break;
                }
            }
            return affected;
        }

        public object Scalar(string sql, string[] names, object[] args)
        {
            List<Result> results = RunAll(sql, names, args, out _);
            Result first = results.FirstOrDefault();
            if (first == null || first.Rows.Count == 0) return null;
            return first.Rows[0].Length == 0 ? null : first.Rows[0][0];
        }

        public int NonQuery(string sql, string[] names, object[] args)
        {
            RunAll(sql, names, args, out int affected);
            return affected;
        }

        public SelectedData Query(string sql, string[] names, object[] args, bool withMetadata = false)
        {
            List<Result> results = RunAll(sql, names, args, out _);
            var sets = new List<SelectStatementResult>();
            foreach (Result r in results)
            {
                if (withMetadata)
                {
                    // Each column's type name comes from the first non-null value in that column.
                    // When every value is null, or there are no rows, it is String. A database
                    // would report the column's declared type instead, so an INT column holding
                    // only nulls reads as String here.
                    var meta = r.Columns.Select((c, i) => new SelectStatementResultRow(new object[] { c, string.Empty, TypeOfColumn(r, i).Name })).ToArray();
                    sets.Add(new SelectStatementResult(meta));
                }
                sets.Add(new SelectStatementResult(r.Rows.Select(v => new SelectStatementResultRow(v)).ToArray()));
            }
            return new SelectedData(sets.ToArray());
        }

        static Type TypeOfColumn(Result r, int index) =>
            r.Rows.Select(v => v[index]).FirstOrDefault(v => v != null)?.GetType() ?? typeof(string);

        /// <summary>
        /// Always throws NotSupportedException. XPO's Session.ExecuteSproc would instead have its
        /// data store call the named stored procedure and return that procedure's result sets.
        /// </summary>
        public SelectedData Sproc(string name, OperandValue[] args) =>
            throw new NotSupportedException("The in-memory store has no stored procedure '" + name + "'.");

        /// <summary>
        /// Throws just as Sproc does. XPO's Session.GetObjectsFromSproc would instead fill objects
        /// of T from the stored procedure's result.
        /// </summary>
        public ICollection<T> ObjectsFromSproc<T>(string name, OperandValue[] args) =>
            throw new NotSupportedException("The in-memory store has no stored procedure '" + name + "'.");

        /// <summary>Objects of a class filled from a query's rows: the columns fill the given members, or the class's persistent members, in order.</summary>
        public ICollection<T> Objects<T>(IList<XPMemberInfo> members, string sql, string[] names, object[] args)
        {
            List<Result> results = RunAll(sql, names, args, out _);
            var list = new List<T>();
            Result r = results.FirstOrDefault();
            if (r == null) return list;
            XPClassInfo info = session.GetClassInfo(typeof(T));
            IList<XPMemberInfo> targets = members ?? info.Chain().SelectMany(c => c.OwnMembers.Where(m => m.IsPersistent && !m.IsReadOnly)).ToList();
            foreach (object[] row in r.Rows)
            {
                T obj = (T)session.CreateLoaded(info);
                var pb = obj as PersistentBase;
                if (pb != null) pb.loadingCount++;
                try
                {
                    for (int i = 0; i < row.Length && i < targets.Count; i++)
                    {
                        object v = row[i];
                        XPMemberInfo m = targets[i];
                        if (m.ReferenceType != null && v != null) v = session.GetObjectByKey(m.ReferenceType, v);
                        m.SetValue(obj, v);
                    }
                    pb?.CallOnLoaded();
                }
                finally { if (pb != null) pb.loadingCount = 0; }
                list.Add(obj);
            }
            return list;
        }

        #endregion

        #region statements

        IEnumerable<(StoreRow Row, IDictionary<string, object> Values)> TableRows(string name)
        {
            StoreTable table = store.GetTable(name, false);
            // A table the store lacks reads as no rows, and Update and Delete below likewise
            // return 0 for it. A database would fail the statement with an unknown-object error
            // instead.
            if (table == null) return Enumerable.Empty<(StoreRow, IDictionary<string, object>)>();
            return table.Rows.ToList().Select(r => (r, (IDictionary<string, object>)r.Values));
        }

        /// <summary>The rows of the sources, joined.</summary>
        List<Ctx> Bind(List<SqlSource> from, Ctx outer)
        {
            var bindings = new List<Ctx> { new Ctx { Outer = outer } };
            foreach (SqlSource src in from)
            {
                List<IDictionary<string, object>> rows;
                string tableName = src.Table != null ? InMemoryDataStore.PlainName(src.Table) : null;
                if (src.Sub != null)
                {
                    Result sub = Select(src.Sub, outer);
                    rows = sub.Rows.Select(v => (IDictionary<string, object>)ToDict(sub.Columns, v)).ToList();
                }
                else if (src.Table.StartsWith("@", StringComparison.Ordinal))
                {
                    if (!tableVariables.TryGetValue(src.Table, out var tv)) throw new NotSupportedException("Undeclared table variable " + src.Table + " in: " + text);
                    rows = tv.Rows.ToList();
                    tableName = src.Table;
                }
                else rows = TableRows(tableName).Select(t => t.Values).ToList();
                string alias = src.Alias ?? tableName;
                var next = new List<Ctx>();
                foreach (Ctx b in bindings)
                {
                    bool matched = false;
                    foreach (IDictionary<string, object> row in rows)
                    {
                        Ctx c = b.Copy();
                        c.Sources.Add((alias, tableName, row));
                        if (src.On != null && !IsTrue(Eval(src.On, c))) continue;
                        matched = true;
                        next.Add(c);
                    }
                    if (!matched && src.Join == "LEFT")
                    {
                        Ctx c = b.Copy();
                        c.Sources.Add((alias, tableName, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)));
                        next.Add(c);
                    }
                }
                bindings = next;
            }
            return bindings;
        }

        Result Select(SelectStmt s, Ctx outer)
        {
            List<Ctx> bindings = Bind(s.From, outer);
            if (s.Where != null) bindings = bindings.Where(b => IsTrue(Eval(s.Where, b))).ToList();
            // Every function carrying an OVER order, whatever its name, gets its 1-based position
            // among all bindings that passed WHERE, sorted by that order. Nothing restarts the
            // count per partition. So two rows tied on the order key get 1 and 2, where a
            // database's RANK gives both 1.
            foreach (FuncExpr window in s.Items.SelectMany(i => Windows(i.Expr)))
            {
                var ordered = bindings.Select(b => (b, Keys: window.OverOrder.Select(o => Eval(o.Expr, b)).ToArray())).ToList();
                ordered.Sort((x, y) =>
                {
                    for (int i = 0; i < window.OverOrder.Count; i++)
                    {
                        int cmp = CompareNullsFirst(x.Keys[i], y.Keys[i]);
                        if (cmp != 0) return window.OverOrder[i].Desc ? -cmp : cmp;
                    }
                    return 0;
                });
                for (int i = 0; i < ordered.Count; i++)
                {
                    Ctx b = ordered[i].b;
                    b.Windows = b.Windows == null ? new Dictionary<FuncExpr, object>() : new Dictionary<FuncExpr, object>(b.Windows);
                    b.Windows[window] = (long)(i + 1);
                }
            }

            bool aggregate = s.GroupBy.Count > 0 || s.Items.Any(i => HasAggregate(i.Expr)) || HasAggregate(s.Having);
            List<Ctx> rowsOut;
            if (aggregate)
            {
                var groups = new List<(string Key, List<Ctx> Rows)>();
                var index = new Dictionary<string, int>();
                foreach (Ctx b in bindings)
                {
                    string key = string.Join("\u0001", s.GroupBy.Select(g => KeyText(Eval(g, b))));
                    if (!index.TryGetValue(key, out int at)) { index[key] = at = groups.Count; groups.Add((key, new List<Ctx>())); }
                    groups[at].Rows.Add(b);
                }
                if (groups.Count == 0 && s.GroupBy.Count == 0) groups.Add((string.Empty, new List<Ctx>()));
                rowsOut = groups.Select(g =>
                {
                    Ctx c = g.Rows.Count > 0 ? g.Rows[0].Copy() : new Ctx { Outer = outer };
                    c.Group = g.Rows;
                    return c;
                }).ToList();
                if (s.Having != null) rowsOut = rowsOut.Where(c => IsTrue(Eval(s.Having, c))).ToList();
            }
            else rowsOut = bindings;

            var result = new Result();
            var projected = new List<(object[] Values, Ctx Ctx)>();
            foreach (Ctx c in rowsOut)
            {
                var vals = new List<object>();
                var cols = new List<string>();
                foreach (SelectItem item in s.Items)
                {
                    if (item.Expr is StarExpr star)
                    {
                        foreach (var src in c.Sources.Where(x => star.Qualifier == null || NameIs(x.Alias, x.Table, star.Qualifier)))
                            foreach (KeyValuePair<string, object> kv in src.Row) { cols.Add(kv.Key); vals.Add(kv.Value); }
                        continue;
                    }
                    cols.Add(item.Alias ?? (item.Expr as ColExpr)?.Name ?? string.Empty);
                    vals.Add(Eval(item.Expr, c));
                }
                if (result.Columns.Count == 0) result.Columns = cols;
                c.Output = ToDict(cols, vals.ToArray());
                projected.Add((vals.ToArray(), c));
            }
            if (result.Columns.Count == 0)
                result.Columns = s.Items.Select(i => i.Alias ?? (i.Expr as ColExpr)?.Name ?? string.Empty).ToList();
            if (s.Distinct)
                projected = projected.GroupBy(p => string.Join("\u0001", p.Values.Select(KeyText))).Select(g => g.First()).ToList();
            if (s.OrderBy.Count > 0)
            {
                var keyed = projected.Select(p => (p, Keys: s.OrderBy.Select(o => Eval(o.Expr, p.Ctx)).ToArray())).ToList();
                keyed.Sort((a, b) =>
                {
                    for (int i = 0; i < s.OrderBy.Count; i++)
                    {
                        int cmp = CompareNullsFirst(a.Keys[i], b.Keys[i]);
                        if (cmp != 0) return s.OrderBy[i].Desc ? -cmp : cmp;
                    }
                    return 0;
                });
                projected = keyed.Select(k => k.p).ToList();
            }
            if (s.Top != null)
            {
                int top = Convert.ToInt32(Eval(s.Top, new Ctx { Outer = outer }), CultureInfo.InvariantCulture);
                projected = projected.Take(top).ToList();
            }
            result.Rows = projected.Select(p => p.Values).ToList();
            if (s.Items.Any(i => i.AssignTo != null))
                foreach (object[] row in result.Rows)
                    for (int i = 0; i < s.Items.Count && i < row.Length; i++)
                        if (s.Items[i].AssignTo != null) variables[s.Items[i].AssignTo] = row[i];
            if (s.Union != null)
            {
                Result other = Select(s.Union, outer);
                result.Rows.AddRange(other.Rows);
                if (!s.UnionAll)
                    result.Rows = result.Rows.GroupBy(v => string.Join("\u0001", v.Select(KeyText))).Select(g => g.First()).ToList();
            }
            return result;
        }

        static Dictionary<string, object> ToDict(IList<string> columns, object[] values)
        {
            var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < columns.Count && i < values.Length; i++)
                if (!d.ContainsKey(columns[i])) d[columns[i]] = values[i];
            return d;
        }

        int CompareNullsFirst(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            return values.Compare(a, b);
        }

        static string KeyText(object v)
        {
            switch (v)
            {
                case null: return "\u0000";
                case string s: return "s" + s.TrimEnd().ToLowerInvariant();
                case Guid g: return "g" + g;
                case bool b: return b ? "n1" : "n0";
                case DateTime d: return "d" + d.Ticks;
                default:
                    if (ValueRules.IsNumeric(v)) return "n" + Convert.ToDecimal(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    return "o" + v;
            }
        }

        /// <summary>The type of a column as the rows already hold it, to store a new value in the same form.</summary>
        static Type ColumnType(StoreTable table, string column)
        {
            foreach (StoreRow r in table.Rows)
                if (r.Values.TryGetValue(column, out object v) && v != null) return v.GetType();
            return null;
        }

        static object ToColumnType(object value, Type type)
        {
            if (value == null || type == null || type.IsInstanceOfType(value)) return value;
            // A value that cannot be converted to the type already held in the column is stored as
            // given, and so is any value for a column holding only nulls (type null). A database
            // would reject a value that does not fit the column's declared type.
            try { return ValueConvert.To(value, type); }
            catch (Exception) { return value; }
        }

        int Update(UpdateStmt u)
        {
            if (u.From != null) return UpdateFrom(u);
            string name = InMemoryDataStore.PlainName(u.Table);
            StoreTable table = store.GetTable(name, false);
            if (table == null) return 0;
            int count = 0;
            var types = u.Sets.ToDictionary(s => s.Column, s => ColumnType(table, s.Column), StringComparer.OrdinalIgnoreCase);
            foreach (StoreRow row in table.Rows.ToList())
            {
                var c = new Ctx();
                c.Sources.Add((u.Alias ?? name, name, row.Values));
                if (u.Where != null && !IsTrue(Eval(u.Where, c))) continue;
                var newValues = u.Sets.Select(s => (s.Column, Value: ToColumnType(Eval(s.Value, c), types[s.Column]))).ToList();
                foreach (var nv in newValues) row.Values[nv.Column] = nv.Value;
                row.Version = store.NextVersion();
                count++;
            }
            if (count > 0) table.Reindex();
            return count;
        }

        static IEnumerable<FuncExpr> Windows(SqlExpr e)
        {
            switch (e)
            {
                case FuncExpr f when f.OverOrder != null: return new[] { f };
                case FuncExpr f: return f.Args.SelectMany(Windows);
                case BinExpr b: return Windows(b.Left).Concat(Windows(b.Right));
                case UnaryExpr u: return Windows(u.Operand);
                case CastExpr c: return Windows(c.Operand);
                default: return Enumerable.Empty<FuncExpr>();
            }
        }

        /// <summary>UPDATE … FROM: each row of the updated source that a joined binding passing WHERE holds is updated once, from that binding.</summary>
        int UpdateFrom(UpdateStmt u)
        {
            SqlSource target = u.From.First(f => f.Table != null && string.Equals(f.Alias ?? f.Table, u.Table, StringComparison.OrdinalIgnoreCase));
            string name = InMemoryDataStore.PlainName(target.Table);
            StoreTable table = store.GetTable(name, false);
            if (table == null) return 0;
            var types = u.Sets.ToDictionary(s => s.Column, s => ColumnType(table, s.Column), StringComparer.OrdinalIgnoreCase);
            var updated = new HashSet<StoreRow>();
            foreach (Ctx c in Bind(u.From, null))
            {
                if (u.Where != null && !IsTrue(Eval(u.Where, c))) continue;
                IDictionary<string, object> values = c.Sources.First(src => string.Equals(src.Alias, target.Alias ?? name, StringComparison.OrdinalIgnoreCase)).Row;
                StoreRow row = table.Rows.FirstOrDefault(r => ReferenceEquals(r.Values, values));
                if (row == null || !updated.Add(row)) continue;
                var newValues = u.Sets.Select(s => (s.Column, Value: ToColumnType(Eval(s.Value, c), types[s.Column]))).ToList();
                foreach (var nv in newValues) row.Values[nv.Column] = nv.Value;
                row.Version = store.NextVersion();
            }
            if (updated.Count > 0) table.Reindex();
            return updated.Count;
        }

        /// <summary>ALTER TABLE: the store keeps no column types, so a column's type change leaves its values as they are; a default constraint is kept on the table for the INSERTs that leave its column out.</summary>
        int Alter(AlterStmt a)
        {
            StoreTable table = store.GetTable(a.Table, false);
            if (table == null) throw new NotSupportedException("No table " + a.Table + " in: " + text);
            if (a.Constraint == null) return 0;
            if (a.Drop)
            {
                if (!table.Defaults.Remove(a.Constraint)) throw new NotSupportedException("No constraint " + a.Constraint + " in: " + text);
            }
            else
            {
                if (table.Defaults.ContainsKey(a.Constraint)) throw new NotSupportedException("Constraint " + a.Constraint + " exists already: " + text);
                table.Defaults[a.Constraint] = (a.Column, Eval(a.Default, new Ctx()));
            }
            return 0;
        }

        int Insert(InsertStmt ins)
        {
            if (ins.Table.StartsWith("@", StringComparison.Ordinal))
            {
                if (!tableVariables.TryGetValue(ins.Table, out var tv)) throw new NotSupportedException("Undeclared table variable " + ins.Table + " in: " + text);
                List<string> cols = ins.Columns.Count > 0 ? ins.Columns : tv.Columns;
                List<object[]> newRows = ins.Select != null ? Select(ins.Select, null).Rows
                    : ins.Rows.Select(vals => vals.Select(v => Eval(v, new Ctx())).ToArray()).ToList();
                foreach (object[] vals in newRows) tv.Rows.Add(ToDict(cols, vals));
                return newRows.Count;
            }
            string name = InMemoryDataStore.PlainName(ins.Table);
            StoreTable table = store.GetTable(name, true);
            List<object[]> rows;
            List<string> columns = ins.Columns;
            if (ins.Select != null)
            {
                Result r = Select(ins.Select, null);
                rows = r.Rows;
                // without a column list the values go to the table's columns in their order
                if (columns.Count == 0) columns = table.Columns.Count > 0 ? table.Columns : r.Columns;
            }
            else rows = ins.Rows.Select(vals => vals.Select(v => Eval(v, new Ctx())).ToArray()).ToList();
            // With VALUES and no column list the statement throws, because the VALUES path never
            // falls back to table.Columns. A database would fill the table's columns in their
            // declared order.
            if (columns.Count == 0) throw new NotSupportedException("INSERT without a column list: " + text);
            foreach (object[] vals in rows)
            {
                var row = new StoreRow { Version = store.NextVersion() };
                for (int i = 0; i < columns.Count && i < vals.Length; i++)
                    row.Values[columns[i]] = ToColumnType(vals[i], ColumnType(table, columns[i]));
                foreach (var d in table.Defaults.Values)
                    if (!columns.Contains(d.Column, StringComparer.OrdinalIgnoreCase)) row.Values[d.Column] = d.Value;
                if (table.IdentityType != null && row[table.KeyColumn] == null)
                {
                    long n = table.NextNumber();
                    table.UseNumber(n);
                    row.Values[table.KeyColumn] = Convert.ChangeType(n, table.IdentityType);
                }
                table.Rows.Add(row);
            }
            table.Reindex();
            return rows.Count;
        }

        int Delete(DeleteStmt d)
        {
            string name = InMemoryDataStore.PlainName(d.Table);
            StoreTable table = store.GetTable(name, false);
            if (table == null) return 0;
            int count = table.Rows.RemoveAll(row =>
            {
                var c = new Ctx();
                c.Sources.Add((name, name, row.Values));
                return d.Where == null || IsTrue(Eval(d.Where, c));
            });
            table.Reindex();
            return count;
        }

        #endregion

        #region expressions

        static bool IsTrue(object v) => v is bool b && b;

        static bool NameIs(string alias, string table, string name) =>
            string.Equals(alias, name, StringComparison.OrdinalIgnoreCase) || string.Equals(table, name, StringComparison.OrdinalIgnoreCase);

        static readonly string[] aggregates = { "COUNT", "SUM", "MAX", "MIN", "AVG", "COUNT_BIG" };

        static bool HasAggregate(SqlExpr e)
        {
            switch (e)
            {
                case null: return false;
                case FuncExpr f: return aggregates.Contains(f.Name) || f.Args.Any(HasAggregate);
                case BinExpr b: return HasAggregate(b.Left) || HasAggregate(b.Right);
                case UnaryExpr u: return HasAggregate(u.Operand);
                case CaseExpr c: return HasAggregate(c.Operand) || HasAggregate(c.Else) || c.Whens.Any(w => HasAggregate(w.When) || HasAggregate(w.Then));
                case CastExpr c: return HasAggregate(c.Operand);
                case IsNullExpr n: return HasAggregate(n.Test);
                default: return false;
            }
        }

        object Column(ColExpr col, Ctx ctx)
        {
            for (Ctx c = ctx; c != null; c = c.Outer)
            {
                if (col.Qualifier != null)
                {
                    foreach (var src in c.Sources)
                        if (NameIs(src.Alias, src.Table, col.Qualifier))
                            return src.Row.TryGetValue(col.Name, out object v) ? v : null;
                    continue;
                }
                // An unqualified name takes its value from the first source, in FROM order, whose
                // row has that column. With sources a and b both holding Id, a bare Id reads a.Id,
                // where a database raises an ambiguous-column error.
                foreach (var src in c.Sources)
                    if (src.Row.TryGetValue(col.Name, out object v)) return v;
                if (c.Output != null && c.Output.TryGetValue(col.Name, out object o)) return o;
                if (c.Sources.Count > 0 && c.Sources.Any(s => s.Table != null && ColumnKnown(s.Table, col.Name))) return null;
            }
            if (col.Qualifier == null && ctx.Sources.Count > 0 && ctx.Sources.All(s => s.Row.Count == 0)) return null;
            if (col.Qualifier == null && ctx.Sources.Any(s => s.Table != null && store.GetTable(s.Table, false) == null)) return null;
            throw new NotSupportedException("Unknown column '" + (col.Qualifier != null ? col.Qualifier + "." : "") + col.Name + "' in: " + text);
        }

        bool ColumnKnown(string table, string column) =>
            store.GetTable(table, false) is StoreTable t && (t.Columns.Contains(column, StringComparer.OrdinalIgnoreCase) || t.Rows.Any(r => r.Values.ContainsKey(column)));

        object Eval(SqlExpr e, Ctx ctx)
        {
            switch (e)
            {
                case LitExpr l: return l.Value;
                case ParamExpr p:
                    if (variables.TryGetValue(p.Name, out object var)) return var;
                    if (!parameters.TryGetValue(p.Name, out object pv)) throw new NotSupportedException("No value for parameter " + p.Name + " in: " + text);
                    return pv;
                case ColExpr col: return Column(col, ctx);
                case UnaryExpr u:
                    {
                        object v = Eval(u.Operand, ctx);
                        if (u.Op == "NOT") return v == null ? (object)null : !IsTrue(v);
                        if (v == null) return null;
                        if (u.Op == "-") return values.Arith(BinaryOperatorType.Minus, 0, v);
                        return ~Convert.ToInt64(v, CultureInfo.InvariantCulture);
                    }
                case BinExpr b: return Binary(b, ctx);
                case IsNullExpr n: return (Eval(n.Test, ctx) == null) != n.Not;
                case LikeExpr l:
                    {
                        object v = Eval(l.Test, ctx), p = Eval(l.Pattern, ctx);
                        if (v == null || p == null) return null;
                        bool match = values.LikeRegex(Convert.ToString(p, CultureInfo.InvariantCulture)).IsMatch(Convert.ToString(v, CultureInfo.InvariantCulture).TrimEnd());
                        return match != l.Not;
                    }
                case BetweenExpr bt:
                    {
                        object v = Eval(bt.Test, ctx), lo = Eval(bt.Low, ctx), hi = Eval(bt.High, ctx);
                        if (v == null || lo == null || hi == null) return null;
                        bool inside = values.Compare(v, lo) >= 0 && values.Compare(v, hi) <= 0;
                        return inside != bt.Not;
                    }
                case InExpr i:
                    {
                        object v = Eval(i.Test, ctx);
                        if (v == null) return null;
                        IEnumerable<object> candidates = i.Sub != null
                            ? Select(i.Sub, ctx).Rows.Select(r => r[0])
                            : i.List.Select(x => Eval(x, ctx));
                        bool found = candidates.Any(c => c != null && values.AreEqual(v, c));
                        return found != i.Not;
                    }
                case ExistsExpr x: return Select(x.Sub, ctx).Rows.Count > 0;
                case SubExpr s:
                    {
                        Result r = Select(s.Sub, ctx);
                        return r.Rows.Count == 0 ? null : r.Rows[0][0];
                    }
                case CaseExpr c:
                    {
                        object operand = c.Operand == null ? null : Eval(c.Operand, ctx);
                        foreach (var w in c.Whens)
                        {
                            bool hit = c.Operand == null ? IsTrue(Eval(w.When, ctx)) : operand != null && values.AreEqual(operand, Eval(w.When, ctx));
                            if (hit) return Eval(w.Then, ctx);
                        }
                        return c.Else == null ? null : Eval(c.Else, ctx);
                    }
                case CastExpr ce: return Cast(Eval(ce.Operand, ctx), ce.TypeName);
                case FuncExpr f: return Function(f, ctx);
                case StarExpr _: return 1;
            }
            throw new NotSupportedException("Expression not supported in: " + text);
        }

        object Binary(BinExpr b, Ctx ctx)
        {
            if (b.Op == "AND")
            {
                object l = Eval(b.Left, ctx);
                if (l is bool lb && !lb) return false;
                object r = Eval(b.Right, ctx);
                if (r is bool rb && !rb) return false;
                return l == null || r == null ? null : (object)true;
            }
            if (b.Op == "OR")
            {
                object l = Eval(b.Left, ctx);
                if (IsTrue(l)) return true;
                object r = Eval(b.Right, ctx);
                if (IsTrue(r)) return true;
                return l == null || r == null ? null : (object)false;
            }
            object left = Eval(b.Left, ctx), right = Eval(b.Right, ctx);
            if (left == null || right == null) return null;
            switch (b.Op)
            {
                case "=": return values.AreEqual(left, right);
                case "<>": return !values.AreEqual(left, right);
                case "<": return values.Compare(left, right) < 0;
                case ">": return values.Compare(left, right) > 0;
                case "<=": return values.Compare(left, right) <= 0;
                case ">=": return values.Compare(left, right) >= 0;
                case "+": return values.Arith(BinaryOperatorType.Plus, left, right);
                case "-": return values.Arith(BinaryOperatorType.Minus, left, right);
                case "*": return values.Arith(BinaryOperatorType.Multiply, left, right);
                case "/": return values.Arith(BinaryOperatorType.Divide, left, right);
                case "%": return values.Arith(BinaryOperatorType.Modulo, left, right);
                case "&": return values.Arith(BinaryOperatorType.BitwiseAnd, left, right);
                case "|": return values.Arith(BinaryOperatorType.BitwiseOr, left, right);
            }
            throw new NotSupportedException("Operator " + b.Op + " in: " + text);
        }

        object Cast(object v, string type)
        {
            if (v == null) return null;
            var inv = CultureInfo.InvariantCulture;
            string t = type.Split('(')[0];
            switch (t)
            {
                // Convert.ToInt32 rounds a fraction to the nearest even integer, so 1.5 and 2.5
                // both become 2. A string such as '1.5' is parsed as a decimal first and also
                // gives 2. The dialect these statements are written in truncates CAST(1.5 AS INT)
                // to 1 and fails on the string '1.5'.
                case "INT": case "SMALLINT": case "TINYINT": return Convert.ToInt32(v is string s1 ? decimal.Parse(s1.Trim(), inv) : v, inv);
                case "BIGINT": return Convert.ToInt64(v is string s2 ? decimal.Parse(s2.Trim(), inv) : v, inv);
                case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY": return Convert.ToDecimal(v, inv);
                case "FLOAT": case "REAL": return Convert.ToDouble(v, inv);
                case "BIT": return Convert.ToBoolean(v is string s3 ? (object)(s3 == "1" || s3.Equals("true", StringComparison.OrdinalIgnoreCase)) : v, inv);
                case "VARCHAR": case "NVARCHAR": case "CHAR": case "NCHAR": case "TEXT": case "NTEXT":
                    // A DateTime becomes text in the fixed yyyy-MM-dd HH:mm:ss.fff layout. The
                    // dialect's default CAST of a datetime to a character type uses a month-name
                    // layout instead.
                    return v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff", inv) : Convert.ToString(v, inv);
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": return Convert.ToDateTime(v, inv);
                case "DATE": return Convert.ToDateTime(v, inv).Date;
                case "UNIQUEIDENTIFIER": return v is Guid ? v : Guid.Parse(Convert.ToString(v, inv));
            }
            throw new NotSupportedException("CAST to " + type + " in: " + text);
        }

        object Function(FuncExpr f, Ctx ctx)
        {
            var inv = CultureInfo.InvariantCulture;
            if (f.OverOrder != null)
            {
                for (Ctx c = ctx; c != null; c = c.Outer)
                    if (c.Windows != null && c.Windows.TryGetValue(f, out object n)) return n;
                throw new NotSupportedException("ROW_NUMBER outside its select in: " + text);
            }
            if (aggregates.Contains(f.Name))
            {
                List<Ctx> group = ctx.Group ?? throw new NotSupportedException("Aggregate outside a group in: " + text);
                if (f.Star) return f.Name == "COUNT_BIG" ? (object)(long)group.Count : group.Count;
                var vals = group.Select(g => Eval(f.Args[0], g)).Where(v => v != null).ToList();
                if (f.Distinct) vals = vals.GroupBy(KeyText).Select(g => g.First()).ToList();
                switch (f.Name)
                {
                    case "COUNT": return vals.Count;
                    case "COUNT_BIG": return (long)vals.Count;
                    case "SUM": return vals.Count == 0 ? null : vals.Aggregate((a, b) => values.Arith(BinaryOperatorType.Plus, a, b));
                    case "MAX": return vals.Count == 0 ? null : vals.Aggregate((a, b) => values.Compare(a, b) >= 0 ? a : b);
                    case "MIN": return vals.Count == 0 ? null : vals.Aggregate((a, b) => values.Compare(a, b) <= 0 ? a : b);
                    default:
                        if (vals.Count == 0) return null;
                        object sum = vals.Aggregate((a, b) => values.Arith(BinaryOperatorType.Plus, a, b));
                        return values.Arith(BinaryOperatorType.Divide, sum, vals.Count);
                }
            }
            object[] a = f.Args.Select(x => Eval(x, ctx)).ToArray();
            string S(int i) => a[i] == null ? null : Convert.ToString(a[i], inv);
            switch (f.Name)
            {
                case "ISNULL": return a[0] ?? a[1];
                case "ISNUMERIC": return a[0] != null && decimal.TryParse(S(0).Trim(), System.Globalization.NumberStyles.Any, inv, out _) ? 1 : 0;
                case "COALESCE": return a.FirstOrDefault(v => v != null);
                case "NULLIF": return a[0] != null && a[1] != null && values.AreEqual(a[0], a[1]) ? null : a[0];
                case "UPPER": return S(0)?.ToUpperInvariant();
                case "LOWER": return S(0)?.ToLowerInvariant();
                case "LTRIM": return S(0)?.TrimStart();
                case "RTRIM": return S(0)?.TrimEnd();
                case "TRIM": return S(0)?.Trim();
                case "LEN": return a[0] == null ? null : (object)S(0).TrimEnd().Length;
                case "SUBSTRING":
                    {
                        if (a[0] == null) return null;
                        string s = S(0);
                        int start = Convert.ToInt32(a[1], inv) - 1, len = Convert.ToInt32(a[2], inv);
                        if (start < 0) { len += start; start = 0; }
                        if (start >= s.Length || len <= 0) return string.Empty;
                        return s.Substring(start, Math.Min(len, s.Length - start));
                    }
                case "LEFT": return a[0] == null ? null : S(0).Substring(0, Math.Min(S(0).Length, Convert.ToInt32(a[1], inv)));
                case "RIGHT": return a[0] == null ? null : S(0).Substring(Math.Max(0, S(0).Length - Convert.ToInt32(a[1], inv)));
                // string.Replace matches S(1) ordinally and case-sensitively, so REPLACE('Abc',
                // 'a', 'x') leaves 'Abc' unchanged. A database under a case-insensitive collation
                // would match regardless of case and give 'xbc'.
                case "REPLACE": return a[0] == null ? null : S(0).Replace(S(1), S(2) ?? string.Empty);
                // Only the first two arguments are read, so an optional third start position is
                // ignored. The database function would begin its search at that position.
                case "CHARINDEX": return a[0] == null || a[1] == null ? null : (object)(S(1).IndexOf(S(0), StringComparison.OrdinalIgnoreCase) + 1);
                case "CONCAT": return string.Concat(a.Select(v => v == null ? string.Empty : Convert.ToString(v, inv)));
                case "GETDATE": case "CURRENT_TIMESTAMP": case "SYSDATETIME": return DateTime.Now;
                case "GETUTCDATE": return DateTime.UtcNow;
                case "NEWID": return Guid.NewGuid();
                case "ABS": return a[0] == null ? null : values.Compare(a[0], 0) < 0 ? values.Arith(BinaryOperatorType.Minus, 0, a[0]) : a[0];
                // The result is always a decimal rounded half away from zero. A database returns
                // the input's own type, so a FLOAT argument stays FLOAT there.
                case "ROUND": return a[0] == null ? null : (object)Math.Round(Convert.ToDecimal(a[0], inv), Convert.ToInt32(a[1], inv), MidpointRounding.AwayFromZero);
                case "FLOOR": return a[0] == null ? null : (object)Math.Floor(Convert.ToDecimal(a[0], inv));
                case "CEILING": return a[0] == null ? null : (object)Math.Ceiling(Convert.ToDecimal(a[0], inv));
                case "YEAR": return a[0] == null ? null : (object)Convert.ToDateTime(a[0], inv).Year;
                case "MONTH": return a[0] == null ? null : (object)Convert.ToDateTime(a[0], inv).Month;
                case "DAY": return a[0] == null ? null : (object)Convert.ToDateTime(a[0], inv).Day;
                case "DATEADD":
                    {
                        if (a[2] == null) return null;
                        DateTime d = Convert.ToDateTime(a[2], inv);
                        int n = Convert.ToInt32(a[1], inv);
                        switch (S(0))
                        {
                            case "YEAR": case "YY": case "YYYY": return d.AddYears(n);
                            case "MONTH": case "MM": case "M": return d.AddMonths(n);
                            case "DAY": case "DD": case "D": return d.AddDays(n);
                            case "HOUR": case "HH": return d.AddHours(n);
                            case "MINUTE": case "MI": case "N": return d.AddMinutes(n);
                            case "SECOND": case "SS": case "S": return d.AddSeconds(n);
                        }
                        // Any other date part reaches the exception below, as do parts not written
                        // in these upper-case spellings. DATEDIFF likewise takes only YEAR, MONTH
                        // and DAY. The database functions also accept parts such as WEEK, QUARTER
                        // or MILLISECOND.
                        break;
                    }
                case "DATEDIFF":
                    {
                        if (a[1] == null || a[2] == null) return null;
                        DateTime d1 = Convert.ToDateTime(a[1], inv), d2 = Convert.ToDateTime(a[2], inv);
                        switch (S(0))
                        {
                            case "YEAR": case "YY": case "YYYY": return d2.Year - d1.Year;
                            case "MONTH": case "MM": case "M": return (d2.Year - d1.Year) * 12 + d2.Month - d1.Month;
                            case "DAY": case "DD": case "D": return (int)(d2.Date - d1.Date).TotalDays;
                        }
                        break;
                    }
            }
            throw new NotSupportedException("The in-memory store does not run the function " + f.Name + " in: " + text);
        }

        #endregion
    }
}
