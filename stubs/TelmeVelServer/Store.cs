// TelmeVelServer: what the TelmeVel stand-in keeps, in memory and in plain files of its data folder.
// Read as they stand: apps.txt (name|password|appkey|admin login|admin password), news.txt
// (app|appver|date|title|url|app_level|description), settings.txt (name=value), langs.txt (app|id|title|image link)
// and the files served over GET.
// Written: users.txt, scores.txt, data.txt, appspaces.txt (tab-separated escaped fields), log.txt, mail/ (pickup folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ZalviTo.TelmeVel;

namespace TelmeVelServer
{
    public class Store
    {
        public class App { public string Name, Password, Key, AdminLogin, AdminPassword; }

        static readonly FieldInfo[] userFields = typeof(ZenteZaUser).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        readonly string folder;
        readonly List<ZenteZaUser> users = new List<ZenteZaUser>();
        readonly HashSet<int> loggedIn = new HashSet<int>();
        readonly List<string[]> scores, data, spaces;
        public string MailFolder { get { return Path.Combine(folder, "mail"); } }

        public Store(string folder)
        {
            this.folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(this.folder);
            foreach (string[] f in load("users.txt"))
            {
                ZenteZaUser u = new ZenteZaUser();
                for (int i = 0; i < userFields.Length; i++)
                    userFields[i].SetValue(u, Convert.ChangeType(f[i], userFields[i].FieldType, CultureInfo.InvariantCulture));
                users.Add(u);
            }
            scores = load("scores.txt");
            data = load("data.txt");
            spaces = load("appspaces.txt");
        }

        public static string Date(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        List<string[]> load(string name)
        {
            string file = Path.Combine(folder, name);
            if (!File.Exists(file)) return new List<string[]>();
            return File.ReadAllLines(file).Where(l => l.Length > 0).Select(l => l.Split('\t').Select(Uri.UnescapeDataString).ToArray()).ToList();
        }

        void save(string name, IEnumerable<string[]> rows)
        {
            File.WriteAllLines(Path.Combine(folder, name), rows.Select(r => string.Join("\t", r.Select(f => Uri.EscapeDataString(f ?? "")))));
        }

        IEnumerable<string[]> plain(string name, char sep, int count)
        {
            string file = Path.Combine(folder, name);
            if (!File.Exists(file)) return new string[0][];
            return File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split(new[] { sep }, count)).Where(f => f.Length == count);
        }

        public App FindApp(string name)
        {
            return plain("apps.txt", '|', 5).Where(f => f[0] == name)
                .Select(f => new App { Name = f[0], Password = f[1], Key = f[2], AdminLogin = f[3], AdminPassword = f[4] }).FirstOrDefault();
        }

        // The newest news of the app above the asked version, for its level (0 = any level).
        public string[] News(string app, int appVer, int level)
        {
            return plain("news.txt", '|', 7).Where(f => f[0] == app && int.Parse(f[1]) > appVer && (level == 0 || f[5] == "0" || int.Parse(f[5]) == level))
                .OrderByDescending(f => int.Parse(f[1])).FirstOrDefault();
        }

        public IEnumerable<string[]> Languages(string app)
        {
            return plain("langs.txt", '|', 4).Where(f => f[0] == app);
        }

        public string Setting(string app, string name)
        {
            return plain("settings.txt", '=', 2).Where(f => f[0].Trim() == name).Select(f => f[1].Trim()).FirstOrDefault() ?? string.Empty;
        }

        public string FilePath(string relative)
        {
            if (string.IsNullOrEmpty(relative)) return null;
            string full = Path.GetFullPath(Path.Combine(folder, relative));
            return full.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(full) ? full : null;
        }

        public void Log(params string[] fields)
        {
            File.AppendAllText(Path.Combine(folder, "log.txt"), Date(DateTime.Now) + "\t" + string.Join("\t", fields.Select(f => Uri.EscapeDataString(f ?? ""))) + Environment.NewLine);
        }

        // password null: any password.
        public ZenteZaUser FindUser(string app, string login, string password)
        {
            return users.FirstOrDefault(u => u.App == app && u.Login == login && (password == null || u.Password == password));
        }

        public IEnumerable<ZenteZaUser> Users(string app, int appSpace, string search)
        {
            return users.Where(u => u.App == app && (appSpace == 0 || u.AppSpace == appSpace)
                && (string.IsNullOrEmpty(search) || (u.Login + "\n" + u.UserNick).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        public int AddUser(ZenteZaUser u)
        {
            u.ID = users.Count == 0 ? 1 : users.Max(x => x.ID) + 1;
            users.Add(u);
            SaveUsers();
            return u.ID;
        }

        public void SaveUsers()
        {
            save("users.txt", users.Select(u => userFields.Select(f => f.GetValue(u) is DateTime d ? d.ToString("o") : Convert.ToString(f.GetValue(u), CultureInfo.InvariantCulture)).ToArray()));
        }

        public void Login(ZenteZaUser u)
        {
            u.DateLoginLast = u.DateLogin;
            u.DateLogin = DateTime.Now;
            loggedIn.Add(u.ID);
            SaveUsers();
        }

        public bool Logout(string app, int id, string login)
        {
            ZenteZaUser u = users.FirstOrDefault(x => x.App == app && x.ID == id && x.Login == login);
            return u != null && loggedIn.Remove(u.ID);
        }

        public int AddScore(string cfg, ZenteZaScoreItem item)
        {
            item.ID = scores.Count + 1;
            scores.Add(new[] { item.App, cfg ?? "", item.CreateTextData(false) });
            save("scores.txt", scores);
            return item.ID;
        }

        public IEnumerable<ZenteZaScoreItem> Scores(string app, string cfg)
        {
            return scores.Where(s => s[0] == app && s[1] == (cfg ?? "")).Select(s => ZenteZaScoreItem.CreateFromTextData(s[2]));
        }

        string[] dataItem(string app, string[] key)
        {
            return data.FirstOrDefault(d => d[0] == app && d.Skip(1).Take(4).SequenceEqual(key));
        }

        // Returns the refusal, or null when stored.
        public string PutData(bool create, bool update, string app, string[] key, string value)
        {
            string[] item = dataItem(app, key);
            if (item != null && !update) return "data item exists";
            if (item == null && !create) return "no such data item";
            if (item == null) data.Add(new[] { app }.Concat(key).Concat(new[] { value }).ToArray());
            else item[5] = value;
            save("data.txt", data);
            return null;
        }

        public string GetData(string app, string[] key)
        {
            string[] item = dataItem(app, key);
            return item == null ? null : item[5];
        }

        // Rows id, id2, id3, data of the app space whose column (id, id2, id3 or data; empty = any) contains search.
        public IEnumerable<string[]> FindData(string app, string appSpace, string search, string column)
        {
            int col = Array.IndexOf(new[] { "id", "id2", "id3", "data" }, column ?? "") + 2;
            return data.Where(d => d[0] == app && d[1] == appSpace
                && (col < 2 ? d.Skip(2) : d.Skip(col).Take(1)).Any(v => v.IndexOf(search ?? "", StringComparison.OrdinalIgnoreCase) >= 0))
                .Select(d => d.Skip(2).ToArray()).ToList();
        }

        public int AppSpace(string app, string name)
        {
            string[] s = spaces.FirstOrDefault(x => x[0] == app && x[1] == name);
            if (s == null)
            {
                s = new[] { app, name, (spaces.Count(x => x[0] == app) + 1).ToString() };
                spaces.Add(s);
                save("appspaces.txt", spaces);
            }
            return int.Parse(s[2]);
        }
    }
}
