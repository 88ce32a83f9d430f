namespace ZalviTo.Support.Britetix.ArxTextsOnline
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Data.Sql;


    using VDapp = ZalviTo.Support.Britetix.ArxTextsOnline;
    using SQ = ZalviTo.SQL;

    /// <summary>
    /// One instance serves either the server side (CreateServerInstance, SERVER_Make) or the client
    /// side (CreateClientInstance and the CLIENT_ methods).
    /// </summary>
    public class ArxTextsOnline
    {
      #region CLICK:FIELDS,CTOR

      public static string SCRIPT_WORKING = "online_zalvito.aspx";
      public const string MY_VERSION = "ArxTextsOnline Library v0.3";
      /// <summary>
      /// Key shared by EncodeToString and DecodeFromString; changing it makes strings encoded
      /// earlier undecodable.
      /// </summary>
      private const string MY_PASSWD = "<crypt-password>";
      private const string MODE_TestServerReady = "test_server_ready";
      private const string MODE_InstallDb = "install_db";
      private const string ID_User = "$USER";
      private const string ID_Lang = "$LANG";
      private const string ID_App = "$APP";
      private const string PERMS_ALL = "[all:532014]";
      private const string USER_SYSTEM = "SYSTEM";

      const string MODE_CreateUser = "create_user";
      const string MODE_LoginUser = "login_user";
      const string MODE_GetUsers = "get_users";
      const string MODE_UpdateUser = "update_user";

      private string my_conn_string, my_appname, my_url;
      ZalviTo.TelmeVel.NLTelmeVel nlZenteZa;

      public void CreateServerInstance(string conn_string_db)
      {
        // Empty input falls back to a local SQL Express database.
        if (string.IsNullOrEmpty(conn_string_db))
          conn_string_db = "server=.\\SqlExpress;database=db591;Integrated Security=true;";
        this.my_conn_string = conn_string_db;
        // Also stored in static settings, so the last call sets the connection for the whole
        // process.
        ArxTextRemote.ConnectionString = conn_string_db;
        ZalviTo.SQL.NLSqlEntityEngine.SetConnectionString(conn_string_db);
      }

      /// <summary>
      /// Creates instance of client side object
      /// </summary>
      /// <param name="appName"></param>
      /// <param name="remoteUrl"></param>
      /// <param name="arxtZenteZaApp">!LEAVE EMPTY! - will be used default value</param>
      /// <param name="arxtZenteZaPass">!LEAVE EMPTY! - will be used default value</param>
      public void CreateClientInstance(string appName, string remoteUrl, string arxtZenteZaApp = null, string arxtZenteZaPass = null, int arxtZenteZaVersion=1000)
      {
        this.my_appname = appName;
        this.my_url = remoteUrl;

        // Empty arguments are replaced with built-in defaults, as the parameter docs ask.
        if (string.IsNullOrEmpty(arxtZenteZaApp)) arxtZenteZaApp = "<zenteza-app-id>";
        if (string.IsNullOrEmpty(arxtZenteZaPass)) arxtZenteZaPass = "<zenteza-app-password>";
        this.nlZenteZa = new ZalviTo.TelmeVel.NLTelmeVel(arxtZenteZaApp, arxtZenteZaPass, arxtZenteZaVersion, null,
          ZalviTo.TelmeVel.ZenteZaAppEditionType.Free, ZalviTo.TelmeVel.ZenteZaAppLevels.NotUsed);
      }

      #endregion CLICK:FIELDS,CTOR

      #region MY_FUNCTIONS
      
      public string CLIENT_GetUsedUrl()
      {
        return this.my_url;
      }

      public void CLIENT_SetUsedUrl(string url)
      {
        this.my_url = url;
      }

      /// <summary>
      /// Returns the reply content on success, otherwise the error text; both are plain strings, so
      /// callers tell them apart only by content.
      /// </summary>
      private string client_sendAndReceive(string mode, string operace, string content = null)
      {
        ZalviTo.WebCommunication.NLWebPacket packet =
          ZalviTo.WebCommunication.NLWebPacket.CreateMe(ZalviTo.WebCommunication.NLWebContentStatus.REQ, null,
            this.my_appname, mode, operace, null);
        packet.Content = content;
        string error = ZalviTo.WebCommunication.NLWebComm.Send(ref packet, this.my_url, "online_zalvito.aspx");

        // -> it checks also the url
        this.my_url = ZalviTo.WebCommunication.NLWebComm.GetUsedUrl;
        return string.IsNullOrEmpty(error) ? packet.Content : error;
      }

      /// <summary>
      /// Hold the ID of the request most recently handled by SERVER_Make.
      /// </summary>
      string make_app, make_mode, make_oper, make_content;
      public ZalviTo.WebCommunication.NLWebPacket SERVER_Make(string url, string page_content)
      {
        ZalviTo.WebCommunication.NLWebPacket packet =
          ZalviTo.WebCommunication.NLWebPacket.Empty;

        ZalviTo.WebCommunication.NLWebComm.GetContent(ref page_content, out packet);
        packet.GetID(out make_app, out make_mode, out make_oper);
        make_content = packet.Content;

        string ret = string.Empty;
        bool is_ok = false;

        // Only install_db is handled; any other mode, test_server_ready included, gets empty
        // content with ERR status.
        switch (make_mode)
        {
          case MODE_InstallDb:
            // Error text from the install; empty when nothing failed.
            ret = this.SERVER_InstallArxTextsDb();
            is_ok = true;
            break;
        }

        packet.Content = ret;
        packet.Status = ZalviTo.WebCommunication.NLWebContentStatus.OK;
        if (!is_ok)
        {
          packet.Status = ZalviTo.WebCommunication.NLWebContentStatus.ERR;
        }
        return packet;
      }



      /// <summary>
      /// Based on ArxText.cs
      /// </summary>
      [Serializable]
      [SQ.NLSqlEntity("ArxTexts:ArxTexts", false, true)]
      public class ArxTextItem : SQ.NLSqlEntityObject
      {
        /// <summary>
        /// Column name matches the identity column created by AddColumnUnique("ArxTexts", ...) in
        /// SERVER_InstallArxTextsDb.
        /// </summary>
        [SQ.NLSqlEntity("ArxTexts", false, false)]
        public int ID;
        [SQ.NLSqlEntity("TextIndex", false, true)]
        public int TextIndex;
        [SQ.NLSqlEntity("TextId", false, true)]
        public string TextId;
        [SQ.NLSqlEntity("Lang", false, true)]
        public string Lang;
        [SQ.NLSqlEntity("Text", false, true)]
        public string Text;
        [SQ.NLSqlEntity("Info", false, true)]
        public string Info;
        [SQ.NLSqlEntity("Changed", false, true)]
        public DateTime Changed;
      }

      [Serializable]
      public class ArxTextList : SQ.NLSqlEntityList<VDapp.ArxTextsOnline.ArxTextItem>
      {
      }

      [Serializable]
      [SQ.NLSqlEntity("ArxTextsLog:ArxTextsLog", false, true)]
      public class ArxTextLogItem : SQ.NLSqlEntityObject
      {
        /// <summary>
        /// Same pairing with the identity column of the ArxTextsLog table.
        /// </summary>
        [SQ.NLSqlEntity("ArxTextsLog", false, false)]
        public int ID;
        [SQ.NLSqlEntity("Datum", false, true)]
        public DateTime Datum;
        [SQ.NLSqlEntity("Login", false, true)]
        public string Login;
        [SQ.NLSqlEntity("Event", false, true)]
        public string Event;
        [SQ.NLSqlEntity("Info", false, true)]
        public string Info;
      }

      /// <summary>
      /// Install/init server tables for arxtextsonline
      /// </summary>
      /// <returns></returns>
      private string SERVER_InstallArxTextsDb()
      {
        // Each table is built only when CanCreateTable allows it; errors from both tables are
        // collected into one string.
        ZalviTo.SQL.NLSqlTableBuilder ntb = new SQ.NLSqlTableBuilder(this.my_conn_string, true);
        string err1 = string.Empty;
        System.Text.StringBuilder sbErr = new StringBuilder();

        // CHECK ArxTexts
        if (ntb.CanCreateTable("ArxTexts"))
        {
          ntb.CreateTableStart("ArxTexts");
          ntb.AddColumnUnique("ArxTexts", 1, 1, ZalviTo.SQL.DataSqlTypes.Int);
          ntb.AddColumn("TextIndex", ZalviTo.SQL.DataSqlTypes.Int, 0, false, false, 1, 1, 0);
          ntb.AddColumn("TextId", ZalviTo.SQL.DataSqlTypes.NVarChar, 100, false, false, 1, 1, "");
          ntb.AddColumn("Lang", ZalviTo.SQL.DataSqlTypes.NVarChar, 5, true, false, 1, 1, null);
          ntb.AddColumn("Text", ZalviTo.SQL.DataSqlTypes.NText, 0, true, false, 1, 1, null);
          ntb.AddColumn("Info", ZalviTo.SQL.DataSqlTypes.NVarChar, 200, true, false, 1, 1, null);
          ntb.AddColumn("Cfg", ZalviTo.SQL.DataSqlTypes.NVarChar, 200, true, false, 1, 1, null);
          ntb.AddColumn("Version", ZalviTo.SQL.DataSqlTypes.Int, 0, false, false, 1, 1, 0);
          ntb.AddColumn("TextStatus", ZalviTo.SQL.DataSqlTypes.TinyInt, 0, false, false, 1, 1, 0);
          ntb.AddColumn("UserId", ZalviTo.SQL.DataSqlTypes.Int, 0, false, false, 1, 1, 0);
          ntb.AddColumn("UserName", ZalviTo.SQL.DataSqlTypes.NVarChar, 30, true, false, 1, 1, null);
          // Defaults to the database server's clock via GetDate().
          ntb.AddColumn("Changed", ZalviTo.SQL.DataSqlTypes.DateTime, 0, true, false, 1, 1, "GetDate()");
          sbErr.Append(NLTexts.StringFormatAdd("/ ERR#214: {0}", ntb.CreateTableFinalize(true)));
        }
        // CHECK ArxTextsLog
        if (ntb.CanCreateTable("ArxTextsLog"))
        {
          ntb.CreateTableStart("ArxTextsLog");
          ntb.AddColumnUnique("ArxTextsLog", 1, 1, ZalviTo.SQL.DataSqlTypes.Int);
          ntb.AddColumn("Datum", ZalviTo.SQL.DataSqlTypes.DateTime, 0, true, false, 1, 1, "GetDate()");
          ntb.AddColumn("Login", ZalviTo.SQL.DataSqlTypes.NVarChar, 30, true, false, 1, 1, null);
          ntb.AddColumn("UserId", ZalviTo.SQL.DataSqlTypes.Int, 0, false, false, 1, 1, 0);
          ntb.AddColumn("Event", ZalviTo.SQL.DataSqlTypes.NVarChar, 50, true, false, 1, 1, null);
          ntb.AddColumn("TextIndex", ZalviTo.SQL.DataSqlTypes.Int, 0, false, false, 1, 1, 0);
          ntb.AddColumn("TextId", ZalviTo.SQL.DataSqlTypes.NVarChar, 100, true, false, 1, 1, null);
          ntb.AddColumn("Lang", ZalviTo.SQL.DataSqlTypes.NVarChar, 5, true, false, 1, 1, null);
          ntb.AddColumn("OldText", ZalviTo.SQL.DataSqlTypes.NText, 0, true, false, 1, 1, null);
          ntb.AddColumn("OldTextStatus", ZalviTo.SQL.DataSqlTypes.TinyInt, 0, false, false, 1, 1, 0);
          ntb.AddColumn("Version", ZalviTo.SQL.DataSqlTypes.Int, 0, false, false, 1, 1, 0);
          sbErr.Append(NLTexts.StringFormatAdd("/ ERR#228: {0}", ntb.CreateTableFinalize(true)));
        }
        return sbErr.ToString();
      }

      public string CLIENT_InstallArxTextsDb()
      {
        return this.client_sendAndReceive(ArxTextsOnline.MODE_InstallDb, null);
      }

      public string CLIENT_TestServerReady()
      {
        string ret = this.client_sendAndReceive(ArxTextsOnline.MODE_TestServerReady, null);
        // Any non-empty reply counts as failure text.
        if (!string.IsNullOrEmpty(ret))
          return "SERVER IS NOT READY: " + ret;
        return String.Empty;
      }

      #endregion MY_FUNCTIONS

      /// <summary>
      /// Data for user list downloaded from server
      /// </summary>
      [Serializable]
      public class ArxUserItem
      {
        public Int32 Id;
        public string App;
        public string Login;
        public string Pass;
        public string Data;
        public int Panel;

        public override string ToString()
        {
          return string.Format("[{0}] {1} #{2}, Panel={3}", App, Login, Id, Panel);
        }

        /// <summary>
        /// Null-safe lower-case login for comparisons that ignore case.
        /// </summary>
        public string LoginLower { get { if (this.Login == null) return string.Empty; return this.Login.ToLower(); } }

        public bool EnableUser
        {
          get
          {
            // A Panel of zero or less disables the user, which includes a value that could not be
            // parsed.
            return (this.Panel > 0);
          }
        }

        public string EncodeToString(bool cryptString, bool withPassword = false)
        {
          NLSectionText sc = new NLSectionText();
          sc.SetSection("app", this.App);
          sc.SetSection("login", this.Login);
          // The password is written only on request.
          if (withPassword)
          {
            sc.SetSection("pass", this.Pass);
          }
          sc.SetSection("data", this.Data);
          sc.SetSection("panel", this.Panel);
          string ret = sc.ToString();
          if (cryptString)
          {
            // A string encrypted here must be decoded with cryptString set to true.
            ret = NLCrypts.GetCryptCA24R11_String(ret, MY_PASSWD);
          }
          return ret;
        }
        public bool DecodeFromString(bool cryptString, string str)
        {
          if (string.IsNullOrEmpty(str)) return false;
          if (cryptString)
            str = NLCrypts.GetDecryptCA24R11_String(str, MY_PASSWD);
          NLSectionText sc = new NLSectionText(str);
          App = sc.GetSection("app");
          Login = sc.GetSection("login");
          Pass = sc.GetSection("pass");
          Data = sc.GetSection("data");
          Panel = NLConvs.PInt(sc.GetSection("panel"), 0);
          // Fields are overwritten even when false is returned; success only means a login was
          // found.
          return !string.IsNullOrEmpty(Login);
        }
      }

    }
}
