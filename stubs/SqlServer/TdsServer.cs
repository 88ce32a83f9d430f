// Stand-in for SQL Server for this project's tests (not a SQL Server): the TDS side. It answers PRELOGIN
// (encryption not supported), LOGIN7, SQL batches and RPC requests (stored procedure by name, sp_executesql)
// the way the System.Data.SqlClient of Mono 6.8 expects, one thread per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        readonly int port;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        volatile bool stopping;

        /// <summary> Serializes the work on the SQLite files (one request at a time). </summary>
        internal readonly object Gate = new object();
        internal readonly string DataDir;

        public int Port { get; private set; }

        public TdsServer(int port, string dataDir)
        {
            this.port = port;
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(acceptLoop) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        public void Stop()
        {
            stopping = true;
            try { listener.Stop(); } catch { }
            lock (clients)
            {
                foreach (TcpClient c in clients) try { c.Close(); } catch { }
                clients.Clear();
            }
        }

        void acceptLoop()
        {
            while (!stopping)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch { break; }
                lock (clients) clients.Add(c);
                new Thread(() =>
                {
                    try { new Session(this, c).Run(); }
                    catch { }
                    finally { lock (clients) clients.Remove(c); try { c.Close(); } catch { } }
                }) { IsBackground = true, Name = "tds-session" }.Start();
            }
        }
    }

    /// <summary> An error the stand-in reports to the client as an ERROR token. </summary>
    public class TdsError : Exception
    {
        public readonly int Number;
        public TdsError(int number, string message) : base(message) { Number = number; }
    }

    /// <summary> One client connection. </summary>
    internal partial class Session
    {
        const byte PT_SQLBATCH = 1, PT_REPLY = 4, PT_RPC = 3, PT_ATTENTION = 6, PT_LOGIN7 = 0x10, PT_PRELOGIN = 0x12;
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly TdsServer server;
        readonly TcpClient client;
        readonly NetworkStream stream;
        int packetSize = 4096;
        string loginDb = "master";

        internal Session(TdsServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            stream = client.GetStream();
        }

        internal void Run()
        {
            try
            {
                byte status;
                byte[] msg;
                int type;
                while ((type = readMessage(out msg, out status)) >= 0)
                {
                    var w = new TokenWriter();
                    if ((status & 0x18) != 0) resetSession(w);
                    try
                    {
                        switch (type)
                        {
                            case PT_PRELOGIN: preLogin(w); break;
                            case PT_LOGIN7: login(msg, w); break;
                            case PT_SQLBATCH:
                                lock (server.Gate) runBatch(Encoding.Unicode.GetString(msg, skipHeaders(msg), msg.Length - skipHeaders(msg)), w);
                                break;
                            case PT_RPC: lock (server.Gate) runRpc(msg, w); break;
                            // The request is acknowledged but nothing is cancelled, because a
                            // message is read only after the previous reply has been written.
                            case PT_ATTENTION: w.Done(TokenWriter.DONE, 0x20, 0, 0); break;
                            default: throw new TdsError(50000, "Request type " + type + " is not supported by the SQL Server stand-in.");
                        }
                    }
                    catch (Exception e)
                    {
                        // Tokens the request had already written are discarded. Every exception
                        // reaching this point is sent as number 50000, while SQL Server sends the
                        // error's own number.
                        w = new TokenWriter();
                        w.Error(50000, e.Message);
                        w.Done(TokenWriter.DONE, 2, 0, 0);
                    }
                    writeMessage(w.ToArray());
                }
            }
            finally { closeDatabases(); }
        }

        #region packets
        int readMessage(out byte[] msg, out byte status)
        {
            var ms = new MemoryStream();
            var head = new byte[8];
            int type = -1;
            status = 0;
            msg = null;
            while (true)
            {
                if (!readFull(head, 8)) return -1;
                if (type < 0) { type = head[0]; status = head[1]; }
                int len = (head[2] << 8) | head[3];
                var body = new byte[len - 8];
                if (!readFull(body, body.Length)) return -1;
                ms.Write(body, 0, body.Length);
                if ((head[1] & 1) != 0) break;
            }
            msg = ms.ToArray();
            return type;
        }

        bool readFull(byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(buf, got, count - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        void writeMessage(byte[] data)
        {
            int max = packetSize - 8, pos = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - pos);
                bool last = pos + n >= data.Length;
                var pk = new byte[n + 8];
                pk[0] = PT_REPLY;
                pk[1] = (byte)(last ? 1 : 0);
                pk[2] = (byte)((n + 8) >> 8);
                pk[3] = (byte)(n + 8);
                pk[5] = 0x33;
                pk[6] = id++;
                Buffer.BlockCopy(data, pos, pk, 8, n);
                stream.Write(pk, 0, pk.Length);
                pos += n;
            } while (pos < data.Length);
        }

        static int skipHeaders(byte[] msg)
        {
            return msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
        }
        #endregion

        #region login
        void preLogin(TokenWriter w)
        {
            // options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS; then the terminator
            byte[][] vals = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] ids = { 0, 1, 2, 4 };
            int off = ids.Length * 5 + 1;
            for (int i = 0; i < ids.Length; i++)
            {
                w.Byte(ids[i]);
                w.UShortBE(off);
                w.UShortBE(vals[i].Length);
                off += vals[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] v in vals) w.Bytes(v);
        }

        void login(byte[] m, TokenWriter w)
        {
            int reqSize = BitConverter.ToInt32(m, 8);
            int ib = BitConverter.ToUInt16(m, 68), cch = BitConverter.ToUInt16(m, 70);
            string db = cch > 0 ? Encoding.Unicode.GetString(m, ib, cch * 2) : "";
            if (db != "") loginDb = db;
            if (reqSize >= 512 && reqSize <= 32767) packetSize = reqSize;
            useDatabase(loginDb, w);
            w.EnvChange(4, packetSize.ToString(), packetSize.ToString());
            w.EnvChangeBytes(7, Collation);
            // LOGINACK: interface SQL, TDS 7.4, program name, version 11.0
            var ack = new TokenWriter();
            ack.Byte(1);
            // TDS 7.4 and version 11.0 are always sent, whatever the client asked for. SQL Server
            // answers with a TDS version both sides support.
            ack.Bytes(new byte[] { 0x74, 0, 0, 4 });
            ack.BVarchar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
            byte[] a = ack.ToArray();
            w.Byte(0xAD);
            w.UShort(a.Length);
            w.Bytes(a);
            w.Done(TokenWriter.DONE, 0, 0, 0);
        }

        void resetSession(TokenWriter w)
        {
            // Only NOCOUNT and the database are reset. SQL Server's connection reset also drops
            // temporary tables and restores SET options.
            noCount = false;
            if (!string.Equals(currentDb, loginDb, StringComparison.OrdinalIgnoreCase)) useDatabase(loginDb, w);
            w.Byte(0xE3); w.UShort(3); w.Byte(18); w.Byte(0); w.Byte(0);
        }
        #endregion

        #region RPC
        void runRpc(byte[] m, TokenWriter w)
        {
            var r = new ParamReader(m, skipHeaders(m));
            string proc;
            int nameLen = r.UShort();
            if (nameLen == 0xFFFF)
            {
                int id = r.UShort();
                proc = id == 10 ? "sp_executesql" : "#" + id;
            }
            else proc = r.Chars(nameLen);
            r.UShort(); // option flags
            var args = new List<KeyValuePair<string, object>>();
            while (!r.End && r.Peek != 0x80 && r.Peek != 0xFF)
            {
                string name = r.Chars(r.Byte());
                r.Byte(); // status flags
                args.Add(new KeyValuePair<string, object>(name, r.Value()));
            }
            runProcedureRequest(proc, args, w);
        }
        #endregion
    }

    /// <summary> Reads the typed parameters of an RPC request. </summary>
    internal class ParamReader
    {
        readonly byte[] b;
        int p;
        internal ParamReader(byte[] b, int p) { this.b = b; this.p = p; }
        internal bool End { get { return p >= b.Length; } }
        internal byte Peek { get { return b[p]; } }
        internal byte Byte() { return b[p++]; }
        internal int UShort() { int v = BitConverter.ToUInt16(b, p); p += 2; return v; }
        internal int Int() { int v = BitConverter.ToInt32(b, p); p += 4; return v; }
        internal string Chars(int n) { string s = Encoding.Unicode.GetString(b, p, n * 2); p += n * 2; return s; }
        byte[] take(int n) { var r = new byte[n]; Buffer.BlockCopy(b, p, r, 0, n); p += n; return r; }

        internal object Value()
        {
            byte t = Byte();
            switch (t)
            {
                case 0x30: return Byte();
                case 0x32: return Byte() != 0;
                case 0x34: return (short)UShort();
                case 0x38: return Int();
                case 0x7F: { long v = BitConverter.ToInt64(b, p); p += 8; return v; }
                case 0x3E: { double v = BitConverter.ToDouble(b, p); p += 8; return v; }
                case 0x3B: { float v = BitConverter.ToSingle(b, p); p += 4; return v; }
                case 0x3D: return dateTime(8);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        Byte(); // max length
                        int len = Byte();
                        if (len == 0) return null;
                        if (t == 0x26) { long v = len == 1 ? b[p] : len == 2 ? BitConverter.ToInt16(b, p) : len == 4 ? BitConverter.ToInt32(b, p) : BitConverter.ToInt64(b, p); p += len; return len == 8 ? (object)v : (int)v; }
                        if (t == 0x68) return Byte() != 0;
                        if (t == 0x6D) { object v = len == 4 ? (object)BitConverter.ToSingle(b, p) : BitConverter.ToDouble(b, p); p += len; return v; }
                        if (t == 0x6E) { long v = len == 4 ? BitConverter.ToInt32(b, p) : ((long)BitConverter.ToInt32(b, p) << 32) | BitConverter.ToUInt32(b, p + 4); p += len; return v / 10000m; }
                        if (t == 0x24) return new Guid(take(16));
                        return dateTime(len);
                    }
                case 0x6A: case 0x6C:
                    {
                        Byte(); int scale; Byte(); scale = Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        bool pos = Byte() == 1;
                        var mag = new byte[len];
                        Buffer.BlockCopy(b, p, mag, 0, len - 1); p += len - 1;
                        decimal d = (decimal)new System.Numerics.BigInteger(mag);
                        for (int i = 0; i < scale; i++) d /= 10;
                        return pos ? d : -d;
                    }
                case 0x28:
                    {
                        int len = Byte();
                        if (len == 0) return null;
                        int days = b[p] | (b[p + 1] << 8) | (b[p + 2] << 16); p += 3;
                        return new DateTime(1, 1, 1).AddDays(days);
                    }
                case 0x29: case 0x2A: case 0x2B:
                    {
                        int scale = Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        int tl = len - (t == 0x29 ? 0 : 3) - (t == 0x2B ? 2 : 0);
                        var tb = new byte[8]; Buffer.BlockCopy(b, p, tb, 0, tl); p += tl;
                        long ticks = BitConverter.ToInt64(tb, 0);
                        for (int i = scale; i < 7; i++) ticks *= 10;
                        if (t == 0x29) return new TimeSpan(ticks);
                        int days = b[p] | (b[p + 1] << 8) | (b[p + 2] << 16); p += 3;
                        if (t == 0x2B) p += 2;
                        return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = UShort();
                        bool text = t != 0xA5 && t != 0xAD;
                        if (text) p += 5;
                        byte[] data;
                        if (max == 0xFFFF) data = plp();
                        else { int len = UShort(); data = len == 0xFFFF ? null : take(len); }
                        if (data == null) return null;
                        if (!text) return data;
                        // Varchar data is decoded with Encoding.Default, not with the code page of
                        // a collation as in SQL Server.
                        return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Default.GetString(data);
                    }
                case 0x63: case 0x23: case 0x22:
                    {
                        Int();
                        if (t != 0x22) p += 5;
                        int len = Int();
                        if (len == -1) return null;
                        byte[] data = take(len);
                        return t == 0x22 ? (object)data : t == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Default.GetString(data);
                    }
            }
            throw new TdsError(8016, "Parameter type 0x" + t.ToString("X2") + " is not supported by the SQL Server stand-in.");
        }

        object dateTime(int len)
        {
            var basis = new DateTime(1900, 1, 1);
            if (len == 4) { int d = UShort(), mins = UShort(); return basis.AddDays(d).AddMinutes(mins); }
            int days = Int();
            uint ticks = BitConverter.ToUInt32(b, p); p += 4;
            return basis.AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
        }

        byte[] plp()
        {
            ulong total = BitConverter.ToUInt64(b, p); p += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int n = Int();
                if (n == 0) break;
                ms.Write(b, p, n); p += n;
            }
            return ms.ToArray();
        }
    }

    /// <summary> Builds a reply message from TDS tokens. </summary>
    internal class TokenWriter
    {
        internal const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        readonly MemoryStream ms = new MemoryStream();
        int lastDone = -1;

        internal byte[] ToArray() { return ms.ToArray(); }
        internal void Byte(int v) { ms.WriteByte((byte)v); }
        internal void Bytes(byte[] v) { ms.Write(v, 0, v.Length); }
        internal void UShort(int v) { Byte(v); Byte(v >> 8); }
        internal void UShortBE(int v) { Byte(v >> 8); Byte(v); }
        internal void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        internal void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        internal void BVarchar(string s) { s = s ?? ""; Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        internal void USVarchar(string s) { s = s ?? ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        /// <summary> DONE, DONEPROC or DONEINPROC; status 1 = more, 2 = error, 0x10 = count valid. </summary>
        internal void Done(byte token, int status, int curCmd, long count)
        {
            lastDone = token == DONE ? (int)ms.Length : -1;
            Byte(token); UShort(status); UShort(curCmd); Long(count);
        }

        /// <summary> The last token is a DONE: clear its "more" bit, else end with a final DONE. </summary>
        internal void FinishBatch(bool error)
        {
            if (lastDone >= 0 && lastDone + 13 == ms.Length)
            {
                byte[] buf = ms.GetBuffer();
                buf[lastDone + 1] = (byte)((buf[lastDone + 1] & ~1) | (error ? 2 : 0));
            }
            else Done(DONE, error ? 2 : 0, 0, 0);
        }

        internal void Error(int number, string message)
        {
            var e = new TokenWriter();
            e.Int(number); e.Byte(1); e.Byte(16);
            e.USVarchar(message); e.BVarchar("standin"); e.BVarchar(""); e.Int(1);
            byte[] a = e.ToArray();
            Byte(0xAA); UShort(a.Length); Bytes(a);
        }

        internal void EnvChange(int type, string newValue, string oldValue)
        {
            var e = new TokenWriter();
            e.Byte(type); e.BVarchar(newValue); e.BVarchar(oldValue);
            byte[] a = e.ToArray();
            Byte(0xE3); UShort(a.Length); Bytes(a);
        }

        internal void EnvChangeBytes(int type, byte[] newValue)
        {
            Byte(0xE3); UShort(3 + newValue.Length); Byte(type); Byte(newValue.Length); Bytes(newValue); Byte(0);
        }

        internal void ReturnStatus(int v) { Byte(0x79); Int(v); }
    }
}
