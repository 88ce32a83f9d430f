using System;
using System.Text;

namespace ZalviTo {
  /// <summary>
  /// Support Configuration keys with string like "key1;key2[param1];key3[param1;param2]"
  /// Functions have load this info, check, get key[params] ...
  /// </summary>
  public class NLStringCfg {
    // ********************************************************************************************
    /// <summary>
    /// Separátor
    /// </summary>
    public static char CfgSeparator = ';';

    /// <summary>
    /// Pokud chceme v configu mít vnořené [ ] ... 
    /// </summary>
    public static string REPLACE_ASCII_91 = "&#91;";
    public static string REPLACE_ASCII_93 = "&#93;";

    /// <summary>
    /// Kept parallel to keys: index i of strs holds the value of keys[i], so every add or remove
    /// must touch both lists.
    /// </summary>
    private NLListString strs;  // Parametry, prazdny text pokud neni potřeba ...
    private NLListString keys;  // strKeys


    /// <summary>
    /// constructor with text init
    /// </summary>
    /// <param name="cfg"></param>
    public NLStringCfg(string cfg) {
      LoadCfg(cfg);
    }

    /// <summary>
    /// constructor
    /// </summary>
    public NLStringCfg() {
      LoadCfg(string.Empty);
    }


    /// <summary>
    /// Load configuration from string
    /// </summary>
    /// <param name="cfg"></param>
    public void LoadCfg(string cfg) {
      // vyčistit
      if (this.strs == null) {
        this.strs = new NLListString();
      } else {
        this.strs.Clear();
      }
      if (this.keys == null) {
        this.keys = new NLListString();
      } else {
        this.keys.Clear();
      }

      // nemáme obsah
      if (string.IsNullOrEmpty(cfg)) {
        return;
      }

      bool ver_open = false;  // jsme v závorkách?

      StringBuilder build_key = new StringBuilder();  // sestavovaní key
      StringBuilder build_str = new StringBuilder();  // sestavovaní str

      // poslední znak musí být ";", pro snadnější zpracování ...
      NLTexts.AddIfNotEnd(ref cfg, CfgSeparator.ToString(), true);

      //
      // prejdu celý řetezec
      //
      for (int i = 0; i < cfg.Length; i++) {
        char ch = cfg[i];

        // zacatek zavorek 
        if (ch == '[') {
          ver_open = true;
        }

        if (ver_open) {
          // konec závorek
          if (ch == ']') { ver_open = false; }
          // The opening '[' itself is never stored; the closing ']' is also skipped because
          // ver_open was just cleared. Separators inside brackets stay part of the value, so
          // "k[a;b]" stores "a;b".
          if (ch != '[')
            if (ver_open) build_str.Append(ch);
        }
        // oddelovac, volám tady, pro hledání ve slovech ...
        else if (ch == CfgSeparator) {

          // mam key a str 
          if (build_key.Length == 0) {
            NLTexts.Clear(ref build_key);
            NLTexts.Clear(ref build_str);
          } else {
            keys.Add(build_key.ToString());
            // Values are unescaped here and escaped again in ToString, so a value holding "[x]"
            // round-trips as "&#91;x&#93;" in text and "[x]" in memory.
            strs.Add(fromSafeValue(build_str.ToString()));  // retezce typu &#91; jsou nahrazeny [, ktery pouzit nelze
            NLTexts.Clear(ref build_key);
            NLTexts.Clear(ref build_str);
          }


        } // if konec vetve
        else {
          // sestavovat klic
          build_key.Append(ch);
        }
      } // end for
    }


    /// <summary>
    /// Convert not allowed chars to safe replacements
    /// </summary>
    private string toSafeValue(string str) {
      if (string.IsNullOrEmpty(str)) { return string.Empty; }
      if (str.IndexOf("[") != -1) { str = str.Replace("[", NLStringCfg.REPLACE_ASCII_91); }
      if (str.IndexOf("]") != -1) { str = str.Replace("]", NLStringCfg.REPLACE_ASCII_93); }

      return str;
    } // f.e.

    /// <summary>
    /// Convert safe values back to normal
    /// </summary>
    private string fromSafeValue(string str) {
      if (string.IsNullOrEmpty(str)) { return string.Empty; }
      if (str.IndexOf(NLStringCfg.REPLACE_ASCII_91) != -1) { 
        str = str.Replace(NLStringCfg.REPLACE_ASCII_91, "["); 
      }
      if (str.IndexOf(NLStringCfg.REPLACE_ASCII_93) != -1) { 
        str = str.Replace(NLStringCfg.REPLACE_ASCII_93, "]"); 
      }

      return str;
    } // f.e.

    /// <summary>
    /// Remove not allowed config chars, which will destroy format
    /// </summary>
    /// <param name="str"></param>
    private static void removeBadChars(ref string str) {
      if (string.IsNullOrEmpty(str)) { str = string.Empty; return; }
      if (str.IndexOf("[") != -1) { str = str.Replace("[", ""); }
      if (str.IndexOf("]") != -1) { str = str.Replace("]", ""); }
    } // f.e.

    /// <summary>
    /// Position of find at the start of a key, outside of [ ] values, or -1
    /// </summary>
    private static int findCfgKey(string cfg, string find) {
      bool open = false;
      for (int i = 0; i < cfg.Length; i++) {
        char ch = cfg[i];
        if (open) { if (ch == ']') { open = false; } continue; }
        if ((i == 0 || cfg[i - 1] == CfgSeparator || char.IsWhiteSpace(cfg[i - 1])) &&
          cfg.Length - i >= find.Length && string.CompareOrdinal(cfg, i, find, 0, find.Length) == 0) {
          return i;
        }
        if (ch == '[') { open = true; }
      }
      return -1;
    } // f.e.



    /// <summary>
    /// Add new or edit existing cfg ...
    /// </summary>
    public bool AddCfg(string key, object val = null) {
      removeBadChars(ref key);

      // Values are trimmed on store; an empty value is written back as a bare key without
      // brackets.
      string vals = NLConvs.PString(val, string.Empty).Trim();

      // Key lookup here is exact and case-sensitive, unlike the static HaveCfg and GetCfg which
      // lower-case both sides.
      int index = this.keys.IndexOf(key);

      if (index != -1) { // edit
        this.strs[index] = vals;
        return true;
      } else {
        this.keys.Add(key);
        this.strs.Add(vals);
        return true;
      }
    } // f.e.

    /// <summary>
    /// Add only if have value
    /// </summary>
    public bool AddCfgIfHaveValue(string key, object val = null) {
      removeBadChars(ref key);

      // BODY _____________
      string vals = NLConvs.PString(val).Trim();
      if (string.IsNullOrEmpty(vals)) {
        return false;
      }

      // vals is already trimmed and non-empty, so AddCfg keeps it as given.
      return this.AddCfg(key, vals);
    } // f.e.


    /// <summary>
    /// Alias for AddCfg ... write test if need change
    /// </summary>
    public bool SetCfg(string key, object val = null) {
      return this.AddCfg(key, val);
    } // ---

    /// <summary>
    /// Alias for AddCfgIfHaveValue
    /// </summary>
    public bool SetCfgIfHaveValue(string key, object val = null) {
      return this.AddCfgIfHaveValue(key, val);
    } // ---


    /// <summary>
    /// Remove cfg ...
    /// </summary>
    public bool RemoveCfg(string key) {
      removeBadChars(ref key);

      int index = this.keys.IndexOf(key);
      if (index == -1) { return false; }

      this.keys.RemoveAt(index);
      this.strs.RemoveAt(index);
      return true;
    } // f.e.


    /// <summary>
    /// Add or remove ...
    /// </summary>
    /// <param name="key"></param>
    /// <param name="add_else_remove"></param>
    public bool AddOrRemove(string key, bool add_else_remove) {
      if (add_else_remove) {
        this.AddCfg(key);
      } else {
        this.RemoveCfg(key);
      }


      // Always true, whether or not RemoveCfg found the key.
      return true;
    } // f.e.



    /// <summary>
    /// Static: Have this key in cfg ?    
    /// </summary>
    public static bool HaveCfg(string cfg, string key) {
      if (string.IsNullOrEmpty(key)) { return false; }
      if (string.IsNullOrEmpty(cfg)) { return false; }
      // Matches only at the start of a key, never inside "xab;" or a bracketed value
      // such as "k[ab;c]".
      cfg = cfg.ToLower();

      removeBadChars(ref key);
      key = key.ToLower();

      // something like key+";" or "key[xz]"
      return findCfgKey(cfg, key + CfgSeparator.ToString()) != -1 ||
        findCfgKey(cfg, key + "[") != -1;
    } // f.e.



    /// <summary>
    /// Static: Return value of key, which is saved [val] ..
    /// </summary>
    public static string GetCfg(string cfg, string key) {
      if (string.IsNullOrEmpty(key)) { return string.Empty; }
      if (string.IsNullOrEmpty(cfg)) { return string.Empty; }
      removeBadChars(ref key);
      key = key.ToLower();

      // The match position comes from the lower-cased copy but the substring is cut from the
      // original cfg, which keeps the value's case; both strings have the same length only when
      // lower-casing does not change it.
      int index = findCfgKey(cfg.ToLower(), key + "[");
      if (index == -1) { return string.Empty; }

      index = cfg.IndexOf("[", index);
      // Stops at the first ']', so escaped brackets are returned undecoded and a value with a
      // literal ']' is cut short. For "a[12];" index is 1, index_end is 4, result "12".
      int index_end = cfg.IndexOf("]", index);

      // Also covers "k[]" where the end bracket directly follows the opening one.
      if (index_end <= index) { return string.Empty; } // nemame text uvnitr, nebo scetli jsme blbe ...

      index++;
      return cfg.Substring(index, index_end - index);
    } // f.e.






    // *********************************************************************************************
    // * relative section
    // *********************************************************************************************

    /// <summary>
    /// loaded cgf: Have We this key in cfg ?
    /// </summary>
    /// <param name="key"></param>
    public bool HaveCfg(string key) {
      if (string.IsNullOrEmpty(key)) { return false; }
      removeBadChars(ref key);
      // Keys parsed by LoadCfg can never hold the separator, so it is stripped before lookup.
      key = key.Replace(CfgSeparator.ToString(), "");
      return this.keys.Contains(key);
    } // f.e.

    /// <summary>
    /// loaded cfg: get value of key (string.Empty if don't exists)
    /// </summary>
    /// <param name="key"></param>
    public string GetCfg(string key) {
      if (string.IsNullOrEmpty(key)) { return string.Empty; }
      removeBadChars(ref key);
      key = key.Replace(CfgSeparator.ToString(), ""); // delete sep from 
      int index = keys.IndexOf(key);
      if (index < 0) { return string.Empty; }

      return strs[index].Trim();
    } // f.e.


    /// <summary>
    /// Loaded cfg: Have key -- and get Bool, or default value if don't have key
    /// </summary>
    public bool GetCfgBool(string key, bool def_value) {
      if (string.IsNullOrEmpty(key)) { return def_value; }

      // have value
      key = this.GetCfg(key);
      // A key present without a value yields def_value, not true.
      if (string.IsNullOrEmpty(key)) { return def_value; }

      // Any positive number counts as true; zero, negatives and unparsable text fall through to
      // the word list, and anything not on it is false rather than def_value.
      int i_val = NLConvs.PInt(key, -1); // try parse int
      if (i_val <= 0) { // try parse text
        if (string.Equals(key, "true", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(key, "yes", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(key, "y", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(key, "ano", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(key, "a", StringComparison.OrdinalIgnoreCase)) { i_val = 1; }
      }

      return (i_val >= 1); // 1+ = true, 0- = false ...
    } // f.e.



    /// <summary>
    /// Loaded cfg: Have key -- and get value in Int, or default value if don't have key
    /// </summary>
    public int GetCfgInt(string key, int def_value = 0) {
      if (string.IsNullOrEmpty(key)) { return def_value; }

      // have value
      key = this.GetCfg(key);
      if (string.IsNullOrEmpty(key)) { return def_value; }

      return NLConvs.PInt(key, def_value);
    } // f.e.

    /// <summary>
    /// Loaded cfg: Have key -- and get value in Float, or default value if don't have key
    /// </summary>
    public float GetCfgFloat(string key, float def_value) {
      if (string.IsNullOrEmpty(key)) { return def_value; }

      // have value
      key = this.GetCfg(key);
      if (string.IsNullOrEmpty(key)) { return def_value; }

      return NLConvs.PFloat(key, def_value);
    } // f.e.

    /// <summary>
    /// Loaded cfg: Have key -- and get value in DateTime, or default value if don't have key
    /// </summary>
    public DateTime GetCfgDateTime(string key, DateTime def_value) {
      if (string.IsNullOrEmpty(key)) { return def_value; }

      // have value
      key = this.GetCfg(key);
      if (string.IsNullOrEmpty(key)) { return def_value; }

      return NLConvs.PDateTime(key, def_value);
    } // f.e.




    // retro please!!!
    #region "OBSOLETE, OLD, DEPRECATED" ...

    [Obsolete("Use HaveCfg()", true)]
    public static bool HaveThisCfg(string cfg, string key) { return NLStringCfg.HaveCfg(cfg, key); }

    [Obsolete("Use GetCfg()", true)]
    public string HaveThisCfgValue(string key) { return this.GetCfg(key); }

    [Obsolete("Use GetCfg( ... )", true)]
    public static string HaveThisCfgValue(string cfg, string key) { return NLStringCfg.GetCfg(cfg, key); }

    [Obsolete("Use HaveCfg( ... )", true)]
    public bool HaveThisCfg(string key) { return this.HaveCfg(key); }

    [Obsolete("Use GetCfgInt()", true)]
    public int HaveThisCfgValueInt(string key, int def_value) { return this.GetCfgInt(key, def_value); }


    #endregion



    // *********************************************************************************************
    // * results section
    // *********************************************************************************************

    /// <summary>
    /// Return all keys, filtered by start_with
    /// </summary>
    /// <param name="start_with"></param>
    /// <returns></returns>
    public string[] GetAllKeys(string start_with = null) {
      // Returns a copy; changing the array does not change the stored keys.
      if (string.IsNullOrEmpty(start_with)) { return this.keys.ToArray(); }



      // filtrujeme ...
      NLListString flt = new NLListString();
      foreach (string item in this.keys) {
        // StartsWith with a string uses culture-sensitive, case-sensitive comparison.
        if (item.StartsWith(start_with)) {
          flt.Add(item);
        }
      }

      return flt.ToArray();
    } // f.e.

    /// <summary>
    /// Return string Configuration
    /// </summary>
    [Obsolete("Use ToString()", false)]
    public string GetCfg() { return this.ToString(); }
    public string GetCfgString() { return this.ToString(); }
    public override string ToString() {
      StringBuilder str = new StringBuilder();
      for (int i = 0; i < this.keys.Count; i++) {
        str.Append(this.keys[i]);
        // Keys are written as stored; removeBadChars strips brackets from keys on add, but a key
        // containing the separator would split into several keys on reload.
        if (!string.IsNullOrEmpty(this.strs[i])) {
          str.AppendFormat("[{0}]", this.toSafeValue(this.strs[i]));
        }
        str.Append(CfgSeparator);
      } // for

      return str.ToString();
    } // f.e.

  } // NLStringCfg class end
} // ns end
