using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace ZalviTo.Tests
{
    /// <summary>
    /// The ASP.NET host for the web tests: Debian's xsp4 4.2 stops at start under Mono 6.8 (its
    /// classes need Mono.Security.Protocol.Tls, which Mono 6.8 no longer has), so the pages under
    /// WebHost/ run in System.Web's own ApplicationHost, fed by an HttpListener on 127.0.0.1.
    /// </summary>
    public sealed class AspNetHost : IDisposable
    {
        public readonly string Root;
        public readonly string Url;
        readonly HttpListener listener = new HttpListener();
        readonly PageRunner runner;

        /// <summary>
        /// The pages and both assemblies are copied into a fresh folder. ApplicationHost creates
        /// PageRunner in the new domain, which loads it from Root/bin, so the copy must come first.
        /// </summary>
        public AspNetHost()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Root = TempDir.Create("web");
            foreach (string f in Directory.GetFiles(Path.Combine(bin, "WebHost")))
                File.Copy(f, Path.Combine(Root, Path.GetFileName(f)));
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            foreach (string dll in new[] { "ZalviTo.dll", "ZalviTo.Tests.dll" })
                File.Copy(Path.Combine(bin, dll), Path.Combine(Root, "bin", dll));
            runner = (PageRunner)ApplicationHost.CreateApplicationHost(typeof(PageRunner), "/", Root);
            int port = LoopbackServer.FreePort();
            // HttpListener needs a prefix that ends in "/".
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // The thread is a background one, so it does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                // Requests are answered on the pool so a slow page does not stop the next one from
                // being accepted.
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var body = new MemoryStream();
            // The body is read in full up front because the worker request reports it as entirely
            // preloaded.
            req.InputStream.CopyTo(body);
            var headers = new List<string>();
            // Headers are flattened into name, value pairs of plain strings, so they cross the
            // domain boundary by value.
            foreach (string k in req.Headers.AllKeys) { headers.Add(k); headers.Add(req.Headers[k]); }
            int status;
            string[] outHeaders;
            byte[] reply = runner.Run(req.HttpMethod, req.Url.AbsolutePath.TrimStart('/'), req.Url.Query.TrimStart('?'),
                body.ToArray(), headers.ToArray(), req.RemoteEndPoint.Address.ToString(), req.Url.Port, out status, out outHeaders);
            var res = ctx.Response;
            res.StatusCode = status;
            // Content-Length and Transfer-Encoding are skipped because the listener frames the
            // response from the bytes written.
            for (int i = 0; i + 1 < outHeaders.Length; i += 2)
                if (outHeaders[i] != "Content-Length" && outHeaders[i] != "Transfer-Encoding") res.AppendHeader(outHeaders[i], outHeaders[i + 1]);
            res.OutputStream.Write(reply, 0, reply.Length);
            res.Close();
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(Root, true);
            // ASP.NET compiles into a folder outside Root, so that folder is removed separately.
            // The runner must still be reachable at this point.
            Directory.Delete(runner.CompiledPages(), true);
        }
    }

    /// <summary>Runs one request in the ASP.NET application domain.</summary>
    public class PageRunner : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps the cross-domain proxy alive for the whole run. Otherwise an idle
        /// lease could expire between tests.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        /// <summary>The folder ASP.NET compiles the pages into.</summary>
        public string CompiledPages() { return AppDomain.CurrentDomain.SetupInformation.DynamicBase; }

        public byte[] Run(string verb, string page, string query, byte[] body, string[] headers, string remote, int port,
            out int status, out string[] outHeaders)
        {
            var wr = new Request(verb, page, query, body, headers, remote, port);
            HttpRuntime.ProcessRequest(wr);
            // The request may finish asynchronously. After at most 20 seconds, whatever status and
            // output exist so far are returned.
            wr.Done.WaitOne(20000);
            status = wr.Status;
            outHeaders = wr.OutHeaders.ToArray();
            return wr.Output.ToArray();
        }

        class Request : SimpleWorkerRequest
        {
            readonly string verb, remote;
            readonly byte[] body;
            readonly string[] headers;
            readonly int port;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public readonly MemoryStream Output = new MemoryStream();
            public readonly List<string> OutHeaders = new List<string>();
            /// <summary>
            /// The status stays 200 unless SendStatus is called.
            /// </summary>
            public int Status = 200;

            public Request(string verb, string page, string query, byte[] body, string[] headers, string remote, int port)
                : base(page, query, TextWriter.Null)
            {
                this.verb = verb; this.body = body; this.headers = headers; this.remote = remote; this.port = port;
            }

            /// <summary>
            /// The search ignores case and the first match wins. It gives null when the header is
            /// absent.
            /// </summary>
            string Header(string name)
            {
                for (int i = 0; i + 1 < headers.Length; i += 2)
                    if (string.Equals(headers[i], name, StringComparison.OrdinalIgnoreCase)) return headers[i + 1];
                return null;
            }

            public override string GetHttpVerbName() { return verb; }
            public override string GetRemoteAddress() { return remote; }
            public override string GetServerName() { return "127.0.0.1"; }
            public override int GetLocalPort() { return port; }
            public override string GetKnownRequestHeader(int index) { return Header(GetKnownRequestHeaderName(index)); }
            public override string GetUnknownRequestHeader(string name) { return Header(name); }
            /// <summary>
            /// Only headers without a known index are listed here; known ones come through
            /// GetKnownRequestHeader.
            /// </summary>
            public override string[][] GetUnknownRequestHeaders()
            {
                var list = new List<string[]>();
                for (int i = 0; i + 1 < headers.Length; i += 2)
                    if (GetKnownRequestHeaderIndex(headers[i]) < 0) list.Add(new[] { headers[i], headers[i + 1] });
                return list.ToArray();
            }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int GetTotalEntityBodyLength() { return body.Length; }
            /// <summary>
            /// This is never needed because the whole body is preloaded.
            /// </summary>
            public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
            public override void SendKnownResponseHeader(int index, string value) { OutHeaders.Add(GetKnownResponseHeaderName(index)); OutHeaders.Add(value); }
            public override void SendUnknownResponseHeader(string name, string value) { OutHeaders.Add(name); OutHeaders.Add(value); }
            public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
            public override void EndOfRequest() { Done.Set(); }
        }
    }
}
