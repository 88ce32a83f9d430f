using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.Serialization;
using ZalviTo;

namespace ZalviTo.SQL
{
    /// <summary>
    /// Support of column substitution (SQL)
    /// </summary>
    [Serializable]
    public class NLSqlEntitySubstitution
    {
        /// <summary>
        /// The two lists are parallel: listSloupce[i] is a lowercased column and listNove[i] its
        /// replacement SQL.
        /// </summary>
        private NLListString listSloupce;
        private NLListString listNove;

        /// <summary>
        /// Create and initialize list of subsitution columns
        /// </summary>
        public NLSqlEntitySubstitution()
        {
            listSloupce = new NLListString();
            listNove = new NLListString();
        }

        /// <summary>
        /// Add substitution columns as pairs column and nemColumnSql
        /// </summary>
        public bool AddSubstitution(string column, string newColumnSql)
        {
            // Only null replacement SQL is rejected, an empty one is stored. Names compare
            // case-insensitively and a duplicate is refused, keeping the first mapping.
            if (String.IsNullOrEmpty(column) || newColumnSql == null) return false;
            column = column.ToLower();
            if (listSloupce.Contains(column)) return false;
            listSloupce.Add(column);
            listNove.Add(newColumnSql);
            return true;
        }

        /// <summary>
        /// Apply substitution to columns
        /// </summary>
        public bool ApplySubstitution(ref string column)
        {
            if (String.IsNullOrEmpty(column)) return false;
            // The ref argument is lowercased even when no substitution exists, so callers get it
            // back lowercased on false too.
            column = column.ToLower();
            int indx = listSloupce.IndexOf(column);
            if (indx < 0) return false;
            column = this.listNove[indx];
            //
            return true;
        }

    }
}
