// Stand-in for SQL Server for this project's tests (not a SQL Server): T-SQL text split into statements and
// rewritten for SQLite, only for the shapes this project's code sends (TOP, INSERT/DELETE without INTO/FROM,
// isnull, @@IDENTITY, GetDate, [dbo]., the DDL types, IDENTITY, CLUSTERED, INFORMATION_SCHEMA.TABLES, dates).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal enum TK { Word, Ident, Str, Num, Var, Sym, Blob, Raw }

    internal class Tok
    {
        internal TK Kind;
        internal string Text;
        internal int Pos, End;
        internal Tok(TK kind, string text) { Kind = kind; Text = text; }
        internal bool Is(string word) { return (Kind == TK.Word || Kind == TK.Ident) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
        internal bool IsSym(string s) { return Kind == TK.Sym && Text == s; }
        internal string Name { get { return Kind == TK.Word || Kind == TK.Ident ? Text : null; } }

        internal string Render()
        {
            switch (Kind)
            {
                case TK.Str: return "'" + Text.Replace("'", "''") + "'";
                case TK.Ident: return "[" + Text.Replace("]", "]]") + "]";
                case TK.Blob: return "X'" + Text + "'";
                default: return Text;
            }
        }
        public override string ToString() { return Render(); }
    }

    /// <summary> A statement: plain tokens, an IF with its branches, or a BEGIN ... END block. </summary>
    internal class Stmt
    {
        internal List<Tok> Toks = new List<Tok>();
        internal List<Tok> Cond;
        internal Stmt Then, Else;
        internal List<Stmt> Block;
        internal string Source;
        internal string Head { get { return Toks.Count > 0 && Toks[0].Kind == TK.Word ? Toks[0].Text.ToUpperInvariant() : ""; } }
    }

    internal static class TSql
    {
        static readonly HashSet<string> starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "SET", "USE", "IF", "ELSE", "EXEC", "EXECUTE",
          "DECLARE", "RETURN", "BEGIN", "END", "PRINT", "TRUNCATE", "COMMIT", "ROLLBACK" };

        #region tokens
        internal static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
                Tok t;
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    t = new Tok(TK.Str, sb.ToString());
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    t = new Tok(TK.Ident, sb.ToString());
                }
                else if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(s[i])) i++;
                    string hex = s.Substring(start + 2, i - start - 2);
                    t = new Tok(TK.Blob, hex.Length % 2 == 1 ? "0" + hex : hex);
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    t = new Tok(TK.Num, s.Substring(start, i - start));
                }
                else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    string w = s.Substring(start, i - start);
                    t = new Tok(c == '@' ? TK.Var : TK.Word, w);
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||") i += 2; else i++;
                    t = new Tok(TK.Sym, s.Substring(start, i - start));
                }
                t.Pos = start;
                t.End = i;
                list.Add(t);
            }
            return list;
        }

        internal static string Render(IEnumerable<Tok> toks)
        {
            var sb = new StringBuilder();
            Tok prev = null;
            foreach (Tok t in toks)
            {
                bool glue = prev != null && (t.IsSym(",") || t.IsSym(")") || t.IsSym(".") || prev.IsSym("(") || prev.IsSym(".")
                    || (t.IsSym("(") && prev.Kind == TK.Word && !starters.Contains(prev.Text) && !prev.Is("AS") && !prev.Is("IN") && !prev.Is("VALUES")));
                if (prev != null && !glue) sb.Append(' ');
                sb.Append(t.Render());
                prev = t;
            }
            return sb.ToString();
        }

        /// <summary> Index of the token closing the parenthesis at <paramref name="open"/>. </summary>
        internal static int Close(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsSym("(")) depth++;
                else if (t[i].IsSym(")") && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        /// <summary> Splits tokens at commas outside parentheses. </summary>
        internal static List<List<Tok>> SplitCommas(List<Tok> t, int from, int to)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsSym("(")) depth++;
                if (t[i].IsSym(")")) depth--;
                if (depth == 0 && t[i].IsSym(",")) { res.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(t[i]);
            }
            if (cur.Count > 0) res.Add(cur);
            return res;
        }
        #endregion

        #region statements
        internal static List<Stmt> Parse(string sql)
        {
            var toks = Tokenize(sql);
            int i = 0;
            var list = new List<Stmt>();
            while (i < toks.Count)
            {
                if (toks[i].IsSym(";")) { i++; continue; }
                list.Add(parseOne(toks, ref i, sql));
            }
            return list;
        }

        static Stmt parseOne(List<Tok> t, ref int i, string sql)
        {
            var st = new Stmt();
            while (i < t.Count && t[i].IsSym(";")) i++;
            if (i >= t.Count) return st;
            if (t[i].Is("IF"))
            {
                i++;
                st.Cond = collect(t, ref i, "IF");
                st.Then = parseOne(t, ref i, sql);
                while (i < t.Count && t[i].IsSym(";")) i++;
                if (i < t.Count && t[i].Is("ELSE")) { i++; st.Else = parseOne(t, ref i, sql); }
                return st;
            }
            if (t[i].Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION"))))
            {
                i++;
                st.Block = new List<Stmt>();
                while (i < t.Count && !t[i].Is("END"))
                {
                    if (t[i].IsSym(";")) { i++; continue; }
                    st.Block.Add(parseOne(t, ref i, sql));
                }
                i++;
                return st;
            }
            bool proc = (t[i].Is("CREATE") || t[i].Is("ALTER")) && t.Skip(i + 1).Take(3).Any(x => x.Is("PROC") || x.Is("PROCEDURE"));
            if (proc)
            {
                st.Toks = t.GetRange(i, t.Count - i);
                st.Source = sql;
                i = t.Count;
                return st;
            }
            st.Toks.Add(t[i++]);
            st.Toks.AddRange(collect(t, ref i, st.Toks[0].Text.ToUpperInvariant()));
            return st;
        }

        /// <summary> Tokens up to the start of the next statement (outside parentheses and CASE ... END). </summary>
        static List<Tok> collect(List<Tok> t, ref int i, string kind)
        {
            var res = new List<Tok>();
            int depth = 0, caseDepth = 0;
            bool sawValues = false, sawSet = false;
            for (; i < t.Count; i++)
            {
                Tok k = t[i];
                if (k.IsSym("(")) depth++;
                else if (k.IsSym(")")) depth--;
                else if (depth == 0 && k.IsSym(";")) break;
                else if (k.Kind == TK.Word && depth == 0)
                {
                    string w = k.Text.ToUpperInvariant();
                    if (w == "CASE") caseDepth++;
                    else if (w == "END" && caseDepth > 0) caseDepth--;
                    else if (w == "VALUES") sawValues = true;
                    else if (starters.Contains(w))
                    {
                        Tok prev = res.Count > 0 ? res[res.Count - 1] : null;
                        bool split = true;
                        if (w == "SELECT" && (prev != null && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT"))
                            || (kind == "INSERT" && !sawValues))) split = false;
                        if (w == "SET" && kind == "UPDATE" && !sawSet) { sawSet = true; split = false; }
                        if ((w == "DELETE" || w == "UPDATE") && prev != null && prev.Is("ON")) split = false;
                        if (kind == "IF" && res.Count == 0) split = false;
                        if (split) break;
                    }
                }
                res.Add(k);
            }
            return res;
        }
        #endregion

        #region rewriting
        static readonly string nowSql = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

        /// <summary> Rewrites one statement's tokens into SQLite text. </summary>
        internal static string Translate(List<Tok> src, string db)
        {
            return Render(Rewrite(src, db));
        }

        internal static List<Tok> Rewrite(List<Tok> src, string db)
        {
            var t = new List<Tok>();
            for (int i = 0; i < src.Count; i++)
            {
                Tok k = src[i];
                Tok next = i + 1 < src.Count ? src[i + 1] : null;
                // [dbo]. / [db].[dbo]. prefixes
                if (k.Is("dbo") && next != null && next.IsSym("."))
                {
                    if (t.Count >= 2 && t[t.Count - 1].IsSym(".") && t[t.Count - 2].Name != null) t.RemoveRange(t.Count - 2, 2);
                    i++;
                    continue;
                }
                if (k.Is("INFORMATION_SCHEMA") && next != null && next.IsSym(".") && i + 2 < src.Count)
                {
                    // Only the TABLES and COLUMNS views exist here. Every other INFORMATION_SCHEMA
                    // view, which SQL Server does have, gives error 208.
                    string view = src[i + 2].Text.ToUpperInvariant();
                    if (view == "TABLES")
                        t.Add(new Tok(TK.Raw, "(SELECT '" + db.Replace("'", "''") + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, 'BASE TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%' AND name <> '__procs')"));
                    else if (view == "COLUMNS")
                        t.Add(new Tok(TK.Raw, "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, p.type AS DATA_TYPE, p.cid + 1 AS ORDINAL_POSITION, CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type='table')"));
                    else throw new TdsError(208, "Invalid object name 'INFORMATION_SCHEMA." + src[i + 2].Text + "'.");
                    i += 2;
                    continue;
                }
                if (k.Kind == TK.Word)
                {
                    string w = k.Text.ToUpperInvariant();
                    bool call = next != null && next.IsSym("(");
                    if (w == "ISNULL" && call) { t.Add(new Tok(TK.Word, "ifnull")); continue; }
                    // SQLite's length counts trailing spaces, unlike LEN in SQL Server, which
                    // ignores them.
                    if (w == "LEN" && call) { t.Add(new Tok(TK.Word, "length")); continue; }
                    // SCOPE_IDENTITY() and @@IDENTITY both become last_insert_rowid(), so the
                    // scope difference SQL Server keeps between them is lost.
                    if ((w == "GETDATE" || w == "SCOPE_IDENTITY") && call && i + 2 < src.Count && src[i + 2].IsSym(")"))
                    { t.Add(new Tok(TK.Raw, w == "GETDATE" ? nowSql : "last_insert_rowid()")); i += 2; continue; }
                    if (w == "CLUSTERED" || w == "NONCLUSTERED") continue;
                    if ((w == "ON" || w == "TEXTIMAGE_ON") && next != null && next.Kind == TK.Ident && next.Text.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase)) { i++; continue; }
                    if ((w == "INSERT" && next != null && !next.Is("INTO")) || (w == "DELETE" && t.Count == 0 && next != null && !next.Is("FROM")))
                    { t.Add(k); t.Add(new Tok(TK.Word, w == "INSERT" ? "INTO" : "FROM")); continue; }
                }
                if (k.Kind == TK.Var && k.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) { t.Add(new Tok(TK.Raw, "last_insert_rowid()")); continue; }
                if (k.Kind == TK.Var && k.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) { t.Add(new Tok(TK.Raw, "changes()")); continue; }
                if (k.Kind == TK.Str)
                {
                    // Every string literal that reads as a date is rewritten here, wherever it
                    // appears. SQL Server keeps the literal as written and takes day/month order
                    // from its DATEFORMAT setting, not from the separator.
                    string iso = IsoDate(k.Text);
                    if (iso != null) { t.Add(new Tok(TK.Str, iso)); continue; }
                }
                t.Add(k);
            }
            return moveTop(t);
        }

        /// <summary> SELECT [DISTINCT] TOP n ... becomes SELECT ... LIMIT n, per parenthesis level. </summary>
        static List<Tok> moveTop(List<Tok> t)
        {
            var res = new List<Tok>();
            var limits = new Stack<string>();
            string limit = null;
            for (int i = 0; i < t.Count; i++)
            {
                Tok k = t[i];
                if (k.IsSym("(")) { limits.Push(limit); limit = null; }
                if (k.IsSym(")") && limits.Count > 0)
                {
                    if (limit != null) res.Add(new Tok(TK.Raw, "LIMIT " + limit));
                    limit = limits.Pop();
                }
                res.Add(k);
                if (k.Is("SELECT"))
                {
                    int j = i + 1;
                    if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) res.Add(t[j++]);
                    if (j < t.Count && t[j].Is("TOP"))
                    {
                        // Only the single token after TOP, or the one inside its parentheses,
                        // becomes the row count. PERCENT and WITH TIES get no handling.
                        if (t[j + 1].IsSym("(")) { limit = t[j + 2].Text; j += 4; }
                        else { limit = t[j + 1].Text; j += 2; }
                        i = j - 1;
                    }
                }
            }
            if (limit != null) res.Add(new Tok(TK.Raw, "LIMIT " + limit));
            return res;
        }

        static readonly Regex dateRx = new Regex(@"^\s*(\d{1,4})([./-])(\d{1,2})\2(\d{1,4})(?:[ T]+(\d{1,2}):(\d{2})(?::(\d{2})(?:[.,](\d{1,7}))?)?\s*([AaPp][Mm])?)?\s*$");

        /// <summary> A date literal (d.M.yyyy, M/d/yyyy, yyyy-MM-dd, with optional time) as 'yyyy-MM-dd HH:mm:ss.fff'; else null. </summary>
        internal static string IsoDate(string s)
        {
            if (s.Length < 8 || s.Length > 40) return null;
            Match m = dateRx.Match(s);
            if (!m.Success) return null;
            int a = int.Parse(m.Groups[1].Value), b = int.Parse(m.Groups[3].Value), c = int.Parse(m.Groups[4].Value);
            string sep = m.Groups[2].Value;
            int y, mo, d;
            if (m.Groups[1].Length == 4) { y = a; mo = b; d = c; }
            else if (m.Groups[4].Length == 4) { y = c; if (sep == "/") { mo = a; d = b; } else { d = a; mo = b; } }
            else return null;
            if (mo < 1 || mo > 12 || d < 1 || d > DateTime.DaysInMonth(y, mo)) return null;
            int h = m.Groups[5].Success ? int.Parse(m.Groups[5].Value) : 0;
            int mi = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0;
            int sec = m.Groups[7].Success ? int.Parse(m.Groups[7].Value) : 0;
            double frac = m.Groups[8].Success ? double.Parse("0." + m.Groups[8].Value, CultureInfo.InvariantCulture) : 0;
            if (m.Groups[9].Success) { bool pm = char.ToUpperInvariant(m.Groups[9].Value[0]) == 'P'; h = h % 12 + (pm ? 12 : 0); }
            if (h > 23 || mi > 59 || sec > 59) return null;
            return FormatDate(new DateTime(y, mo, d, h, mi, sec).AddMilliseconds(Math.Round(frac * 1000)));
        }

        internal static string FormatDate(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); }
        #endregion

        #region DDL
        /// <summary> CREATE TABLE in SQLite terms: IDENTITY as INTEGER PRIMARY KEY AUTOINCREMENT, text columns case-insensitive. </summary>
        internal static string CreateTable(List<Tok> src, string db, out string table, out int seed)
        {
            var t = Rewrite(src, db);
            int open = t.FindIndex(x => x.IsSym("("));
            if (open < 0) throw new TdsError(102, "Incorrect syntax near 'CREATE TABLE'.");
            int close = Close(t, open);
            table = t[open - 1].Text;
            seed = 1;
            var defs = SplitCommas(t, open + 1, close);
            bool identity = defs.Any(d => d.Any(x => x.Is("IDENTITY")));
            var outDefs = new List<string>();
            foreach (var d in defs)
            {
                if (d[0].Kind == TK.Word && new[] { "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX" }.Any(x => d[0].Is(x)))
                {
                    if (identity && d.Any(x => x.Is("PRIMARY"))) continue;
                    outDefs.Add(Render(withoutWith(d)));
                    continue;
                }
                int s;
                outDefs.Add(ColumnDef(d, out s));
                if (s != int.MinValue) seed = s;
            }
            return "CREATE TABLE " + Render(t.GetRange(2, open - 2)) + " (" + string.Join(", ", outDefs) + ")";
        }

        static List<Tok> withoutWith(List<Tok> d)
        {
            int w = d.FindIndex(x => x.Is("WITH"));
            if (w < 0 || w + 1 >= d.Count || !d[w + 1].IsSym("(")) return d;
            var r = new List<Tok>(d);
            r.RemoveRange(w, Close(d, w + 1) - w + 1);
            return r;
        }

        /// <summary> One column definition; seed is int.MinValue when the column has no IDENTITY. </summary>
        internal static string ColumnDef(List<Tok> d, out int seed)
        {
            seed = int.MinValue;
            var rest = new List<Tok>();
            string type = d.Count > 1 ? d[1].Text : "";
            int i = 2;
            if (i < d.Count && d[i].IsSym("("))
            {
                int c = Close(d, i);
                if (!d[i + 1].Is("MAX")) type += "(" + string.Join("", d.GetRange(i + 1, c - i - 1).Select(x => x.Text)) + ")";
                i = c + 1;
            }
            bool identity = false;
            for (; i < d.Count; i++)
            {
                if (d[i].Is("IDENTITY"))
                {
                    identity = true;
                    seed = 1;
                    if (i + 1 < d.Count && d[i + 1].IsSym("(")) { seed = int.Parse(d[i + 2].Text); i = Close(d, i + 1); }
                    continue;
                }
                if (d[i].Is("COLLATE") || d[i].Is("ROWGUIDCOL")) { if (d[i].Is("COLLATE")) i++; continue; }
                if (identity && d[i].Is("PRIMARY")) { i++; continue; }
                rest.Add(d[i]);
            }
            string lower = type.ToLowerInvariant();
            string res = d[0].Render() + " " + (identity ? "INTEGER PRIMARY KEY AUTOINCREMENT" : type);
            if (rest.Count > 0) res += " " + Render(rest);
            if (!identity && (lower.Contains("char") || lower.Contains("text") || lower == "sysname" || lower == "xml")) res += " COLLATE NOCASE";
            return res;
        }

        /// <summary> The CREATE TABLE text with the DEFAULT of one column replaced. </summary>
        internal static string SetDefault(string createSql, string column, List<Tok> expr)
        {
            var t = Tokenize(createSql);
            int open = t.FindIndex(x => x.IsSym("("));
            int close = Close(t, open);
            var defs = SplitCommas(t, open + 1, close);
            var outDefs = new List<string>();
            bool found = false;
            foreach (var d in defs)
            {
                if (d[0].Name != null && d[0].Text.Equals(column, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    int k = d.FindIndex(x => x.Is("DEFAULT"));
                    if (k >= 0)
                    {
                        int end = d[k + 1].IsSym("(") ? Close(d, k + 1) : k + 1;
                        if (k >= 2 && d[k - 2].Is("CONSTRAINT")) k -= 2;
                        d.RemoveRange(k, end - k + 1);
                    }
                    string e = Render(expr);
                    if (!expr[0].IsSym("(")) e = "(" + e + ")";
                    outDefs.Add(Render(d) + " DEFAULT " + e);
                }
                else outDefs.Add(Render(d));
            }
            if (!found) throw new TdsError(1911, "Column name '" + column + "' does not exist in the target table or view.");
            return Render(t.GetRange(0, open)) + " (" + string.Join(", ", outDefs) + ")";
        }
        #endregion
    }
}
