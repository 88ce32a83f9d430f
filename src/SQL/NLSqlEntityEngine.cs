using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace ZalviTo.SQL
{
/// <summary>
/// Convertor from DB table named in NLSqlEntity attr to object
/// usage:
///   C# : NLSqlEntityEngine.SetConnectionString(...);
///   C# : myclass.Load...()  or myclass.Save()
/// </summary>
 
public class NLSqlEntityEngine {
    #region public options
    /// <summary>
    /// Static, so one connection string serves every engine in the process.
    /// </summary>
    static internal string myConnString = null;
 
    /// <summary>
    /// Nastavi connection string do promenne statiky myConnString, ktera je pak pouzita
    /// ve vsech dalsich volanich Load...() a Save apod.
    /// 
    /// </summary>
    /// <param name="connString"></param>
    /// <returns></returns>
    static public bool SetConnectionString(string connString)
    {
        if (String.IsNullOrEmpty(connString))
        {
            return false;
        }
        NLSqlEntityEngine.myConnString = connString;
        return true;
    }
 
 
    /// <summary>
    /// range of auto convert numberic to int32
    /// </summary>
    static public bool AUTO_CONVERT_NUMERICL_TO_INT32 = true;
    #endregion
 
    #region public properties
    /// <summary>
    /// return last generated sql query or string.empty
    /// </summary>
    public String GetLastSQL
    {
        get
        {
            if (String.IsNullOrEmpty(this.lastSql))
            {
                return String.Empty;
            }
            return this.lastSql;
        }
    }
    #endregion
 
    #region performance - static Engines for type
    /// <summary>
    /// If NLSqlEntityEngine for thisType is created yet, return items
    /// if not: create new element +  upload all NLSqlEntity definitions
    /// </summary>
    /// <param name="thisType">measured type see specialization on finded in custom attributes</param>
    /// <returns></returns>
    static internal NLSqlEntityEngine GetSqlEntityEngine(Type thisType)
    {
        if (thisType == null)
        {
            return null;
        }
 
        if (myTypes == null)
        {
            myTypes = new List<NLSqlEntityEngine>();
        }
 
        for (int i = 0; i < myTypes.Count; i++)
        {
            if (myTypes[i] != null)
            {
                if (myTypes[i].savedType == thisType)
                {
                    // The clone shares the NLSqlEntityValue objects and starts with no lastSql.
                    return myTypes[i].CloneMe();
                }
            }
        }
 
        NLSqlEntityEngine engine = new NLSqlEntityEngine();
        // scanThisType throws for a type without a usable attribute, so such a type is never
        // cached and every call rescans and throws.
        engine.scanThisType(thisType);
        myTypes.Add(engine);
        return engine;
    }
 
    /// <summary>
    /// create new NLSqlEntityEngine for thisType with upload NLSqlEntity attributes
    /// </summary>
    /// <param name="thisType"></param>
    /// <returns></returns>
    static internal NLSqlEntityEngine GetNewSqlEntityEngine(Type thisType)
    {
        if (thisType == null)
        {
            return null;
        }
        NLSqlEntityEngine engine = new NLSqlEntityEngine();
        engine.scanThisType(thisType);
        return engine;
    }
    #endregion
 
 
    #region main Load
 
    /// <summary>
    /// Always throws; the message reads "SqlEntityEngine [code]: inner message or [no exception]
    /// (detail)".
    /// </summary>
    internal static void throwMyException(String code, String detail, Exception ex)
    {
        code = String.Format("SqlEntityEngine [{0}]: {1} ({2})", code, ex != null ? ex.Message : "[no exception]", detail);
        throw new Exception(code, ex);
    }
 
    /// <summary>
    /// Spec "Orders:OrderId;LastUpdate:Changed" gives table Orders, id column OrderId, last-update
    /// column Changed; keys are case-insensitive and unknown keys are ignored.
    /// </summary>
    private bool readTableSettings(String table_attr)
    {
        String format = "NLSqlEntity( NazevTabulky:IdSloupec;[LastUpdate:[col_last_update]] )";
        if (String.IsNullOrEmpty(table_attr))
        {
            throwMyException("#529", "Trida nema nasatveny atribut: " + format, null);
        }
        String[] attrs = table_attr.Split(';');
        String[] t = null;
 
        try
        {
            t = attrs[0].Split(':');
            //tableName         
 
            if (t.Length < 2)
            {
                // Thrown inside the try, so the catch rewraps it as #556 with this exception as
                // inner.
                throwMyException("#539", "Trida nema ve spravnem tvaru atribut NazevTabulky:IdSloupec : " + format, null);
            }
            this.tableName = t[0].Trim();
            this.colId = t[1].Trim();
 
            // ostatni atributy od 1
            if (attrs.Length <= 1)
            {
                return true;
            }
 
            for (int i = 1; i < attrs.Length; i++)
            {
                t = attrs[i].Split(':');
                if (t[0].Trim().ToLower() == "lastupdate")
                {
                    // "LastUpdate" without a ':' part indexes past the array and ends in #556.
                    this.lastUpdateColumn = t[1].Trim();
                }
            }
        }
        catch (Exception ex)
        {
            throwMyException("#556", "Chybe behem zpracovani atributu tridy : " + format, ex);
            return false;
        }
        return true;
    }
 
    /// <summary>
    /// Scan all properties and return items into this.items
    /// bit optimized
    /// </summary>
    /// <param name="thisType">tested type</param>
    /// <returns></returns>
    private bool scanThisType(Type thisType)
    {
        List<NLSqlEntityValue> li = new List<NLSqlEntityValue>();
 
        NLSqlEntityAttribute[] attrs = (NLSqlEntityAttribute[]) thisType.GetCustomAttributes(typeof(NLSqlEntityAttribute), true);
        // Only the first class-level attribute is read; its ColumnName carries the table spec.
        if (attrs.Length < 1) throwMyException("#147", "Trida nema atribut NLSqlEntity( NazevTabulky:IdSloupec ) !", null);
        readTableSettings(attrs[0].ColumnName);
 
        PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(thisType);
        // GetFields() returns only public fields.
        FieldInfo[] fields = thisType.GetFields();
        NLSqlEntityAttribute attr = null;
 
        // Properties are scanned before fields and items keeps that order; loadedData and
        // loaded_values are indexed by it, so both must come from engines of the same type.
        foreach (PropertyDescriptor p in pdc)
        {
            attr = p.Attributes[typeof(NLSqlEntityAttribute)] as NLSqlEntityAttribute;
            if (attr != null)
            {
                li.Add(new NLSqlEntityValue(attr, p, null));
            }
        }
 
        foreach (FieldInfo fi in fields)
        {
            attrs = (NLSqlEntityAttribute[]) fi.GetCustomAttributes(typeof(NLSqlEntityAttribute), true);
            if (attrs.Length > 0)
            {
                li.Add(new NLSqlEntityValue(attrs[0], null, fi));
            }
        }
 
        this.items = li.ToArray();
        if (String.IsNullOrEmpty(tableName))
        {
            throwMyException("#146", "Neni vyplnen nazev tabulky [NazevTabulky]/[NazevPole], napr: ListAkci/AkceId", null);
        }
 
        // Set last, so an engine whose scan threw never has savedType.
        this.savedType = thisType;
        return true;
    }
    #endregion
 
    #region Loader
    /// <summary>
    /// Input is lower-cased and matched against the mapped columns; the result uses the mapped
    /// spelling because is_in_columns compares case-sensitively. Unknown names are dropped; null if
    /// none match.
    /// </summary>
    internal String[] computeIgnoredColumns(String cols)
    {
        if (String.IsNullOrEmpty(cols))
        {
            return null;
        }
 
        NLTexts.RemoveIfStartOrEnd(ref cols, ",", ",");
 
        String[] id_out = NLTexts.MultipleReplace(cols.ToLower(), " []", "" ).Split(',');
        NLListString outs = new NLListString();
        for (int i = 0; i < id_out.Length; i++)
        {
            String s = id_out[i].Trim();
            if (s == String.Empty)
            {
                continue;
            }
            for (int j = 0; j < this.items.Length; j++)
            {
                if (items[j].ColumnName.ToLower() == s)
                {
                    outs.AddString(items[j].ColumnName);
                }
            }
        }
 
        if (outs.Count == 0)
        {
            return null;
        }
        return outs.ToArray();
    }
 
    /// <summary>
    /// loadedData[i] matches items[i]; skipped columns stay null. The id column is loaded even when
    /// not in allowColumns, but ignoreColumns is checked first and can exclude it.
    /// </summary>
    public void LoadReader(System.Data.SqlClient.SqlDataReader dr, Object obj, String[] ignoreColumns, String[] allowColumns, out Object[] loadedData)
    {
        loadedData = new Object[items.Length];
        NLSqlEntityValue item = null;
        Object val = null;
        String colname = null;
        NLSqlEntityObject nlobj = obj as NLSqlEntityObject;
        if (nlobj != null)
        {
            nlobj.ignore_columns = ignoreColumns;
            nlobj.allow_columns = allowColumns;
        }
 
        for (int i = 0; i < items.Length; i++)
        {
            item = items[i];
            colname = item.ColumnName;
            // Read-only properties cannot be set, so they are never loaded.
            if (String.IsNullOrEmpty(colname) || item.IsReadOnly)
            {
                continue;
            }
            if (ignoreColumns != null)
            {
                if (is_in_columns(colname, ignoreColumns))
                {
                    continue;
                }
            }
            if (allowColumns != null)
            {
                if (colname != colId)
                {
                    if (!is_in_columns(colname, allowColumns))
                    {
                        continue;
                    }
                }
            }
            try
            {
                // The reader throws for an absent column; AllowNull members tolerate absence and
                // keep their current value.
                val = dr[colname];
            }
            catch (Exception ex)
            {
                if (item.AllowNull)
                {
                    continue; //doesnt exists
                }
                throwMyException("#429", String.Format("SqlEntityEngine#401: column={0}, exc={1} ", colname, ex.Message), ex);
            }
 
            val = setItem(item, colname, obj, val);
            loadedData[i] = val;
        }
    }
 
    private object setItem(NLSqlEntityValue entityItem, String colName, Object obj, object val)
    {
        // DBNull is rejected unless AllowNull, then mapped to null before assignment.
        if (!entityItem.AllowNull && val == DBNull.Value)
        {
            throwMyException("#457", String.Format("Sloupec [{0}] nesmi byt NULL. Atribut NLSqlEntity nepovoluje NULL !", colName), null);
        }
 
        val = (val == DBNull.Value ? null : val);
 
        Type type = null;
        if (entityItem.desc != null) type = entityItem.desc.PropertyType;
        if (entityItem.info != null) type = entityItem.info.FieldType;
 
        // An enum type's BaseType is System.Enum; Enum.Parse accepts a name or a numeric string,
        // so a stored 2 becomes the member with value 2.
        String s = type.BaseType.FullName;
        if (s == "System.Enum" && val != null)
        {
            val = Enum.Parse(type, val.ToString());
        }
 
        if (val != null)
            switch (type.FullName)
            {
                case "System.UInt16":
                    val = UInt16.Parse(val.ToString());
                    break;
                case "System.Int32":
                    if (AUTO_CONVERT_NUMERICL_TO_INT32 && val.GetType() == typeof(Decimal))
                    {
                        val = Convert.ToInt32(val);
                    }
                    break;
            }
 
        entityItem.SetValue(obj, val);
        return val;
    }
    #endregion
 
    #region columns hepler
 
    /// <summary>
    /// Exact, case-sensitive comparison.
    /// </summary>
    private Boolean is_in_columns(String colname, String[] inColumns)
    {
        if (inColumns == null)
        {
            return false;
        }
 
        Boolean IsIn = false;
        for (int k = 0; k < inColumns.Length; k++)
        {
            if (colname == inColumns[k])
            {
                IsIn = true;
                break;
            }
        }
        return IsIn;
    }
    #endregion
 
 
    #region Sell Repair
 
    /// <summary>
    /// Doubles single quotes, so O'Brien becomes O''Brien; the value is replaced by its string
    /// form.
    /// </summary>
    private void sqlStringRepair(ref Object s)
    {
        if (s == null)
        {
            return;
        }
        String t = s.ToString();
        if (String.IsNullOrEmpty(t))
        {
            return;
        }
        if (t.IndexOf("'") != -1)
        {
            t = t.Replace("'", "''");
        }
        s = t;
    }
    #endregion
 
    #region sql builder commands
 
    /// <summary>
    /// byId == int.MinValue means no id filter. A where starting with "order" is appended as given,
    /// e.g. "SELECT [Name] FROM [T] ORDER BY Name".
    /// </summary>
    internal String CreateSelectSql(int byId, String[] ignoreColumns, String[] allowColumns, NLSqlEntitySubstitution columnsSubs = null, String where = null, int top = 0)
    {
        StringBuilder sql = new StringBuilder("SELECT ");
        if (top > 0)
        {
            sql.AppendFormat("TOP {0} ", top);
        }
            for (int i = 0; i < items.Length; i++)
            {
                String colName = items[i].ColumnName;

                if (ignoreColumns != null)
                {
                    if (is_in_columns(colName, ignoreColumns))
                    {
                        continue;
                    }
                }
                if (allowColumns != null)
                {
                    if (colName != colId)
                    {
                        if (!is_in_columns(colName, allowColumns))
                        {
                            continue;
                        }
                    }
                }

                if (columnsSubs != null)
                {
                    if (columnsSubs.ApplySubstitution(ref colName))
                    {
                        // A substituted column is emitted as its full expression, so it is not
                        // bracketed.
                        sql.AppendFormat("{0},", colName); // no [] !
                        continue;
                    }
                }
                sql.AppendFormat("[{0}],", colName);
            }
        // Drops the trailing comma after the last column.
        NLTexts.RemoveIfEnd(ref sql, ',');
        sql.AppendFormat(" FROM [{0}]", tableName);
 
        if (byId != int.MinValue || !String.IsNullOrEmpty(where))
        {
            if (!String.IsNullOrEmpty(where))
            {
                where = where.Trim();
                String lower = where.ToLower();
                if (lower.StartsWith("where"))
                {
                    where = where.Substring(5);
                }
                if (lower.StartsWith("order"))
                {
                    sql.AppendFormat(" {0}", where);
                    return sql.ToString();
                }
            }
 
            if (String.IsNullOrEmpty(where))
            {
                // The id filter applies only when where is empty; a where clause replaces it.
                sql.AppendFormat(" WHERE [{0}]={1}", colId, byId);
            }
            else
            {
                sql.AppendFormat(" WHERE {0}", where);
            }
        }
        lastSql = sql.ToString();
        return lastSql;
    }
 
    /// <summary>
    /// Returns "" when no column changed, so callers must not execute it. loaded_values is updated
    /// in place to the saved values.
    /// </summary>
    internal String CreateUpdateSql(Object obj, String[] ignoreColumns, String[] allowColumns, object[] loaded_values, NLSqlEntitySubstitution columnsSubs = null)
    {
        StringBuilder sql = new StringBuilder("UPDATE ");
        sql.AppendFormat("[{0}] SET ", tableName);
 
        int saveMyColumns = 0;
        Object id = null;
        Object thisVal = null;
        NLSqlEntityValue entItem = null;
 
        for (int i = 0; i < items.Length; i++)
        {
            entItem = items[i];
            String colName = entItem.ColumnName;
 
            if (ignoreColumns != null)
            {
                if (is_in_columns(colName, ignoreColumns))
                {
                    continue;
                }
            }
            if (allowColumns != null)
            {
                // pokud column je povoleny a je id_column ber
                if (colName != colId)
                {
                    if (!is_in_columns(colName, allowColumns))
                    {
                        continue;
                    }
                }
            }
 
            thisVal = entItem.GetSafeValue(obj);
            if (thisVal == null)
            {
                continue;
            }
 
            if (colName == colId)
            {
                id = thisVal;
                continue;
            }
 
            if (!entItem.AllowSave)
            {
                continue;
            }
    
            // Both sides compare as strings: loaded dates use the same ISO format as GetSafeValue
            // and numbers go through ToDbFloatStr, so unchanged values match and are skipped.
            if (loaded_values != null)
            {
                //optimalization: pokud neni zmena, tak se neuklada!!
                Object loaded = loaded_values[i] is DateTime ? ((DateTime)loaded_values[i]).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : loaded_values[i];
                if (NLConvs.PString(thisVal) == (entItem.IsFormattedAsString ? NLConvs.PString(loaded) : NLSql.ToDbFloatStr(loaded)))
                {
                    continue;
                }
                // Storing the new value makes a repeat save of an unchanged object write nothing.
                loaded_values[i] = thisVal;
            }
            // Counts changed columns only; the id does not count.
            saveMyColumns++;
            sql.AppendFormat("[{0}]=", colName);
            if (entItem.IsFormattedAsString)
            {
                sqlStringRepair( ref thisVal );
                sql.AppendFormat("'{0}'", thisVal);
            }
            else
            {
                sql.AppendFormat("{0}", thisVal);
            }
            sql.Append(",");
        }
 
        if (saveMyColumns == 0)
        {
            return string.Empty;
        }
        // The last-update column gets GetDate() only when something changed, and not when its name
        // already occurs anywhere in the statement text (plain substring search).
        this.addsql_LastUpdate(ref sql);
        NLTexts.RemoveIfEnd(ref sql, ',');
        // The id is appended unquoted.
        sql.AppendFormat(" WHERE [{0}]={1}", colId, id);
        lastSql = sql.ToString();
        return lastSql;
    }
 
    /// <summary>
    /// colId is left out of both lists, so the two loops must skip the same items to keep columns
    /// and values aligned.
    /// </summary>
    internal String CreateInsertSql(Object obj)
    {
        StringBuilder strb = new StringBuilder("INSERT ");
 
        strb.AppendFormat("[{0}] (", tableName);
 
        Object val = null;
        NLSqlEntityValue item = null;
        for (int i = 0; i < items.Length; i++)
        {
            item = items[i];
            if (colId == item.ColumnName)
            {
                continue;
            }
            strb.AppendFormat("[{0}],", item.ColumnName);
        }
        NLTexts.RemoveIfEnd(ref strb, ',');
        strb.Append(") VALUES (");
        for (int i = 0; i < items.Length; i++)
        {
            item = items[i];
            if (colId == item.ColumnName)
            {
                continue;
            }
            val = item.GetSafeValue(obj);
            if (item.IsFormattedAsString)
            {
                sqlStringRepair(ref val);
                strb.AppendFormat("'{0}'", val);
            }
            else
            {
                strb.AppendFormat("{0}", val);
            }
            strb.Append(",");
        }
        NLTexts.RemoveIfEnd(ref strb, ',');
        strb.Append(")");
        lastSql = strb.ToString();
        return lastSql;
    }
 
    private void addsql_LastUpdate(ref StringBuilder strb)
    {
        if (strb == null || String.IsNullOrEmpty(lastUpdateColumn))
        {
            return;
        }
        if (strb.ToString().IndexOf(lastUpdateColumn) != -1)
        {
            return;
        }
        // GetDate() runs on the database server, so the timestamp is server time.
        strb.AppendFormat("[{0}]=GetDate(),", lastUpdateColumn);
    }

 
    /// <summary>
    /// Goes through setItem, so the same conversions as loading apply; returns false when no member
    /// maps to colId.
    /// </summary>
    internal Boolean SetIdValue(Object obj, Int32 id)
    {
        if (String.IsNullOrEmpty(this.colId) || items == null)
        {
            return false;
        }
        NLSqlEntityValue item = null;
        for (int i = 0; i < items.Length; i++)
        {
            item = items[i];
            if (item != null)
            {
                if (item.ColumnName == this.colId)
                {
                    setItem(item, this.colId, obj, id);
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
 
 
    #region private storage
    // internal storage for more rychlost purpose
    [Serializable]
    public class NLSqlEntityValue : NLSqlEntityAttribute
    {
        internal PropertyDescriptor desc = null;
        internal FieldInfo info = null;

        private Boolean is_readonly = false;
        /// <summary>
        /// if PropertyDescriptor/FieldInfo is ReadOnly = true, for datatype not changed on constructor
        /// </summary>
        internal Boolean IsReadOnly
        {
            get { return is_readonly; }
        }

        /// <summary>
        /// A null attr leaves an entry with no member and no column name.
        /// </summary>
        internal NLSqlEntityValue(NLSqlEntityAttribute attr, PropertyDescriptor desc, FieldInfo field)
        {
            if (attr == null)
            {
                return;
            }
            this.desc = desc;
            info = field;
            // readonly is taken from PropertyDescriptor, FieldInfo is always writable
            if (desc != null)
            {
                is_readonly = desc.IsReadOnly;
            }
            if (info != null)
            {
                is_readonly = false;
            }

            this.columnName = attr.ColumnName;
            this.format = attr.Format;
            this.allowNull = attr.AllowNull;
            this.allowSave = attr.AllowSave;
            this.typed = attr.Typed;
            // dataType is the member's declared type from the GetType below; its Name decides
            // quoting and formatting.
            this.dataType = this.GetType();
            this.size = attr.Size;
        }

        public override string ToString()
        {
            return String.Format("[{0}] allowNull={1}, allowSave={2}, type={3}", this.columnName, this.allowNull, this.allowSave, this.dataType);
        }

        internal Object GetValue(Object obj)
        {
            if (desc != null) return desc.GetValue(obj);
            if (info != null) return info.GetValue(obj);
            return null;
        }

        internal String GetSafeValue(Object obj)
        {
            String list = String.Empty;

            Object val = GetValue(obj);
            if (dataType == null && val != null)
            {
                return val.ToString();
            }

            // Numeric nulls become "0"; a decimal comma becomes '.', so 3,5 is written 3.5. Dates
            // are clamped into NLSql.MinDbValue..MaxDbValue, so DateTime.MinValue is written as
            // MinDbValue.
            String dt = dataType.Name.ToLower();
            switch (dt)
            {
                case "decimal":
                case "single":
                case "float":
                case "double":
                    list = "0";
                    if (val != null) list = val.ToString().Replace(",", ".");
                    break;
                
                case "byte":
                case "int":
                case "int16":
                case "int32":
                case "uint16":
                case "long":
                    list = "0";
                    if (val != null) list = val.ToString();
                    break;

                case "datetime":
                    DateTime date = NLConvs.PDateTime(val, DateTime.MinValue);
                    if (date < NLSql.MinDbValue) val = NLSql.MinDbValue;
                    if (date > NLSql.MaxDbValue) val = NLSql.MaxDbValue;
                    list = NLConvs.PDateTime(val, DateTime.MinValue).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    break;

                default:
                    list = String.Empty;
                    if (val != null)
                    {
                        list = val.ToString();
                    }
                    break;
            }
            return list;
        }

        /// <summary>
        /// Must list the same types as GetSafeValue's numeric cases, or a value would be quoted
        /// differently from how it was formatted.
        /// </summary>
        internal Boolean IsFormattedAsString
        {
            get
            {
                if (dataType == null)
                {
                    return true;
                }
                String dt = dataType.Name.ToLower();
                switch (dt)
                {
                    case "decimal":
                    case "single":
                    case "float":
                    case "double":
                    case "byte":
                    case "int":
                    case "int16":
                    case "int32":
                    case "uint16":
                    case "long":
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// val must be assignable to the member type; reflection throws otherwise.
        /// </summary>
        internal void SetValue(Object obj, Object val)
        {
            if (desc != null)
            {
                desc.SetValue(obj, val);
            }
            if (info != null)
            {
                info.SetValue(obj, val);
            }
        }

        /// <summary>
        /// This hides object.GetType without overriding it; calls through an object or
        /// NLSqlEntityAttribute reference get the runtime type instead.
        /// </summary>
        internal Type GetType()
        {
            if (desc != null) return desc.PropertyType;
            if (info != null) return info.FieldType;
            return null;
        }
    }
    #endregion
  
    static private List<NLSqlEntityEngine> myTypes = null;
 
    private NLSqlEntityValue[] items = null;
    private String tableName;
    private String colId;
    private String lastUpdateColumn;
    private String lastSql = null;
    private Type savedType;
    #region clone my
 
    /// <summary>
    /// Array.Clone is shallow: the clone shares the NLSqlEntityValue objects and does not copy
    /// lastSql.
    /// </summary>
    public NLSqlEntityEngine CloneMe()
    {
        return new NLSqlEntityEngine()
        {
            colId = this.colId,
            items = (NLSqlEntityEngine.NLSqlEntityValue[]) this.items.Clone(),
            savedType = this.savedType,
            tableName = this.tableName,
            lastUpdateColumn = this.lastUpdateColumn
        };
    }
 
    #endregion
}
 
}
