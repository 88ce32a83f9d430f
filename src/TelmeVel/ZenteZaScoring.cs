/*
 * Represents one score record of a game or application, plus a list of such records. A record
 * holds identity and user fields, an array of ten scores and an array of four levels, with
 * bounds-checked accessors. It has two persisted forms. In the VIOS binary form, reading and
 * writing hand the whole object to the loader or saver. In the text form, a key/value config is
 * built, can be hidden and then encrypted with a password, and CreateFromTextData undoes these
 * steps in reverse order. ZenteZaScoreList writes a count header followed by each record and reads
 * them back the same way.
 */
using System;
using System.Collections.Generic;
using ZalviTo.SQL;
using ZalviTo.DalsanoSerializer;

namespace ZalviTo.TelmeVel
{
    ///<summary>
    /// Představuje jedno skóre pro hru nebo aplikaci
    ///</summary>
    [Serializable]
    [ZalviTo.DalsanoSerializer.VIOS("ZenteZaScoreItem", "", DalsanoSerializer.ObjectAccess.Random)]
    public class ZenteZaScoreItem : ZalviTo.DalsanoSerializer.IObjectSaving
    {
        /// <summary>
        /// These are the array sizes the constructor allocates. The text form writes one key per
        /// element, score0 to score9 and level0 to level3.
        /// </summary>
        public const int COUNT_Scores = 10;
        public const int COUNT_Levels = 4;

        [ZalviTo.DalsanoSerializer.VIOS("ID", "", DalsanoSerializer.ObjectAccess.Direct)]
        public int ID;

        ///<summary>
        /// Název produktu
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("App", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string App;

        ///<summary>
        /// Klíč aplikace
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("AppKey", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string AppKey;

        ///<summary>
        /// Verze aplikace
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("AppVersion", "", DalsanoSerializer.ObjectAccess.Direct)]
        public int AppVersion;

        ///<summary>
        /// Datum přidání
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("Datum", "", DalsanoSerializer.ObjectAccess.Direct)]
        public DateTime Datum;

        ///<summary>
        /// Poslední aktualizace
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("DatumUpdate", "", DalsanoSerializer.ObjectAccess.Direct)]
        public DateTime DatumUpdate;

        ///<summary>
        /// Uživatel, vlastník záznamu
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("UserReg", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string UserReg;

        ///<summary>
        /// Zobrazované jméno
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("UserNick", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string UserNick;
        
        ///<summary>
        /// Informace o uživateli
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("UserInfo", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string UserInfo;

        ///<summary>
        /// Komentář uživatele k záznamu
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("UserComm", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string UserComm;

        ///<summary>
        /// Kód hry, ve které je to skóre dosaženo
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("GameKey", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string GameKey;

        ///<summary>
        /// Identifikuje hráče
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("GameID", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string GameID;

        ///<summary>
        /// ID session
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("SessionId", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string SessionId;

        ///<summary>
        /// Skóre
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("Scores", "", DalsanoSerializer.ObjectAccess.Direct)]
        public int[] Scores;

        ///<summary>
        /// Levely
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("Levels", "", DalsanoSerializer.ObjectAccess.Direct)]
        public int[] Levels;

        [ZalviTo.DalsanoSerializer.VIOS("LevelText", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string LevelText;

        ///<summary>
        /// Poznámka k hře
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("Pozn", "", DalsanoSerializer.ObjectAccess.Direct)]
        public string Pozn;

        ///<summary>
        /// Pořadí
        ///</summary>
        [ZalviTo.DalsanoSerializer.VIOS("Place", "", DalsanoSerializer.ObjectAccess.Direct)]
        public int Place;
        
        ///<summary>
        /// Konstruktor
        ///</summary>
        public ZenteZaScoreItem()
        {
            // The arrays are allocated before any load, so a record read from text has ten scores
            // and four levels.
            checkArrays();
            Datum = DateTime.Now;
            DatumUpdate = DateTime.Now;
        }

        private void checkArrays()
        {
            // Only null arrays are replaced; an array assigned later keeps whatever length it has.
            if (Scores == null) Scores = new int[COUNT_Scores];
            if (Levels == null) Levels = new int[COUNT_Levels];
        }

        ///<summary>
        /// Vrací informace o objektu
        ///</summary>
        public override string ToString()
        {
            // The version is shown in the Version2x2x2x2 format, and UserNick appears in brackets
            // after UserReg.
            return string.Format("User={0}[{6}], Place=#{1}, Datum={2}, App={3}[{4}], ID={5}", this.UserReg, this.Place, this.Datum, this.App, NLTelmeVel.GetZenteZaVersion(this.AppVersion, NLTelmeVel.VersionFormats.Version2x2x2x2, false), this.ID, this.UserNick);
        }

        ///<summary>
        /// Nastaví skóre v daném indexu, který je menší než COUNT_Scores, vrací true nebo false jestli byl index správný
        ///</summary>
        public bool SetScore(int index, int val)
        {
            // The bound comes from the actual array length rather than COUNT_Scores. For example,
            // index 10 on a new record returns false and changes nothing.
            if (Scores == null) checkArrays();
            if (index < 0 || index >= Scores.Length)
                return false;
            Scores[index] = val;
            return true;
        }

        ///<summary>
        /// Nastaví level v daném indexu, který je menší než COUNT_Levels, vrací true nebo false jestli byl index správný
        ///</summary>
        public bool SetLevel(int index, int val)
        {
            // As in SetScore, the check uses Levels.Length, so a new record accepts indexes 0 to
            // 3.
            if (Levels == null) checkArrays();
            if (index < 0 || index >= Levels.Length)
                return false;
            Levels[index] = val;
            return true;
        }

        ///<summary>
        /// Vrací skóre v daném indexu, vrací default_value pro špatný index
        ///</summary>
        public int GetScore(int index, int default_value = 0)
        {
            // Negative or out-of-range indexes return default_value; GetScore(12, -1) on a new
            // record gives -1.
            if (Scores == null) checkArrays();
            if (index < 0 || index >= Scores.Length)
                 return default_value;        
            return Scores[index];
        }

        ///<summary>
        /// Vrací level v daném indexu, vrací default_value pro špatný index
        ///</summary>
        public int GetLevel(int index, int default_value = 0)
        {
            // Levels follow the same rule: GetLevel(4) on a new record returns the default 0.
            if (Levels == null) checkArrays();
            if (index < 0 || index >= Levels.Length)
                return default_value;
            return Levels[index];
        }

        /// <summary>
        /// This prefix marks hidden text. CreateFromTextData looks for it only after any password
        /// decryption.
        /// </summary>
        private const string FLAG_HIDDEN = "HIDDEN+";

        ///<summary>
        /// Vytvoří text dat pro vsouvání do datasouboru v lokálních hrách a aplikacích, 
        /// Pokud hide_values je true, pak jsou data skryta
        ///</summary>
        public string CreateTextData(bool hide_values, string pass = null)
        {
            // Keys are written in a fixed order, and every key written here is read back by
            // CreateFromTextData.
            NLStringCfg cfg = new NLStringCfg();
            cfg.AddCfg("id", ID);
            cfg.AddCfg("app", App);
            cfg.AddCfg("appkey", AppKey);
            cfg.AddCfg("appversion", AppVersion);
            // Both dates pass through NLSql.GetDbSafeDate before they are stored.
            cfg.AddCfg("datum", NLSql.GetDbSafeDate(Datum, true));
            cfg.AddCfg("datumupdate", NLSql.GetDbSafeDate(DatumUpdate, true));
            cfg.AddCfg("userreg", UserReg);
            cfg.AddCfg("usernick", UserNick);
            cfg.AddCfg("userinfo", UserInfo);
            cfg.AddCfg("usercomm", UserComm);
            cfg.AddCfg("gamekey", GameKey);
            cfg.AddCfg("gameid", GameID);
            cfg.AddCfg("sessionid", SessionId);
            // Null arrays are skipped, so no score or level keys are written and reading them back
            // yields zeros.
            if(Scores != null) for(int i = 0; i < Scores.Length; i++)
            {
                cfg.AddCfg(string.Format("score{0}", i), Scores[i]);
            }
            if (Levels != null) for (int i = 0; i < Levels.Length; i++)
            {
                cfg.AddCfg(string.Format("level{0}", i), Levels[i]);
            }
            cfg.AddCfg("leveltext", LevelText);
            cfg.AddCfg("pozn", Pozn);
            cfg.AddCfg("place", Place);

            string s = cfg.ToString();
            // Hiding happens before password encryption, so the HIDDEN+ prefix ends up inside the
            // encrypted text. The reader must therefore decrypt first to see it.
            if(hide_values)
            {
                s = FLAG_HIDDEN + NLCrypts.CryptOvString(s);
            }
            if(!string.IsNullOrEmpty(pass))
            {
                s = NLCrypts.GetCryptCA24R11_String(s, pass);
            }
            return s;
        }

        ///<summary>
        /// Vytvoří ZenteZaScoreItem z textových dat
        ///</summary>
        public static ZenteZaScoreItem CreateFromTextData(string data, string pass = null)
        {
            ZenteZaScoreItem vdsi = null;
            // Null or empty input returns null, not an empty record.
            if (string.IsNullOrEmpty(data)) return vdsi;
            // Decryption uses the same CA24R11 routine and password as CreateTextData; only then
            // is the hidden prefix checked and removed.
            if (!string.IsNullOrEmpty(pass))
                data = NLCrypts.GetDecryptCA24R11_String(data, pass);
            if (data.StartsWith(ZenteZaScoreItem.FLAG_HIDDEN))
                data = NLCrypts.DecryptOvString(data.Substring(ZenteZaScoreItem.FLAG_HIDDEN.Length));

            // Missing keys fall back to defaults: 0 for numbers, NLSql.GET_DATE_2000 for dates and
            // GetCfg's default for text.
            vdsi = new ZenteZaScoreItem();
            NLStringCfg cfg = new NLStringCfg(data);
            vdsi.ID = cfg.GetCfgInt("id", 0);
            vdsi.App = cfg.GetCfg("app");
            vdsi.AppKey = cfg.GetCfg("appkey");
            vdsi.AppVersion = cfg.GetCfgInt("appversion", 0);
            vdsi.Datum = cfg.GetCfgDateTime("datum", NLSql.GET_DATE_2000);
            vdsi.DatumUpdate = cfg.GetCfgDateTime("datumupdate", NLSql.GET_DATE_2000);
            vdsi.UserReg = cfg.GetCfg("userreg");
            vdsi.UserNick = cfg.GetCfg("usernick");
            vdsi.UserInfo = cfg.GetCfg("userinfo");
            vdsi.UserComm = cfg.GetCfg("usercomm");
            vdsi.GameKey = cfg.GetCfg("gamekey");
            vdsi.GameID = cfg.GetCfg("gameid");
            vdsi.SessionId = cfg.GetCfg("sessionid");
            // The loop length comes from the freshly allocated arrays, so only score0 to score9
            // and level0 to level3 are read. Any extra keys are ignored.
            if (vdsi.Scores != null) for (int i = 0; i < vdsi.Scores.Length; i++)
            {
                vdsi.Scores[i] = cfg.GetCfgInt(string.Format("score{0}", i), 0);
            }
            if (vdsi.Levels != null) for (int i = 0; i < vdsi.Levels.Length; i++)
            {
                vdsi.Levels[i] = cfg.GetCfgInt(string.Format("level{0}", i), 0);
            }
            vdsi.LevelText = cfg.GetCfg("leveltext");
            vdsi.Pozn = cfg.GetCfg("pozn");
            vdsi.Place = cfg.GetCfgInt("place", 0);
            // A record without UserReg takes UserNick as its owner; nick "Ann" with no userreg key
            // gives UserReg "Ann".
            if (string.IsNullOrEmpty(vdsi.UserReg))
                vdsi.UserReg = vdsi.UserNick;
            return vdsi;
        }

        //// INTERFÁCE IObjectSaving ////        

        public object ReadObjectBytes(VIOSLoader ol)
        {
            // The loader fills this instance itself, and the same object is returned.
            ol.LoadThisContent(this);
            return this;
        }

        public byte[] WriteObjectBytes(VIOSSaver os)
        {
            VIOSSaver.AutoCreate(ref os);
            // Writing mirrors ReadObjectBytes by handing the whole object to the saver.
            os.SaveThisContent(this);
            return os.Finish(true);
        }
    }

    ///<summary>
    /// Seznam skóre
    ///</summary>
    [Serializable]
    [ZalviTo.DalsanoSerializer.VIOS("ZenteZaScoreList", "", DalsanoSerializer.ObjectAccess.Random)]
    public class ZenteZaScoreList : List<ZenteZaScoreItem>, ZalviTo.DalsanoSerializer.IObjectSaving
    {
        //// INTERFÁCE IObjectSaving ////        

        public object ReadObjectBytes(VIOSLoader ol)
        {
            // Reading replaces the list: it clears it, reads the count header, then reads that
            // many records in sequence from the same loader.
            Clear();
            int i = ol.LoadArrayHeader();
            for (int k = 0; k < i; k++)
            {
                ZenteZaScoreItem item = new ZenteZaScoreItem();
                item.ReadObjectBytes(ol);
                Add(item);
            }
            return this;
        }

        public byte[] WriteObjectBytes(VIOSSaver os)
        {
            VIOSSaver.AutoCreate(ref os);

            // The count header tells ReadObjectBytes how many records to read. Each record is then
            // written through os.Save as an IObjectSaving.
            os.SaveArrayHeader(this.Count);
            foreach(ZenteZaScoreItem item in this)
            {
                os.Save((IObjectSaving)item);
            }
            return os.Finish(true);
        }
    }

}
