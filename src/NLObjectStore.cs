using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ZalviTo
{
    /// <summary>
    /// Trida (tabulka)  pro uchovani objektovych dat.
    /// Inspirovana ADO.NET DataTable.
    /// </summary>
    [Serializable()]
    public class NLObjectStore
    {
        /// <summary>
        /// Oddelovac ve sloupcich, ktery se pouziva pri zadavani nazvu sloupcu.
        /// Predvolene je carka.
        /// </summary>
        public static string DEFINE_COLS_SEPARATOR = ",";

        /// <summary>
        /// Pokud je <c>true</c>, tak se pri definici nazvu sloupce rozpoznava take typ
        /// pomami &lt;&gt;, a zaroven se pak nepouzivaji <c>[]</c>.
        /// </summary>
        public static bool USE_NEW_COLS_TYPES = true;

        // ------------------------------------------
        // Promenne:
        // ------------------------------------------

        /// <summary>
        /// Muze vyvolavat vyjimky pri chybach.
        /// </summary>
        public bool ThrowingExceptions = true;

        private string[] colNames;
        private Type[] colTypes;
        private ObjectRow[] rows;

        #region Add, Init

        // ------------------------------------------
        // Inicializace ...
        // ------------------------------------------

        /// <summary>
        /// Vytvori novou instanci na zaklade ArrayListu radku (kazdy radek je ArrayList hodnot).
        /// </summary>
        public NLObjectStore(ArrayList data, string defineCols)
        {
            createByArrayList(data, defineCols);
        }

        // ------------------------------------------
        // Reportovani:
        // ------------------------------------------

        /// <summary>
        /// Textovy vypis tabulky.
        /// </summary>
        public override string ToString()
        {
            if (rows == null || colNames == null) return "No rows or no columns!";
            else return string.Format("Rows={0}, Cols={1} [{2}]", rows.Length, colNames.Length, new NLListString(colNames).ToFormattedString(","));
        }
        #endregion

        #region PrivMethods

        // ------------------------------------------
        // Private methods ...
        // ------------------------------------------

        // Hook pro SQL, kdy je laskave dan SELECT.
        private void analyzeColumns(ref string defineCols)
        {
            if (string.IsNullOrEmpty(defineCols)) throwExc("[#230] Nejsou zadany sloupce nebe SELECT");
            // Only the lowered, trimmed copy is tested for "select ", so the prefix may be in any
            // case. A null or empty definition reaches this line only when the throw above did not
            // run.
            string defl = defineCols.ToLower().Trim();
            // A SELECT statement is reduced to its column list. For "SELECT TOP 10 id[int], name
            // FROM t" the result is "id[int], name".
            if (defl.StartsWith("select "))
            {
                // Je to SQL, zda jsme na to usporne sami ?
                defineCols = defineCols.Trim().Remove(0, "select ".Length).Trim();
                defl = defineCols.ToLower();
                if (defl.StartsWith("top ") || defl.StartsWith("top("))
                {
                    // After "top" is removed, everything up to the first space is dropped, which
                    // takes the row count with it. If no space follows, the count stays at the
                    // front of the list.
                    defineCols = defineCols.Remove(0, "top".Length).Trim();
                    int sp = defineCols.IndexOf(" ");
                    if (sp != -1)
                    {
                        defineCols = defineCols.Remove(0, sp).Trim();
                    }
                    defl = defineCols.ToLower();
                }
                // The search for " from " runs on the lowered text. Index positions match the
                // original here because ToLower does not change the length of this text.
                int fromP = defl.IndexOf(" from ");
                if (fromP != -1) defineCols = defineCols.Remove(fromP);
                defineCols = defineCols.Trim();
            }
        }

        private void prepareSeparator()
        {
            // The separator is static and shared by every instance. It is reset to a comma when
            // empty and cut to its first character, because the split below takes a single char.
            if (string.IsNullOrEmpty(DEFINE_COLS_SEPARATOR)) DEFINE_COLS_SEPARATOR = ",";
            if (DEFINE_COLS_SEPARATOR.Length > 0) DEFINE_COLS_SEPARATOR = DEFINE_COLS_SEPARATOR.Substring(0, 1);
        }

        private void createByArrayList(ArrayList data, string defineCols)
        {
            prepareSeparator();

            analyzeColumns(ref defineCols);

            // Column definitions are split on the separator only, so a separator inside a type
            // marker also splits the column.
            string[] cols = defineCols.Split(DEFINE_COLS_SEPARATOR[0]);

            // List:
            List<ObjectRow> listRows = new List<ObjectRow>();
            List<string> listColNames = new List<string>();
            List<Type> listColTypes = new List<Type>();
            // This value is always overwritten before use. Every column ends up with string as its
            // type unless a known type name is matched.
            Type type = System.Type.Missing.GetType();

            string defcname = null;
            string deftype = null;

            foreach (string scname in cols)
            {
                // Column names are kept trimmed and lower-cased. Every lookup by name lowers its
                // argument, so name matching ignores case.
                defcname = scname.Trim().ToLower();
                // An empty part, as in "a,,b" or a trailing separator, raises an exception.
                if (defcname == string.Empty) throwExc("[#142] Sloupec nesmi byt prazdny !");

                deftype = string.Empty;
                if (USE_NEW_COLS_TYPES)
                {
                    if (defcname.IndexOf("<") != -1)
                    {
                        // With the new syntax the type comes from angle brackets, for example
                        // "price<decimal>". The name is passed by ref, so the marker is taken out
                        // of it.
                        deftype = NLTexts.GetBetween(ref defcname, "<", ">", false, true, true);
                    }
                    // Square brackets around the name are only stripped here; in this mode they
                    // never carry a type.
                    NLTexts.RemoveIfStartOrEnd(ref defcname, "[", "]", true);
                }
                else
                {
                    if (defcname.IndexOf("[") != -1)
                    {
                        deftype = NLTexts.GetBetween(ref defcname, "[", "]", false, true, true);
                    }
                }


                // Null nahrazujeme string.         
                type = typeof(string);
                // A type name that is empty or unknown leaves the column typed as string.
                switch (deftype.ToLower())
                {
                    case "int":
                    case "int32": type = typeof(System.Int32); break;
                    case "float":
                    case "single": type = typeof(System.Single); break;
                    case "datetime": type = typeof(System.DateTime); break;
                    case "double": type = typeof(System.Double); break;
                    case "long":
                    case "int64": type = typeof(System.Int64); break;
                    case "decimal": type = typeof(System.Decimal); break;
                    case "byte": type = typeof(System.Byte); break;
                }
                listColNames.Add(defcname);
                listColTypes.Add(type);
            }
            colNames = listColNames.ToArray();
            colTypes = listColTypes.ToArray();
            // Both lists gain one item per column, so this check cannot fire as the loop stands.
            if (colNames.Length != colTypes.Length) throwExc("[#185] Pocet sloupcu neodpovida poctu typu !");


            // A null data list gives a table with columns and no rows.
            if (data == null) data = new ArrayList();
            // Every item must be an ArrayList, otherwise the cast made by foreach throws. Extra
            // values beyond the column count are ignored.
            foreach (ArrayList databind in data)
            {
                ObjectRow newrow = new ObjectRow(colNames.Length, colNames);
                for (int i = 0; i < colNames.Length; i++)
                {
                    if (i < databind.Count)
                    {
                        newrow[i] = databind[i];
                    }
                    else
                    {
                        // A missing value is filled by column type. The names come from Type.Name
                        // lowered, such as "int32", "single", "int64", "datetime" and "string".
                        // Numeric columns get a boxed int 0, not a value of the column type. Date
                        // columns get DateTime.MinValue, and all other columns get an empty
                        // string.
                        string typeName = colTypes[i].Name.ToLower();
                        switch (typeName)
                        {
                            case "int":
                            case "int32":
                            case "float":
                            case "single":
                            case "double":
                            case "decimal":
                            case "byte":
                            case "long":
                                newrow[i] = 0;
                                break;

                            case "datetime":
                                newrow[i] = DateTime.MinValue;
                                break;

                            default:
                                newrow[i] = string.Empty;
                                break;
                        }
                    }
                }
                listRows.Add(newrow);
            }
            rows = listRows.ToArray();
        }
        private void throwExc(string info)
        {
            throw new Exception("NLObjectStore Exception: " + info);

        }
        /// <summary>
        /// This returns false for a bad row index only when ThrowingExceptions is false; otherwise
        /// it throws.
        /// </summary>
        private bool testRow(int row)
        {
            if (rows == null || row < 0 || row >= rows.Length)
            {
                if (ThrowingExceptions) throwExc("[#323] Bad row number!");
                return false;
            }
            return true;
        }

        #endregion

        #region PublicGet

        // .........................
        // 'PUBLIC' METODY
        // .........................

        /// <summary>
        /// Vrati objekt u zadaneho radku a sloupce.
        /// Pri chybe <c>null</c>.
        /// </summary>
        public object this[int row, int column]
        {
            get
            {
                // A bad row gives null. A bad column is caught by the row indexer, which also
                // returns null.
                if (rows == null || row < 0 || row >= rows.Length) return null;
                return rows[row][column];
            }
            set
            {
                // Writes to a row that does not exist are silently dropped.
                if (rows == null || row < 0 || row >= rows.Length) return;
                rows[row][column] = value;
            }
        }
        /// <summary>
        /// Vrati objekt u zadaneho radku a sloupce.
        /// Pri chybe <c>null</c>.
        /// </summary>
        public object this[int row, string columnName]
        {
            get
            {
                if (rows == null || row < 0 || row >= rows.Length) return null;
                return rows[row][columnName];
            }
            set
            {
                if (rows == null || row < 0 || row >= rows.Length) return;
                rows[row][columnName] = value;
            }
        }

        /// <summary>
        /// Vraci vsechny radky tabulky.
        /// </summary>
        public ObjectRow[] GetRows
        {
            get
            {
                // This returns the internal array itself, so changes made through it affect the
                // store.
                return rows;
            }
        }

        /// <summary>
        /// Vraci nazvy vsech sloupcu.
        /// </summary>
        public string[] GetColumns
        {
            get
            {
                return colNames;
            }
        }

        /// <summary>
        /// Vraci radek podle hodnoty sloupce id.
        /// </summary>
        public ObjectRow GetRowBy(int indexId, int id)
        {
            // The loop compares the invariant text of each value with the id. Null values never
            // match.
            string idText = id.ToString(CultureInfo.InvariantCulture);
            for (int i = 0; i < rows.Length; i++)
            {
                object val = rows[i][indexId];
                if (val != null && Convert.ToString(val, CultureInfo.InvariantCulture) == idText) return rows[i];
            }
            // When nothing matches, a default row is returned. Its IsEmpty is true, so callers
            // check that instead of null.
            return new ObjectRow();
        }

        /// <summary>
        /// Vraci radek podle hodnoty sloupce id.
        /// </summary>
        public ObjectRow GetRowBy(string columnId, int id)
        {
            if (string.IsNullOrEmpty(columnId)) return new ObjectRow();

            columnId = columnId.ToLower();

            // int.MinValue is the marker for "not found", the same as in getColIndex.
            int indexId = int.MinValue;
            for (int i = 0; i < colNames.Length; i++)
            {
                if (colNames[i] == columnId)
                {
                    indexId = i;
                    break;
                }
            }

            if (indexId < 0) return new ObjectRow();
            return GetRowBy(indexId, id);
        }

        #endregion

        #region PublicGetGet

        // ====================================================
        // Standardni getr metody s defvalue, bez nutnosti testu row:
        // ====================================================

        /// <summary>
        /// Ziska string, defvalue vraci pri chybe.
        /// </summary>
        public string Get(int row, int column, string defaultValue = "")
        {
            // Every typed getter first checks the row through testRow. So whether a bad row throws
            // or returns the default depends on ThrowingExceptions.
            if (!testRow(row)) return defaultValue;
            return rows[row].Get(column, defaultValue);
        }

        /// <summary>
        /// Ziska string, defvalue vraci pri chybe.
        /// </summary>
        public string Get(int row, string columnName, string defaultValue = "")
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].Get(columnName, defaultValue);
        }

        /// <summary>
        /// Ziska int, defvalue vraci pri chybe.
        /// </summary>
        public int GetInt(int row, int column, int defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetInt(column, defaultValue);
        }

        /// <summary>
        /// Ziska int, defvalue vraci pri chybe.
        /// </summary>
        public int GetInt(int row, string columnName, int defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetInt(columnName, defaultValue);
        }

        /// <summary>
        /// Ziska long, defvalue vraci pri chybe.
        /// </summary>
        public long GetLong(int row, int column, long defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetLong(column, defaultValue);
        }

        /// <summary>
        /// Ziska long, defvalue vraci pri chybe.
        /// </summary>
        public long GetLong(int row, string columnName, long defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetLong(columnName, defaultValue);
        }

        /// <summary>
        /// Ziska decimal, defvalue vraci pri chybe.
        /// </summary>
        public decimal GetDecimal(int row, int column, decimal defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetDecimal(column, defaultValue);
        }

        /// <summary>
        /// Ziska decimal, defvalue vraci pri chybe.
        /// </summary>
        public decimal GetDecimal(int row, string columnName, decimal defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetDecimal(columnName, defaultValue);
        }

        /// <summary>
        /// Ziska byte, defvalue vraci pri chybe.
        /// </summary>
        public byte GetByte(int row, int column, byte defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetByte(column, defaultValue);
        }

        /// <summary>
        /// Ziska byte, defvalue vraci pri chybe.
        /// </summary>
        public byte GetByte(int row, string columnName, byte defaultValue = 0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetByte(columnName, defaultValue);
        }

        /// <summary>
        /// Ziska <c>float</c>. Pri chybe vraci defvalue.
        /// </summary>
        public float GetFloat(int row, int column, float defaultValue = 0f)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetFloat(column, defaultValue);
        }

        /// <summary>
        /// Ziska <c>float</c>. Pri chybe vraci defvalue.
        /// </summary>
        public float GetFloat(int row, string columnName, float defaultValue = 0f)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetFloat(columnName, defaultValue);
        }

        /// <summary>
        /// Ziska <c>double</c>. Pri chybe vraci defvalue.
        /// </summary>
        public double GetDouble(int row, int column, double defaultValue = 0.0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetDouble(column, defaultValue);
        }

        /// <summary>
        /// Ziska <c>double</c>. Pri chybe vraci defvalue.
        /// </summary>
        public double GetDouble(int row, string columnName, double defaultValue = 0.0)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetDouble(columnName, defaultValue);
        }

        /// <summary>
        /// Ziska <c>DateTime</c>. Pri chybe vraci defvalue.
        /// </summary>
        public DateTime GetDateTime(int row, int column, DateTime defaultValue)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetDateTime(column, defaultValue);
        }

        /// <summary>
        /// Ziska <c>DateTime</c>. Pri chybe vraci defvalue.
        /// </summary>
        public DateTime GetDateTime(int row, string columnName, DateTime defaultValue)
        {
            if (!testRow(row)) return defaultValue;
            return rows[row].GetDateTime(columnName, defaultValue);
        }

        #endregion


        #region ObjectRow class

        /// <summary>
        /// Radek v <see cref="NLObjectStore"/>.
        /// </summary>
        [Serializable()]
        public struct ObjectRow
        {
            internal object[] values;
            private string[] columns;

            /// <summary>
            /// Indikuje, zda je radek prazdny.
            /// </summary>
            public bool IsEmpty
            {
                get { return values == null || columns == null; }
            }

            /// <summary>
            /// The columns array is shared by every row of the store, not copied.
            /// </summary>
            internal ObjectRow(int columnsCount, string[] columns)
            {
                values = new object[columnsCount];
                this.columns = columns;
            }

            /// <summary>
            /// Textovy vypis radku.
            /// </summary>
            public override string ToString()
            {
                if (IsEmpty) return "[Is Empty]";
                StringBuilder sb = new StringBuilder();
                try
                {
                    string stx = null;
                    for (int i = 0; i < columns.Length; i++)
                    {
                        // Values that convert to an int are printed as numbers. Everything else is
                        // printed as quoted text when shorter than 16 characters, otherwise as its
                        // length only.
                        int intValue = NLConvs.PInt(values[i], int.MinValue);
                        sb.AppendFormat("[{0}]=", columns[i]);
                        if (intValue == int.MinValue)
                        {
                            stx = NLConvs.PString(values[i]);
                            if (stx.Length < 16)
                                sb.AppendFormat("'{0}'", stx);
                            else
                                sb.AppendFormat("<LENGTH={0}>", stx.Length);
                        }
                        else
                        {
                            sb.Append(intValue.ToString());
                        }

                        if (i < columns.Length - 1) sb.Append(", ");
                    }
                }
                catch (Exception ex)
                {
                    sb.AppendFormat("[EXCEPTION: {0}]", ex.Message);
                }
                return sb.ToString();
            }

            internal bool AddValue(int index, object val)
            {
                if (index < 0 || index >= values.Length) return false;
                values[index] = val;
                return true;
            }

            /// <summary>
            /// Vraci odpovidajici objekt na danem indexu. Pokud se chyba, pak null.
            /// </summary>
            public object this[int index]
            {
                get
                {
                    // A null array or an out-of-range index gives null, so the typed getters fall
                    // back to their default value.
                    if (values == null || index < 0 || index >= values.Length) return null;
                    return values[index];
                }
                set
                {
                    if (values == null || index < 0 || index >= values.Length) return;
                    values[index] = value;
                }
            }

            /// <summary>
            /// Vraci odpovidajici objekt u daneho nazvu sloupce. Pokud se chyba, pak null.
            /// </summary>
            public object this[string columnName]
            {
                get
                {
                    int index = getColIndex(columnName);
                    // The check uses "> values.Length", so an index equal to Length gets through.
                    // It cannot occur while columns and values have the same length.
                    if (index < 0 || index > values.Length) return null;
                    return values[index];
                }
                set
                {
                    int index = getColIndex(columnName);
                    if (index < 0 || index > values.Length) return;
                    values[index] = value;
                }
            }

            #region ObjectRow public functions
            // ......................
            // Public functions:
            // ......................

            // ====================================================
            // Standardni getr metody s defvalue:
            // ====================================================

            /// <summary>
            /// Ziska string, defvalue vraci pri chybe.
            /// </summary>
            public string Get(int index, string defaultValue = "")
            {
                object val = this[index];
                if (val == null) return defaultValue;
                return val.ToString();
            }

            /// <summary>
            /// Ziska int, defvalue vraci pri chybe.
            /// </summary>
            public int GetInt(int index, int defaultValue = 0)
            {
                object val = this[index];
                if (val == null) return defaultValue;
                // Values that are present but cannot be converted are passed to NLConvs together
                // with the default.
                return NLConvs.PInt(val, defaultValue);
            }

            /// <summary>
            /// Ziska long, defvalue vraci pri chybe.
            /// </summary>
            public long GetLong(int index, long defaultValue = 0)
            {
                object val = this[index];
                if (val == null) return defaultValue;
                return NLConvs.PLong(val, defaultValue);
            }

            /// <summary>
            /// Ziska decimal, defvalue vraci pri chybe.
            /// </summary>
            public decimal GetDecimal(int index, decimal defaultValue = 0)
            {
                object val = this[index];
                if (val == null) return defaultValue;
                return NLConvs.PDecimal(val, defaultValue);
            }

            /// <summary>
            /// Ziska byte, defvalue vraci pri chybe.
            /// </summary>
            public byte GetByte(int index, byte defaultValue = 0)
            {
                object val = this[index];
                if (val == null) return defaultValue;
                return NLConvs.PByte(val, defaultValue);
            }

            /// <summary>
            /// Ziska <c>float</c> ze zadaneho indexu. Pri chybe vraci defvalue.
            /// </summary>
            public float GetFloat(int index, float defaultValue = 0f)
            {
                object val = this[index];
                if (val == null) return defaultValue;
                return NLConvs.PFloat(val, defaultValue);
            }

            /// <summary>
            /// Ziska <c>double</c> ze zadaneho indexu. Pri chybe vraci defvalue.
            /// </summary>
            public double GetDouble(int index, double defaultValue = 0.0)
            {
                object val = this[index];
                if (val == null) return defaultValue;
                return NLConvs.PDouble(val, defaultValue);
            }

            /// <summary>
            /// Ziska <c>DateTime</c> ze zadaneho indexu. Pri chybe vraci defvalue.
            /// </summary>
            public DateTime GetDateTime(int index, DateTime defaultValue)
            {
                object val = this[index];
                if (val == null) return defaultValue;
                return NLConvs.PDateTime(val, defaultValue);
            }

            /// <summary>
            /// Ziska string, defvalue vraci pri chybe.
            /// </summary>
            public string Get(string columnName, string defaultValue = "")
            {
                return Get(getColIndex(columnName), defaultValue);
            }

            /// <summary>
            /// Ziska int, defvalue vraci pri chybe.
            /// </summary>
            public int GetInt(string columnName, int defaultValue = 0)
            {
                return GetInt(getColIndex(columnName), defaultValue);
            }

            /// <summary>
            /// Ziska long, defvalue vraci pri chybe.
            /// </summary>
            public long GetLong(string columnName, long defaultValue = 0)
            {
                return GetLong(getColIndex(columnName), defaultValue);
            }

            /// <summary>
            /// Ziska decimal, defvalue vraci pri chybe.
            /// </summary>
            public decimal GetDecimal(string columnName, decimal defaultValue = 0)
            {
                return GetDecimal(getColIndex(columnName), defaultValue);
            }

            /// <summary>
            /// Ziska byte, defvalue vraci pri chybe.
            /// </summary>
            public byte GetByte(string columnName, byte defaultValue = 0)
            {
                return GetByte(getColIndex(columnName), defaultValue);
            }

            /// <summary>
            /// Ziska <c>float</c>. Pri chybe vraci defvalue.
            /// </summary>
            public float GetFloat(string columnName, float defaultValue = 0f)
            {
                return GetFloat(getColIndex(columnName), defaultValue);
            }

            /// <summary>
            /// Ziska <c>double</c>. Pri chybe vraci defvalue.
            /// </summary>
            public double GetDouble(string columnName, double defaultValue = 0.0)
            {
                return GetDouble(getColIndex(columnName), defaultValue);
            }

            /// <summary>
            /// Ziska <c>DateTime</c>. Pri chybe vraci defvalue.
            /// </summary>
            public DateTime GetDateTime(string columnName, DateTime defaultValue)
            {
                return GetDateTime(getColIndex(columnName), defaultValue);
            }

            #endregion

            private int getColIndex(string name)
            {
                // int.MinValue is returned when the name is not found. The index getters treat
                // this as out of range and return null.
                if (string.IsNullOrEmpty(name) || columns == null) return int.MinValue;
                name = name.ToLower();
                for (int i = 0; i < columns.Length; i++)
                {
                    // Names are compared ordinal after lower-casing, to match the lowered names
                    // stored in createByArrayList.
                    if (columns[i] == name) return i;
                }
                return int.MinValue;
            }
        }

        #endregion
    }
}
