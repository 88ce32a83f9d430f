namespace ZalviTo.Support.Britetix.ArxTextsOnline
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using ZalviTo.Languages;

  public class UserLangPermissions
  {
    /// <summary>
    /// Upper bound passed to ClampInt in AddLang; it is static and writable, so changing it affects
    /// every instance.
    /// </summary>
    public static int MAX_PERMS_LEVEL = 5;
    
    [Serializable]
    internal struct lang_record
    {
      internal string lang_name;
      internal int perm_level;
      public override string ToString()
      {
        return string.Format("[{0}] perm={1}/{2}", this.lang_name, this.perm_level, UserLangPermissions.MAX_PERMS_LEVEL);
      }
    }

    List<lang_record> langs;

    public string[] GetLangs()
    {
      NLListString ls = new NLListString();
      if (this.langs == null) return ls.ToArray();
      foreach (lang_record lr in this.langs)
      {
        ls.Add(lr.lang_name);
      }
      return ls.ToArray();
    }

    /// <summary>
    /// Keys and levels from langPerms are taken as they are, without the name cleaning,
    /// lower-casing or clamping that AddLang applies.
    /// </summary>
    public UserLangPermissions(string langPerms=null)
    {
      langs = new List<lang_record>();

      if (!string.IsNullOrEmpty(langPerms))
      {
        NLStringCfg sc = new NLStringCfg(langPerms);
        foreach (string key in sc.GetAllKeys(null))
        {
          if (string.IsNullOrEmpty(key)) continue;
          lang_record lr = new lang_record();
          lr.lang_name = key;
          lr.perm_level = NLConvs.PInt(sc.GetCfg(key), 0);
          this.langs.Add(lr);
        }
      }
    }

    /// <summary>
    /// Inverse of the constructor: one key per language with its level.
    /// </summary>
    public string GetString()
    {
      NLStringCfg sc = new NLStringCfg();
      foreach (lang_record lr in this.langs)
      {
        sc.AddCfg(lr.lang_name, lr.perm_level);
      }
      return sc.ToString();
    }

    public bool AddLang(string langName, int permLevel)
    {
      if (string.IsNullOrEmpty(langName)) return false;
      langName = NLLangs.GetClearLangName(langName);
      NLNums.ClampInt(ref permLevel, 0, UserLangPermissions.MAX_PERMS_LEVEL);
      // Names are stored lower-case and matched with ==, so lookups must normalize names the same
      // way.
      langName = langName.ToLower();
      for (int i = 0; i < langs.Count; i++) {
        lang_record lr = langs[i];
        if (lr.lang_name == langName)
        {
          lr.perm_level = permLevel;
          // lang_record is a struct, so the modified copy must be written back or the change is
          // lost.
          langs[i] = lr;
          return true;
        }
      }
      lang_record lr2 = new lang_record();
      lr2.lang_name = langName;
      lr2.perm_level = permLevel;
      langs.Add(lr2);
      return true;
    }

    public bool RemoveLang(string langName)
    {
      if (string.IsNullOrEmpty(langName)) return false;
      langName = NLLangs.GetClearLangName(langName);
      int ix = -1;
      for (int i = 0; i < langs.Count; i++)
      {
        if (langs[i].lang_name == langName) { ix = i; break; }
      }
      if ((ix < 0) || (ix >= langs.Count)) return false;
      langs.RemoveAt(ix);
      return true;
    }

    /// <summary>
    /// An unknown language returns 0, the same as an explicit level 0; with getClearName false the
    /// name is only lower-cased.
    /// </summary>
    public int GetLangPerm(string langName, bool getClearName=true)
    {
      if (string.IsNullOrEmpty(langName)) return 0;
      if (getClearName)
      {
        langName = NLLangs.GetClearLangName(langName);
      }
      else {
        langName = langName.ToLower();
      }
      for (int i = 0; i < langs.Count; i++)
      {
        if (langs[i].lang_name == langName) return langs[i].perm_level;
      }
      return 0;
    }

  }
}
