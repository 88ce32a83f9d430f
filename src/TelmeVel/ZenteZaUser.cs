/*
 * Models a user account mapped to the ZenteZa_Users entity through NLSqlEntity attributes in the
 * NLSql entity framework. A user can also be turned into one encrypted string and back.
 * ToCryptedString joins thirteen fields with '*' and encrypts the whole, and FromCryptedString
 * decrypts and splits them in the same order. PrepareForUpdate overwrites a set of fields with
 * fixed values. ZenteZaUserList loads rows matching a WHERE clause into new user objects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalviTo.SQL;

namespace ZalviTo.TelmeVel
{
    ///<summary>
    /// Serializace a databáze uživatelů zenteZa
    ///</summary>

    [Serializable]
    [NLSqlEntity("ZenteZa_Users:ZenteZa_Users", false, true)]
    public class ZenteZaUser : NLSqlEntityObject
    {
        /// <summary>
        /// CFG: klíč pro povolení logování
        /// </summary>
        public const string CFG_EnableLogging = "cfg_enable_log";

        /// <summary>
        /// Replacement text for '*' inside nick and info. toSafe and fromSafe use the same literal.
        /// </summary>
        private const string __repl_star = "<!$RS>";
        /// <summary>
        /// Field separator of the encrypted string form.
        /// </summary>
        private const string __sep = "*";

        [NLSqlEntity("ZenteZa_Users", false, false)]
        public int ID;

        ///<summary>
        /// Vazba na aplikaci
        ///</summary>
        [NLSqlEntity("App", false, true)]
        public string App;

        ///<summary>
        /// Verze aplikace
        ///</summary>
        [NLSqlEntity("AppVer", false, true)]
        public int AppVer;

        ///<summary>
        /// Uživatel smí vidět panel
        ///</summary>
        [NLSqlEntity("Panel", false, true)]
        public byte Panel;

        ///<summary>
        /// Velikost aplikačního prostoru
        ///</summary>
        [NLSqlEntity("AppSpace", false, true)]
        public int AppSpace;

        ///<summary>
        /// Úroveň uživatele (ZenteZaUserLevel)
        ///</summary>
        [NLSqlEntity("UserLevel", false, true)]
        public byte UserLevel;

        ///<summary>
        /// Režim uživatele
        ///</summary>
        [NLSqlEntity("UserMode", false, true)]
        public byte UserMode;
        
        ///<summary>
        /// Login uživatele
        ///</summary>
        [NLSqlEntity("Login", false, true)]
        public string Login;
        
        ///<summary>
        /// Security Password uživatele
        ///</summary>
        [NLSqlEntity("Pass", false, true)]
        public string Password;
        
        ///<summary>
        /// Preferovaný jazyk uživatele
        ///</summary>
        [NLSqlEntity("Lang", false, true)]
        public string Lang;

        ///<summary>
        /// Zobrazované jméno
        ///</summary>
        [NLSqlEntity("UserNick", true, true)]
        public string UserNick;

        ///<summary>
        /// Informace o uživateli
        ///</summary>
        [NLSqlEntity("UserInfo", true, true)]
        public string UserInfo;

        ///<summary>
        /// Poslední modifikace záznamu
        ///</summary>
        [NLSqlEntity("DateChanged", false, true)]
        public DateTime DateChanged;

        ///<summary>
        /// Datum vytvoření záznamu
        ///</summary>
        [NLSqlEntity("DateCreated", false, true)]
        public DateTime DateCreated;

        ///<summary>
        /// Poslední login uživatele
        ///</summary>
        [NLSqlEntity("DateLogin", true, true)]
        public DateTime DateLogin;

        ///<summary>
        /// Předchozí login uživatele
        ///</summary>
        [NLSqlEntity("DateLoginLast", true, true)]
        public DateTime DateLoginLast;

        ///<summary>
        /// Konfigurace uživatele
        ///</summary>
        [NLSqlEntity("Cfg", true, true)]
        public string Cfg;

        ///<summary>
        /// Data o uživateli
        ///</summary>
        [NLSqlEntity("UserData", true, true)]
        public string UserData;

        ///<summary>
        /// Text v UserData
        ///</summary>
        [NLSqlEntity("UserDataText", true, true)]
        public string UserDataText;

        [NLSqlEntity("NextId1", true, true)]
        public int NextId1;

        [NLSqlEntity("NextId2", true, true)]
        public int NextId2;

        public ZenteZaUser()
        {}

        public ZenteZaUser(string app, int appVer, string login, string pass, ZenteZaUserLevel level = ZenteZaUserLevel.User)
        {
            this.App = app;
            this.AppVer = appVer;
            this.Login = login;
            this.Password = pass;
            // A new user gets panel access 1, so IsExist is true once the login is non-empty and
            // the level is above 0.
            this.Panel = 0x1;
            this.UserLevel = (byte)level;
        }

        public ZenteZaUser(NLTelmeVel nlZenteZa, string login, string pass, ZenteZaUserLevel level = ZenteZaUserLevel.User)
            : this(nlZenteZa.GetAppName, nlZenteZa.GetAppVersion, login, pass, level)
        {}

        ///<summary>
        /// Zpracuje informace o objektu
        ///</summary>
        public override string ToString()
        {
            return string.Format("#{0} {1} APP={2} [{3}] Level={4} Panel={5}", this.ID, this.Login, this.App, this.AppVer, ((ZenteZaUserLevel)this.UserLevel).ToString(), this.Panel);
        }

        ///<summary>
        /// Vytvoří "spustitele systému zenteZa" - Role pouze uživatele s právem na zenteZa
        ///</summary>
        public static ZenteZaUser CreateExecutor(string appName, string login, string pass)
        {
            // The initializer runs after the constructor, so the User level passed in is replaced
            // by Executor; AppVer is 0.
            return new ZenteZaUser(appName, 0, login, pass, ZenteZaUserLevel.User) { UserLevel = (byte)ZenteZaUserLevel.Executor };
        }

        ///<summary>
        /// Vrátí uživatelskou roli
        ///</summary>
        public ZenteZaUserLevel GetUserLevel
        {
            get
            {
                return (ZenteZaUserLevel)UserLevel;
            }
        }

        ///<summary>
        /// True - Pokud má uživatel login, úroveň a přístup do panelu
        ///</summary>
        public bool IsExist
        {
            get
            {
                // All three conditions must hold, so a default-constructed user, with a null login
                // and zero level and panel, reports false.
                return (!string.IsNullOrEmpty(this.Login) && this.UserLevel > 0 && this.Panel > 0);
            }
        }

        private string toSafe(string str)
        {
            if (string.IsNullOrEmpty(str)) return string.Empty;
            // Escapes '*' so nick and info cannot add extra fields when FromCryptedString splits
            // on it; a*b is stored as a<!$RS>b. Null or empty input becomes an empty string.
            str = str.Replace("*", "<!$RS>");
            return str;
        }

        private string fromSafe(string str)
        {
            if (string.IsNullOrEmpty(str)) return string.Empty;
            // Reverses toSafe, turning each <!$RS> back into '*'. Null or empty input becomes an
            // empty string.
            str = str.Replace("<!$RS>", "*");
            return str;
        }

        ///<summary>
        /// Serializuje dané informace zašifrovaně
        ///</summary>
        public string ToCryptedString()
        {
            // Fields go in a fixed order of thirteen; ID 5, App X and AppVer 2 start the text as
            // 5*X*2*. Login, Password and Cfg are each encrypted with a field key before the whole
            // string is encrypted with a record key. UserData, UserDataText, the dates and the
            // NextId fields are not included.
            StringBuilder sb = new StringBuilder();
            sb.Append(this.ID);
            sb.Append(__sep); sb.Append(this.App);
            sb.Append(__sep); sb.Append(this.AppVer);
            sb.Append(__sep); sb.Append(this.Panel);
            sb.Append(__sep); sb.Append(this.UserLevel);
            sb.Append(__sep); sb.Append(this.UserMode);
            sb.Append(__sep); sb.Append(this.AppSpace);
            sb.Append(__sep); sb.Append(this.Lang);
            sb.Append(__sep); sb.Append(NLCrypts.GetCryptCA24R11_String(this.Login, "FIELD_KEY_PLACEHOLDER"));
            sb.Append(__sep); sb.Append(NLCrypts.GetCryptCA24R11_String(this.Password, "FIELD_KEY_PLACEHOLDER"));
            sb.Append(__sep); sb.Append(NLCrypts.GetCryptCA24R11_String(this.Cfg, "FIELD_KEY_PLACEHOLDER"));
            sb.Append(__sep); sb.Append(toSafe(this.UserNick));
            sb.Append(__sep); sb.Append(toSafe(this.UserInfo));
            return NLCrypts.GetCryptCA24R11_String(sb.ToString(), "RECORD_KEY_PLACEHOLDER");
        }

        ///<summary>
        /// Decryptuje dané informace
        ///</summary>
        public bool FromCryptedString(string str)
        {
            if (string.IsNullOrEmpty(str)) return false;
            try
            {
                int i = 0;
                // Reading follows the write order exactly, with f[i++] stepping through the
                // thirteen pieces.
                str = NLCrypts.GetDecryptCA24R11_String(str, "RECORD_KEY_PLACEHOLDER");
                // Splitting on '*' relies on toSafe having escaped that character in nick and
                // info.
                string[] f = str.Split(new char[] { "*"[0] });
                this.ID = NLConvs.PInt(f[i++], 0);
                this.App = NLConvs.PString(f[i++]);
                this.AppVer = NLConvs.PInt(f[i++], 0);
                this.Panel =  NLConvs.PByte(f[i++], 0);
                this.UserLevel = NLConvs.PByte(f[i++], 0);
                this.UserMode = NLConvs.PByte(f[i++], 0);
                this.AppSpace = NLConvs.PInt(f[i++], 0);
                this.Lang = NLConvs.PString(f[i++]);
                this.Login = NLCrypts.GetDecryptCA24R11_String(f[i++], "FIELD_KEY_PLACEHOLDER");
                this.Password = NLCrypts.GetDecryptCA24R11_String(f[i++], "FIELD_KEY_PLACEHOLDER");
                this.Cfg = NLCrypts.GetDecryptCA24R11_String(f[i++], "FIELD_KEY_PLACEHOLDER");
                this.UserNick = fromSafe(f[i++]);
                this.UserInfo = fromSafe(f[i++]);
            }
            catch(Exception exc)
            {
                // Any failure, such as fewer than thirteen pieces, clears ID, Login and Password
                // and stores the message in UserData. Fields assigned before the failure keep
                // their new values.
                this.ID = 0;
                this.Login = null;
                this.Password = null;
                this.UserData = exc.Message;
                return false;
            }
            return true;
        }

        ///<summary>
        /// Připraví objekt pro update dat, NESMÍ se aktualizovat vše
        ///</summary>
        public void PrepareForUpdate()
        {
            // Language, texts, config and data become empty strings, the NextId fields and
            // AppSpace become -1, and panel, level and mode become 0xFF. ID, App, AppVer, Login,
            // Password and the dates are left as they are, so IsExist afterwards depends only on
            // Login.
            this.Lang = string.Empty;
            this.UserNick = string.Empty;
            this.UserInfo = string.Empty;
            this.Cfg = string.Empty;
            this.UserData = string.Empty;
            this.UserDataText = string.Empty;
            this.NextId1 = -1;
            this.NextId2 = -1;
            this.AppSpace = -1;
            this.Panel = 0xFF;
            this.UserLevel = 0xFF;
            this.UserMode = 0xFF;
        }
    }

    ///<summary>
    /// Seznam zenteZa uživatelů
    ///</summary>
    [Serializable]
    public class ZenteZaUserList : List<ZenteZaUser>
    {
        ///<summary>
        /// Provede načtení
        ///</summary>
        public void Load(string where, int top = 0, string ignoreColumns = null, string allowColumns = null, NLSqlEntitySubstitution columnsSubs = null)
        {
            // The temporary entity supplies the table mapping and column filters, and each row is
            // loaded with the same ignored and allowed column lists.
            NLSqlEntityObject temp = new NLSqlEntityObject(typeof(ZenteZaUser));
            temp.ENTITY_IgnoreColumns(ignoreColumns);
            temp.ENTITY_AllowColumns(allowColumns);
            temp.ENTITY_ColumnsSubstitution(columnsSubs);
            System.Data.SqlClient.SqlDataReader reader = temp.ENTITY_LoadListBegin(where, top);
            // A null reader leaves the list unchanged. Rows are appended to any earlier items,
            // because the list is never cleared.
            if (reader == null) return;
            object[] loadedData = null;
            while (reader.Read())
            {
                ZenteZaUser item = new ZenteZaUser();
                temp.ENTITY_GetSqlEntityEngine.LoadReader(reader, item, temp.ENTITY_GetIgnoredColumns, temp.ENTITY_GetAllowedColumns, out loadedData);
                // Each item keeps the raw loaded values through ENTITY_SetLoadedData.
                item.ENTITY_SetLoadedData(loadedData);
                Add(item);
            }
            // The reader is handed back for closing only after every row has been read.
            temp.ENTITY_LoadListEnd(reader);
        }

    }
}
