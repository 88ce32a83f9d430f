/*
 * Exercises the web helpers against a running ASP.NET host shared by every class in the web
 * collection. Packets are sent to webcomm.aspx, remote methods are called through remoting.aspx
 * and arxremote.aspx, and many helpers are driven through query cases of helpers.aspx. Page sends
 * each GET and returns the trimmed body, and a shared CookieContainer carries session and login
 * from one call to the next. Some tests write files into the host's root or change static loader
 * settings and restore them in finally. The text test also starts a SQL Server fixture and gives
 * the host its connection string through a file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using Xunit;
using ZalviTo;
using ZalviTo.DalsanoRemoting;
using ZalviTo.Support.Britetix.ArxTextsOnline;
using ZalviTo.WebCommunication;

namespace ZalviTo.Tests
{
    /// <summary>
    /// xUnit creates one AspNetHost for all classes marked [Collection("web")] and runs those
    /// classes one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<AspNetHost> { }

    /// <summary>The remote method that the remoting test runs; the page finds it in the host's bin/ZalviTo.Tests.dll.</summary>
    public class AddNumbers : VRemoteMethod
    {
        /// <summary>
        /// Only "Add" is handled; any other name sets Message and returns at once. The sum goes to
        /// Result, and a text out-parameter is added for the client.
        /// </summary>
        public override VRemoteMethod MethodOnServer(string methodName)
        {
            if (methodName != "Add") { Message = GetErrorUnknownMethod(methodName); return this; }
            Result = GetPar_Int("a") + GetPar_Int("b");
            AddPar("text", "sum " + Result, typeof(string), TypeByVal.Out);
            return this;
        }
    }

    [Collection("web")]
    public class WebTests
    {
        readonly AspNetHost host;
        public WebTests(AspNetHost host) { this.host = host; }

        /// <summary>GET a host page; cookies (may be null) carry the session and login.</summary>
        string Page(string query, CookieContainer cookies = null, Func<HttpWebResponse, string> read = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(host.Url + "helpers.aspx?" + query);
            req.CookieContainer = cookies ?? new CookieContainer();
            using (var res = (HttpWebResponse)req.GetResponse())
                return read != null ? read(res) : new StreamReader(res.GetResponseStream()).ReadToEnd().TrimEnd();
        }

        [Fact]
        public void PacketGoesToThePageAndBack()
        {
            // The reply, as asserted below, joins the request status, the three names and the
            // content.
            NLWebPacket packet = NLWebPacket.CreateMe(NLWebContentStatus.REQ, "ahoj světe", "app", "mode", "op", "pagepw");
            // An empty string from Send means success, and through ref the packet is replaced by
            // the reply.
            Assert.Equal("", NLWebComm.Send(ref packet, host.Url, "webcomm.aspx"));
            Assert.Equal(NLWebContentStatus.OK, packet.Status);
            Assert.Equal("REQ app/mode/op: ahoj světe", packet.Content);
            // the status read from a reply's header is in the packet too
            string reply = NLWebComm.CreateContent(NLWebContentStatus.ERR, NLWebPacket.CreateMe(NLWebContentStatus.REQ, "x"));
            NLWebPacket read;
            Assert.Equal(NLWebContentStatus.ERR, NLWebComm.GetContent(ref reply, out read));
            Assert.Equal(NLWebContentStatus.ERR, read.Status);
            // packets are equal only when all their values are
            Assert.True(NLWebPacket.CreateMe(NLWebContentStatus.REQ, "a", "b") != NLWebPacket.CreateMe(NLWebContentStatus.REQ, "b", "a"));
            // An empty packet with MessageId and VersionId set still goes through.
            NLWebPacket numbered = NLWebPacket.Empty;
            numbered.MessageId = 1;
            numbered.VersionId = 1;
            Assert.Equal("", NLWebComm.Send(ref numbered, host.Url, "webcomm.aspx"));
        }

        [Fact]
        public void SendReportsAServerThatIsDown()
        {
            NLWebPacket packet = NLWebPacket.CreateMe(NLWebContentStatus.REQ, "x", "pagepw");
            // FreePort gives a port with nothing listening. Send reports the failure as non-empty
            // text rather than by throwing.
            Assert.NotEqual("", NLWebComm.Send(ref packet, "http://127.0.0.1:" + LoopbackServer.FreePort() + "/", "webcomm.aspx"));
        }

        [Fact]
        public void RemoteMethodRunsOnThePage()
        {
            var method = new AddNumbers();
            // One parameter names its type and the other leaves it to AddPar. Both arrive as ints
            // and add up to 42.
            method.AddPar("a", 2, typeof(int));
            method.AddPar("b", 40);
            VRemoteMethod back = new DalsanoRemotingClient(host.Url, "remoting.aspx").CallMethod(method, "Add");
            Assert.Null(back.ExceptionMessage);
            Assert.Equal(42, back.Result);
            Assert.Equal("sum 42", back.GetPar("text"));
            // The reply carries the text out-parameter but not the input a.
            Assert.False(back.Parameters.ExistsParameter("a"));
        }

        [Fact]
        public void HelpersWorkInsideARequest()
        {
            // The page runs several helpers on the query values and joins their results with "|".
            // The quote in s comes back as an underscore, and l=1;2 comes back as 1,2.
            Assert.Equal("a_b|d|3|7|True|1,2|1; _drop_ table x|<script type=\"text/javascript\"> var a = 5; </script>",
                Page("case=url&s=a'b&n=3&b=true&l=1;2"));
            Assert.StartsWith("d|d|7|7|", Page("case=redirect"));
            // The second call reads the v1 stored by the first, although each call uses a new
            // cookie container, so the cache is shared across sessions.
            Assert.Equal("v1", Page("case=cache&v=v1"));
            Assert.Equal("v1", Page("case=cache"));
            Assert.Equal("<table padding='0' spacing='0' border='0'><tr><td>a</td><td>b</td></tr><tr><td>c</td></tr></table>", Page("case=table"));
            // The compressed value p=5-b=2 yields 5 and 2 for its two names.
            Assert.Equal("p=5-b=2|5|2|none|9|True", Page("case=urlpars&p=5-b=2"));
            Assert.Equal("bb", new NLUrlCompressedPars("test", "aa=bb-cc=dd").GetValue("aa"));   // the first pair
            Assert.Equal("True|True|False|False|True|True", Page("case=errs"));
            Assert.Equal("12|5|True|12", Page("case=config"));
            // a bad word inside an ordinary word does not hide its later standalone use
            Assert.Equal("color_ or _1=1", NLWeb.GetSafeTextValue("color or 1=1", false));
        }

        [Fact]
        public void FileLoadersCacheTheRegionUntilCleared()
        {
            // The region file goes into the host's root, where the page loads it from.
            string file = Path.Combine(host.Root, "regions.html");
            File.WriteAllText(file, "<html>#REGION[head]h#ENDREGION #REGION[body]one<!-- note -->#ENDREGION</html>");
            string one = "one|one|<html>#REGION[head]h#ENDREGION #REGION[body]one#ENDREGION</html>";
            // The HTML comment is dropped both from the body region and from the whole-file
            // result.
            Assert.Equal(one, Page("case=files&clear=1"));
            File.WriteAllText(file, "<html>#REGION[body]two#ENDREGION</html>");
            // The file has changed, but without a reset the cached text from the first call is
            // served.
            Assert.Equal(one, Page("case=files"));
            // cache=reset drops the cached copy. The new content is then served from the cache on
            // the following call.
            Assert.Equal("two|two|<html>#REGION[body]two#ENDREGION</html>", Page("case=files&clear=1&cache=reset"));
            Assert.Equal("two|two|<html>#REGION[body]two#ENDREGION</html>", Page("case=files"));
            // A missing region gives an error text that quotes the region's name.
            Assert.Contains("'nosuch'", Page("case=noregion"));
        }

        [Fact]
        public void HtmlLoaderReadsTheWholeFileAndRegionMapsWithoutEquals()
        {
            // HtmlFolder and IgnoreExceptions are static, so they are saved here and restored in
            // finally for the other tests.
            string folder = NLHtmlLoader.HtmlFolder;
            bool ignore = NLHtmlLoader.IgnoreExceptions;
            NLHtmlLoader.HtmlFolder = host.Root;
            File.WriteAllText(Path.Combine(host.Root, "whole.html"), "<p>#REGION[a]one#ENDREGION</p>");
            try
            {
                // an empty region gives the whole file
                Assert.Equal("<p>#REGION[a]one#ENDREGION</p>", NLHtmlLoader.GetHtml("whole", "", null));
                // in a request the whole file is cached, and a region read after it is still cut from the file as read
                File.WriteAllText(Path.Combine(host.Root, "cached.html"), "<p>#REGION[a]<!--*NO_TABS_REMOVE-->\tone#ENDREGION</p>");
                // The NO_TABS_REMOVE marker is stripped and the tab after it is kept, both in the
                // whole file and in the region.
                Assert.Equal("<p>#REGION[a]\tone#ENDREGION</p>|\tone", Page("case=whole"));
                // a region map without '=' is read from its start when exceptions are ignored
                NLHtmlLoader.IgnoreExceptions = true;
                Assert.Equal("one", NLHtmlLoader.GetHtmlFile("whole:a;", "a", false, null));
            }
            finally { NLHtmlLoader.HtmlFolder = folder; NLHtmlLoader.IgnoreExceptions = ignore; }
        }

        [Theory]
        [InlineData(65, false)]
        [InlineData(5, true)]
        public void LoginCookieGivesTheIdentityAndIsRenewedNearItsEnd(int minutes, bool renewed)
        {
            var cookies = new CookieContainer();
            // Before login, whoami reports False.
            Assert.Equal("False", Page("case=whoami", cookies));
            Assert.Equal("in", Page("case=login&minutes=" + minutes, cookies));
            string setCookie = null;
            // The callback captures the Set-Cookie header, or an empty string when there is none,
            // before reading the body.
            Assert.Equal("jan|7|data", Page("case=whoami", cookies, res => { setCookie = res.Headers["Set-Cookie"] ?? ""; return new StreamReader(res.GetResponseStream()).ReadToEnd().TrimEnd(); }));
            // A 5-minute login is renewed on this request, so the zl cookie is sent again. A
            // 65-minute one is not near its end, so no such cookie comes back.
            Assert.Equal(renewed, setCookie.Contains("zl="));
        }

        [Fact]
        public void CaptchaChecksTheAnswerKeptInTheSession()
        {
            var cookies = new CookieContainer();
            // Checking before any challenge exists fails.
            Assert.Equal("False", Page("case=captcha&step=check&answer=0", cookies));
            // The new challenge is text of the form "a + b", and the answer is computed from its
            // two numbers.
            string[] sum = Page("case=captcha&step=new", cookies).Split('+');
            int answer = int.Parse(sum[0].Trim()) + int.Parse(sum[1].Trim());
            // the text is drawn (unwarped where libgdiplus cannot warp it): some 1500 dark grey pixels, the noise dots some 300
            int dark = 0;
            Assert.Equal("200x50", Page("case=captcha&step=image", cookies, res =>
            {
                using (var img = new Bitmap(res.GetResponseStream()))
                {
                    // Counts the pixels whose red channel is below 190.
                    for (int x = 0; x < img.Width; x++) for (int y = 0; y < img.Height; y++) if (img.GetPixel(x, y).R < 190) dark++;
                    return img.Width + "x" + img.Height;
                }
            }));
            Assert.True(dark > 1000, dark + " dark pixels");
            // A wrong answer fails but does not discard the challenge, since the right answer
            // passes right after it.
            Assert.Equal("False", Page("case=captcha&step=check&answer=" + (answer + 1), cookies));
            Assert.Equal("True", Page("case=captcha&step=check&answer=" + answer, cookies));
            // a solved challenge passes only once
            Assert.Equal("False", Page("case=captcha&step=check&answer=" + answer, cookies));
        }

        [Fact]
        public void ClientSeesAReachableServerAsReadyAndAnUnreachableOneAsNot()
        {
            var arx = new ArxTextsOnline();
            arx.CreateClientInstance("app", host.Url);
            // An empty string means the server answered as ready.
            Assert.Equal("", arx.CLIENT_TestServerReady());
            // After switching to a free port with nothing listening, the readiness check returns
            // the NOT READY message.
            arx.CLIENT_SetUsedUrl("http://127.0.0.1:" + LoopbackServer.FreePort() + "/");
            Assert.StartsWith("SERVER IS NOT READY: ", arx.CLIENT_TestServerReady());
        }

        VRemoteMethod CallArx(string method, params object[] parsAndValues)
        {
            var m = new ArxTextRemote();
            for (int i = 0; i < parsAndValues.Length; i += 2) m.AddPar((string)parsAndValues[i], parsAndValues[i + 1]);
            return new DalsanoRemotingClient(host.Url, "arxremote.aspx").CallMethod(m, method);
        }

        [Fact]
        public void TextsInstalledSavedAndReadThroughTheServer()
        {
            // The host reads the connection string for the text database from this file in its
            // root.
            string db = Path.Combine(host.Root, "arxdb.txt");
            // The SQL Server fixture is disposed only after the finally block has deleted the
            // file.
            using (var sql = new SqlServerFixture())
            try
            {
                File.WriteAllText(db, sql.ConnectionString);
                var arx = new ArxTextsOnline();
                arx.CreateClientInstance("app", host.Url);
                // Installs the database tables through the server before any text is saved.
                Assert.Equal("", arx.CLIENT_InstallArxTextsDb());

                var list = new RemoteArxTextList { new RemoteArxTextItem { Index = 1, Id = "hello", Lang = "cz", Text = "Ahoj", Cfg = "c" } };
                Assert.Equal("", CallArx("SaveArxTexts", "langName", "cz", "list", list, "userLogin", "jan", "userId", 7).Result);
                list[0].Text = "Nazdar";
                // Saving the same id again with new text is an update: the version becomes 2 and
                // the old text goes to the log.
                Assert.Equal("", CallArx("SaveArxTexts", "langName", "cz", "list", list, "userLogin", "jan", "userId", 7).Result);

                var texts = (RemoteArxTextList)CallArx("GetArxTexts", "langName", "cz").Result;
                // Each text is flattened into id, text, config, version and user login so that one
                // comparison covers all of them.
                Assert.Equal(new[] { "hello Nazdar c 2 jan" }, texts.ConvertAll(t => string.Join(" ", t.Id, t.Text, t.Cfg, t.TextVersion, t.User)));
                var byId = (RemoteArxTextList)CallArx("GetArxText", "orId", "hello", "langName", "cz").Result;
                Assert.Equal(new[] { "Nazdar" }, byId.ConvertAll(t => t.Text));
                var logs = (RemoteArxTextLogList)CallArx("GetArxLogs", "getId", "hello").Result;
                // Exactly one log entry, for the update, holding the text as it was before.
                Assert.Equal(new[] { "update hello Ahoj" }, logs.ConvertAll(l => string.Join(" ", l.Event, l.TextId, l.OldText)));
            }
            finally { File.Delete(db); }
        }
    }
}
