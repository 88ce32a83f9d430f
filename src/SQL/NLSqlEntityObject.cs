using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.Serialization;
using ZalviTo;

namespace ZalviTo.SQL
{
    /// <summary>
    /// Class for support of SQL entities
    /// </summary>
    [Serializable]
    public class NLSqlEntityObject
    {
        /// <summary>
        /// Create an empty SQL entity
        /// </summary>
        public NLSqlEntityObject()
        {
        }

        /// <summary>
        /// Create a basic SQL entity
        /// </summary>
        public NLSqlEntityObject(Type otherType)
        {
            // The engine is taken from the given type, not from GetType(); testSqlEntityEngine
            // keeps it because it only fills a null engine.
            sqlEntEngine = NLSqlEntityEngine.GetSqlEntityEngine(otherType);
        }

        /// <summary>
        /// Not serialized: after deserialization it is null and is rebuilt from the runtime type on
        /// first use.
        /// </summary>
        [NonSerialized]
        private NLSqlEntityEngine sqlEntEngine;

        private void prepareLanguageSql(ref String sql)
        {
            if (!USE_CZECH_LANGUAGE || String.IsNullOrEmpty(sql)) return;
            // if set LANGUAGE command is not present - then add it
            if (sql.ToLower().IndexOf("language") != -1) return;
            sql = String.Format("SET LANGUAGE czech {0}", sql);
        }

        /// <summary>
        /// Begin incremental load of the objects from SQL
        /// </summary>
        public SqlDataReader ENTITY_LoadListBegin(String where=null, int top = 0)
        {
            // Returns null when no SQL access can be allocated; callers must treat null as "no
            // rows".
            NLSqlClass sqlAccess = NLSql.AllocateSqlAccess(NLSqlEntityEngine.myConnString);
            if (sqlAccess == null) return null;
            this.testSqlEntityEngine();
            // Uses the ignore/allow lists and substitution already set on this object, so set them
            // before calling.
            String sql = sqlEntEngine.CreateSelectSql(int.MinValue, ignore_columns, allow_columns, this.columnsSubs, where, top);
            SqlDataReader dr = null;
            sqlAccess.UseCzech = USE_CZECH_LANGUAGE;
            try {
                prepareLanguageSql(ref sql);
                dr = sqlAccess.ExecuteReader(sql);
            }
            catch (Exception ex) {
                NLSqlEntityEngine.throwMyException("#120", String.Format("where={0}, sql={1}", where, sql), ex);
            }
            finally { sqlAccess.DisposeSqlAccess(); }
            return dr;
        }

        /// <summary>
        /// Stops the incremental SQL getting
        /// </summary>
        public void ENTITY_LoadListEnd(SqlDataReader dr)
        {
            // Null is accepted so this can be called unconditionally after ENTITY_LoadListBegin.
            if (dr != null) {
                dr.Close(); dr.Dispose();
            }
        }

        private bool loaded_object;
        private bool inserted_object;
        internal String[] ignore_columns;
        internal String[] allow_columns;
        private Object[] loaded_values;

        private NLSqlEntitySubstitution columnsSubs;

        /// <summary>
        /// True if object is loaded from SQl
        /// </summary>
        public bool ENTITY_IsLoaded { get { return loaded_object; } }
        /// <summary>
        /// True if object is inserted to SQL
        /// </summary>
        public bool ENTITY_IsInserted { get { return inserted_object; } }
        /// <summary>
        /// True if you want to automatize insertion of object
        /// Use with ENTITY_UpdateMe()
        /// </summary>
        public bool ENTITY_AutoInsert = false;
        /// <summary>
        /// True if you want to automatize copy of new ID column to your object (if use ENTITY_InsertMe())
        /// </summary>
        public bool ENTITY_AutoUpdateID = true;
        /// <summary>
        /// Get last query
        /// </summary>
        public String ENTITY_LastSQL { get { if (sqlEntEngine == null) return String.Empty; return sqlEntEngine.GetLastSQL; } }
            

        /// <summary>
        /// Ignore columns (sql coljmns that not be updated when save object to SQL)
        /// </summary>
        public bool ENTITY_IgnoreColumns(String cols)
        {
            // Each call replaces the previous list; null or empty input clears it and still
            // returns true.
            ignore_columns = null;
            if (String.IsNullOrEmpty(cols))
                return true;
            this.testSqlEntityEngine();
            // False only when no engine could be resolved for this type.
            if (sqlEntEngine == null) return false;
            ignore_columns = sqlEntEngine.computeIgnoredColumns(cols);
            return true;
        }

        public String[] ENTITY_GetIgnoredColumns { get { return ignore_columns; } }

        /// <summary>
        /// Allow only given columns (when updating when save object to SQL)
        /// </summary>
        public bool ENTITY_AllowColumns(String cols)
        {
            allow_columns = null;
            if (String.IsNullOrEmpty(cols)) return true;
            testSqlEntityEngine();
            if (sqlEntEngine == null) return false;
            // Allowed names are parsed by the same engine routine as ignored names.
            allow_columns = sqlEntEngine.computeIgnoredColumns(cols);
            return true;
        }

        /// <summary>
        /// Substitution of columns (use with customized extension)
        /// </summary>
        public bool ENTITY_ColumnsSubstitution(NLSqlEntitySubstitution columnsSubs)
        {
            this.columnsSubs = columnsSubs;
            // Passing null removes the substitution and returns false.
            return this.columnsSubs != null;
        }

        public String[] ENTITY_GetAllowedColumns { get { return allow_columns; } }

        /// <summary>
        /// Set data from loaded object to current object
        /// </summary>
        public bool ENTITY_SetLoadedData(Object[] loaded_data)
        {
            // Null is rejected and the earlier snapshot is kept, so the object does not lose its
            // loaded state.
            if (loaded_data == null) return false;
            this.loaded_values = loaded_data;
            return true;
        }

        /// <summary>
        /// Get SQL Entity Engine object
        /// </summary>
        public NLSqlEntityEngine ENTITY_GetSqlEntityEngine { get { return sqlEntEngine; } }

        /// <summary>
        /// Load object from SQL
        /// </summary>
        public virtual bool ENTITY_LoadMe(int id, String where = null, String ignoreColumns = null, String allowColumns = null,
            NLSqlEntitySubstitution columnsSubs = null)
        {
            // Needs either a positive id or a non-empty where clause.
            if (id <= 0 && String.IsNullOrEmpty(where)) return false;
            NLSqlClass sqlAccess = NLSql.AllocateSqlAccess(NLSqlEntityEngine.myConnString);
            if (sqlAccess == null) return false;
            this.testSqlEntityEngine();
            //
            if (!String.IsNullOrEmpty(allowColumns)) this.ENTITY_AllowColumns(allowColumns);
            if (!String.IsNullOrEmpty(ignoreColumns)) this.ENTITY_IgnoreColumns(ignoreColumns);
            if (columnsSubs != null) this.columnsSubs = columnsSubs;
            String sql = sqlEntEngine.CreateSelectSql(id, ignore_columns, allow_columns, this.columnsSubs, where);
            SqlDataReader dr = null;
            // Reset before querying, so an empty result or a failed read returns false.
            this.loaded_object = false;
            try {
                sqlAccess.UseCzech = USE_CZECH_LANGUAGE;
                prepareLanguageSql(ref sql);
                dr = sqlAccess.ExecuteReader(sql);
                // Every returned row is loaded into this same object, so with several rows the
                // last one wins.
                while (dr.Read()) {
                    sqlEntEngine.LoadReader(dr, this, ignore_columns, allow_columns, out loaded_values);
                    this.loaded_object = true; 
                }
            }
            catch (Exception ex) {
                NLSqlEntityEngine.throwMyException("#169", String.Format("id={0}, where={1}, sql={2}", id, where, sql), ex);
            }
            finally { if (dr != null) dr.Close(); sqlAccess.DisposeSqlAccess(); }
            return loaded_object;
        }

        /// <summary>
        /// UPDATE sql of this object class 
        /// Columns to update are readed from MAP (colName attributes of properties or fields)
        /// </summary>
        public virtual bool ENTITY_UpdateMe()
        {
            // Cleared first, so ENTITY_IsInserted reports only an insert made by this call.
            this.inserted_object = false;
            // A never-loaded object is inserted instead; the flag is switched off first so later
            // calls update.
            if (this.ENTITY_AutoInsert && this.loaded_values == null) {
                this.ENTITY_AutoInsert = false; return ENTITY_InsertMe(); }
            //
            NLSqlClass sqlAccess = NLSql.AllocateSqlAccess(NLSqlEntityEngine.myConnString);
            if (sqlAccess == null) return false;
            this.testSqlEntityEngine();
            // The engine works on a copy; loaded_values takes that copy only after Update
            // succeeds, so a failed update keeps the previous snapshot.
            Object[] saved_values = this.loaded_values == null ? null : (Object[])this.loaded_values.Clone();
            String sql = this.sqlEntEngine.CreateUpdateSql(this, this.ignore_columns, this.allow_columns, saved_values);
            // Empty SQL means nothing to save; the access is disposed here because the finally
            // below is not reached.
            if (String.IsNullOrEmpty(sql)) { sqlAccess.DisposeSqlAccess(); return false; }
            bool ok = true;
            try { sqlAccess.UseCzech = USE_CZECH_LANGUAGE; sqlAccess.Update(sql); this.loaded_values = saved_values; }
            catch (Exception ex) { ok = false; NLSqlEntityEngine.throwMyException("UpdateMe#208", sql, ex); }
            finally { sqlAccess.DisposeSqlAccess(); }
            return ok;
        }

        /// <summary>
        /// INSERT sql of this object class
        /// </summary>
        public virtual bool ENTITY_InsertMe()
        {
            NLSqlClass sqlAccess = NLSql.AllocateSqlAccess(NLSqlEntityEngine.myConnString);
            if (sqlAccess == null) return false;
            this.testSqlEntityEngine();
            String sql = this.sqlEntEngine.CreateInsertSql(this);
            if (String.IsNullOrEmpty(sql)) { sqlAccess.DisposeSqlAccess(); return false; }
            // The appended identity query makes UpdateAndResult return the new id.
            if (this.ENTITY_AutoUpdateID) sql = sql + " SELECT isnull( @@IDENTITY, 0 )";
            bool ok = true;
            try {
                sqlAccess.UseCzech = USE_CZECH_LANGUAGE;
                int id_ins = (int)sqlAccess.UpdateAndResult(sql);
                // A result of 0 (no identity generated) leaves the object's id untouched.
                if (ENTITY_AutoUpdateID && id_ins > 0)
                    sqlEntEngine.SetIdValue(this, id_ins);
                // Set after a successful insert even when AutoUpdateID is off.
                this.inserted_object = true;
            }
            catch (Exception ex) { ok = false; NLSqlEntityEngine.throwMyException("InsertMe#239", sql, ex); }
            finally { sqlAccess.DisposeSqlAccess(); }
            return ok;
        }

        private void testSqlEntityEngine()
        {
            if (sqlEntEngine != null) return;
            // Uses the runtime type, so subclasses get their own column mapping.
            sqlEntEngine = NLSqlEntityEngine.GetSqlEntityEngine(this.GetType());
        }

        /// <summary>
        /// Enable LANGUAGE Czesh
        /// </summary>
        public static bool USE_CZECH_LANGUAGE = true;
    }

}
