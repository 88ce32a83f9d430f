using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Globalization;
using ZalviTo;

namespace ZalviTo.SQL
{
    /// <summary>
    /// SQL Helper class
    /// </summary>
    public class NLSqlHelper
    {
        /// <summary>
        /// Query returning the last inserted identity
        /// </summary>
        public static string IDENTITY_SELECT = "SELECT isnull( @@IDENTITY, 0 )";

        private myColList cols;
        private string tableName;
        private TypeSql type;
        private string where;
        private int select_top;
        private string select_id;

        /// <summary>
        /// Create SQLHelper of given type
        /// </summary>
        public NLSqlHelper(string tableName, TypeSql typeSql)
        {
            this.tableName = tableName;
            type = typeSql;
            cols = new myColList();
        }

        /// <summary>
        /// Add column
        /// </summary>
        public bool AddColumn(string colName, object value = null, TypeApostrophUsing usingApostroph = TypeApostrophUsing.Autodetect,
            bool isReaOnlyColumn = false, string columnAlias = null)
        {
            if (String.IsNullOrEmpty(colName))
                return false;
            // An existing column is replaced, but the readonly flag and alias given here are
            // dropped (false and null are passed).
            if (cols.HaveThisCol(colName))
                return SetColumn(colName, value, usingApostroph, false, null);
            //
            myColItem item = new myColItem(colName, value, usingApostroph, isReaOnlyColumn);
            if (!NLTexts.IsEmptyText(columnAlias))
                item.ColNameAlias = columnAlias.Trim();
            //
            cols.Add(item);
            return true;
        }

        /// <summary>
        /// Set column value
        /// </summary>
        public bool SetColumn(string colName, object value = null, TypeApostrophUsing usingApostroph = TypeApostrophUsing.Autodetect,
            bool isReaOnlyColumn = false, string columnAlias = null)
        {
            if (String.IsNullOrEmpty(colName))
                return false;
            // AddColumn and SetColumn call each other only on opposite HaveThisCol results, so
            // they cannot recurse endlessly.
            if (!cols.HaveThisCol(colName))
                return AddColumn(colName, value, usingApostroph, isReaOnlyColumn, columnAlias);
            //
            int indx = int.MinValue;
            string colNameL = colName.ToLower();
            // Unlike HaveThisCol, this search also matches expression items; the first match in
            // list order is replaced.
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].ColNameLower == colNameL)
                { indx = i; break; }
            }
            if (indx < 0) return false;
            //
            myColItem item = new myColItem(colName, value, usingApostroph, isReaOnlyColumn);
            if (!NLTexts.IsEmptyText(columnAlias))
                item.ColNameAlias = columnAlias.Trim();
            cols[indx] = item;
            return true;
        }

        /// <summary>
        /// Remove column
        /// </summary>
        public bool RemoveColumn(string column)
        {
            if (String.IsNullOrEmpty(column))
                return false;
            //
            myColList list2del = null;
            string colNameL = column.ToLower();
            //
            for (int i = 0; i < cols.Count; i++)
            {
                // Every item with this name is removed, expressions with identical text included.
                if (cols[i].ColNameLower == colNameL)
                {
                    if (list2del == null) list2del = new myColList();
                    list2del.Add(cols[i]);
                }
            }
            if (list2del == null) return false;
            // Items are collected first because removing from cols while iterating it would shift
            // indices; Remove drops the first item equal by value.
            list2del.ForEach(s => cols.Remove(s));
            //
            return true;
        }

        /// <summary>
        /// Add expression column
        /// </summary>
        public bool AddExpression(string expr, string replaceColumn = null)
        {
            if (String.IsNullOrEmpty(expr))
                return false;
            int indx = int.MinValue;
            string exprL = expr.ToLower();
            // Only an expression with identical text (any case) is replaced; otherwise it is
            // appended.
            for (int i = 0; i < cols.Count; i++)
            { if (cols[i].IsExpression && cols[i].ColNameLower == exprL) { indx = i; break; } }
            //
            myColItem item = new myColItem(expr, null, TypeApostrophUsing.NotUse, false);
            item.IsExpression = true;
            if (indx < 0) cols.Add(item);
            else cols[indx] = item;
            //
            if (!String.IsNullOrEmpty(replaceColumn))
                RemoveColumn(replaceColumn);
            //
            return true;
        }

        /// <summary>
        /// Clear all expressions
        /// </summary>
        public bool ClearExpressions()
        {
            myColList list = new myColList();
            foreach (myColItem it in cols) { 
                if (it.IsExpression) list.Add(it); 
            }
            list.ForEach(s => cols.Remove(s));
            return true;
        }

        /// <summary>
        /// Add where clause
        /// </summary>
        public bool AddWhere(string where, params object[] args)
        {
            // Empty input clears any earlier clause and returns false.
            if (String.IsNullOrEmpty(where))
            {
                this.where = String.Empty;
                return false;
            }
            //
            if (args.Length != 0)
            {
                object[] values = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    // Only string arguments go through GetSqlSafeString; other values are
                    // formatted by String.Format with the current culture.
                    string text = args[i] as string;
                    values[i] = text != null ? (object)NLSql.GetSqlSafeString(text) : args[i];
                }
                where = String.Format(where, values);
            }
            // WHERE is prefixed unless the text already starts with it in any case.
            if (!where.ToLower().StartsWith("where")) where = "WHERE " + where;
            where = where.Trim();
            where = Regex.Replace(where, @"\b(and|or)$", "", RegexOptions.IgnoreCase);
            this.where = where.Trim();
            return true;
        }

        /// <summary>
        /// Add SELECT IDENTITY after insert row
        /// </summary>
        public bool AddSelectIdentity()
        {
            // The leading space separates it from the preceding clause.
            select_id = " " + NLSqlHelper.IDENTITY_SELECT;
            return true;
        }

        /// <summary>
        /// Add SELECT TOP 
        /// </summary>
        public bool AddTop(int selectTop)
        {
            select_top = selectTop;
            // Negative counts become 0, which omits TOP.
            if (select_top < 0) select_top = 0;
            return true;
        }

        private bool startsWith(StringBuilder strb, string text)
        {
            if (strb == null || String.IsNullOrEmpty(text)) return false;
            //
            return strb.ToString().Trim().ToLower().StartsWith(text.Trim().ToLower());
        }

        /// <summary>
        /// Get SQL it self 
        /// </summary>
        public string GetThisSql(TypeSql typeSql)
        {
            StringBuilder strb = new StringBuilder();
            StringBuilder strbc = new StringBuilder();
            string fmt = null;

            switch (typeSql)
            {
                case TypeSql.SELECT:
                    strb.Append("SELECT ");
                    if (select_top > 0)
                        strb.AppendFormat("TOP {0} ", select_top);
                    foreach (myColItem it in cols)
                    {
                        if (!String.IsNullOrEmpty(it.ColName))
                        {
                            if (it.IsExpression)
                            {
                                // Expressions are written unbracketed, columns bracketed, e.g.
                                // column Name with alias N gives "[Name] as N," and expression
                                // COUNT(*) gives "COUNT(*),".
                                if (NLTexts.IsEmptyText(it.ColNameAlias))
                                    strbc.AppendFormat("{0},", it.ColName);
                                else
                                    strbc.AppendFormat("{0} as {1},", it.ColName, it.ColNameAlias);
                            }
                            else
                                strbc.AppendFormat(NLTexts.IsEmptyText(it.ColNameAlias) ? "[{0}]," : "[{0}] as {1},", it.ColName, it.ColNameAlias);
                        }
                    }
                    // Strips the last separator; with no usable columns the result is "SELECT
                    // FROM [t]".
                    NLTexts.RemoveIfEnd(ref strbc, ",");
                    strb.Append(strbc.ToString());
                    strb.AppendFormat(" FROM [{0}] ", tableName);
                    if (!String.IsNullOrEmpty(where))
                        strb.Append(where);
                    break;
                case TypeSql.UPDATE:
                    strb.AppendFormat("UPDATE [{0}] SET ", tableName);
                    foreach (myColItem it in cols)
                    {
                        if (!String.IsNullOrEmpty(it.ColName))
                        {
                            // Read-only columns are left out of UPDATE and INSERT but still
                            // selected.
                            if (it.IsReadonly) continue;
                            if (it.IsExpression)
                                strbc.AppendFormat("{0},", it.ColName);
                            else
                            {
                                fmt = "[{0}]='{1}',";
                                // Without apostrophes the value goes in raw, e.g. [Qty]=5; with
                                // them it becomes [Name]='x'.
                                if (!it.UseApo) fmt = "[{0}]={1},";
                                strbc.AppendFormat(fmt, it.ColName, NLSql.GetSqlSafeString(it.Value));
                            }
                        }
                    }
                    NLTexts.RemoveIfEnd(ref strbc, ",");
                    strb.AppendFormat("{0} ", strbc.ToString());
                    if (!String.IsNullOrEmpty(where))
                        strb.Append(where);
                    // The identity query is appended to UPDATE as well when AddSelectIdentity was
                    // called.
                    if (!String.IsNullOrEmpty(select_id))
                        strb.Append(select_id);
                    break;
                case TypeSql.INSERT:
                    strb.AppendFormat("INSERT [{0}] ", tableName);
                    foreach (myColItem it in cols)
                    {
                        if (!String.IsNullOrEmpty(it.ColName) && !it.IsReadonly && !it.IsExpression)
                            strbc.AppendFormat("[{0}],", it.ColName);
                    }
                    NLTexts.RemoveIfEnd(ref strbc, ",");
                    strb.AppendFormat("({0}) ", strbc.ToString());
                    // Both loops apply the same filter, so column and value lists stay the same
                    // length and order.
                    strbc.Clear();
                    foreach (myColItem it in cols)
                    {
                        if (!String.IsNullOrEmpty(it.ColName) && !it.IsReadonly && !it.IsExpression)
                        {
                            fmt = "'{0}',";
                            if (!it.UseApo) fmt = "{0},";
                            strbc.AppendFormat(fmt, NLSql.GetSqlSafeString(it.Value));
                        }
                    }
                    NLTexts.RemoveIfEnd(ref strbc, ",");
                    strb.AppendFormat("VALUES( {0} ) ", strbc.ToString());
                    //
                    if (!String.IsNullOrEmpty(select_id))
                        strb.Append(select_id);
                    break;
                case TypeSql.DELETE:
                    // Without a where clause every row of the table is deleted.
                    strb.AppendFormat("DELETE [{0}] ", tableName);
                    if (!String.IsNullOrEmpty(where))
                        strb.Append(where);
                    break;
            }
            // Trim removes the trailing space left after FROM or VALUES.
            return strb.ToString().Trim();
        }

        /// <summary>
        /// Get SQL 
        /// </summary>
        public string GetSql()
        {
            return GetThisSql(this.type);
        }

        /// <summary>
        /// Get SQL
        /// </summary>
        public override string ToString()
        {
            return GetSql();
        }

        /// <summary>
        /// Sql type
        /// </summary>
        [Serializable]
        public enum TypeSql
        {
            /// <summary>
            /// SELECT
            /// </summary>
            SELECT,
            /// <summary>
            /// UPDATE
            /// </summary>
            UPDATE,
            /// <summary>
            /// INSERT
            /// </summary>
            INSERT,
            /// <summary>
            /// DELETE
            /// </summary>
            DELETE
        }

        /// <summary>
        /// Apostroph using
        /// </summary>
        [Serializable]
        public enum TypeApostrophUsing
        {
            /// <summary>
            /// Auto detect
            /// </summary>
            Autodetect,
            /// <summary>
            /// Use apostroph
            /// </summary>
            Use,
            /// <summary>
            /// Not use apostroph
            /// </summary>
            NotUse
        }

        /// <summary>
        /// HaveThisCol ignores expressions, so an expression with a column's name does not count as
        /// that column.
        /// </summary>
        private class myColList : List<myColItem>
        {
            /// <summary>
            /// Check column
            /// </summary>
            internal bool HaveThisCol(string col)
            {
                if (String.IsNullOrEmpty(col)) return false;
                col = col.ToLower();
                for (int i = 0; i < this.Count; i++) {
                    if (!this[i].IsExpression)
                        if (this[i].ColNameLower == col) return true; 
                }
                return false;
            }
        }

        /// <summary>
        /// A struct: items are copies, so changing one in place requires assigning cols[i]; Remove
        /// matches on all fields.
        /// </summary>
        private struct myColItem
        {
            internal string ColName;
            internal string ColNameAlias;
            internal string ColNameLower;
            internal string Value;
            internal bool UseApo;
            internal bool IsReadonly;
            internal bool IsExpression;

            internal myColItem(string colName, object val, TypeApostrophUsing apoUsing, bool isReadOnly)
            {
                this.ColName = colName;
                this.ColNameLower = colName.ToLower();
                this.ColNameAlias = null;
                // Doubles and decimals go through ToDbFloatStr and DateTime uses the invariant
                // yyyy-MM-ddTHH:mm:ss form, independent of the current culture.
                this.Value = val is double || val is decimal ? NLSql.ToDbFloatStr(val) : val is DateTime ? ((DateTime)val).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : NLConvs.PString(val);
                this.IsReadonly = isReadOnly;
                this.IsExpression = false;
                bool apo = false;
                if (apoUsing == TypeApostrophUsing.Use) apo = true;
                if (apoUsing == TypeApostrophUsing.Autodetect)
                {
                    // Autodetect quotes every string, even "42", and leaves other values unquoted
                    // when their text parses as a number, so 42 gives 42 and "42" gives '42'.
                    if (!(val is string) && NLConvs.PDouble(Value, double.MinValue) != double.MinValue)
                        apo = false;
                    else
                        apo = true;
                }
                this.UseApo = apo;
            }

            public override string ToString()
            {
                return String.Format("{0} readonly={1} [{2}]", ColName, IsReadonly, Value);
            }
        }


    }







}
