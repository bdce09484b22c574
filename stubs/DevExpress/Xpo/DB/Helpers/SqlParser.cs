// Stand-in for the vendor's object layer (DevExpress.Xpo.DB.Helpers): the parser of the direct SQL
// (the SQL Server statements the program sends) that the in-memory store answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DevExpress.Xpo.DB.Helpers
{
    internal enum TokKind { Ident, Number, String, Param, Symbol, End }

    internal sealed class Tok
    {
        public TokKind Kind;
        public string Text;
        public object Value;
        public bool Quoted;
        public override string ToString() => Text;
        public bool Is(string keyword) => (Kind == TokKind.Ident && !Quoted || Kind == TokKind.Symbol) && string.Equals(Text, keyword, StringComparison.OrdinalIgnoreCase);
    }

    #region syntax

    internal abstract class SqlExpr { }
    internal sealed class LitExpr : SqlExpr { public object Value; }
    internal sealed class ParamExpr : SqlExpr { public string Name; }
    internal sealed class ColExpr : SqlExpr { public string Qualifier; public string Name; }
    internal sealed class StarExpr : SqlExpr { public string Qualifier; }
    internal sealed class UnaryExpr : SqlExpr { public string Op; public SqlExpr Operand; }
    internal sealed class BinExpr : SqlExpr { public string Op; public SqlExpr Left, Right; }
    internal sealed class FuncExpr : SqlExpr { public string Name; public List<SqlExpr> Args = new List<SqlExpr>(); public bool Distinct; public bool Star; public List<(SqlExpr Expr, bool Desc)> OverOrder; }
    internal sealed class CaseExpr : SqlExpr { public SqlExpr Operand; public List<(SqlExpr When, SqlExpr Then)> Whens = new List<(SqlExpr, SqlExpr)>(); public SqlExpr Else; }
    internal sealed class InExpr : SqlExpr { public SqlExpr Test; public List<SqlExpr> List; public SelectStmt Sub; public bool Not; }
    internal sealed class BetweenExpr : SqlExpr { public SqlExpr Test, Low, High; public bool Not; }
    internal sealed class LikeExpr : SqlExpr { public SqlExpr Test, Pattern; public bool Not; }
    internal sealed class IsNullExpr : SqlExpr { public SqlExpr Test; public bool Not; }
    internal sealed class ExistsExpr : SqlExpr { public SelectStmt Sub; }
    internal sealed class SubExpr : SqlExpr { public SelectStmt Sub; }
    internal sealed class CastExpr : SqlExpr { public SqlExpr Operand; public string TypeName; }

    internal abstract class SqlStmt { }

    internal sealed class SelectItem { public SqlExpr Expr; public string Alias; public string AssignTo; }

    /// <summary>DECLARE @v type [= value] or DECLARE @t TABLE(columns).</summary>
    internal sealed class DeclareStmt : SqlStmt { public string Name; public List<string> TableColumns; public SqlExpr Initial; }
    internal sealed class SetStmt : SqlStmt { public string Name; public SqlExpr Value; }
    internal sealed class IfStmt : SqlStmt { public SqlExpr Condition; public List<SqlStmt> Then = new List<SqlStmt>(); public List<SqlStmt> Else = new List<SqlStmt>(); }

    internal sealed class SqlSource
    {
        public string Table;
        public SelectStmt Sub;
        public string Alias;
        public string Join = "CROSS";
        public SqlExpr On;
        public string Name => Alias ?? Table;
    }

    internal sealed class SelectStmt : SqlStmt
    {
        public bool Distinct;
        public SqlExpr Top;
        public List<SelectItem> Items = new List<SelectItem>();
        public List<SqlSource> From = new List<SqlSource>();
        public SqlExpr Where;
        public List<SqlExpr> GroupBy = new List<SqlExpr>();
        public SqlExpr Having;
        public List<(SqlExpr Expr, bool Desc)> OrderBy = new List<(SqlExpr, bool)>();
        public SelectStmt Union;
        public bool UnionAll;
    }

    internal sealed class UpdateStmt : SqlStmt { public string Table; public string Alias; public List<(string Column, SqlExpr Value)> Sets = new List<(string, SqlExpr)>(); public List<SqlSource> From; public SqlExpr Where; }
    internal sealed class InsertStmt : SqlStmt { public string Table; public List<string> Columns = new List<string>(); public List<List<SqlExpr>> Rows = new List<List<SqlExpr>>(); public SelectStmt Select; }
    internal sealed class DeleteStmt : SqlStmt { public string Table; public SqlExpr Where; }
    internal sealed class AlterColumnStmt : SqlStmt { public string Table; public string Column; public string Type; public bool NotNull; }

    #endregion

    /// <summary>Reads the SQL Server statements that the store can run; anything else is refused.</summary>
    internal sealed class SqlParser
    {
        static readonly string[] refused = { "EXEC", "EXECUTE", "CREATE", "ALTER", "DROP", "TRUNCATE", "MERGE", "WHILE", "PRINT", "RETURN", "USE", "GO", "GOTO", "TRY", "THROW", "RAISERROR", "CURSOR", "OPEN", "FETCH" };
        static readonly string[] clauseWords = { "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "AND", "OR", "NOT", "SET", "VALUES", "SELECT", "AS", "IS", "IN", "LIKE", "BETWEEN", "WHEN", "THEN", "ELSE", "END", "ASC", "DESC", "INTO", "UPDATE", "DELETE", "INSERT", "BY", "TOP", "DISTINCT", "ALL", "EXISTS", "CASE", "NULL", "IF", "BEGIN", "DECLARE", "OVER" };

        readonly string sql;
        readonly List<Tok> toks;
        int pos;

        SqlParser(string sql) { this.sql = sql; toks = Lex(sql); }

        public static List<SqlStmt> Parse(string sql)
        {
            var p = new SqlParser(sql);
            var list = new List<SqlStmt>();
            while (true)
            {
                while (p.Peek.Is(";")) p.pos++;
                if (p.Peek.Kind == TokKind.End) break;
                list.Add(p.Statement());
            }
            return list;
        }

        Exception Refuse(string why) => new NotSupportedException("The in-memory store does not run this SQL statement (" + why + "): " + sql);

        Tok Peek => toks[pos];
        Tok PeekAt(int n) => toks[Math.Min(pos + n, toks.Count - 1)];
        Tok Next() => toks[pos++];
        bool Take(string word) { if (Peek.Is(word)) { pos++; return true; } return false; }
        void Expect(string word) { if (!Take(word)) throw Refuse("'" + word + "' expected near '" + Peek.Text + "'"); }

        readonly Dictionary<string, SelectStmt> ctes = new Dictionary<string, SelectStmt>(StringComparer.OrdinalIgnoreCase);

        SqlStmt Statement()
        {
            if (Take("WITH"))
            {
                // common table expressions: named sub-selects that the statement's FROM uses
                do
                {
                    string name = Next().Text;
                    if (Peek.Is("(")) throw Refuse("common table expression column lists");
                    Expect("AS");
                    Expect("(");
                    ctes[name] = Select();
                    Expect(")");
                } while (Take(","));
            }
            Tok t = Peek;
            if (t.Is("ALTER") && PeekAt(1).Is("TABLE")) return AlterColumn();
            foreach (string r in refused) if (t.Is(r)) throw Refuse(r + " statements");
            if (Take("DECLARE"))
            {
                var d = new DeclareStmt();
                Tok name = Next();
                if (name.Kind != TokKind.Param) throw Refuse("DECLARE of '" + name.Text + "'");
                d.Name = name.Text;
                Take("AS");
                if (Take("TABLE"))
                {
                    d.TableColumns = new List<string>();
                    Expect("(");
                    do
                    {
                        d.TableColumns.Add(Next().Text);
                        int depth = 0;
                        while (!(depth == 0 && (Peek.Is(",") || Peek.Is(")"))))
                        {
                            if (Peek.Is("(")) depth++;
                            if (Peek.Is(")")) depth--;
                            pos++;
                        }
                    } while (Take(","));
                    Expect(")");
                }
                else
                {
                    TypeName();
                    if (Take("=")) d.Initial = Expr();
                }
                if (Peek.Is(",")) throw Refuse("several variables in one DECLARE");
                return d;
            }
            if (Peek.Is("SET") && PeekAt(1).Kind == TokKind.Param)
            {
                pos++;
                var set = new SetStmt { Name = Next().Text };
                Expect("=");
                set.Value = Expr();
                return set;
            }
            if (Take("IF"))
            {
                var st = new IfStmt { Condition = Expr() };
                st.Then = Block();
                if (Take("ELSE")) st.Else = Block();
                return st;
            }
            foreach (string r in new[] { "SET", "BEGIN", "END", "ELSE" }) if (t.Is(r)) throw Refuse(r + " statements");
            if (t.Is("SELECT") || t.Is("(")) return Select();
            if (Take("UPDATE")) return Update();
            if (Take("INSERT")) return Insert();
            if (Take("DELETE")) return Delete();
            throw Refuse("statement '" + t.Text + "'");
        }

        /// <summary>A statement, or BEGIN … END with several.</summary>
        List<SqlStmt> Block()
        {
            var list = new List<SqlStmt>();
            if (Take("BEGIN"))
            {
                while (!Take("END"))
                {
                    while (Take(";")) { }
                    if (Peek.Is("END")) continue;
                    if (Peek.Kind == TokKind.End) throw Refuse("END expected");
                    list.Add(Statement());
                }
            }
            else list.Add(Statement());
            while (Take(";")) { }
            return list;
        }

        string TableName()
        {
            Tok t = Next();
            if (t.Kind == TokKind.Param) return t.Text;
            if (t.Kind == TokKind.Ident && t.Text.StartsWith("#", StringComparison.Ordinal))
                throw Refuse("temporary tables");
            if (t.Kind != TokKind.Ident) throw Refuse("table name expected near '" + t.Text + "'");
            string name = t.Text;
            while (Peek.Is(".")) { pos++; name = Next().Text; }
            return name;
        }

        string OptionalAlias()
        {
            if (Take("AS")) return Next().Text;
            Tok t = Peek;
            if (t.Kind == TokKind.Ident && (t.Quoted || !clauseWords.Contains(t.Text.ToUpperInvariant()))) { pos++; return t.Text; }
            return null;
        }

        SelectStmt Select()
        {
            if (Take("("))
            {
                SelectStmt inner = Select();
                Expect(")");
                return inner;
            }
            Expect("SELECT");
            var s = new SelectStmt();
            if (Take("DISTINCT")) s.Distinct = true;
            else Take("ALL");
            if (Take("TOP"))
            {
                if (Take("(")) { s.Top = Expr(); Expect(")"); }
                else s.Top = Primary();
                if (Peek.Is("PERCENT")) throw Refuse("TOP PERCENT");
            }
            do
            {
                var item = new SelectItem();
                if (Peek.Kind == TokKind.Param && PeekAt(1).Is("=")) { item.AssignTo = Next().Text; pos++; }
                item.Expr = Expr();
                item.Alias = OptionalAlias();
                s.Items.Add(item);
            } while (Take(","));
            if (Take("INTO")) throw Refuse("SELECT INTO");
            if (Take("FROM")) Sources(s.From);
            if (Take("WHERE")) s.Where = Expr();
            if (Take("GROUP")) { Expect("BY"); do s.GroupBy.Add(Expr()); while (Take(",")); }
            if (Take("HAVING")) s.Having = Expr();
            if (Take("ORDER"))
            {
                Expect("BY");
                do
                {
                    SqlExpr e = Expr();
                    bool desc = Take("DESC");
                    if (!desc) Take("ASC");
                    s.OrderBy.Add((e, desc));
                } while (Take(","));
            }
            if (Take("UNION"))
            {
                s.UnionAll = Take("ALL");
                s.Union = Select();
            }
            return s;
        }

        void Sources(List<SqlSource> from)
        {
            from.Add(Source("CROSS"));
            while (true)
            {
                if (Take(",")) { from.Add(Source("CROSS")); continue; }
                string kind = null;
                if (Take("JOIN")) kind = "INNER";
                else if (Peek.Is("INNER") && PeekAt(1).Is("JOIN")) { pos += 2; kind = "INNER"; }
                else if (Peek.Is("LEFT") || Peek.Is("RIGHT") || Peek.Is("FULL"))
                {
                    kind = Next().Text.ToUpperInvariant();
                    Take("OUTER");
                    Expect("JOIN");
                }
                else if (Peek.Is("CROSS") && PeekAt(1).Is("JOIN")) { pos += 2; kind = "CROSS"; }
                else if (Peek.Is("CROSS") || Peek.Is("OUTER")) throw Refuse("APPLY");
                if (kind == null) return;
                if (kind == "FULL" || kind == "RIGHT") throw Refuse(kind + " JOIN");
                SqlSource src = Source(kind);
                if (kind != "CROSS") { Expect("ON"); src.On = Expr(); }
                from.Add(src);
            }
        }

        SqlSource Source(string join)
        {
            var src = new SqlSource { Join = join };
            if (Peek.Is("(")) { pos++; src.Sub = Select(); Expect(")"); }
            else
            {
                src.Table = TableName();
                if (Peek.Is("(")) throw Refuse("table-valued function '" + src.Table + "'");
                if (ctes.TryGetValue(src.Table, out SelectStmt cte)) { src.Sub = cte; src.Alias = src.Table; }
            }
            src.Alias = OptionalAlias() ?? src.Alias;
            if (Peek.Is("WITH") && PeekAt(1).Is("(")) { pos += 2; while (!Take(")")) pos++; }
            return src;
        }

        UpdateStmt Update()
        {
            var u = new UpdateStmt { Table = TableName() };
            Expect("SET");
            do
            {
                Tok col = Next();
                string name = col.Text;
                while (Peek.Is(".")) { pos++; name = Next().Text; }
                Expect("=");
                u.Sets.Add((name, Expr()));
            } while (Take(","));
            if (Take("FROM")) Sources(u.From = new List<SqlSource>());
            if (Take("WHERE")) u.Where = Expr();
            return u;
        }

        InsertStmt Insert()
        {
            Take("INTO");
            var ins = new InsertStmt { Table = TableName() };
            if (Take("("))
            {
                do ins.Columns.Add(Next().Text); while (Take(","));
                Expect(")");
            }
            if (Take("VALUES"))
            {
                do
                {
                    Expect("(");
                    var row = new List<SqlExpr>();
                    do row.Add(Expr()); while (Take(","));
                    Expect(")");
                    ins.Rows.Add(row);
                } while (Take(","));
            }
            else ins.Select = Select();
            return ins;
        }

        DeleteStmt Delete()
        {
            Take("FROM");
            var d = new DeleteStmt { Table = TableName() };
            if (Peek.Is("FROM")) throw Refuse("DELETE with FROM");
            if (Take("WHERE")) d.Where = Expr();
            return d;
        }

        #region expressions

        SqlExpr Expr() => Or();

        SqlExpr Or()
        {
            SqlExpr left = And();
            while (Take("OR")) left = new BinExpr { Op = "OR", Left = left, Right = And() };
            return left;
        }

        SqlExpr And()
        {
            SqlExpr left = Not();
            while (Take("AND")) left = new BinExpr { Op = "AND", Left = left, Right = Not() };
            return left;
        }

        SqlExpr Not()
        {
            if (Take("NOT")) return new UnaryExpr { Op = "NOT", Operand = Not() };
            return Predicate();
        }

        SqlExpr Predicate()
        {
            if (Take("EXISTS")) { Expect("("); var sub = Select(); Expect(")"); return new ExistsExpr { Sub = sub }; }
            SqlExpr left = Additive();
            while (true)
            {
                Tok t = Peek;
                if (t.Kind == TokKind.Symbol && (t.Text == "=" || t.Text == "<>" || t.Text == "!=" || t.Text == "<" || t.Text == ">" || t.Text == "<=" || t.Text == ">=" || t.Text == "!<" || t.Text == "!>"))
                {
                    pos++;
                    string op = t.Text == "!=" ? "<>" : t.Text == "!<" ? ">=" : t.Text == "!>" ? "<=" : t.Text;
                    left = new BinExpr { Op = op, Left = left, Right = Additive() };
                    continue;
                }
                if (Take("IS"))
                {
                    bool not = Take("NOT");
                    Expect("NULL");
                    left = new IsNullExpr { Test = left, Not = not };
                    continue;
                }
                int save = pos;
                bool negate = Take("NOT");
                if (Take("IN"))
                {
                    Expect("(");
                    var e = new InExpr { Test = left, Not = negate };
                    if (Peek.Is("SELECT")) e.Sub = Select();
                    else { e.List = new List<SqlExpr>(); do e.List.Add(Expr()); while (Take(",")); }
                    Expect(")");
                    left = e;
                    continue;
                }
                if (Take("LIKE")) { left = new LikeExpr { Test = left, Pattern = Additive(), Not = negate }; if (Take("ESCAPE")) throw Refuse("LIKE ESCAPE"); continue; }
                if (Take("BETWEEN"))
                {
                    SqlExpr low = Additive();
                    Expect("AND");
                    left = new BetweenExpr { Test = left, Low = low, High = Additive(), Not = negate };
                    continue;
                }
                pos = save;
                return left;
            }
        }

        SqlExpr Additive()
        {
            SqlExpr left = Multiplicative();
            while (Peek.Kind == TokKind.Symbol && (Peek.Text == "+" || Peek.Text == "-" || Peek.Text == "&" || Peek.Text == "|"))
            {
                string op = Next().Text;
                left = new BinExpr { Op = op, Left = left, Right = Multiplicative() };
            }
            return left;
        }

        SqlExpr Multiplicative()
        {
            SqlExpr left = Unary();
            while (Peek.Kind == TokKind.Symbol && (Peek.Text == "*" || Peek.Text == "/" || Peek.Text == "%"))
            {
                string op = Next().Text;
                left = new BinExpr { Op = op, Left = left, Right = Unary() };
            }
            return left;
        }

        SqlExpr Unary()
        {
            if (Peek.Is("-")) { pos++; return new UnaryExpr { Op = "-", Operand = Unary() }; }
            if (Peek.Is("+")) { pos++; return Unary(); }
            if (Peek.Is("~")) { pos++; return new UnaryExpr { Op = "~", Operand = Unary() }; }
            return Primary();
        }

        SqlExpr Primary()
        {
            Tok t = Next();
            switch (t.Kind)
            {
                case TokKind.Number: return new LitExpr { Value = t.Value };
                case TokKind.String: return new LitExpr { Value = t.Value };
                case TokKind.Param: return new ParamExpr { Name = t.Text };
                case TokKind.Symbol:
                    if (t.Text == "(")
                    {
                        if (Peek.Is("SELECT")) { var sub = Select(); Expect(")"); return new SubExpr { Sub = sub }; }
                        SqlExpr inner = Expr();
                        Expect(")");
                        return inner;
                    }
                    if (t.Text == "*") return new StarExpr();
                    break;
                case TokKind.Ident:
                    if (!t.Quoted)
                    {
                        if (t.Is("NULL")) return new LitExpr { Value = null };
                        if (t.Is("CASE")) return Case();
                        if (t.Is("CAST") && Peek.Is("("))
                        {
                            pos++;
                            SqlExpr operand = Expr();
                            Expect("AS");
                            string type = TypeName();
                            Expect(")");
                            return new CastExpr { Operand = operand, TypeName = type };
                        }
                        if (t.Is("CONVERT") && Peek.Is("("))
                        {
                            pos++;
                            string type = TypeName();
                            Expect(",");
                            SqlExpr operand = Expr();
                            if (Take(",")) Expr();
                            Expect(")");
                            return new CastExpr { Operand = operand, TypeName = type };
                        }
                    }
                    if (Peek.Is("("))
                    {
                        pos++;
                        var f = new FuncExpr { Name = t.Text.ToUpperInvariant() };
                        if (Take(")")) return Over(f);
                        if (Peek.Is("*")) { pos++; f.Star = true; Expect(")"); return f; }
                        if (Take("DISTINCT")) f.Distinct = true;
                        do f.Args.Add(FuncArg(f.Name, f.Args.Count)); while (Take(","));
                        Expect(")");
                        return Over(f);
                    }
                    // qualified names: a.b, dbo.t.c, a.*
                    var parts = new List<string> { t.Text };
                    while (Peek.Is("."))
                    {
                        pos++;
                        if (Peek.Is("*")) { pos++; return new StarExpr { Qualifier = parts.Last() }; }
                        Tok part = Next();
                        if (Peek.Is("(")) throw Refuse("user function '" + part.Text + "'");
                        parts.Add(part.Text);
                    }
                    if (parts.Count == 1) return new ColExpr { Name = parts[0] };
                    return new ColExpr { Qualifier = parts[parts.Count - 2], Name = parts[parts.Count - 1] };
            }
            throw Refuse("unexpected '" + t.Text + "'");
        }

        /// <summary>ROW_NUMBER() OVER (ORDER BY …): the only window the statements use.</summary>
        FuncExpr Over(FuncExpr f)
        {
            if (!Take("OVER")) return f;
            Expect("(");
            if (Peek.Is("PARTITION")) throw Refuse("PARTITION BY");
            Expect("ORDER");
            Expect("BY");
            f.OverOrder = new List<(SqlExpr, bool)>();
            do
            {
                SqlExpr e = Expr();
                bool desc = Take("DESC");
                if (!desc) Take("ASC");
                f.OverOrder.Add((e, desc));
            } while (Take(","));
            Expect(")");
            if (f.Name != "ROW_NUMBER") throw Refuse("window function " + f.Name);
            return f;
        }

        /// <summary>Date parts (DATEADD(day, …)) are words, not columns.</summary>
        SqlExpr FuncArg(string function, int index)
        {
            if (index == 0 && (function == "DATEADD" || function == "DATEDIFF" || function == "DATEPART" || function == "DATENAME") && Peek.Kind == TokKind.Ident)
                return new LitExpr { Value = Next().Text.ToUpperInvariant() };
            return Expr();
        }

        /// <summary>ALTER TABLE t ALTER COLUMN c type [NULL | NOT NULL]; other schema changes are refused.</summary>
        SqlStmt AlterColumn()
        {
            pos += 2;
            var a = new AlterColumnStmt { Table = TableName() };
            if (!Take("ALTER") || !Take("COLUMN")) throw Refuse("ALTER statements");
            a.Column = Next().Text;
            a.Type = TypeName();
            if (Take("NOT")) { Expect("NULL"); a.NotNull = true; }
            else Take("NULL");
            return a;
        }

        string TypeName()
        {
            var sb = new StringBuilder(Next().Text);
            if (Take("("))
            {
                sb.Append('(');
                while (!Peek.Is(")")) sb.Append(Next().Text);
                pos++;
                sb.Append(')');
            }
            return sb.ToString().ToUpperInvariant();
        }

        SqlExpr Case()
        {
            var c = new CaseExpr();
            if (!Peek.Is("WHEN")) c.Operand = Expr();
            while (Take("WHEN"))
            {
                SqlExpr when = Expr();
                Expect("THEN");
                c.Whens.Add((when, Expr()));
            }
            if (Take("ELSE")) c.Else = Expr();
            Expect("END");
            return c;
        }

        #endregion

        static List<Tok> Lex(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + 2;
                    continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    i++;
                    var sb = new StringBuilder();
                    while (i < s.Length)
                    {
                        if (s[i] == '\'')
                        {
                            if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                            break;
                        }
                        sb.Append(s[i++]);
                    }
                    i++;
                    list.Add(new Tok { Kind = TokKind.String, Text = "'" + sb + "'", Value = sb.ToString() });
                    continue;
                }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    int end = s.IndexOf(close, i + 1);
                    if (end < 0) end = s.Length;
                    list.Add(new Tok { Kind = TokKind.Ident, Text = s.Substring(i + 1, end - i - 1), Quoted = true });
                    i = end + 1;
                    continue;
                }
                if (c == '@' && i + 1 < s.Length && s[i + 1] != '@')
                {
                    int start = i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    list.Add(new Tok { Kind = TokKind.Param, Text = s.Substring(start, i - start) });
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    int start = i;
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E')) { i++; if (i < s.Length && (s[i] == '-' || s[i] == '+')) i++; while (i < s.Length && char.IsDigit(s[i])) i++; }
                    string text = s.Substring(start, i - start);
                    object value;
                    if (text.IndexOfAny(new[] { 'e', 'E' }) >= 0) value = double.Parse(text, CultureInfo.InvariantCulture);
                    else if (text.Contains(".")) value = decimal.Parse(text, CultureInfo.InvariantCulture);
                    else if (int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int n)) value = n;
                    else if (long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out long l)) value = l;
                    else value = decimal.Parse(text, CultureInfo.InvariantCulture);
                    list.Add(new Tok { Kind = TokKind.Number, Text = text, Value = value });
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#' || (c == '@' && i + 1 < s.Length && s[i + 1] == '@'))
                {
                    int start = i;
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$')) i++;
                    list.Add(new Tok { Kind = TokKind.Ident, Text = s.Substring(start, i - start) });
                    continue;
                }
                string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                if (two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "!<" || two == "!>")
                {
                    list.Add(new Tok { Kind = TokKind.Symbol, Text = two });
                    i += 2;
                    continue;
                }
                list.Add(new Tok { Kind = TokKind.Symbol, Text = c.ToString() });
                i++;
            }
            list.Add(new Tok { Kind = TokKind.End, Text = "<end>" });
            return list;
        }
    }
}
