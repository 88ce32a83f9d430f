using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZalviTo;
using ZalviTo.Ftp;

namespace ZalviTo.Tests
{
    /// <summary>A loopback server run as a child process, stopped on Dispose.</summary>
    public sealed class LoopbackServer : IDisposable
    {
        public readonly int Port;
        readonly Process process;

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Starts file with args ({0} = a free port) and waits until the port answers.</summary>
        public LoopbackServer(string file, string args, int waitMs = 20000)
        {
            Port = FreePort();
            var psi = new ProcessStartInfo(file, string.Format(args, Port))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var until = DateTime.Now.AddMilliseconds(waitMs);
            while (DateTime.Now < until && !process.HasExited)
            {
                try { using (var c = new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            Dispose();
            throw new InvalidOperationException(file + " did not listen on " + Port);
        }

        public void Dispose()
        {
            try { if (!process.HasExited) { process.Kill(); process.WaitForExit(5000); } } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    public static class TempDir
    {
        public static string Create(string tag)
        {
            string dir = Path.Combine(Path.GetTempPath(), "zalvito_" + tag + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    public class NetTests : IDisposable
    {
        readonly string dir = TempDir.Create("net");

        public void Dispose() { Directory.Delete(dir, true); }

        static byte[] Data(int n)
        {
            var b = new byte[n];
            for (int i = 0; i < n; i++) b[i] = (byte)(i * 7);
            return b;
        }

        LoopbackServer HttpServer(string root)
        {
            return new LoopbackServer("/usr/bin/python3", "-m http.server {0} --bind 127.0.0.1 --directory " + root);
        }

        // pyftpdlib refuses SIZE before a TYPE command, and FtpWebRequest sends TYPE only before
        // a transfer, so SIZE switches the session to binary first; the rest is `python3 -m pyftpdlib`.
        const string PyFtpd = "-c \"import sys, runpy; from pyftpdlib.handlers import FTPHandler as H; s = H.ftp_SIZE; "
            + "H.ftp_SIZE = lambda h, p: (setattr(h, '_current_type', 'i'), s(h, p))[1]; runpy.run_module('pyftpdlib', run_name='__main__')\" ";

        static LoopbackServer FtpServer(string root)
        {
            return new LoopbackServer("/usr/bin/python3", PyFtpd + "-i 127.0.0.1 -p {0} -w -u tester -P secret -d " + root);
        }

        static bool Download(NLWebDownloadAsync down, string url, string folder, string name, ref int progress)
        {
            var done = new ManualResetEvent(false);
            int p = 0;
            EventHandler end = (s, e) => done.Set(), prog = (s, e) => p++;
            down.OnTransferComplete += end; down.OnError += end; down.OnProgress += prog;
            Assert.Equal("", down.StartAsyncDownload(url, folder, name));
            bool ok = done.WaitOne(10000);
            down.OnTransferComplete -= end; down.OnError -= end; down.OnProgress -= prog;
            progress = p;
            return ok;
        }

        [Fact]
        public void DownloadsPageBytesImageAndFileWithProgress()
        {
            string root = Path.Combine(dir, "www");
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "page.html"), "<p>Dobrý den</p>", Encoding.UTF8);
            File.WriteAllBytes(Path.Combine(root, "data.bin"), Data(200000));
            using (var bmp = new Bitmap(3, 2)) { bmp.SetPixel(1, 1, Color.Red); bmp.Save(Path.Combine(root, "pic.png")); }

            using (var server = HttpServer(root))
            {
                string url = "http://127.0.0.1:" + server.Port + "/";
                Assert.Equal("<p>Dobrý den</p>", NLWebDownload.DownloadWebPage(url + "page.html"));
                Assert.Equal(Data(200000), NLWebDownload.DownloadWebPageAsBytes(url + "data.bin"));
                using (Image img = NLWebDownload.DownloadImage(url + "pic.png"))
                    Assert.Equal(new Size(3, 2), img.Size);

                var down = new NLWebDownloadAsync { DownloadBufferSize = 8192 };
                int progress = 0;
                Assert.True(Download(down, url + "data.bin", dir, "a.bin", ref progress));
                Assert.Equal(Data(200000), File.ReadAllBytes(Path.Combine(dir, "a.bin")));
                Assert.True(progress > 1);
                Assert.Equal(100, down.DownloadPercentComplete, 1);
                // a second download on the same instance
                Assert.True(Download(down, url + "page.html", dir, "b.html", ref progress));
                Assert.Equal("<p>Dobrý den</p>", File.ReadAllText(Path.Combine(dir, "b.html")));

                Assert.Equal(NLWebDownload.TextNoResponded, NLWebDownload.DownloadWebPage(url + "missing.html"));
            }
        }

        [Fact]
        public void ChunkedReplyComesBackWhole()
        {
            int port = LoopbackServer.FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                listener.BeginGetContext(ar =>
                {
                    var ctx = listener.EndGetContext(ar);
                    ctx.Response.SendChunked = true;
                    byte[] b = Data(5000);
                    ctx.Response.OutputStream.Write(b, 0, 3000);
                    ctx.Response.OutputStream.Flush();
                    ctx.Response.OutputStream.Write(b, 3000, 2000);
                    ctx.Response.Close();
                }, null);
                Assert.Equal(Data(5000), NLWebDownload.DownloadWebPageAsBytes("http://127.0.0.1:" + port + "/x"));
            }
        }

        [Fact]
        public void LoginAndPasswordAreTakenFromTheHostPartOnly()
        {
            string url = "http://jan:tajne@host.cz/a", login, pass;
            Assert.True(NLWebDownload.AcquireLoginPass(ref url, true, out login, out pass));
            Assert.Equal("http://host.cz/a jan tajne", url + " " + login + " " + pass);
            // an at-sign in the path of an address without a login
            foreach (string noLogin in new[] { "http://host.cz/mail@home", "http://host.cz:8080/mail@home" })
            {
                url = noLogin;
                Assert.False(NLWebDownload.AcquireLoginPass(ref url, true, out login, out pass));
                Assert.Equal(noLogin + "  ", url + " " + login + " " + pass);
            }
        }

        [Fact]
        public void XmlScriptsDownloadInTheirEncodingOneAfterAnother()
        {
            int port = LoopbackServer.FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                byte[] xml = Encoding.GetEncoding(1250).GetBytes("<a>Dobrý den</a>");
                new Thread(() =>
                {
                    try { while (true) { var ctx = listener.GetContext(); ctx.Response.ContentLength64 = xml.Length; ctx.Response.OutputStream.Write(xml, 0, xml.Length); ctx.Response.Close(); } }
                    catch { }
                }) { IsBackground = true }.Start();
                // the replies keep their connection open; more downloads than the two connections a host
                // gets pass only when each download gives its connection back
                for (int i = 0; i < 3; i++)
                    Assert.Equal("Dobrý den", NLWebDownload.DownloadXmlScript("http://127.0.0.1:" + port + "/a.xml", null, null, Encoding.GetEncoding(1250))?.DocumentElement.InnerText);
            }
        }

        [Fact]
        public void FtpUploadListSizeDownloadRenameDeleteSyncAndAsync()
        {
            string ftpRoot = Path.Combine(dir, "ftp");
            Directory.CreateDirectory(ftpRoot);
            File.WriteAllBytes(Path.Combine(dir, "up.bin"), Data(50000));
            using (var server = FtpServer(ftpRoot))
            using (var ftp = new NLFtpClient("ftp://127.0.0.1:" + server.Port + "/", "tester", "secret", 4096))
            {
                Assert.Equal("", ftp.UploadFile(Path.Combine(dir, "up.bin"), "up.bin"));
                Assert.Equal(new[] { "up.bin" }, ftp.GetDirectoryListSimple("/"));
                Assert.Equal(50000, ftp.GetFileSize("up.bin"));
                Assert.Equal("", ftp.DownloadFile("up.bin", Path.Combine(dir, "down.bin")));
                Assert.Equal(Data(50000), File.ReadAllBytes(Path.Combine(dir, "down.bin")));
                Assert.Equal("", ftp.RenameFile("up.bin", "moved.bin"));
                Assert.True(File.Exists(Path.Combine(ftpRoot, "moved.bin")));

                int ends = 0, fails = 0, progress = 0;
                ftp.OnFtpSuccessfullyEnd += (s, e) => ends++;
                ftp.OnFtpFailed += (s, e) => fails++;
                ftp.OnFtpProgress += (s, e) => progress++;
                ftp.UploadFileAsync(Path.Combine(dir, "up.bin"), "async.bin");
                ftp.WaitForAsyncOperation();
                ftp.DownloadFileAsync("async.bin", Path.Combine(dir, "async.bin"));
                ftp.WaitForAsyncOperation();
                Assert.Equal(Data(50000), File.ReadAllBytes(Path.Combine(dir, "async.bin")));
                Assert.Equal(2, ends);
                Assert.Equal(0, fails);
                Assert.True(progress > 2);

                Assert.Equal("", ftp.DeleteFile("moved.bin"));
                Assert.Equal(new[] { "async.bin" }, ftp.GetDirectoryListSimple("/"));
            }
        }

        [Fact]
        public void FailedTransfersReportOnlyFailure()
        {
            using (var server = FtpServer(dir))
            using (var ftp = new NLFtpClient("ftp://127.0.0.1:" + server.Port + "/", "tester", "wrong"))
            {
                int ends = 0, fails = 0;
                ftp.OnFtpSuccessfullyEnd += (s, e) => ends++;
                ftp.OnFtpFailed += (s, e) => fails++;
                ftp.DownloadFileAsync("none.bin", Path.Combine(dir, "none.bin"));
                ftp.WaitForAsyncOperation();
                Assert.Equal(new[] { 0, 1 }, new[] { ends, fails });
                Assert.Equal(-2, ftp.GetFileSize("none.bin"));
                Assert.False(ftp.IsSuccessfullyConnected);

                ftp.SetFtpClient("ftp://127.0.0.1:" + server.Port + "/", "tester", "secret");
                Assert.NotEqual("", ftp.DownloadFile("none.bin", Path.Combine(dir, "none.bin")));
                Assert.NotEqual("", ftp.DeleteFile("none.bin"));
                // a local file that does not exist leaves the remote file as it was, and makes none
                File.WriteAllBytes(Path.Combine(dir, "kept.bin"), Data(123));
                Assert.NotEqual("", ftp.UploadFile(Path.Combine(dir, "none.bin"), "kept.bin"));
                Assert.NotEqual("", ftp.UploadFile(Path.Combine(dir, "none.bin"), "new.bin"));
                Assert.Equal(Data(123), File.ReadAllBytes(Path.Combine(dir, "kept.bin")));
                Assert.False(File.Exists(Path.Combine(dir, "new.bin")));
            }
        }
    }
}
