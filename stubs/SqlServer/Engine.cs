// Stand-in for SQL Server for this project's tests (not a SQL Server): runs the statements of a batch or of a
// stored procedure on SQLite and writes their results as TDS tokens (COLMETADATA, ROW, DONE...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal partial class Session
    {
        string currentDb;
        bool noCount;
        readonly Dictionary<string, SqliteConnection> conns = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);

        /// <summary> Variables and output of one batch or procedure call. </summary>
        class Ctx
        {
            internal Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            internal TokenWriter W;
            internal bool InProc, Returned;
            internal int ReturnStatus;
        }

        #region databases
        SqliteConnection conn
        {
            get
            {
                SqliteConnection c;
                if (!conns.TryGetValue(currentDb, out c))
                {
                    // Any name that passes the checks in useDatabase is accepted, and SQLite
                    // creates the file on first use. SQL Server fails with error 911 for a
                    // database that does not exist.
                    string file = Path.Combine(server.DataDir, currentDb.ToLowerInvariant() + ".db");
                    c = new SqliteConnection("Data Source=" + file + ";Version=3;");
                    c.Open();
                    using (var cmd = c.CreateCommand()) { cmd.CommandText = "PRAGMA synchronous=OFF"; cmd.ExecuteNonQuery(); }
                    conns[currentDb] = c;
                }
                return c;
            }
        }

        void useDatabase(string db, TokenWriter w)
        {
            if (db.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || db.Contains("..")) throw new TdsError(911, "Database '" + db + "' does not exist.");
            string old = currentDb ?? "master";
            currentDb = db;
            w.EnvChange(1, db, old);
        }

        void closeDatabases()
        {
            foreach (SqliteConnection c in conns.Values) try { c.Dispose(); } catch { }
            conns.Clear();
        }
        #endregion

        #region requests
        void runBatch(string sql, TokenWriter w)
        {
            var ctx = new Ctx { W = w };
            try
            {
                foreach (Stmt st in TSql.Parse(sql))
                {
                    exec(st, ctx);
                    if (ctx.Returned) break;
                }
                w.FinishBatch(false);
            }
            catch (Exception e)
            {
                writeError(w, e);
                w.FinishBatch(true);
            }
        }

        void runProcedureRequest(string proc, List<KeyValuePair<string, object>> args, TokenWriter w)
        {
            var ctx = new Ctx { W = w, InProc = true };
            bool nc = noCount;
            try
            {
                if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    // The second sp_executesql argument, the parameter definitions, is skipped, so
                    // undeclared names are still bound. SQL Server checks them against the
                    // definitions.
                    for (int i = 2; i < args.Count; i++) ctx.Vars[args[i].Key] = args[i].Value;
                    foreach (Stmt st in TSql.Parse(Convert.ToString(args[0].Value)))
                    {
                        exec(st, ctx);
                        if (ctx.Returned) break;
                    }
                }
                else callProcedure(proc, args, ctx);
                noCount = nc;
                w.ReturnStatus(ctx.ReturnStatus);
                w.Done(TokenWriter.DONEPROC, 0, 0, 0);
            }
            catch (Exception e)
            {
                noCount = nc;
                writeError(w, e);
                w.Done(TokenWriter.DONEPROC, 2, 0, 0);
            }
        }

        static void writeError(TokenWriter w, Exception e)
        {
            var te = e as TdsError;
            if (te != null) { w.Error(te.Number, te.Message); return; }
            // Errors not matched below all come back as 102, where SQL Server would report the
            // specific error.
            string m = e.Message.Replace("SQLite error", "").Trim();
            Match x;
            if ((x = Regex.Match(m, @"no such table: (?:\w+\.)?(\S+)")).Success) w.Error(208, "Invalid object name '" + x.Groups[1].Value + "'.");
            else if ((x = Regex.Match(m, @"no such column: (\S+)")).Success) w.Error(207, "Invalid column name '" + x.Groups[1].Value + "'.");
            else if ((x = Regex.Match(m, @"table (\S+) already exists")).Success) w.Error(2714, "There is already an object named '" + x.Groups[1].Value + "' in the database.");
            else if (m.Contains("UNIQUE constraint failed")) w.Error(2627, "Violation of PRIMARY KEY or UNIQUE constraint: " + m);
            else if (m.Contains("NOT NULL constraint failed")) w.Error(515, "Cannot insert the value NULL into column: " + m);
            else w.Error(102, "Incorrect syntax or statement the stand-in cannot run: " + m);
        }
        #endregion

        #region statements
        void exec(Stmt st, Ctx ctx)
        {
            if (st.Cond != null)
            {
                object v = scalar("SELECT CASE WHEN " + TSql.Translate(st.Cond, currentDb) + " THEN 1 ELSE 0 END", st.Cond, ctx);
                Stmt branch = Convert.ToInt64(v) == 1 ? st.Then : st.Else;
                if (branch != null) exec(branch, ctx);
                return;
            }
            if (st.Block != null)
            {
                foreach (Stmt s in st.Block) { exec(s, ctx); if (ctx.Returned) return; }
                return;
            }
            List<Tok> t = st.Toks;
            if (t.Count == 0) return;
            switch (st.Head)
            {
                case "USE": useDatabase(t[1].Text, ctx.W); return;
                case "SET": set(t, ctx); return;
                // PRINT sends nothing to the client here. SQL Server sends the message as an
                // informational token.
                case "PRINT": return;
                case "DECLARE":
                    foreach (var d in TSql.SplitCommas(t, 1, t.Count))
                        ctx.Vars[d[0].Text] = d.Count > 2 && d.Any(x => x.IsSym("=")) ? eval(d.SkipWhile(x => !x.IsSym("=")).Skip(1).ToList(), ctx) : null;
                    return;
                case "RETURN":
                    ctx.ReturnStatus = t.Count > 1 ? Convert.ToInt32(eval(t.Skip(1).ToList(), ctx)) : 0;
                    ctx.Returned = true;
                    return;
                case "EXEC": case "EXECUTE": execProcedure(t, ctx); return;
                case "BEGIN": run("BEGIN", t, ctx, 0); return;
                case "COMMIT": case "ROLLBACK": run(st.Head, t, ctx, 0); return;
            }
            if ((st.Head == "CREATE" || st.Head == "ALTER") && t.Take(4).Any(x => x.Is("PROC") || x.Is("PROCEDURE"))) { createProcedure(st); done(ctx, 0, 0, false); return; }
            if (st.Head == "DROP" && (t[1].Is("PROC") || t[1].Is("PROCEDURE"))) { dropProcedure(t); done(ctx, 0, 0, false); return; }
            if (st.Head == "CREATE" && t[1].Is("TABLE"))
            {
                string table;
                int seed;
                run(TSql.CreateTable(t, currentDb, out table, out seed), t, ctx, 0);
                if (seed != 1) nonQuery("INSERT INTO sqlite_sequence(name, seq) VALUES (@p0, @p1)", table, seed - 1);
                bitColumns(table);
                return;
            }
            if (st.Head == "ALTER" && t[1].Is("TABLE") && alterTable(TSql.Rewrite(t, currentDb), ctx)) return;
            int cmd = st.Head == "SELECT" ? 0xC1 : st.Head == "INSERT" ? 0xC3 : st.Head == "DELETE" ? 0xC4 : st.Head == "UPDATE" ? 0xC5 : 0;
            run(TSql.Translate(t, currentDb), t, ctx, cmd);
        }

        void set(List<Tok> t, Ctx ctx)
        {
            if (t.Count < 2) return;
            if (t[1].Kind == TK.Var)
            {
                ctx.Vars[t[1].Text] = eval(t.Skip(3).ToList(), ctx);
                return;
            }
            if (t[1].Is("NOCOUNT")) noCount = t.Count > 2 && t[2].Is("ON");
            // LANGUAGE, ANSI_NULLS, QUOTED_IDENTIFIER and the other options change nothing here: dates are
            // read in day.month.year with dots and month/day/year with slashes whatever the language.
        }

        object eval(List<Tok> expr, Ctx ctx)
        {
            return scalar("SELECT " + TSql.Translate(expr, currentDb), expr, ctx);
        }

        /// <summary> ALTER TABLE ... ADD CONSTRAINT x DEFAULT (v) FOR [c] and ALTER TABLE ... ADD columns. </summary>
        bool alterTable(List<Tok> t, Ctx ctx)
        {
            if (t.Count < 4 || !t[3].Is("ADD")) return false;
            string table = t[2].Text;
            int def = t.FindIndex(x => x.Is("DEFAULT"));
            int forAt = t.FindIndex(x => x.Is("FOR"));
            if (def > 0 && forAt > def)
            {
                object sql = scalar("SELECT sql FROM sqlite_master WHERE type='table' AND name=@p0 COLLATE NOCASE", null, ctx, table);
                if (sql == null) throw new TdsError(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
                string created = TSql.SetDefault((string)sql, t[forAt + 1].Text, t.GetRange(def + 1, forAt - def - 1));
                nonQuery("CREATE TEMP TABLE [__check] " + created.Substring(created.IndexOf('(')));
                nonQuery("DROP TABLE temp.[__check]");
                long version = Convert.ToInt64(scalar("PRAGMA schema_version", null, ctx));
                nonQuery("PRAGMA writable_schema=ON");
                try
                {
                    nonQuery("UPDATE sqlite_master SET sql=@p0 WHERE type='table' AND name=@p1 COLLATE NOCASE", created, table);
                    nonQuery("PRAGMA schema_version=" + (version + 1));
                }
                finally { nonQuery("PRAGMA writable_schema=OFF"); }
                done(ctx, 0, 0, false);
                return true;
            }
            if (t[4].Is("CONSTRAINT")) return false;
            foreach (var col in TSql.SplitCommas(t, 4, t.Count))
            {
                int seed;
                run("ALTER TABLE [" + table + "] ADD COLUMN " + TSql.ColumnDef(col, out seed), null, ctx, 0);
            }
            bitColumns(table);
            return true;
        }

        /// <summary> Text written to a bit column ('True'/'False', as SQL Server converts it) is stored as 1/0, by triggers. </summary>
        void bitColumns(string table)
        {
            string t = new Tok(TK.Ident, table).Render();
            foreach (object[] c in rows("SELECT name FROM pragma_table_info(@p0) WHERE lower(type) LIKE 'bit%'", table))
            {
                string col = new Tok(TK.Ident, (string)c[0]).Render();
                foreach (string on in new[] { "INSERT", "UPDATE OF " + col })
                    nonQuery("CREATE TRIGGER IF NOT EXISTS " + new Tok(TK.Ident, "__bit_" + table + "_" + c[0] + "_" + on[0]).Render() + " AFTER " + on + " ON " + t
                        + " WHEN typeof(NEW." + col + ")='text' BEGIN UPDATE " + t + " SET " + col + "=(lower(NEW." + col + ")='true') WHERE rowid=NEW.rowid; END");
            }
        }
        #endregion

        #region stored procedures
        void createProcedure(Stmt st)
        {
            List<Tok> t = st.Toks;
            int k = t.FindIndex(x => x.Is("PROC") || x.Is("PROCEDURE")) + 1;
            var name = new List<Tok>();
            while (k < t.Count && (t[k].Name != null || t[k].IsSym(".")) && !t[k].Is("AS")) name.Add(t[k++]);
            int paramStart = k;
            while (k < t.Count && !t[k].Is("AS")) k++;
            if (k >= t.Count) throw new TdsError(102, "Incorrect syntax near the procedure definition: AS is missing.");
            string pars = paramStart < k ? st.Source.Substring(t[paramStart].Pos, t[k - 1].End - t[paramStart].Pos) : "";
            string body = st.Source.Substring(t[k].End);
            nonQuery("CREATE TABLE IF NOT EXISTS __procs (name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)");
            // Only the last part of the name is stored, so procedures of the same name in
            // different schemas replace each other, unlike SQL Server.
            nonQuery("INSERT OR REPLACE INTO __procs (name, params, body) VALUES (@p0, @p1, @p2)", name.Last().Text, pars, body);
        }

        void dropProcedure(List<Tok> t)
        {
            nonQuery("CREATE TABLE IF NOT EXISTS __procs (name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)");
            if (nonQuery("DELETE FROM __procs WHERE name=@p0", t.Last(x => x.Name != null).Text) == 0)
                throw new TdsError(3701, "Cannot drop the procedure '" + t.Last(x => x.Name != null).Text + "', because it does not exist.");
        }

        /// <summary> Runs a stored procedure body with the arguments (by name, or by position where unnamed). </summary>
        void callProcedure(string proc, List<KeyValuePair<string, object>> args, Ctx ctx)
        {
            string name = TSql.Tokenize(proc).Last(x => x.Name != null).Text;
            object[] row = null;
            if (scalar("SELECT count(*) FROM sqlite_master WHERE type='table' AND name='__procs'", null, ctx).Equals(1L))
                row = rows("SELECT params, body FROM __procs WHERE name=@p0", name).FirstOrDefault();
            if (row == null) throw new TdsError(2812, "Could not find stored procedure '" + name + "'.");
            var pt = TSql.Tokenize((string)row[0]);
            if (pt.Count > 0 && pt[0].IsSym("(")) pt = pt.GetRange(1, TSql.Close(pt, 0) - 1);
            int pos = 0;
            foreach (var p in TSql.SplitCommas(pt, 0, pt.Count))
            {
                string pname = p[0].Text;
                var given = args.FirstOrDefault(a => string.Equals(a.Key, pname, StringComparison.OrdinalIgnoreCase));
                if (given.Key == null && pos < args.Count && string.IsNullOrEmpty(args[pos].Key)) given = args[pos];
                pos++;
                int eq = p.FindIndex(x => x.IsSym("="));
                if (given.Key != null) ctx.Vars[pname] = given.Value;
                else if (eq > 0) ctx.Vars[pname] = eval(p.Skip(eq + 1).TakeWhile(x => !x.Is("OUTPUT") && !x.Is("OUT")).ToList(), ctx);
                else if (p.Any(x => x.Is("OUTPUT") || x.Is("OUT"))) ctx.Vars[pname] = null;
                else throw new TdsError(201, "Procedure or function '" + name + "' expects parameter '" + pname + "', which was not supplied.");
            }
            foreach (Stmt st in TSql.Parse((string)row[1]))
            {
                exec(st, ctx);
                if (ctx.Returned) break;
            }
            ctx.Returned = false;
        }

        /// <summary> EXEC [@r =] name [@p =] value, ... inside a batch. </summary>
        void execProcedure(List<Tok> t, Ctx outer)
        {
            int k = 1;
            string ret = null;
            if (t.Count > 3 && t[1].Kind == TK.Var && t[2].IsSym("=")) { ret = t[1].Text; k = 3; }
            var name = new List<Tok>();
            while (k < t.Count && (t[k].Name != null || t[k].IsSym("."))) name.Add(t[k++]);
            var args = new List<KeyValuePair<string, object>>();
            foreach (var a in TSql.SplitCommas(t, k, t.Count))
            {
                var v = a.Where(x => !x.Is("OUTPUT") && !x.Is("OUT")).ToList();
                if (v.Count > 2 && v[0].Kind == TK.Var && v[1].IsSym("=")) args.Add(new KeyValuePair<string, object>(v[0].Text, eval(v.Skip(2).ToList(), outer)));
                else args.Add(new KeyValuePair<string, object>("", eval(v, outer)));
            }
            var ctx = new Ctx { W = outer.W, InProc = true };
            bool nc = noCount;
            callProcedure(TSql.Render(name), args, ctx);
            noCount = nc;
            // Only the return status reaches the caller. Values of OUTPUT parameters are not
            // copied back to the caller's variables, as SQL Server would do.
            if (ret != null) outer.Vars[ret] = ctx.ReturnStatus;
            outer.W.ReturnStatus(ctx.ReturnStatus);
            outer.W.Done(TokenWriter.DONEPROC, 1, 0, 0);
        }
        #endregion

        #region SQLite
        SqliteCommand command(string sql, List<Tok> source, Ctx ctx, object[] pars)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < pars.Length; i++) cmd.Parameters.Add(new SqliteParameter("@p" + i, bindable(pars[i])));
            if (source != null)
                foreach (Tok v in source.Where(x => x.Kind == TK.Var && !x.Text.StartsWith("@@")).GroupBy(x => x.Text.ToLowerInvariant()).Select(g => g.First()))
                {
                    object val;
                    if (!ctx.Vars.TryGetValue(v.Text, out val)) throw new TdsError(137, "Must declare the scalar variable \"" + v.Text + "\".");
                    cmd.Parameters.Add(new SqliteParameter(v.Text, bindable(val)));
                }
            return cmd;
        }

        static object bindable(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is DateTime) return TSql.FormatDate((DateTime)v);
            if (v is decimal || v is float) return Convert.ToDouble(v);
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is byte || v is short || v is int) return Convert.ToInt64(v);
            if (v is Guid) return v.ToString();
            if (v is string) { string iso = TSql.IsoDate((string)v); return iso ?? v; }
            return v;
        }

        object scalar(string sql, List<Tok> source, Ctx ctx, params object[] pars)
        {
            using (var cmd = command(sql, source, ctx, pars))
            {
                object v = cmd.ExecuteScalar();
                return v == DBNull.Value ? null : v;
            }
        }

        int nonQuery(string sql, params object[] pars)
        {
            using (var cmd = command(sql, null, null, pars)) return cmd.ExecuteNonQuery();
        }

        List<object[]> rows(string sql, params object[] pars)
        {
            var res = new List<object[]>();
            using (var cmd = command(sql, null, null, pars))
            using (var r = cmd.ExecuteReader())
                while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); res.Add(row); }
            return res;
        }

        void done(Ctx ctx, int cmd, long count, bool withCount)
        {
            int status = 1 | (withCount && !noCount ? 0x10 : 0);
            ctx.W.Done(ctx.InProc ? TokenWriter.DONEINPROC : TokenWriter.DONE, status, cmd, count);
        }

        /// <summary> Runs one translated statement; a result set goes out as COLMETADATA and ROWs. </summary>
        void run(string sql, List<Tok> source, Ctx ctx, int curCmd)
        {
            using (var cmd = command(sql, source, ctx, new object[0]))
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount == 0)
                {
                    while (r.Read()) { }
                    done(ctx, curCmd, Math.Max(r.RecordsAffected, 0), curCmd != 0);
                    return;
                }
                var cols = new Column[r.FieldCount];
                for (int i = 0; i < cols.Length; i++) cols[i] = new Column(r.GetName(i), r.GetDataTypeName(i));
                hints(source, cols);
                var data = new List<object[]>();
                while (r.Read())
                {
                    var row = new object[cols.Length];
                    for (int i = 0; i < cols.Length; i++) row[i] = raw(r, i, cols[i]);
                    data.Add(row);
                }
                for (int i = 0; i < cols.Length; i++) cols[i].Settle(data.Select(x => x[i]));
                var rw = new TokenWriter();
                writeResult(rw, cols, data);
                ctx.W.Bytes(rw.ToArray());
                done(ctx, 0xC1, data.Count, true);
            }
        }

        static object raw(SqliteDataReader r, int i, Column c)
        {
            if (r.IsDBNull(i)) return null;
            if (c.Kind == Kind.DateTime) { try { return r.GetString(i); } catch { } }
            try { return r.GetValue(i); }
            catch { return r.GetString(i); }
        }

        /// <summary> Select-list items with @@IDENTITY / SCOPE_IDENTITY() come back as numeric(38,0), like SQL Server. </summary>
        static void hints(List<Tok> source, Column[] cols)
        {
            if (source == null || source.Count == 0 || !source[0].Is("SELECT")) return;
            int from = source.FindIndex(x => x.Is("FROM"));
            var items = TSql.SplitCommas(source, 1, from < 0 ? source.Count : from);
            if (items.Count != cols.Length) return;
            for (int i = 0; i < items.Count; i++)
                if (items[i].Any(x => x.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase) || x.Is("SCOPE_IDENTITY")) && !items[i].Any(x => x.Is("CAST")))
                { cols[i].Kind = Kind.Decimal; cols[i].Precision = 38; cols[i].Scale = 0; }
        }
        #endregion

        #region results
        static void writeResult(TokenWriter w, Column[] cols, List<object[]> data)
        {
            w.Byte(0x81);
            w.UShort(cols.Length);
            foreach (Column c in cols)
            {
                w.Int(0);
                w.UShort(1);
                switch (c.Kind)
                {
                    case Kind.Int: w.Byte(0x26); w.Byte(c.Size); break;
                    case Kind.Bit: w.Byte(0x68); w.Byte(1); break;
                    case Kind.Float: w.Byte(0x6D); w.Byte(c.Size); break;
                    case Kind.Decimal: w.Byte(0x6A); w.Byte(c.DecimalSize); w.Byte(c.Precision); w.Byte(c.Scale); break;
                    case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                    case Kind.NVarChar: w.Byte(0xE7); w.UShort(c.Max ? 0xFFFF : 8000); w.Bytes(Collation); break;
                    case Kind.VarBinary: w.Byte(0xA5); w.UShort(c.Max ? 0xFFFF : 8000); break;
                }
                w.BVarchar(c.Name);
            }
            foreach (object[] row in data)
            {
                w.Byte(0xD1);
                for (int i = 0; i < cols.Length; i++) writeValue(w, cols[i], row[i]);
            }
        }

        static void writeValue(TokenWriter w, Column c, object v)
        {
            if (v == null)
            {
                if (c.Kind == Kind.NVarChar || c.Kind == Kind.VarBinary) { if (c.Max) w.Long(-1); else w.UShort(0xFFFF); }
                else w.Byte(0);
                return;
            }
            var inv = CultureInfo.InvariantCulture;
            if (c.Kind != Kind.NVarChar && c.Kind != Kind.VarBinary && c.Kind != Kind.DateTime && v is string && ((string)v).Trim() == "") v = 0L; // '' converts to 0
            switch (c.Kind)
            {
                case Kind.Int:
                    long l = v is string ? long.Parse((string)v, inv) : Convert.ToInt64(v, inv);
                    w.Byte(c.Size);
                    if (c.Size == 1) w.Byte((byte)l);
                    else if (c.Size == 2) w.UShort((int)l);
                    else if (c.Size == 4) w.Int((int)l);
                    else w.Long(l);
                    break;
                case Kind.Bit:
                    w.Byte(1);
                    w.Byte(v is string ? (((string)v).Equals("true", StringComparison.OrdinalIgnoreCase) || (string)v == "1" ? 1 : 0) : Convert.ToInt64(v, inv) != 0 ? 1 : 0);
                    break;
                case Kind.Float:
                    double d = Convert.ToDouble(v, inv);
                    w.Byte(c.Size);
                    if (c.Size == 4) w.Bytes(BitConverter.GetBytes((float)d)); else w.Bytes(BitConverter.GetBytes(d));
                    break;
                case Kind.Decimal:
                    decimal m = Math.Round(Convert.ToDecimal(v, inv), c.Scale, MidpointRounding.AwayFromZero);
                    var n = BigInteger.Parse(Math.Abs(m).ToString("F" + c.Scale, inv).Replace(".", ""), inv);
                    var bytes = new byte[c.DecimalSize - 1];
                    byte[] nb = n.ToByteArray();
                    Buffer.BlockCopy(nb, 0, bytes, 0, Math.Min(nb.Length, bytes.Length));
                    w.Byte(c.DecimalSize);
                    w.Byte(m < 0 ? 0 : 1);
                    w.Bytes(bytes);
                    break;
                case Kind.DateTime:
                    DateTime dt = v is DateTime ? (DateTime)v : parseDate(Convert.ToString(v, inv));
                    var basis = new DateTime(1900, 1, 1);
                    w.Byte(8);
                    w.Int((int)Math.Floor((dt - basis).TotalDays));
                    w.Int((int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case Kind.NVarChar:
                    string s = v is string ? (string)v : v is double ? ((double)v).ToString("R", inv) : v is DateTime ? TSql.FormatDate((DateTime)v) : Convert.ToString(v, inv);
                    writeBytes(w, c, Encoding.Unicode.GetBytes(s));
                    break;
                case Kind.VarBinary:
                    writeBytes(w, c, v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, inv)));
                    break;
            }
        }

        static void writeBytes(TokenWriter w, Column c, byte[] b)
        {
            if (!c.Max) { w.UShort(b.Length); w.Bytes(b); return; }
            w.Long(b.Length);
            if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
            w.Int(0);
        }

        static DateTime parseDate(string s)
        {
            if (s.Trim() == "") return new DateTime(1900, 1, 1);
            string iso = TSql.IsoDate(s);
            if (iso == null) throw new TdsError(241, "Conversion failed when converting date and/or time from character string.");
            return DateTime.ParseExact(iso, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
        #endregion
    }

    internal enum Kind { Unknown, Int, Bit, Float, Decimal, DateTime, NVarChar, VarBinary }

    /// <summary> A result column: its TDS type from the declared SQLite column type, else from the values. </summary>
    internal class Column
    {
        internal string Name;
        internal Kind Kind;
        internal int Size = 4;
        internal byte Precision = 18, Scale;
        internal bool Max;
        static readonly Regex isoRx = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}(\.\d+)?$");

        internal Column(string name, string decl)
        {
            Name = name ?? "";
            string d = (decl ?? "").ToLowerInvariant();
            Match pm = Regex.Match(d, @"\((\d+)\s*(?:,\s*(\d+))?\)");
            if (d.Contains("date") || d.Contains("time") && !d.Contains("timestamp")) Kind = Kind.DateTime;
            else if (d.Contains("bigint")) { Kind = Kind.Int; Size = 8; }
            else if (d.Contains("smallint")) { Kind = Kind.Int; Size = 2; }
            else if (d.Contains("tinyint")) { Kind = Kind.Int; Size = 1; }
            else if (d.Contains("int")) Kind = Kind.Int;
            else if (d.StartsWith("bit")) Kind = Kind.Bit;
            else if (d.Contains("float") || d.Contains("double")) { Kind = Kind.Float; Size = 8; }
            else if (d.Contains("real")) { Kind = Kind.Float; Size = 4; }
            else if (d.Contains("money")) { Kind = Kind.Decimal; Precision = 19; Scale = 4; }
            else if (d.Contains("decimal") || d.Contains("numeric"))
            {
                Kind = Kind.Decimal;
                if (pm.Success) { Precision = byte.Parse(pm.Groups[1].Value); Scale = pm.Groups[2].Success ? byte.Parse(pm.Groups[2].Value) : (byte)0; }
            }
            else if (d.Contains("binary") || d.Contains("image") || d.Contains("blob") || d.Contains("timestamp")) Kind = Kind.VarBinary;
            else if (d != "") Kind = Kind.NVarChar;
        }

        internal byte DecimalSize { get { return (byte)(Precision <= 9 ? 5 : Precision <= 19 ? 9 : Precision <= 28 ? 13 : 17); } }

        /// <summary> Picks the type of an expression column from its values; long texts and blobs go as (max). </summary>
        internal void Settle(IEnumerable<object> values)
        {
            var vals = values.Where(v => v != null).ToList();
            if (Kind == Kind.Unknown)
            {
                if (vals.Count == 0) Kind = Kind.Int;
                else if (vals.All(v => v is long || v is int)) { Kind = Kind.Int; Size = vals.All(v => Convert.ToInt64(v) >= int.MinValue && Convert.ToInt64(v) <= int.MaxValue) ? 4 : 8; }
                else if (vals.All(v => v is long || v is int || v is double)) { Kind = Kind.Float; Size = 8; }
                else if (vals.All(v => v is string && isoRx.IsMatch((string)v))) Kind = Kind.DateTime;
                else if (vals.All(v => v is byte[])) Kind = Kind.VarBinary;
                else Kind = Kind.NVarChar;
            }
            if (Kind == Kind.NVarChar) Max = vals.Any(v => Convert.ToString(v, CultureInfo.InvariantCulture).Length > 4000);
            if (Kind == Kind.VarBinary) Max = vals.Any(v => (v as byte[] ?? new byte[0]).Length > 8000);
        }
    }
}
