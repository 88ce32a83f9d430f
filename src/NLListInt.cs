namespace ZalviTo;

using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 2011-02-24 - Class - rich list of integers (List<int>)
/// </summary>
[Serializable]
public class NLListInt : List<int> {

    /// <summary>
    /// Read only by AddInt; AddInts and the constructors ignore it.
    /// </summary>
    public bool AllowItemDuplicity = false;

    public NLListInt() : base() { }

    public NLListInt(int[] nums) : base() {
        // A null array throws ArgumentNullException from AddRange.
        this.AddRange(nums);
    }

    // 2016-11-01
    public NLListInt(params object[] ints) : base() {
        int i = 0;
        for (int j = 0; j < ints.Length; j++) {
            // Each value is converted with NLConvs.PInt using 0 as the default.
            i = NLConvs.PInt(ints[j], 0);
            this.Add(i);
        }
    }

    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("[{0}]", this.Count);

        if (this.Count > 0) {
            sb.Append(" >> ");
            foreach (int n in this)
                sb.AppendFormat("{0}, ", n);

        }

        NLTexts.RemoveIfEnd(ref sb, ", ");

        return sb.ToString();
    }

    /// <summary>
    /// Adds the specified i.
    /// </summary>
    /// <param name="i">The i.</param>
    public bool AddInt(int i) {
        if ((!this.AllowItemDuplicity) && (this.Contains(i))) {
            return false;
        }
        this.Add(i);
        return true;
    }

    /// <summary>
    /// Adds the ints.
    /// </summary>
    /// <param name="i">The i.</param>
    /// <param name="add_if_not_exists">if set to <c>true</c> [add_if_not_exists].</param>
    public bool AddInts(int[] i, bool add_if_not_exists) {
        if (i == null) return false;

        for (int j = 0; j < i.Length; j++) {
            // When add_if_not_exists is false, every value is added, duplicates included.
            if ((!this.Contains(i[j])) || (!add_if_not_exists))
                this.Add(i[j]);
        }
        return true;
    }

    /// <param name="separator">"," standard</param>
    public string ToFormattedString(string separator) {
        if (this.Count == 0) return string.Empty;
        return NLConvs.IntArrayToString(this.ToArray(), separator);
    }

    public int GetFirst() {
        // 0 stands for an empty list, so an empty list and a first item of 0 look the same.
        return (this.Count == 0) ? 0 : this[0];
    }

    public int GetLast() {
        return (this.Count == 0) ? 0 : this[this.Count - 1];
    }

    /// <summary>
    /// Get item, if index is allowed, otherwise return defaultValue.
    /// </summary>
    public int GetIndex(int index, int defaultValue = 0) {
        return ((index < 0) || (index >= this.Count)) ? defaultValue : this[index];
    }

} // class NLListInt
