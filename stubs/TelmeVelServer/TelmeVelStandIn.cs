// TelmeVelServer: stand-in for the TelmeVel server (zenteza.aspx). HTTP on 127.0.0.1: GET answers the version probe, the
// language list (online_zalvito.aspx?mode=lang) or serves a file of the data folder; POST takes NLTelmeVel's encrypted requests (NLCrypts CA24R11 + NLSimpleXml, as
// ServerComm sends them) and answers every op from what Store keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Threading;
using ZalviTo;
using ZalviTo.TelmeVel;
using ZalviTo.WebCommunication;

namespace TelmeVelServer
{
    public class TelmeVelStandIn
    {
        public const string VERSION = "ZenteZaServer 1.1.0.0";
        static readonly string[] OPS = { "test_connection", "add_to_log", "get_news", "system_settings", "get_sql", "get_score",
            "send_score", "send_email", "add_data", "update_data", "get_data", "find_data", "get_app_space", "add_user",
            "update_user", "get_user", "get_users", "login_user", "logout_user" };

        class Refused : Exception { public Refused(string message) : base(message) { } }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, string> ops = new Dictionary<string, string>();
        readonly Store store;
        readonly string sqlConnection;
        readonly byte[] remoteSelectKey;
        public readonly string BaseUrl;
        public string Url { get { return BaseUrl + "zenteza.aspx"; } }

        public TelmeVelStandIn(int port, string dataFolder, string sqlConnection = null)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            store = new Store(dataFolder);
            this.sqlConnection = sqlConnection;
            listener.Prefixes.Add(BaseUrl);
            // The client codes op names and keys the remote SELECT with its own private members: use them as they stand.
            NLTelmeVel client = new NLTelmeVel("stand-in", "stand-in", 0, null);
            MethodInfo coded = typeof(NLTelmeVel).GetMethod("getCodedOp", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (string op in OPS) ops[(string)coded.Invoke(client, new object[] { op })] = op;
            remoteSelectKey = (byte[])typeof(NLTelmeVel).GetField("REMOTE_SELECT_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public void Start()
        {
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                try { handle(ctx); } catch (Exception x) { Console.Error.WriteLine(x); }
            }
        }

        void handle(HttpListenerContext ctx)
        {
            byte[] body;
            ctx.Response.StatusCode = 200;
            if (ctx.Request.HttpMethod == "POST")
            {
                string text;
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) text = r.ReadToEnd();
                body = Encoding.UTF8.GetBytes(answer(text));
            }
            else
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
                string file = store.FilePath(path);
                if (path.Length == 0 || path == "zenteza.aspx") body = Encoding.UTF8.GetBytes(VERSION);
                else if (path == NLWebComm.DEFAULT_SCRIPT && ctx.Request.QueryString["mode"] == "lang") body = Encoding.UTF8.GetBytes(languages(ctx.Request.QueryString["appid"]));
                else if (file != null) body = File.ReadAllBytes(file);
                else { ctx.Response.StatusCode = 404; body = Encoding.UTF8.GetBytes("not found: " + path); }
            }
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        // NLLangs.LoadAvailableLanguages: an NLWebComm packet with the app's <lang id title image_link/> from langs.txt.
        string languages(string appId)
        {
            NLSimpleXml x = new NLSimpleXml();
            foreach (string[] l in store.Languages(appId))
            {
                x.AddElement("lang");
                x.AddAttribute("id", l[1]);
                x.AddAttribute("title", l[2]);
                x.AddAttribute("image_link", l[3]);
            }
            return NLWebComm.CreateContent(NLWebPacket.CreateMe(NLWebContentStatus.OK, x.GetString()));
        }

        string answer(string text)
        {
            text = text.Trim();
            int end = text.IndexOf(NLTelmeVel.TRANSFER_XML_ENDING);
            if (end >= 0) text = text.Substring(0, end);
            int colon = text.IndexOf(':');
            Store.App app = colon > 0 ? store.FindApp(text.Substring(0, colon)) : null;
            if (app == null) return "[ERROR]unknown application";
            byte[] pass = Encoding.ASCII.GetBytes(app.Password);
            NLSimpleXml req = new NLSimpleXml(NLCrypts.GetDecryptCA24R11_String(text.Substring(colon + 1), pass).Trim());
            string op;
            ops.TryGetValue(req.GetData("op"), out op);
            ZenteZaPageFlags flag = ZenteZaPageFlags.OK;
            string payload;
            try
            {
                if (!req.IsLoaded || op == null) throw new Refused("unknown request");
                lock (store) payload = run(op, app, req, ref flag);
            }
            catch (Refused x) { flag = ZenteZaPageFlags.ERROR; payload = x.Message; }
            catch (Exception x) { flag = ZenteZaPageFlags.EXCEPTION; payload = x.Message; }
            payload = NLCrypts.GetCryptCA24R11_String(payload, pass);
            return flag == ZenteZaPageFlags.NONE ? payload : ServerComm.SetCommFlag(payload, flag);
        }

        string run(string op, Store.App app, NLSimpleXml req, ref ZenteZaPageFlags flag)
        {
            string appName = req.GetData("app_name");
            switch (op)
            {
                case "test_connection":
                    flag = ZenteZaPageFlags.NONE;
                    return string.Empty;
                case "add_to_log":
                    store.Log(appName, req.GetData("app_ver"), req.GetData("err_level"), req.GetData("user"), req.GetData("info"), req.GetData("data"));
                    flag = ZenteZaPageFlags.NONE;
                    return string.Empty;
                case "get_news":
                    return news(app, req);
                case "system_settings":
                    if (req.GetData("settings") != "sset_get_download_url") return store.Setting(appName, req.GetData("settings"));
                    return store.FilePath(req.GetData("data")) == null ? string.Empty : BaseUrl + req.GetData("data");
                case "get_sql":
                    return select(app, req);
                case "get_score":
                    checkKey(app, req);
                    return scores(appName, req.GetData("cfg"), req.GetData("session_id"), req.GetData("sort"), req.GetDataInt("top"));
                case "send_score":
                    checkKey(app, req);
                    return store.AddScore(req.GetData("cfg"), scoreItem(appName, req)).ToString();
                case "send_email":
                    executor(app, req);
                    return mail(req);
                case "add_data":
                case "update_data":
                    executor(app, req);
                    string refused = store.PutData(op == "add_data", op == "update_data" || req.GetData("ad_u") == "1", appName, dataKey(req), req.GetData("ad_d"));
                    if (refused != null) throw new Refused(refused);
                    return string.Empty;
                case "get_data":
                    string data = store.GetData(appName, dataKey(req));
                    if (data == null) throw new Refused("no such data item");
                    return data;
                case "find_data":
                    ArrayList rows = new ArrayList();
                    foreach (string[] row in store.FindData(appName, req.GetData("ad_s"), req.GetData("ad_sea"), req.GetData("ad_seac")))
                        rows.Add(new ArrayList(row));
                    return NLXml.ArrayList2DToXml(rows);
                case "get_app_space":
                    executor(app, req);
                    return store.AppSpace(req.GetData("au_app"), req.GetData("au_as")).ToString();
                case "add_user":
                    executor(app, req);
                    return addUser(req).ToString();
                case "update_user":
                    executor(app, req);
                    updateUser(req);
                    return string.Empty;
                case "get_user":
                    return userXml(user(req, "au_94", "au_91"), req.GetDataInt("au_load") == 1);
                case "get_users":
                    executor(app, req);
                    NLSimpleXml list = new NLSimpleXml();
                    foreach (ZenteZaUser u in store.Users(req.GetData("au_app"), req.GetDataInt("au_as"), req.GetData("search_cfg")))
                        list.AddElement("item", u.ToCryptedString());
                    return list.GetString();
                case "login_user":
                    ZenteZaUser logged = user(req, "au_65", "au_72");
                    store.Login(logged);
                    return logged.ToCryptedString();
                case "logout_user":
                    if (!store.Logout(req.GetData("au_app"), req.GetDataInt("au_id"), timed(req, "au_65"))) throw new Refused("user is not logged in");
                    return string.Empty;
            }
            throw new Refused("unknown op " + op);
        }

        static void checkKey(Store.App app, NLSimpleXml req)
        {
            if (req.GetData("data") != app.Key) throw new Refused("bad application key");
        }

        // A value the client encrypted with the request's au_time.
        static string timed(NLSimpleXml req, string name)
        {
            return NLCrypts.GetDecryptCA24R11_String(req.GetData(name), req.GetData("au_time"));
        }

        // The exec field: the application's administrator, or a stored user of level Executor or higher.
        void executor(Store.App app, NLSimpleXml req)
        {
            ZenteZaUser exec = new ZenteZaUser();
            if (!exec.FromCryptedString(req.GetData("exec"))) throw new Refused("no executor");
            if (exec.Login == app.AdminLogin && exec.Password == app.AdminPassword) return;
            ZenteZaUser stored = store.FindUser(exec.App, exec.Login, exec.Password);
            if (stored == null || stored.UserLevel < (byte)ZenteZaUserLevel.Executor) throw new Refused("executor refused");
        }

        ZenteZaUser user(NLSimpleXml req, string loginField, string passField)
        {
            ZenteZaUser u = store.FindUser(req.GetData("au_app"), timed(req, loginField), timed(req, passField));
            if (u == null) throw new Refused("bad login or password");
            return u;
        }

        string news(Store.App app, NLSimpleXml req)
        {
            checkKey(app, req);
            string[] n = store.News(app.Name, req.GetDataInt("app_ver"), req.GetDataInt("app_level"));
            if (n == null) return string.Empty;
            // news.txt: app|appver|date|title|url|app_level|description; a url without "://" names a file of the data folder.
            NLSimpleXml x = new NLSimpleXml();
            x.AddElement("item", n[6]);
            x.AddAttribute("appver", n[1]);
            x.AddAttribute("datum", n[2]);
            x.AddAttribute("title", n[3]);
            x.AddAttribute("url", n[4].Length == 0 || n[4].Contains("://") ? n[4] : BaseUrl + n[4]);
            x.AddAttribute("app_level", n[5]);
            return x.GetString();
        }

        string select(Store.App app, NLSimpleXml req)
        {
            checkKey(app, req);
            if (string.IsNullOrEmpty(sqlConnection)) throw new Refused("no SQL server");
            if (req.GetData("cfg") != app.Password) throw new Refused("remote SELECT not allowed");
            string sql = NLCrypts.GetDecryptCA24R11_String(req.GetData("remote"), remoteSelectKey).Trim();
            if (!sql.StartsWith("select", StringComparison.OrdinalIgnoreCase)) throw new Refused("only SELECT");
            ArrayList rows = new ArrayList();
            using (SqlConnection c = new SqlConnection(sqlConnection))
            {
                c.Open();
                using (SqlCommand cmd = new SqlCommand(sql, c))
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        ArrayList row = new ArrayList();
                        for (int i = 0; i < r.FieldCount; i++) row.Add(Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture));
                        rows.Add(row);
                    }
            }
            return NLXml.ArrayList2DToXml(rows);
        }

        // Highest first by the sort column (scoreN or levelN, default score0); Place is the rank in the whole list.
        string scores(string appName, string cfg, string session, string sort, int top)
        {
            sort = (sort ?? "").ToLowerInvariant();
            int col = NLConvs.PInt(sort.Replace("score", "").Replace("level", ""), 0);
            Func<ZenteZaScoreItem, int> key = sort.StartsWith("level") ? (Func<ZenteZaScoreItem, int>)(s => s.GetLevel(col)) : s => s.GetScore(col);
            List<ZenteZaScoreItem> all = store.Scores(appName, cfg).OrderByDescending(key).ThenBy(s => s.ID).ToList();
            for (int i = 0; i < all.Count; i++) all[i].Place = i + 1;
            IEnumerable<ZenteZaScoreItem> res = all.Where(s => string.IsNullOrEmpty(session) || s.SessionId == session);
            if (top > 0) res = res.Take(top);
            return NLXml.StringArrayToXml(res.Select(s => s.CreateTextData(false)).ToArray());
        }

        static ZenteZaScoreItem scoreItem(string appName, NLSimpleXml req)
        {
            ZenteZaScoreItem item;
            if (!string.IsNullOrEmpty(req.GetData("score_data")))
            {
                item = ZenteZaScoreItem.CreateFromTextData(req.GetData("score_data"));
            }
            else
            {
                item = new ZenteZaScoreItem { GameID = req.GetData("game_id"), UserReg = req.GetData("user_name"), UserNick = req.GetData("nick"),
                    UserInfo = req.GetData("info"), UserComm = req.GetData("comm") };
                for (int i = 0; req.GetData("score" + i).Length > 0; i++) item.SetScore(i, req.GetDataInt("score" + i));
            }
            item.App = appName;
            item.AppVersion = req.GetDataInt("app_ver");
            item.DatumUpdate = DateTime.Now;
            return item;
        }

        string mail(NLSimpleXml req)
        {
            Directory.CreateDirectory(store.MailFolder);
            using (SmtpClient smtp = new SmtpClient("127.0.0.1") { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = store.MailFolder })
            using (MailMessage m = new MailMessage(NLCrypts.DecryptOvString(req.GetData("sm_0")), NLCrypts.DecryptOvString(req.GetData("sm_1")),
                NLCrypts.DecryptOvString(req.GetData("sm_2")), NLCrypts.DecryptOvString(req.GetData("sm_3"))))
            {
                m.IsBodyHtml = req.GetData("sm_4") == "1";
                smtp.Send(m);
            }
            return string.Empty;
        }

        static string[] dataKey(NLSimpleXml req)
        {
            return new[] { req.GetData("ad_s"), req.GetData("ad_id"), req.GetData("ad_id2"), req.GetData("ad_id3") };
        }

        int addUser(NLSimpleXml req)
        {
            ZenteZaUser u = new ZenteZaUser(req.GetData("au_app"), req.GetDataInt("au_appver"), timed(req, "au_15"), timed(req, "au_17"));
            if (string.IsNullOrEmpty(u.Login)) throw new Refused("no login");
            if (store.FindUser(u.App, u.Login, null) != null) throw new Refused("login exists");
            u.AppSpace = req.GetDataInt("au_as");
            setUserFields(u, req);
            u.DateCreated = DateTime.Now;
            return store.AddUser(u);
        }

        void updateUser(NLSimpleXml req)
        {
            ZenteZaUser u = store.FindUser(req.GetData("au_app"), timed(req, "au_15"), timed(req, "au_17"));
            if (u == null || u.ID != req.GetDataInt("au_id")) throw new Refused("bad login or password");
            string login = timed(req, "au_45");
            if (login.Length > 0 && store.FindUser(u.App, login, null) != null) throw new Refused("login exists");
            if (login.Length > 0) u.Login = login;
            if (timed(req, "au_47").Length > 0) u.Password = timed(req, "au_47");
            if (req.GetData("au_as").Length > 0) u.AppSpace = req.GetDataInt("au_as");
            setUserFields(u, req);
            store.SaveUsers();
        }

        // The optional user fields: a field the request leaves out keeps its value.
        static void setUserFields(ZenteZaUser u, NLSimpleXml req)
        {
            Func<string, bool> has = f => req.GetData(f).Length > 0;
            if (has("au_cfg")) u.Cfg = req.GetData("au_cfg");
            if (has("au_lang")) u.Lang = req.GetData("au_lang");
            if (has("au_nx1")) u.NextId1 = req.GetDataInt("au_nx1");
            if (has("au_nx2")) u.NextId2 = req.GetDataInt("au_nx2");
            if (has("au_16")) u.Panel = (byte)req.GetDataInt("au_16");
            if (has("au_21")) u.UserLevel = (byte)req.GetDataInt("au_21");
            if (has("au_22")) u.UserMode = (byte)req.GetDataInt("au_22");
            if (has("au_udata")) u.UserData = req.GetData("au_udata");
            if (has("au_text")) u.UserDataText = req.GetData("au_text");
            if (has("au_uinfo")) u.UserInfo = req.GetData("au_uinfo");
            if (has("au_unick")) u.UserNick = req.GetData("au_unick");
            u.DateChanged = DateTime.Now;
        }

        static string userXml(ZenteZaUser u, bool details)
        {
            NLSimpleXml x = new NLSimpleXml();
            x.AddElement("item", u.Login);
            x.AddAttribute("id", u.ID);
            x.AddAttribute("pass", u.Password);
            x.AddAttribute("appver", u.AppVer);
            x.AddAttribute("appspace", u.AppSpace);
            x.AddAttribute("panel", u.Panel);
            x.AddAttribute("userlevel", u.UserLevel);
            x.AddAttribute("usermode", u.UserMode);
            x.AddAttribute("lang", u.Lang);
            if (!details) return x.GetString();
            x.AddAttribute("usernick", u.UserNick);
            x.AddAttribute("userinfo", u.UserInfo);
            x.AddAttribute("datechanged", Store.Date(u.DateChanged));
            x.AddAttribute("datecreated", Store.Date(u.DateCreated));
            x.AddAttribute("datelogin", Store.Date(u.DateLogin));
            x.AddAttribute("dateloginlast", Store.Date(u.DateLoginLast));
            x.AddAttribute("cfg", u.Cfg);
            x.AddAttribute("userdata", u.UserData);
            x.AddAttribute("userdatatext", u.UserDataText);
            x.AddAttribute("nextid1", u.NextId1);
            x.AddAttribute("nextid2", u.NextId2);
            return x.GetString();
        }
    }
}
