namespace ZalviTo;

using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// 2011-03-30 Class - more rich List<string>
///   Can serialize, deserialize, can be used as RPC parameters
/// </summary>
[Serializable]
public class NLListString : List<string> {

    /// <summary>
    /// Read only by the AddString overloads and AddStringWithNull; base Add and the constructors
    /// always add.
    /// </summary>
    public bool AllowItemDuplicity = false;

    public NLListString() : base() { }

    /// <summary>
    /// Create list with string items
    /// </summary>
    /// <param name="addNotEmptyStrings">If true, add only strings that are not empty</param>
    public NLListString(bool addNotEmptyStrings = false, params string[] strings) {
        if (strings == null) return;

        for (int i = 0; i < strings.Length; i++) {
            // When addNotEmptyStrings is true, null and empty items are skipped; otherwise they
            // are added as given.
            if ((addNotEmptyStrings) && (string.IsNullOrEmpty(strings[i]))) continue;
            this.Add(strings[i]);
        }    
    }

    // 2016-11-01
    public NLListString(params object[] objs) {
        if (objs == null || objs.Length == 0) return;

        for (int i = 0; i < objs.Length; i++) {
            // Null entries are skipped, so Count can be smaller than the number of arguments.
            if (objs[i] == null) continue;
            // # Add string or object to list as string
            this.Add(objs[i].ToString());
        }
    }

    public override string ToString() {
        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("[{0}]", this.Count);

        if (this.Count > 0) {
            sb.Append(" >> ");
            string s = null;
            foreach (string str in this) {
                // Each item is shortened to at most 20 characters plus " ..." for display, e.g.
                // "[2] >> abc, def".
                s = NLTexts.StringCut(NLConvs.PString(str), 20, " ...", false);
                sb.AppendFormat("{0}, ", s);
            }
        }

        NLTexts.RemoveIfEnd(ref sb, ", ");

        return sb.ToString();
    }

    /// <summary>
    /// Get string item at index position
    /// </summary>
    public string GetString(int index, string defaultString = "") {
        if ((index < 0) || (index >= this.Count))
            return defaultString;
        return this[index];
    }

    public bool IsString(string str, bool caseSensitive = false) {
        if(string.IsNullOrEmpty(str)) return false;

        // case INSENSITIVE
        if (!caseSensitive) {
            // Case-insensitive search compares by ordinal; a null item in the list never matches.
            foreach (string s in this) {
                if (string.Equals(s, str, StringComparison.OrdinalIgnoreCase)) return true;
            }
        } else {
            // case SENSITIVE
            return this.Contains(str);
        }

        return false;
    }

    /// <summary>
    /// If not found at least one string, then ADD, otherwise no action (no duplicity are allowed)
    /// </summary>
    /// <param name="testCaseSensitive">Set search pattern case sensitive</param>
    public bool AddString(string str, bool testCaseSensitive) {
        if (str == null) str = string.Empty;
        // The duplicate check goes to IsString, which returns false for an empty string, so empty
        // strings are always added.
        if ((!this.AllowItemDuplicity) && (this.IsString(str, testCaseSensitive))) return false;
        this.Add(str);
        return true;
    }

    /// <summary>
    /// .IsString(str) - case insensitive!
    /// </summary>
    public bool AddString(string str) {
        if (str == null) str = string.Empty;
        if ((!this.AllowItemDuplicity) && (this.IsString(str))) return false;
        this.Add(str);
        return true;
    }


    public bool AddString(string str, bool testCaseSensitive, params object[] textFormat) {
        if (str == null) str = "";
        // Braces in str are read as format placeholders; a brace with no matching argument throws
        // FormatException.
        str = string.Format(str, textFormat);
        return this.AddString(str, testCaseSensitive);
    }

    public bool AddString(string str, params object[] textFormat) {
        if (str == null) str = "";
        str = string.Format(str, textFormat);
        return this.AddString(str);
    }

    /// <summary>
    /// Remove string from list
    /// </summary>
    public bool RemoveString(string str) {
        if (str == null) str = string.Empty;
        return this.Remove(str);
    }

    // 2016-10-20 : Add NOT empty string if obj != null
    public bool AddString(object obj) {
        if (obj == null) return false;
        // The value is added through the case-insensitive check; true is returned even when a
        // duplicate was rejected.
        this.AddString(obj.ToString());
        return true;
    }

    public bool AddStringWithNull(object obj) {
        string str = string.Empty;
        if (obj != null) str = obj.ToString();

        // Null is stored as an empty string, so this can add empty items even with duplicates
        // disabled.
        if ((!this.AllowItemDuplicity) && (this.IsString(str))) return false;

        this.Add(str);
        return true;
    }

    /// <summary>
    /// Formatted string where all items are concatenated, and separated by "separator" (~ef "; ") ...
    /// </summary>
    public string ToFormattedString(string separator) {
        if (this.Count == 0) return string.Empty;
        if (separator == null) separator = "";

        StringBuilder sb = new StringBuilder();
        foreach (string s in this)
            sb.AppendFormat("{0}{1}", s, separator);

        string str = sb.ToString();
        // The trailing separator is cut by its length, so "a; b; " becomes "a; b".
        if (str.Length > 0)
            str = NLTexts.RemoveEnd(str, separator.Length);

        return str;
    }

     /// <summary>
     /// Copies the items only; AllowItemDuplicity is reset to false on the copy.
     /// </summary>
     public NLListString CloneMe() {
        NLListString retVal = new NLListString();
        foreach (string s in this)
            retVal.Add(s);

        return retVal;
    }

     public ArrayList ToArrayList() {
         ArrayList retVal = new ArrayList();
         retVal.AddRange(this);
         return retVal;
     }

     public string GetFirst() {
         return (this.Count == 0) ? string.Empty : this[0];
     }

     public string GetLast() {
         return (this.Count == 0) ? string.Empty : this[this.Count - 1];
     }

     /// <summary>
     /// Get item, if index is allowed, otherwise return defaultValue.
     /// </summary>
     public string GetIndex(int index, string defaultValue = "") {
         return ((index < 0) || (index >= this.Count)) ? defaultValue : this[index];
     }

} // class NLListString
