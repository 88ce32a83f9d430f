using System;
using System.Collections;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using SqlServerStandIn;
using TelmeVelServer;
using Xunit;
using ZalviTo.TelmeVel;

namespace ZalviTo.Tests
{
    /// <summary>Starts the TelmeVel stand-in on a free loopback port with a fresh data folder.</summary>
    public class TelmeVelFixture : IDisposable
    {
        /// <summary>
        /// These are the fields of the first apps.txt line, written in this order and joined with
        /// "|".
        /// </summary>
        public const string App = "testapp", Pass = "apppass", Key = "123456789", Admin = "admin", AdminPass = "adminpass";
        public readonly string Data = Path.Combine(Path.GetTempPath(), "zalvito_telmevel_" + Guid.NewGuid().ToString("N"));
        public readonly TelmeVelStandIn Server;
        public readonly TdsServer Sql;
        public readonly string SqlConnection;

        public TelmeVelFixture()
        {
            Directory.CreateDirectory(Data);
            // A second app, nextapp, serves the updater test.
            File.WriteAllText(Path.Combine(Data, "apps.txt"), string.Join("|", App, Pass, Key, Admin, AdminPass) + "\nnextapp|nextpass|nextkey|a|b\n");
            // Each news line holds the app, a version number, a date, a title, a file name, a
            // number and a description. Texts use [lang]…[/] sections. testapp has two versions,
            // and its newest points to patch.vpa.
            File.WriteAllText(Path.Combine(Data, "news.txt"), "testapp|100020000|2026-01-02|[en]Second[/]|patch.vpa|0|[cz]Opravy[/][en]Fixes[/]\n"
                + "testapp|100010000|2025-05-01|[en]First[/]||0|[en]Old[/]\nnextapp|100020000|2026-02-03|[en]Second[/]|next.vpa|0|[en]New[/]\n");
            File.WriteAllText(Path.Combine(Data, "patch.vpa"), "patch bytes");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Sql = new TdsServer(0, Path.Combine(Data, "sql"));
            Sql.Start();
            SqlConnection = "server=127.0.0.1," + Sql.Port + ";database=telmevel;user id=tester;password=secret;Connect Timeout=10";
            Server = new TelmeVelStandIn(port, Data, SqlConnection);
            Server.Start();
            // Connection checks ping only the loopback address.
            NLWebDownload.PingAddresses = "127.0.0.1";
            // With false, the URL is set without being tested, as NoServerAtTheUrl shows with a
            // dead URL.
            Client().SetZenteZaServerUrl(Server.Url, false);
            // for the updaters the tests start (ZenteZa.exe finding the new version itself)
            Environment.SetEnvironmentVariable("ZENTEZA_SERVER_URL", Server.Url);
        }

        /// <summary>
        /// The default version is the older news entry, so a newer version is on offer.
        /// </summary>
        public NLTelmeVel Client(int version = 100010000, string key = Key)
        {
            return new NLTelmeVel(App, Pass, version, key);
        }

        public ZenteZaUser Executor() { return ZenteZaUser.CreateExecutor(App, Admin, AdminPass); }

        public void Dispose()
        {
            Server.Stop();
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            Sql.Stop();
            Directory.Delete(Data, true);
        }
    }

    [CollectionDefinition("TelmeVel")]
    public class TelmeVelCollection : ICollectionFixture<TelmeVelFixture> { }

    [Collection("TelmeVel")]
    public class TelmeVelTests
    {
        readonly TelmeVelFixture fx;
        public TelmeVelTests(TelmeVelFixture fx) { this.fx = fx; }

        // Closes each modal dialog (message box) the call opens with the given answer.
        static T Answering<T>(DialogResult answer, Func<T> call)
        {
            // A Windows Forms timer ticks on this thread, and a modal dialog keeps pumping this
            // thread's messages. Tick therefore runs while the call is still waiting.
            using (Timer t = new Timer { Interval = 200 })
            {
                // The open forms are copied to a list first, because setting DialogResult closes a
                // form.
                t.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = answer; };
                t.Start();
                return call();
            }
        }

        // The processes whose command line names the folder (the updaters a test started there), ended by their id.
        static int EndStartedIn(string dir)
        {
            int n = 0;
            // Every numeric folder under /proc is one process, and its cmdline file holds the
            // command line.
            foreach (string proc in Directory.GetDirectories("/proc").Where(d => Path.GetFileName(d).All(char.IsDigit)))
            {
                try
                {
                    if (!File.ReadAllText(Path.Combine(proc, "cmdline")).Contains(dir)) continue;
                    Process.GetProcessById(int.Parse(Path.GetFileName(proc))).Kill();
                    n++;
                }
                catch (Exception) { }
            }
            return n;
        }

        static string Arg(string args, string name)
        {
            // The value follows "/" and the name directly, with no separator.
            string a = args.Split(' ').First(x => x.StartsWith("/" + name));
            string value = a.Substring(name.Length + 1);
            // The values of appname, startafter and appkey are encrypted. They are decoded with
            // the client's private static CRYPT_STRING2, which is read by reflection.
            return "appname startafter appkey".Contains(name)
                ? NLCrypts.GetDecryptCA24R11_String(value, (string)typeof(NLTelmeVel).GetField("CRYPT_STRING2", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                : value;
        }

        [Fact]
        public void NewVersionIsOfferedAndTheUpdaterStarted()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zalvito_offer_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The updater and the library are copied into the folder, because the client starts
            // ZenteZa.exe from there.
            foreach (string f in new[] { "ZenteZa.exe", "ZalviTo.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(dir, f));
            string cfg = Path.Combine(dir, NLTelmeVel.FILE_ZENTEZA_CFG);
            // A "sleep" process stands in for the parent application. Its name and id must come
            // back in the startafter and mpid arguments.
            Process mother = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false });
            NLTelmeVel tv = fx.Client();
            string offered = null;
            tv.OnNewVersionTested += (s, e) => offered = (string)s;
            try
            {
                // The offer dialog is answered Yes. The call then writes the config file and
                // starts the updater, and the event reports the offered file.
                Assert.True(Answering(DialogResult.Yes, () => tv.TestNewVersionForm(100010000, dir, "Demo app", false, langVersion: "en", runAsAdmin: false, myMotherProcess: mother)));
                Assert.Contains("patch.vpa", offered);
                Assert.True(File.Exists(cfg));
                string args = tv.DEBUG_LastCallArguments;
                Assert.Equal(new[] { "testapp*apppass", "100010000", "sleep", mother.Id.ToString(), TelmeVelFixture.Key, "en" },
                    new[] { Arg(args, "appname"), Arg(args, "appver"), Arg(args, "startafter"), Arg(args, "mpid"), Arg(args, "appkey"), Arg(args, "lang") });
                // EndZenteZaCfg returns an empty string on success and removes the config file.
                Assert.Equal("", tv.EndZenteZaCfg());
                Assert.False(File.Exists(cfg));

                // The library's example: nothing newer for this version, so no dialog; then the updater is started.
                NLTelmeVel current = fx.Client(100020000);
                // Nothing is newer than this version, so no dialog opens and the call returns
                // false without Answering.
                Assert.False(current.TestNewVersionForm(100020000, dir, "Demo app", false));
                Assert.Equal("", current.PrepareZenteZaCfg(dir, "Demo app (c)", null));
                Assert.Equal("Demo app (c)", new ZenteZaCfgFile(cfg).Title);
                Assert.Equal("", current.StartZenteZaExe(dir, null, null, null, 0));
                Assert.Equal("100020000", Arg(current.DEBUG_LastCallArguments, "appver"));
                // The started updater is found through its command line, which proves it was
                // launched.
                Assert.True(EndStartedIn(dir) > 0);
            }
            finally
            {
                EndStartedIn(dir);
                mother.Kill();
                Directory.Delete(dir, true);
            }
        }

        static bool WaitFor(Func<bool> done)
        {
            // This polls for up to 200 × 100 ms, which is 20 s. An IOException while the updater
            // holds a file counts as not done yet.
            for (int i = 0; i < 200; i++)
            {
                try { if (done()) return true; } catch (IOException) { }
                System.Threading.Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void TheUpdaterFindsDownloadsAndAppliesTheNewVersion()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zalvito_next_" + Guid.NewGuid().ToString("N"));
            string work = Path.Combine(dir, "work"), vpa = Path.Combine(fx.Data, "next.vpa");
            Directory.CreateDirectory(work);
            File.WriteAllText(Path.Combine(dir, "app.txt"), "old app");
            File.WriteAllText(Path.Combine(work, "app.txt"), "new app");
            // The package holds the new app.txt and a patch info entry for version 100020000. The
            // work folder is then deleted, so the new content exists only in next.vpa.
            NLVPAPacking pack = new NLVPAPacking(work, vpa, "pw");
            pack.AddFile(Path.Combine(work, "app.txt"));
            ZenteZaPatchData pdata = new ZenteZaPatchData(0, "1.2") { AppVersion = 100020000 };
            pdata.PatchedFiles.Add(new ZenteZaPatchItem(Path.Combine(work, "app.txt"), work, null));
            pack.AddBytes("pinfo.patch", pdata.WriteObjectBytes());
            pack.FinishPacking();
            Directory.Delete(work, true);
            foreach (string f in new[] { "ZenteZa.exe", "ZalviTo.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(dir, f));
            try
            {
                // No /patch: the updater asks the stand-in for news, downloads next.vpa beside the app and applies it.
                Assert.Equal("", new NLTelmeVel("nextapp", "nextpass", 100010000, "nextkey").StartZenteZaExe(dir, null, "pw", null, null, 0, NLTelmeVel.FILE_ZENTEZA_EXE, false, null, "en", false));
                // The updater replaced app.txt with the packed version.
                Assert.True(WaitFor(() => File.ReadAllText(Path.Combine(dir, "app.txt")) == "new app"));
                // After applying it, the updater removes the downloaded package.
                Assert.True(WaitFor(() => !File.Exists(Path.Combine(dir, "next.vpa"))));
            }
            finally
            {
                EndStartedIn(dir);
                Directory.Delete(dir, true);
                File.Delete(vpa);
            }
        }

        [Fact]
        public void FindsTheServerReadsItsVersionAndTestsTheConnection()
        {
            NLTelmeVel tv = fx.Client();
            Assert.Equal(fx.Server.Url, tv.FindTelmeVelServer(fx.Server.Url));
            Assert.Equal(1100, tv.GetTelmeVelServerVersion(fx.Server.Url));
            // With true, the URL is tested first, and it is stored only because the server
            // answers.
            Assert.True(tv.SetZenteZaServerUrl(fx.Server.Url, true));
            Assert.Equal(fx.Server.Url, NLTelmeVel.GetTelmeVelURL);
            Assert.True(tv.TestInternetConnection());
            string pings = NLWebDownload.PingAddresses;
            try
            {
                // a URL entry is pinged by its host
                NLWebDownload.PingAddresses = "http://127.0.0.1";
                Assert.True(NLWebDownload.CheckForInternetConnection());
            }
            finally { NLWebDownload.PingAddresses = pings; }
        }

        [Fact]
        public void VersionTextsBecomeVersionNumbers()
        {
            Assert.Equal(101123400, NLTelmeVel.CreateZenteZaVersion("1.1234"));
            // a part of three digits, or four with a leading zero, is two two-digit parts too
            Assert.Equal(101012300, NLTelmeVel.CreateZenteZaVersion("1.0123"));
            // A three-digit part splits the same way in the dotted text: 123 gives 1 and 23.
            Assert.Equal("1.1.23", NLTelmeVel.GetZenteZaVersion("1.123"));
        }

        [Fact]
        public void NewsSettingsAndDownloadUrl()
        {
            NLTelmeVel tv = fx.Client();
            // With these arguments the newest news entry for testapp is returned, and the
            // LastNews_ properties are filled from it. The "en" section of the description is
            // picked.
            Assert.NotEqual("", tv.GetNews(int.MinValue, true, "en"));
            Assert.Equal(100020000, tv.LastNews_UpdateVersion);
            Assert.Equal("Second", tv.LastNews_Titulek);
            Assert.Equal("Fixes", tv.LastNews_Popis);
            Assert.Equal(new DateTime(2026, 1, 2), tv.LastNews_Datum);
            // The download URL is the server's base URL followed by the file name from the news
            // line.
            Assert.Equal(fx.Server.BaseUrl + "patch.vpa", tv.LastNews_Url);
            // A client already at the newest version gets an empty string.
            Assert.Equal("", fx.Client(100020000).GetNews(int.MinValue));

            // The settings file is written here, after startup, and is still found.
            File.WriteAllText(Path.Combine(fx.Data, "settings.txt"), "max_users=12\n");
            Assert.Equal("12", tv.GetServerSettings("max_users", null));
            Assert.Equal(fx.Server.BaseUrl + "patch.vpa", tv.GetZenteZaDownloadUrl("patch.vpa"));
            // refused (wrong application password): no value, the reply kept
            NLTelmeVel badPass = new NLTelmeVel(TelmeVelFixture.App, "wrong pass", 100010000, TelmeVelFixture.Key);
            Assert.Equal(new[] { "", "" }, new[] { badPass.GetServerSettings("max_users", null), badPass.GetZenteZaDownloadUrl("patch.vpa") });
            Assert.NotEqual("", badPass.LAST_SERVER_RESPONSE);
            // The built URL really serves the file that was written into the data folder.
            Assert.Equal("patch bytes", NLWebDownload.DownloadWebPage(tv.GetZenteZaDownloadUrl("patch.vpa")));
        }

        [Fact]
        public void LogLineIsStored()
        {
            // An empty string means the log line was accepted.
            Assert.Equal("", fx.Client().SendToLog(ZenteZaLogLevels.Warning, "joe", "log place", "log detail"));
        }

        [Fact]
        public void ScoresAreSentAndListedBest()
        {
            NLTelmeVel tv = fx.Client();
            ZenteZaScoreItem low = new ZenteZaScoreItem { UserNick = "low", SessionId = "s1" };
            // SetScore puts the value in score slot 0.
            low.SetScore(0, 10);
            ZenteZaScoreItem high = new ZenteZaScoreItem { UserNick = "high", SessionId = "s2", GameID = "g" };
            high.SetScore(0, 99);
            ZenteZaScoreList back;
            Assert.Equal(NLTelmeVel.ERRCODE_OK, tv.SendScore(low.CreateTextData(false), 0, null, "scorecfg", out back));
            Assert.Equal(NLTelmeVel.ERRCODE_OK, tv.SendScore(high.CreateTextData(true), 5, "score0", "scorecfg", out back));
            // The list returned from the second send holds only "high", which ranks first.
            Assert.Equal(new[] { "high" }, back.Select(s => s.UserNick));
            Assert.Equal(1, back[0].Place);
#pragma warning disable 618
            Assert.Equal(NLTelmeVel.ERRCODE_OK, tv.SendScore("old", "info", "comm", "g", "scorecfg", 50, 7));
#pragma warning restore 618
            ZenteZaScoreList all = tv.GetScores(null, 10, "score0", "scorecfg");
            // All three are listed best first, by slot 0 score: 99, 50 and 10.
            Assert.Equal(new[] { "high", "old", "low" }, all.Select(s => s.UserNick));
            Assert.Equal(new[] { 1, 2, 3 }, all.Select(s => s.Place));
            // The last argument of the older overload lands in score slot 1 of "old".
            Assert.Equal(7, all[1].GetScore(1));
            Assert.Equal(TelmeVelFixture.App, all[0].App);

            high.ID = 42;
            // Text made with key "k" and parsed with the same key restores the ID, nick, session
            // and score.
            ZenteZaScoreItem copy = ZenteZaScoreItem.CreateFromTextData(high.CreateTextData(true, "k"), "k");
            Assert.Equal(new object[] { 42, "high", "s2", 99 }, new object[] { copy.ID, copy.UserNick, copy.SessionId, copy.GetScore(0) });
        }

        [Fact]
        public void MailLandsInThePickupFolder()
        {
            NLTelmeVel tv = fx.Client();
            Assert.Equal("", tv.SendEmail(fx.Executor(), "app@localhost", "joe@localhost", "mail subject", "mail body", false));
            // Single also checks that exactly one mail file was written.
            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(fx.Data, "mail")).Single());
            Assert.Contains("joe@localhost", mail);
            Assert.Contains("mail subject", mail);
            Assert.Contains("mail body", mail);
        }

        [Fact]
        public void UsersAreAddedUpdatedReadAndLoggedInAndOut()
        {
            NLTelmeVel tv = fx.Client();
            ZenteZaUser exec = fx.Executor();
            ZenteZaUser joe = new ZenteZaUser(tv, "joeuser", "joepw") { UserNick = "Joe", Lang = "en", AppSpace = tv.GetAppSpace(exec, "userspace") };
            // The executor's space lookup for "userspace" gives 1.
            Assert.Equal(1, joe.AppSpace);
            Assert.Equal("", tv.AddUser(exec, joe));

            ZenteZaUser got = tv.GetUser("joeuser", "joepw", true);
            Assert.Equal("Joe", got.UserNick);
            Assert.Equal((byte)ZenteZaUserLevel.User, got.UserLevel);

            // PrepareForUpdate is called before changing fields.
            got.PrepareForUpdate();
            got.UserNick = "Jo*seph";
            // The update also sets a new password, so later logins must use "joepw2".
            Assert.Equal("", tv.UpdateUser(exec, got, null, "joepw2"));

            ZenteZaUser logged = tv.LoginUser("joeuser", "joepw2");
            Assert.Equal("Jo*seph", logged.UserNick);
            Assert.Equal(got.ID, logged.ID);
            Assert.Equal("en", logged.Lang);
            Assert.Equal(new[] { "joeuser" }, tv.GetUsers(exec, 1).Select(u => u.Login));
            Assert.True(tv.LogoutUser(logged));
            // The session has already been closed, so a second logout returns false.
            Assert.False(tv.LogoutUser(logged));
        }

        [Fact]
        public void DataStoreAddsUpdatesGetsAndFinds()
        {
            NLTelmeVel tv = fx.Client();
            ZenteZaUser exec = fx.Executor();
            Assert.True(tv.DataStore_Add(exec, "fruits", "a", "apple"));
            // An optional fifth value can be stored with the entry, and Find returns it.
            Assert.True(tv.DataStore_Add(exec, "fruits", "b", "banana", "x"));
            // Adding a key that already exists is refused.
            Assert.False(tv.DataStore_Add(exec, "fruits", "a", "again"));
            Assert.True(tv.DataStore_Update(exec, "fruits", "a", "apricot"));
            Assert.Equal("apricot", tv.DataStore_Get("fruits", "a"));
            Assert.Equal("", tv.DataStore_Get("fruits", "c"));
            NLArraySquare found = tv.DataStore_Find("fruits", "ban");
            Assert.Equal(1, found.Rows);
            // A search for part of the value, "ban", finds the one entry, and its extra value "x"
            // sits at (1, 0) of the result.
            Assert.Equal("x", found.Get(1, 0));
        }

        [Fact]
        public void RemoteSelectRunsOnTheSqlServer()
        {
            using (SqlConnection c = new SqlConnection(fx.SqlConnection))
            {
                c.Open();
                new SqlCommand("CREATE TABLE Fruit ([Name] [nvarchar](50) NULL, [Qty] [int] NULL) INSERT Fruit ([Name],[Qty]) VALUES ('pear', 3) INSERT Fruit ([Name],[Qty]) VALUES ('fig', 1)", c).ExecuteNonQuery();
            }
            NLTelmeVel tv = fx.Client();
            ArrayList rows = tv.GetRemoteSelect("SELECT [Name], [Qty] FROM Fruit ORDER BY [Qty]", "c", TelmeVelFixture.Pass);
            // Each row comes back as an ArrayList of column values, in the query's order.
            Assert.Equal(new[] { "fig|1", "pear|3" }, rows.Cast<ArrayList>().Select(r => r[0] + "|" + r[1]));
            // A select on a missing table gives null, not an empty list.
            Assert.Null(tv.GetRemoteSelect("SELECT [Name] FROM Missing", "c", TelmeVelFixture.Pass));
        }

        [Fact]
        public void WrongPasswordsAndRefusedOpsGiveNothing()
        {
            NLTelmeVel tv = fx.Client();
            ZenteZaUser ann = new ZenteZaUser(tv, "ann", "good");
            Assert.Equal("", tv.AddUser(fx.Executor(), ann));
            Assert.Null(tv.LoginUser("ann", "bad"));
            Assert.Null(tv.GetUser("ann", "bad", true));
            Assert.NotNull(tv.LoginUser("ann", "good"));

            // A plain user may not act as executor.
            Assert.NotEqual("", tv.AddUser(ann, new ZenteZaUser(tv, "bob", "x")));
            // A plain user passed as executor gets an empty list.
            Assert.Empty(tv.GetUsers(ann));
            // Updating a key that was never added returns false.
            Assert.False(tv.DataStore_Update(fx.Executor(), "err", "none", "d"));

            NLTelmeVel badKey = fx.Client(100010000, "wrong key");
            Assert.Equal("", badKey.GetNews(int.MinValue));
            ZenteZaScoreList none;
            // A wrong app key fails sending a score with the exception code.
            Assert.Equal(NLTelmeVel.ERRCODE_EXCEPTION, badKey.SendScore("usernick[x];", 0, null, null, out none));
            Assert.False(new NLTelmeVel("unknownapp", "p", 1, "k").TestInternetConnection());
        }

        [Fact]
        public void NoServerAtTheUrl()
        {
            // Binding and then releasing a free port leaves a URL where nothing listens.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string dead = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/zenteza.aspx";
            probe.Stop();
            NLTelmeVel tv = fx.Client();
            try
            {
                // With true, the dead URL is tested, refused, and not stored.
                Assert.False(tv.SetZenteZaServerUrl(dead, true));
                Assert.True(tv.GetTelmeVelServerVersion(dead) < 1100);
                // With false, the dead URL is stored anyway. Every call below then fails without
                // throwing.
                Assert.True(tv.SetZenteZaServerUrl(dead, false));
                Assert.False(tv.TestInternetConnection());
                Assert.Equal("", tv.GetNews(int.MinValue));
                Assert.NotEqual("", tv.SendToLog(ZenteZaLogLevels.Info, "u", "i", "d"));
                Assert.Null(tv.LoginUser("ann", "good"));
            }
            finally { tv.SetZenteZaServerUrl(fx.Server.Url, false); }
        }
    }
}
