using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using ZalviTo;

namespace ZalviTo.SQL
{
    /// <summary>
    /// Obsolete name of the SQL table builder
    /// </summary>
    [Obsolete("Use NLSqlTableBuilder class", false)]
    public class SqlTableBuilder : NLSqlTableBuilder
    {
        public SqlTableBuilder(string connectionString, bool allowExceptions = true)
            : base(connectionString, allowExceptions)
        {
        }
    }

    /// <summary>
    /// SQL table builder class
    /// </summary>
    public class NLSqlTableBuilder
    {
        /// <summary>
        /// SQL Query for table existency
        /// </summary>
        public static string SQL__TABLE_EXISTS = "IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='{0}') SELECT 1 ELSE SELECT 0";

        #region Private Const

        /// <summary>
        /// Each NOT NULL column without identity is recorded here so a DEFAULT constraint can be
        /// added after CREATE TABLE.
        /// </summary>
        private struct TableConstr
        {
            internal string Column;
            internal object DefaultValue;
            internal DataSqlTypes Type;
            internal TableConstr(string column, DataSqlTypes type, object def_value)
            {
                Column = column;
                Type = type;
                DefaultValue = def_value;
            }
            public override string ToString()
            {
                return String.Format("{0} [{1}] default=[{2}]", Column, Type, DefaultValue);
            }
        }

        private NLSqlClass sqlAcc;
        private string connString;
        private string dbName;
        private string tabName;
        private StringBuilder strb;
        private int columns;
        private bool allow_exc;
        private List<TableConstr> tableConstrs;
        private string table_tested;
        #endregion

        /// <summary>
        /// Last operation Error
        /// </summary>
        public string LastError;

        /// <summary>
        /// Complete SQL query
        /// </summary>
        public string GetSqlQuery { get {
            if (strb == null) return String.Empty;
            return strb.ToString();
        } }

        public bool SQL__ENABLE_ANSI_NULLS = true;
        public bool SQL__QUOTED_IDENTIFIER = true;

        public NLSqlTableBuilder(string connectionString, bool allowExceptions = true)
        {
            sqlAcc = new NLSqlClass(connectionString);
            connString = connectionString;
            dbName = NLTexts.GetSqlDatabaseName(connectionString);
            allow_exc = allowExceptions;
            //
            strb = new System.Text.StringBuilder();
            tableConstrs = new List<TableConstr>();
        }

        public bool CanCreateTable(string tableName)
        {
            if (String.IsNullOrEmpty(tableName)) return false;
            LastError = null;
            // With exceptions disabled a failed check counts as "not existing", so this returns
            // true; LastError holds the failure.
            if (IsTableExists(tableName)) return false;
            return true;
        }

        #region Private ErrString

        private string getError(string err, Exception inner_exc = null)
        {
            if (String.IsNullOrEmpty(err)) err = "<empty error>";
            // With exceptions enabled this throws and the return is not reached; otherwise callers
            // test the returned text for emptiness.
            if (allow_exc) NLExcepts.CreateAndThrow(inner_exc, err);
            return err;
        }

        #endregion

        public bool IsTableExists(string tableName)
        {
            if (String.IsNullOrEmpty(tableName)) return false;
            LastError = null;
            int count = 0;
            try 
            {
                string sql_test = String.Format(SQL__TABLE_EXISTS, tableName.Replace("'", "''"));
                count = sqlAcc.Select_Int(sql_test);
                // Set only after a successful query, so CreateTableStart can skip a second check
                // for the same name.
                table_tested = tableName;
            }
            catch (Exception ex) {
                LastError = ex.Message;
                if (allow_exc) NLExcepts.CreateAndThrow(ex, "SQL CONNECTION FAILED: {0}", LastError);
            }
            // Any result other than 1, including a failed query, reports false.
            if (count == 1) return true;
            return false;
        }

        public string CreateTableStart(string tableName)
        {
            if (String.IsNullOrEmpty(tableName))
                return getError("ERR#320: Nazev tabulky je vyzadovan!");
            // The existence check is skipped when this name was the last one tested; table_tested
            // is cleared below so the shortcut applies once.
            if (table_tested != tableName)
                if (IsTableExists(tableName))
                    return getError("ERR#321: Tabulka jiz existuje!");
            //
            table_tested = null;
            strb = new System.Text.StringBuilder();
            tableConstrs = new List<TableConstr>();
            tabName = tableName;
            //
            strb.AppendFormat("USE [{0}] ", dbName);
            if (SQL__ENABLE_ANSI_NULLS)
                strb.Append("SET ANSI_NULLS ON ");
            if (SQL__QUOTED_IDENTIFIER)
                strb.Append("SET QUOTED_IDENTIFIER ON ");
            strb.AppendFormat("CREATE TABLE [dbo].[{0}]( ", tableName);
            return String.Empty;
        }

        public string AddColumnUnique(string colName, int identityStep=1, int identitySeed=1,  DataSqlTypes dataType = DataSqlTypes.Int)
        {
            return AddColumn(colName, dataType, 0, false, true, identityStep, identitySeed);
        }
        
        public string AddColumn(string colName, DataSqlTypes dataType, int dataTypeLen = 0, bool allowNull = true, bool uniqueKey = false,
            int identityStep = 1, int identitySeed = 1, object defaultValue = null)
        {
            if (String.IsNullOrEmpty(colName))
                return getError("ERR#480: Sloupec nema nazev!");
            // Identity columns are always NOT NULL. AddColumnUnique("Id") produces "[Id] [int]
            // IDENTITY(1,1) NOT NULL PRIMARY KEY CLUSTERED , ".
            if (uniqueKey) allowNull = false;
            strb.AppendFormat("[{0}] [{1}]", colName, dataType.ToString().ToLower());
            if (dataTypeLen > 0)
                strb.AppendFormat("({0}) ", dataTypeLen);
            else
                strb.Append(" ");
            //
            if (allowNull)
                strb.Append("NULL ");
            else {
                if (!uniqueKey) {
                    // Every NOT NULL non-identity column gets a default constraint later, even
                    // when defaultValue is null.
                    TableConstr tc = new TableConstr(colName, dataType, defaultValue);
                    tableConstrs.Add(tc);
                }
                if (uniqueKey)
                    strb.AppendFormat("IDENTITY({0},{1}) ", identitySeed, identityStep);
                strb.Append("NOT NULL ");
                if (uniqueKey)
                    strb.Append("PRIMARY KEY CLUSTERED ");
            }
            strb.Append(", ");
            columns++;
            return String.Empty;
        }

        public string CreateTableFinalize(bool createTableNow)
        {
            if (strb == null || strb.Length == 0 || columns == 0)
                return getError("ERR#365: Tabulka neobsahuje zadne sloupce, pouzij AddColumn() !");
            if (String.IsNullOrEmpty(tabName))
                return getError("ERR#516: Tabulka nebyla pojmenovana !");
            //
            NLTexts.RemoveIfEnd(ref strb, ", ");
            strb.Append(") ");
            //
            if (tableConstrs.Count > 0) {
                foreach (TableConstr tc in this.tableConstrs)
                {
                    String fmt = "('{0}')";
                    // Numeric defaults stay unquoted, e.g. 0 gives DEFAULT ((0)); other text is
                    // quoted, e.g. x gives DEFAULT (('x')); a null default gives DEFAULT ((''))
                    if (NLConvs.PInt(tc.DefaultValue, int.MinValue) != int.MinValue || 
                        NLConvs.PDouble(tc.DefaultValue, double.MinValue) != double.MinValue) fmt = "({0})";
                    // Non-null Date and DateTime defaults are written as given, e.g. GETDATE()
                    // gives DEFAULT ((GETDATE())).
                    if ((tc.Type == DataSqlTypes.Date || tc.Type == DataSqlTypes.DateTime) && tc.DefaultValue != null) fmt = "({0})";
                    fmt = String.Format(fmt, tc.DefaultValue);
                    // Constraint names follow DF_table_column, e.g. table Orders and column Qty
                    // give [DF_Orders_Qty].
                    strb.AppendFormat("ALTER TABLE [dbo].[{0}] ADD CONSTRAINT [DF_{0}_{1}]  DEFAULT ({2}) FOR [{1}] ",
                        tabName, tc.Column, fmt);
                }
            }
            //
            if (createTableNow)
                return MakeSqlTable();
            return String.Empty;
        }

        public string MakeSqlTable()
        {
            // Can be called on its own after CreateTableFinalize(false) to run the prepared
            // script.
            LastError = null;
            if (strb == null || strb.Length == 0 || columns == 0)
                return getError("ERR#365: Tabulka neobsahuje zadne sloupce, pouzij AddColumn() !");
            try {
                // The whole script, including USE, SET and every ALTER TABLE, is sent as one
                // batch.
                this.sqlAcc.Update(strb.ToString());
            }
            catch (Exception ex) {
                LastError = NLExcepts.GetExceptionString(ex);
                return getError(LastError);
            }
            return String.Empty;
        }
    }
}
