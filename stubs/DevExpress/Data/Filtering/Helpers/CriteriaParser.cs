// Stand-in for the vendor's object layer (DevExpress.Data.Filtering.Helpers): the parser of the
// criteria language's text form into operator objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.Data.Filtering.Helpers
{
    internal sealed class CriteriaParser
    {
        readonly string text;
        readonly object[] parameters;
        int pos;
        int nextParameter;

        CriteriaParser(string text, object[] parameters)
        {
            this.text = text; this.parameters = parameters ?? new object[0];
        }

        public static CriteriaOperator Parse(string text, object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var parser = new CriteriaParser(text, parameters);
            CriteriaOperator result = parser.ParseOr();
            parser.SkipWs();
            if (parser.pos < text.Length) throw parser.Error("unexpected text");
            return result;
        }

        Exception Error(string what) => new CriteriaParserException($"Criteria '{text}': {what} at position {pos}.");

        void SkipWs() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }

        char Peek(int ahead = 0) { SkipWs(); return pos + ahead < text.Length ? text[pos + ahead] : '\0'; }

        bool TrySymbol(string s)
        {
            SkipWs();
            if (string.CompareOrdinal(text, pos, s, 0, s.Length) != 0) return false;
            pos += s.Length;
            return true;
        }

        void Expect(string s) { if (!TrySymbol(s)) throw Error("'" + s + "' expected"); }

        static bool IsIdentStart(char c) => char.IsLetter(c) || c == '_';
        static bool IsIdentChar(char c) => char.IsLetterOrDigit(c) || c == '_';

        /// <summary>Takes the keyword if the next word is it (any case).</summary>
        bool TryKeyword(string word)
        {
            SkipWs();
            if (pos + word.Length > text.Length) return false;
            if (string.Compare(text, pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
            if (pos + word.Length < text.Length && IsIdentChar(text[pos + word.Length])) return false;
            pos += word.Length;
            return true;
        }

        bool PeekKeyword(string word)
        {
            int save = pos;
            bool ok = TryKeyword(word);
            pos = save;
            return ok;
        }

        CriteriaOperator ParseOr()
        {
            CriteriaOperator left = ParseAnd();
            List<CriteriaOperator> items = null;
            while (TryKeyword("Or") || TrySymbol("||"))
            {
                if (items == null) items = new List<CriteriaOperator> { left };
                items.Add(ParseAnd());
            }
            return items == null ? left : new GroupOperator(GroupOperatorType.Or, items);
        }

        CriteriaOperator ParseAnd()
        {
            CriteriaOperator left = ParseNot();
            List<CriteriaOperator> items = null;
            while (TryKeyword("And") || TrySymbol("&&"))
            {
                if (items == null) items = new List<CriteriaOperator> { left };
                items.Add(ParseNot());
            }
            return items == null ? left : new GroupOperator(GroupOperatorType.And, items);
        }

        CriteriaOperator ParseNot()
        {
            if (TryKeyword("Not")) return new NotOperator(ParseNot());
            SkipWs();
            if (Peek() == '!' && Peek(1) != '=') { pos++; return new NotOperator(ParseNot()); }
            return ParseComparison();
        }

        CriteriaOperator ParseComparison()
        {
            CriteriaOperator left = ParseAdditive();
            while (true)
            {
                SkipWs();
                BinaryOperatorType? type = null;
                if (TrySymbol("==") || TrySymbol("=")) type = BinaryOperatorType.Equal;
                else if (TrySymbol("<>") || TrySymbol("!=")) type = BinaryOperatorType.NotEqual;
                else if (TrySymbol("<=")) type = BinaryOperatorType.LessOrEqual;
                else if (TrySymbol(">=")) type = BinaryOperatorType.GreaterOrEqual;
                else if (TrySymbol("<")) type = BinaryOperatorType.Less;
                else if (TrySymbol(">")) type = BinaryOperatorType.Greater;
                else if (TryKeyword("Like")) type = BinaryOperatorType.Like;
                if (type != null) { left = new BinaryOperator(left, ParseAdditive(), type.Value); continue; }

                if (TryKeyword("Is"))
                {
                    bool not = TryKeyword("Not");
                    if (!TryKeyword("Null")) throw Error("'Null' expected");
                    CriteriaOperator isNull = new NullOperator(left);
                    left = not ? new NotOperator(isNull) : isNull;
                    continue;
                }
                int save = pos;
                bool negate = TryKeyword("Not");
                if (TryKeyword("In"))
                {
                    Expect("(");
                    var items = new List<CriteriaOperator>();
                    if (!TrySymbol(")"))
                    {
                        do items.Add(ParseOr()); while (TrySymbol(","));
                        Expect(")");
                    }
                    CriteriaOperator op = new InOperator(left, items);
                    left = negate ? new NotOperator(op) : op;
                    continue;
                }
                if (TryKeyword("Between"))
                {
                    Expect("(");
                    CriteriaOperator begin = ParseOr();
                    Expect(",");
                    CriteriaOperator end = ParseOr();
                    Expect(")");
                    CriteriaOperator op = new BetweenOperator(left, begin, end);
                    left = negate ? new NotOperator(op) : op;
                    continue;
                }
                if (TryKeyword("Like"))
                {
                    left = new NotOperator(new BinaryOperator(left, ParseAdditive(), BinaryOperatorType.Like));
                    continue;
                }
                pos = save;
                return left;
            }
        }

        CriteriaOperator ParseAdditive()
        {
            CriteriaOperator left = ParseMultiplicative();
            while (true)
            {
                SkipWs();
                if (Peek() == '+') { pos++; left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Plus); }
                else if (Peek() == '-') { pos++; left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Minus); }
                else if (Peek() == '&' && Peek(1) != '&') { pos++; left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.BitwiseAnd); }
                else if (Peek() == '|' && Peek(1) != '|') { pos++; left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.BitwiseOr); }
                else return left;
            }
        }

        CriteriaOperator ParseMultiplicative()
        {
            CriteriaOperator left = ParseUnary();
            while (true)
            {
                SkipWs();
                if (Peek() == '*') { pos++; left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Multiply); }
                else if (Peek() == '/') { pos++; left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Divide); }
                else if (Peek() == '%') { pos++; left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Modulo); }
                else return left;
            }
        }

        CriteriaOperator ParseUnary()
        {
            SkipWs();
            if (Peek() == '-' && !char.IsDigit(Peek(1))) { pos++; return new UnaryOperator(UnaryOperatorType.Minus, ParseUnary()); }
            if (Peek() == '+') { pos++; return ParseUnary(); }
            if (Peek() == '~') { pos++; return new UnaryOperator(UnaryOperatorType.BitwiseNot, ParseUnary()); }
            return ParsePrimary();
        }

        CriteriaOperator ParsePrimary()
        {
            SkipWs();
            if (pos >= text.Length) throw Error("operand expected");
            char c = text[pos];
            if (c == '(') { pos++; CriteriaOperator inner = ParseOr(); Expect(")"); return inner; }
            if (c == '?')
            {
                pos++;
                // Parse("A = ?", null) passes no array: a missing value is null
                object value = nextParameter < parameters.Length ? parameters[nextParameter] : null;
                nextParameter++;
                if (value is CriteriaOperator co) return co;
                return new OperandValue(value);
            }
            if (c == '@')
            {
                pos++;
                int start = pos;
                while (pos < text.Length && (IsIdentChar(text[pos]) || text[pos] == '.')) pos++;
                return new OperandParameter(text.Substring(start, pos - start));
            }
            if (c == '\'') return new OperandValue(ReadString());
            if (c == '#') return new OperandValue(ReadDate());
            if (c == '{') return new OperandValue(ReadGuid());
            if (char.IsDigit(c) || (c == '-' && pos + 1 < text.Length && char.IsDigit(text[pos + 1])) || (c == '.' && pos + 1 < text.Length && char.IsDigit(text[pos + 1])))
                return new OperandValue(ReadNumber());
            if (c == '[')
            {
                if (pos + 1 < text.Length && text[pos + 1] == '<') return ParseJoin();
                pos++;
                int depth = 1, start = pos;
                while (pos < text.Length && depth > 0) { if (text[pos] == '[') depth++; else if (text[pos] == ']') depth--; pos++; }
                if (depth > 0) throw Error("']' expected");
                return ParsePropertyTail(text.Substring(start, pos - start - 1).Trim());
            }
            if (c == '^' || IsIdentStart(c)) return ParseName();
            throw Error("unexpected '" + c + "'");
        }

        CriteriaOperator ParseJoin()
        {
            pos += 2;
            int start = pos;
            int close = text.IndexOf(">]", pos, StringComparison.Ordinal);
            if (close < 0) throw Error("'>]' expected");
            string typeName = text.Substring(start, close - start).Trim();
            pos = close + 2;
            CriteriaOperator condition = null;
            if (Peek() == '[') { pos++; condition = ParseOr(); Expect("]"); }
            Aggregate agg = Aggregate.Exists;
            CriteriaOperator expr = null;
            if (TrySymbol(".")) ReadAggregateCall(out agg, out expr);
            return new JoinOperand(typeName, condition, agg, expr);
        }

        /// <summary>After a property path: an optional [condition] and .Aggregate(expr).</summary>
        CriteriaOperator ParsePropertyTail(string path)
        {
            int save = pos;
            CriteriaOperator condition = null;
            if (Peek() == '[')
            {
                pos++;
                condition = ParseOr();
                Expect("]");
            }
            if (Peek() == '.')
            {
                int dot = pos;
                pos++;
                SkipWs();
                if (condition == null && Peek() == '[' && pos + 1 < text.Length && text[pos + 1] != '<')
                {
                    // [A].[B]: a longer path, each part in brackets
                    pos++;
                    int close = text.IndexOf(']', pos);
                    if (close < 0) throw Error("']' expected");
                    string part = text.Substring(pos, close - pos).Trim();
                    pos = close + 1;
                    return ParsePropertyTail(path + "." + part);
                }
                int start = pos;
                while (pos < text.Length && IsIdentChar(text[pos])) pos++;
                string name = text.Substring(start, pos - start);
                if (Enum.TryParse(name, true, out Aggregate agg) && !int.TryParse(name, out _))
                {
                    CriteriaOperator expr = null;
                    if (TrySymbol("("))
                    {
                        if (!TrySymbol(")")) { expr = ParseOr(); Expect(")"); }
                    }
                    return new AggregateOperand(new OperandProperty(path), expr, agg, condition);
                }
                if (condition == null)
                {
                    // [A].B: a longer path
                    pos = start;
                    CriteriaOperator rest = ParseName();
                    if (rest is OperandProperty rp) return new OperandProperty(path + "." + rp.PropertyName);
                    if (rest is AggregateOperand ra && ra.CollectionProperty != null)
                    {
                        ra.CollectionProperty = new OperandProperty(path + "." + ra.CollectionProperty.PropertyName);
                        return ra;
                    }
                }
                pos = dot;
            }
            if (condition != null) return new AggregateOperand(new OperandProperty(path), null, Aggregate.Exists, condition);
            pos = save;
            return new OperandProperty(path);
        }

        void ReadAggregateCall(out Aggregate agg, out CriteriaOperator expr)
        {
            SkipWs();
            int start = pos;
            while (pos < text.Length && IsIdentChar(text[pos])) pos++;
            if (!Enum.TryParse(text.Substring(start, pos - start), true, out agg)) throw Error("aggregate expected");
            expr = null;
            if (TrySymbol("(") && !TrySymbol(")")) { expr = ParseOr(); Expect(")"); }
        }

        CriteriaOperator ParseName()
        {
            SkipWs();
            int start = pos;
            while (pos < text.Length && (IsIdentChar(text[pos]) || text[pos] == '.' || text[pos] == '^'))
                pos++;
            string name = text.Substring(start, pos - start).TrimEnd('.');
            pos = start + name.Length;
            switch (name.ToLowerInvariant())
            {
                case "true": return new OperandValue(true);
                case "false": return new OperandValue(false);
                case "null": return new OperandValue(null);
            }
            SkipWs();
            if (pos < text.Length && text[pos] == '(')
            {
                int lastDot = name.LastIndexOf('.');
                string last = lastDot >= 0 ? name.Substring(lastDot + 1) : name;
                pos++;
                var args = new List<CriteriaOperator>();
                if (!TrySymbol(")"))
                {
                    do args.Add(ParseOr()); while (TrySymbol(","));
                    Expect(")");
                }
                if (lastDot >= 0)
                {
                    if (!Enum.TryParse(last, true, out Aggregate agg)) throw Error("unknown aggregate '" + last + "'");
                    return new AggregateOperand(new OperandProperty(name.Substring(0, lastDot)), args.Count > 0 ? args[0] : null, agg, null);
                }
                return MakeFunction(name, args);
            }
            if (pos < text.Length && text[pos] == '[' && name.Length > 0)
                return ParsePropertyTail(name);
            return new OperandProperty(name);
        }

        CriteriaOperator MakeFunction(string name, List<CriteriaOperator> args)
        {
            if (string.Equals(name, "IsNull", StringComparison.OrdinalIgnoreCase) && args.Count == 1) return new NullOperator(args[0]);
            if (string.Equals(name, "Exists", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Count", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "Sum", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Avg", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "Single", StringComparison.OrdinalIgnoreCase)
                || ((string.Equals(name, "Max", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Min", StringComparison.OrdinalIgnoreCase)) && args.Count == 1))
            {
                Enum.TryParse(name, true, out Aggregate agg);
                return new AggregateOperand(null, args.Count > 0 ? args[0] : null, agg, null);
            }
            if (Enum.TryParse(name, true, out FunctionOperatorType type) && type != FunctionOperatorType.Custom && type != FunctionOperatorType.None)
                return new FunctionOperator(type, args);
            var custom = new List<CriteriaOperator> { new OperandValue(name) };
            custom.AddRange(args);
            return new FunctionOperator(FunctionOperatorType.Custom, custom);
        }

        string ReadString()
        {
            pos++;
            var sb = new StringBuilder();
            while (true)
            {
                if (pos >= text.Length) throw Error("unterminated string");
                char ch = text[pos++];
                if (ch == '\'')
                {
                    if (pos < text.Length && text[pos] == '\'') { sb.Append('\''); pos++; continue; }
                    break;
                }
                sb.Append(ch);
            }
            if (pos < text.Length && text[pos] == 'c' && sb.Length == 1 && (pos + 1 >= text.Length || !IsIdentChar(text[pos + 1]))) pos++;
            return sb.ToString();
        }

        DateTime ReadDate()
        {
            int close = text.IndexOf('#', pos + 1);
            if (close < 0) throw Error("'#' expected");
            string s = text.Substring(pos + 1, close - pos - 1);
            pos = close + 1;
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        Guid ReadGuid()
        {
            int close = text.IndexOf('}', pos);
            if (close < 0) throw Error("'}' expected");
            string s = text.Substring(pos + 1, close - pos - 1);
            pos = close + 1;
            return Guid.Parse(s);
        }

        object ReadNumber()
        {
            int start = pos;
            if (text[pos] == '-') pos++;
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
            if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E') && pos + 1 < text.Length && (char.IsDigit(text[pos + 1]) || text[pos + 1] == '-' || text[pos + 1] == '+'))
            {
                pos += 2;
                while (pos < text.Length && char.IsDigit(text[pos])) pos++;
            }
            string s = text.Substring(start, pos - start);
            char suffix = pos < text.Length ? char.ToLowerInvariant(text[pos]) : '\0';
            var inv = CultureInfo.InvariantCulture;
            switch (suffix)
            {
                case 'm': pos++; return decimal.Parse(s, NumberStyles.Float, inv);
                case 'f': pos++; return float.Parse(s, NumberStyles.Float, inv);
                case 'd': pos++; return double.Parse(s, NumberStyles.Float, inv);
                case 'l': pos++; return long.Parse(s, inv);
            }
            if (s.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) return double.Parse(s, NumberStyles.Float, inv);
            if (int.TryParse(s, NumberStyles.Integer, inv, out int i)) return i;
            if (long.TryParse(s, NumberStyles.Integer, inv, out long l)) return l;
            return decimal.Parse(s, inv);
        }
    }

    public class CriteriaParserException : Exception
    {
        public CriteriaParserException(string message) : base(message) { }
    }
}
