using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace ZalviTo
{
    /// <summary>
    /// class for using DataBase SQL with SqlClient, specially for MS SQL; czech:funkcionalita dotazu s plnou podporou pro MS SQL 
    /// </summary>
    public class NLSql
    {


        /// <summary>
        /// default 'false' - pokud nastavime na 'true', kazde dotaz SELECT obsahuje 'SELECT @@IDENTITY as ID'. 
        /// Navratova akce je pak cislo - 'Identity'. Nastavit pred prvnim pouzitim
        /// </summary>    
        public static bool RETURN_SELECT_IDENTITY = false;
        /// <summary>
        /// add auto 'SELECT @@IDENTITY as ID' at the end of this sequel
        /// </summary>
        public static string SQL_SELECT_IDENTITY { get { return NLSqlClass.SQL_SELECT_IDENTITY; } set { NLSqlClass.SQL_SELECT_IDENTITY = value; } }
        /// <summary>
        /// raise / throw next exception of next operation with this class
        /// </summary>
        public static bool ThrowSystemException = true;
        /// <summary>
        /// default 'ConnectionsString'; in same CMD or Web application: NLSql.ConnectionString = "..SqlServerConnString..", CMD application; 
        /// in ASP: NLWebBasics.InitNL(Context); NLSql.ConnectionString = NLWebBasics.GetValueCfg("ConnString");
        /// </summary>
        public static string ConnectionString = string.Empty;
        

        /// <summary>
        /// get full name of last operation - in 'SqlMethod.SqlOperation' format
        /// </summary>     
        public static string LAST_SQL_OPERATION { get { return NLSqlClass.LAST_SQL_OPERATION; } }

        /// <summary>
        /// Pool of shared NLSqlClass instances. A slot is taken when nowUsed is true; this class
        /// sets the flag but never resets it, so the caller that releases an instance has to clear
        /// it.
        /// </summary>
        static NLSqlClass[] all_engines;
        static readonly object all_engines_lock = new object();
        /// <summary>
        /// Used percents
        /// </summary>        
        public static int GetAllocateUsed()
        {
            if (all_engines == null) return 0;
            int countTrue = 0;
            for (int f = 0; f < all_engines.Length; f++)
            {
                if (all_engines[f] != null && all_engines[f].nowUsed) countTrue++;
            }
            // Share of pooled slots in use, measured against the array length: 8 used out of 32
            // slots reports 25 (assuming GetPercent returns a plain percentage).
            return NLNums.GetPercent(countTrue, all_engines.Length);
        }
        /// <summary>
        /// automaticky vytvoreni a prideleni tridy SqlAccess. Metoda se pouziva pokud se delaji vlakna nebo cykly 
        /// (v operacnich systemech zacne problikavat disk)
        /// </summary>
        /// <param name="conn_string">parametr je prazdny, pokud je je nastaven, nastavi se tato hodnota do inicialni hodnoty 'ConnectionString'</param>
        public static NLSqlClass AllocateSqlAccess(string conn_string = null)
        {
            lock (all_engines_lock)
            {
            // The pool starts with 32 slots and doubles whenever every slot is taken.
            if (all_engines == null) all_engines = new NLSqlClass[32];  //pocatecni v poli je 32 instanci

            NLSqlClass tmpClass, res = null;
            for (int f = 0; f < all_engines.Length; f++)   //prochazi vsechny existujici
            {
                tmpClass = all_engines[f];
                // An empty slot gets a new instance. A non-empty conn_string is also written to
                // the shared static ConnectionString, which changes the default for every later
                // caller. A reused free instance keeps the connection string it was created with,
                // and conn_string is ignored in that case.
                if (tmpClass == null)
                {
                    //test if entered conn_string
                    if (!string.IsNullOrEmpty(conn_string)) ConnectionString = conn_string;
                    //create
                    res = new NLSqlClass(ConnectionString);
                    // The instance is marked used before it is stored in the array, so a later
                    // scan can never hand out the same slot.
                    res.nowUsed = true; //hned rezervovat
                    all_engines[f] = res;
                    break;
                }
                else if (!tmpClass.nowUsed)
                {
                    //volna instance - pouzit
                    res = tmpClass;
                    break;
                }
            }

            //no result - create
            if (res == null)
            {
                // When all slots are busy, the array doubles and the search runs again; the new
                // slots are empty, so the second call always succeeds. The scan and the
                // reservation run under a lock, so two threads cannot take the same free instance.
                Array.Resize<NLSqlClass>(ref all_engines, all_engines.Length * 2);
                return AllocateSqlAccess(conn_string);
            }

            res.nowUsed = true;
            return res;
            }
        }

        #region Execute Scalar, NonQuery and Reader
        /// <summary>
        /// connect to MS SQL, send SELECT, return first value, close connection 
        /// czech:spoji se k mssql, provede dotaz a vrati prvni bunku, odpoji se
        /// </summary>
        /// <param name="connString">connect string to MS SQL Server (same as 'ConnectionString'); parameter can be null/empty</param>
        /// <param name="select">select or call stored procedure: 'EXEC SP_SOMEBODY_PROCEDURE @PARA1, @PARA2..'</param>
        public static object ExecuteScalar(string connString, string select)
        {
            // A non-empty connString also replaces the shared static ConnectionString for every
            // later call. An empty one falls back to that static value, and an exception is thrown
            // when neither is set.
            testConnString(connString);
            NLSqlClass ctx = new NLSqlClass(ConnectionString);
            // The static RETURN_SELECT_IDENTITY flag is copied in only for the text overloads of
            // ExecuteScalar and ExecuteNonQuery and for Update/UpdateAndResult; the stored-procedure
            // overloads do not set it.
            ctx.ReturnSelectIdentity = RETURN_SELECT_IDENTITY;
            return ctx.ExecuteScalar(select);
        }

        /// <summary>
        /// connect to MS SQL, send EXEC procedure, return first value, close connection 
        /// czech:spoji se k mssql, provede dotaz a vrati prvni bunku, odpoji se
        /// </summary>
        /// <param name="connString">connect string to MS SQL Server (same as 'ConnectionString')</param>
        /// <param name="spName">stored procedure name; pokud procedura pocita s navratovou hodnotou typu RETURN id, pak se klic deklaruje prvni</param>
        /// <param name="pars">all parameters in pars array - naplneno podle poradi</param>
        public static object ExecuteScalar(string connString, string spName, SqlParameter[] pars)
        {
            testConnString(connString);
            NLSqlClass sc = new NLSqlClass(ConnectionString);
            return sc.ExecuteScalar(spName, pars);
        }

        /// <summary>
        /// send EXEC query with parameters (arrays), return first value
        /// </summary>        
        public static int ExecuteNonQuery(string connString, string spName, SqlParameter[] pars)
        {
            testConnString(connString);
            NLSqlClass sc = new NLSqlClass(ConnectionString);
            return sc.ExecuteNonQuery(spName, pars);
        }
        /// <summary>
        /// connect to MS SQL, send select, return first column
        /// </summary>
        /// <param name="connString">connect string to MS SQL Server (same as 'ConnectionString')</param>
        /// <param name="select">select or call stored procedure: 'EXEC SP_SOMEBODY_PROCEDURE @PARA1, @PARA2..'</param>        
        public static decimal ExecuteNonQuery(string connString, string select)
        {
            testConnString(connString);
            NLSqlClass ctx = new NLSqlClass(ConnectionString);
            ctx.ReturnSelectIdentity = RETURN_SELECT_IDENTITY;
            return ctx.ExecuteNonQuery(select);
        }



        /// <summary>
        /// send EXEC query with parameters (arrays), return DataReader (remember: Cnts.Close())
        /// </summary>        
        public static SqlDataReader ExecuteReader(string connString, string spName, SqlParameter[] pars)
        {
            testConnString(connString);
            NLSqlClass sc = new NLSqlClass(ConnectionString);
            // The returned reader holds its connection open, so the caller has to close it.
            return sc.ExecuteReader(spName, pars);
        }
        /// <summary>
        /// connect to MS SQL, send select, return DataReader (remember: Cnts.Close())
        /// </summary>
        /// <param name="connString">connect string to MS SQL Server (same as 'ConnectionString')</param>
        /// <param name="select">select of call stored procedure</param>
        public static SqlDataReader ExecuteReader(string connString, string select)
        {
            testConnString(connString);
            NLSqlClass sc = new NLSqlClass(ConnectionString);
            return sc.ExecuteReader(select);
        }

        /// <summary>
        /// Side effect: any connection string passed in becomes the static default, which affects
        /// later calls that pass null or an empty string.
        /// </summary>
        private static void testConnString(string enterConnStr)
        {
            if (!string.IsNullOrEmpty(enterConnStr))
            {
                ConnectionString = enterConnStr;    //use by default
                return;
            }

            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new Exception("ZalviTo.NLSql: Neni nastaven ConnectionsString (napr.: 'server=SERVER;uid=USER;password=PASS;database=DATABASE;' ), nelze se pripojit do databaze !");
            }
        }
        #endregion



        /// <summary>
        /// funkce vrati pomoci SqlDataReader jednoduchy ArrayList(ArrayList).
        /// </summary>      
        public static ArrayList Select(string select, params object[] args)
        {
            // These static Select and Update helpers always use the static ConnectionString, never
            // a per-call one, and pass UseCzech, SetLanguage and Language to each new instance.
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language }.Select(select, args);
        }
        /// <summary>
        /// funkce vrati pomoci SqlDataReader jednoduchy ArrayList(ArrayList). Navic testuje false pokud je parametr NULL
        /// </summary>        
        public static ArrayList Select_OneRow(string select, params object[] args)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language }.Select_OneRow(select, args);
        }
        /// <summary>
        /// funkce vrati pomoci SqlDataReader jednoduchy ArrayList(ArrayList).
        /// </summary>       
        public static ArrayList Select_OneCol(string select, params object[] args)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language }.Select_OneCol(select, args);
        }
        /// <summary>
        /// funkce vrati prvni policko z tabulky
        /// </summary>
        /// <param name="select">select</param>
        /// <param name="args">args</param>        
        public static string Select_OneRowCol(string select, params object[] args)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language }.Select_OneRowCol(select, args);
        }
        /// <summary>
        /// simple SELECT, first column + first row - convert to decimal! If first row is null return int.MaxValue
        /// </summary> 
        public static decimal Select_Decimal(string select, params object[] args)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language }.Select_Decimal(select, args);
        }
        
        /// <summary>
        /// simple SELECT, first column + first row - convert to int! If first row is null return int.MaxValue
        /// </summary>      
        public static int Select_Int(string select, params object[] args)
        {
            // The decimal is cast to int, so a fractional result is truncated toward zero. The
            // int.MaxValue sentinel that Select_Decimal is documented to return for a null first
            // row survives the cast.
            return (int)Select_Decimal(select, args);
        }
        
        /// <summary>
        /// funkce vrati pomoci SqlDataReader jednoduchy ArrayList(ArrayList 'rows', ArrayList 'cols').
        /// </summary>      
        public static ArrayList SelectSP(string spName, SqlParameter[] pars)
        {
            // Unlike the other wrappers, SelectSP does not pass UseCzech or SetLanguage to the
            // instance.
            NLSqlClass sc = new NLSqlClass(ConnectionString);
            return sc.SelectSP(spName, pars);
        }
        /// <summary>
        /// spusti dotaz typu INSERT, DELETE, UPDATE
        /// </summary>      
        public static decimal Update(string select, params object[] args)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language, ReturnSelectIdentity = RETURN_SELECT_IDENTITY }.Update(select, args);
        }
        /// <summary>
        /// spusti dotaz INSERT, DELETE, UPDATE a vrati posledni vlozene ID.
        /// </summary>      
        public static decimal UpdateAndResult(string update, params object[] args)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language, ReturnSelectIdentity = RETURN_SELECT_IDENTITY }.UpdateAndResult(update, args);
        }
        /// <summary>
        /// spusti dotaz typu INSERT, DELETE, UPDATE
        /// </summary>
        /// <param name="spName">nazev ulozene procedury: 'P_SOMEBODY_PROCEDURE' nebo 'SP_SOMEBODY_PROCEDURE'</param>
        /// <param name="pars"> parameters 'new SqlParameter("@INT_LANGID", SqlDbType.Float, 4, "INT_LANGID_GET"),'</param>
        /// <returns>vraci pocet ovlivnenych radku</returns>
        public static int UpdateSP(string spName, SqlParameter[] pars)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language }.UpdateSP(spName, pars);
        }
        /// <summary>
        /// spusti dotaz typu INSERT, DELETE, UPDATE
        /// </summary>
        /// <param name="spName">nazev ulozene procedury: 'P_SOMEBODY_PROCEDURE' nebo 'SP_SOMEBODY_PROCEDURE'</param>
        /// <param name="pars">parameters 'new SqlParameter("@INT_LANGID", SqlDbType.Float, 4, "INT_LANGID_GET"),'</param>
        /// <returns>vraci posledni vlozene ID !!!</returns>
        public static decimal UpdateSPAndResult(string spName, SqlParameter[] pars)
        {
            return new NLSqlClass(ConnectionString) { UseCzech = UseCzech, SetLanguage = SetLanguage, Language = Language }.UpdateSPAndResult(spName, pars);
        }


        #region sql tools

        /// <summary>
        /// pouzit nastaveni jazyka MS SQL (SetLanguage)
        /// </summary>
        public static bool UseCzech = false;
        /// <summary>
        /// czech: nastavuje MS SQL do Cestiny (napr. datumy, menu), metoda se spousti v SPECIALS metode PrepareNoQuery().
        /// Defaultni  'czech'
        /// </summary>
        public static string Language = "czech";
        /// <summary>
        /// czech: nastavuje MS SQL do Cestiny (napr. datumy, menu), metoda se spousti v SPECIALS metode PrepareNoQuery(). 
        /// Defaultni  'SET LANGUAGE '{0}''
        /// </summary>
        public static string SetLanguage = "SET LANGUAGE '{0}'";

        /// <summary>
        /// nastavit defaultni hodnotu pro databazi pokud je false. Funkce: GetDbSafeDate()
        /// </summary>
        public static DateTime DB_SAFE_MIN_DATE = new DateTime(2000, 1, 1);
        /// <summary>
        /// spojeni dvou SQL dotazu do jednoho - dulezity je link operatoru (parent, or, and, select distinct)
        /// </summary>
        /// <param name="sql1">Example: "where FirstName like '%ill%' and LastName like 'Clinton'"</param>
        /// <param name="sql2">Example: "where Gender = 'M'"</param>
        /// <param name="sqlAdd">Example: "and"</param>
        /// <param name="addFirstBrackets"></param>
        /// <param name="addSecondBrackets"></param>
        [Obsolete("Use NLTexts.AddTwoSqlWheres()", false)]
        public static string AddTwoWheres(string sql1, string sql2, string sqlAdd = "AND", bool addFirstBrackets = true, bool addSecondBrackets = true)
        {
            return NLTexts.AddTwoSqlWheres(sql1, sql2, sqlAdd, addFirstBrackets, addSecondBrackets);
        }

        /// <summary>
        /// spoji dve pole do jednoho existujuciho Where podmienky (WHERE LIST in SQL, not local ArrayList). Use this for simplify cycle 'for'
        /// </summary>
        /// <param name="list">predava sa pole retazcov. Ak su tieto retazce referencovane zo selectIN, postpene sa este pred ne prida aj 'IN' (EXIST and NOT EXIST)</param>
        /// <param name="repeat_pattern">Napr.: ",'{0}'"</param>        
        [Obsolete("Use NLTexts.CreateWhereList()", false)]
        public static string WhereList(ArrayList list, string repeat_pattern)
        {
            return NLTexts.CreateWhereList(list, repeat_pattern);
        }
        /// <summary>
        /// spoji dve pole do jednoho existujuciho Where podmienky (WHERE LIST in SQL, not local ArrayList). Use this for simplify cycle 'for'
        /// </summary>
        /// <param name="repeat_pattern">Napr.: ",'{0}'"</param>
        /// <param name="items">predava sa pole retazcov. Ak su tieto retazce referencovane zo selectIN, postpene sa este pred ne prida aj 'IN' (EXIST and NOT EXIST)</param>        
        [Obsolete("Use NLTexts.CreateWhereList()", false)]
        public static string CreateWhereList(string repeat_pattern, params object[] items)
        {
            return NLTexts.CreateWhereList(repeat_pattern, items);
        }
        /// <summary>
        /// vraci minimalni datum, ktery je podporovan SQL SERVEREM - neni to 01.01.1753 ale 01.01.2000
        /// </summary>        
        public static DateTime GET_DATE_2000 { get { return new DateTime(2000, 1, 1); } }
        /// <summary>
        /// vraci minimalni hodnotu v DB, min value = 1.1.1753
        /// </summary>
        public static DateTime MinDbValue { get { return DateTime.Parse("1.1.1753"); } }
        /// <summary>
        /// vraci maximalni hodnotu v DB, max value = 1.1.2100
        /// </summary>
        public static DateTime MaxDbValue { get { return DateTime.Parse("1.1.2100"); } }
        /// <summary>
        /// return safe value for database
        /// </summary>
        /// <param name="dt">date you wont to safe</param>
        /// <param name="useMinDate_Y2000">Y2000 is min date inet for SQL SERVER1.1.2000, not 1.1.1753 is default. Default is 'true'</param>
        /// <returns></returns>
        public static DateTime GetDbSafeDate(DateTime dt, bool useMinDate_Y2000 = true)
        {
            // Dates earlier than 1.1.1753 or later than 1.1.2100 are replaced; both bounds are
            // parsed from text with the current culture, which assumes a day.month.year format.
            // With useMinDate_Y2000 left true, DB_SAFE_MIN_DATE is always overwritten by 1.1.2000,
            // so it takes effect only when false is passed.
            if (dt == DateTime.MinValue || dt < MinDbValue || dt == DateTime.MaxValue || dt > MaxDbValue)
            {
                dt = DB_SAFE_MIN_DATE;
                if (useMinDate_Y2000)
                {
                    dt = new DateTime(2000, 1, 1);  //min supported for MSSQL
                }
            }
            return dt;
        }

        /// <summary>
        /// replace ",' for '.' - for safe casting in SQL SERVER...
        /// </summary>        
        public static string GetSafeFloat(double f)
        {
            return NLConvs.GetSafeFloat(f);
        }


        /// <summary>
        /// parse (IndexOf) Connection String ('Data Source= 192.168.0.1;Initial Catalog=DBNAME;User ID=SA;Password=NANES') and return only 'DBNAME'
        /// </summary>        
        [Obsolete("Use NLTexts.GetSqlDatabaseName()", false)]
        public static string GetDbName(string connString)
        {
            return NLTexts.GetSqlDatabaseName(connString);
        }
        /// <summary>
        /// test if contains ' and replace it to ''
        /// </summary>
        public static string GetSqlSafeString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            if (str.IndexOf("'") != -1)
            {
                // Only single quotes are doubled, so "O'Neil" becomes "O''Neil" for use inside a
                // quoted SQL literal; nothing else is escaped.
                str = str.Replace("'", "''");
            }
            return str;
        }

        /// <summary>
        /// replace ',' for '.'
        /// </summary>        
        public static string ToDbFloatStr(object obj)
        {
            if (obj == null) return string.Empty;
            // Only commas become dots, whatever the current culture is, so "3,5" becomes "3.5". A
            // value that also contains digit grouping would end up with several dots.
            return obj.ToString().Replace(",", ".");
        }
        /// <summary>
        /// result array; in column 0 - defaultVal
        /// </summary>
        /// <param name="result">result from UpdateSpResult</param>
        /// <param name="defaultVal">defaultni vystup</param>
        /// <returns>result</returns>
        public static decimal GetDecimalFromSPResult(ArrayList result, decimal defaultVal)
        {
            if (result == null) return defaultVal;
            // Reads column 0 of the first row of a rows-of-columns ArrayList. An empty outer list
            // or a non-ArrayList first item throws instead of returning defaultVal.
            return NLConvs.PDecimal(((ArrayList)result[0])[0], defaultVal);
        }

        /// <summary>
        /// add database to fuul sql server connection string. For example 'server=local;uid=sa;Password=1;', enter 'db' = 'mmj', then result is: 'server=local;uid=sa;Password=1;DATABASE=mmj;'
        /// </summary>        
        [Obsolete("Use NLTexts.PrepareConnectionString()", false)]
        public static string PrepareConnString(string connStr, string db)
        {
            return NLTexts.PrepareSqlConnectionString(connStr, db);
        }
        /// <summary>
        /// clone to new table
        /// </summary>        
        public static DataColumn CloneColumn(DataColumn col)
        {
            return new DataColumn(col.ColumnName, col.DataType)
            {
                AllowDBNull = col.AllowDBNull,
                AutoIncrement = col.AutoIncrement,
                AutoIncrementSeed = col.AutoIncrementSeed,
                AutoIncrementStep = col.AutoIncrementStep,
                Caption = col.Caption,
                ColumnMapping = col.ColumnMapping,
                DefaultValue = col.DefaultValue,
                MaxLength = col.MaxLength,
                Prefix = col.Prefix,
                ReadOnly = col.ReadOnly,
                Unique = col.Unique
            };
        }
        /// <summary>
        /// default 'true', use for TRIM columns names. Remove space before and after column name.
        /// </summary>
        public static bool UseDefinceColsTrim = true;

        /// <summary>
        /// vrati DataTable s predefinovanymi stlpcami
        /// </summary>
        /// <param name="source">zdroje (naplnenie toho, je treba dat do vystupu)</param>
        /// <param name="defineCols">stringova defignicia vystupnych stlpcov. Ak stlpec konci hranatou zatvorkou, zadava sa aj jeho typ</param>
        /// <param name="separatorCols">oddelovaci charakter pre defineCols</param>
        public static DataTable GetFromArrayTable(ArrayList source, string defineCols, string separatorCols)
        {
            DataTable dtab = new DataTable("temp");
            // Only the first character of separatorCols is used, and an empty separator throws.
            char charSeparator = separatorCols[0];
            string[] array_DefineCols = defineCols.Split(charSeparator);
            int columnCount = 0;
            string local;
            string outLocal;
            DataColumn tmpCol;

            #region vytvorit columny v dtab
            foreach (string s in array_DefineCols)
            {
                local = s;
                if (UseDefinceColsTrim) local = local.Trim();
                outLocal = string.Empty;
                // A "[type]" suffix sets the column type, for example "Price[decimal]" gives a
                // decimal column named Price. The call is assumed to cut the bracketed part out of
                // local, so that local holds the bare name.
                if (local.IndexOf("[") != -1) outLocal = NLTexts.GetBetween(ref local, "[", "]", false, true, true);


                tmpCol = new DataColumn(local);
                // Type names that are not listed, or no brackets at all, leave the DataColumn
                // default type of string.
                switch (outLocal.ToLower()) //nastav typ
                {
                    case "float":
                    case "single":
                        tmpCol.DataType = typeof(Single);
                        break;
                    case "double":
                        tmpCol.DataType = typeof(double);
                        break;
                    case "decimal":
                        tmpCol.DataType = typeof(decimal);
                        break;
                    case "datetime":
                        tmpCol.DataType = typeof(System.DateTime);
                        break;
                    case "int32":
                    case "int":
                        tmpCol.DataType = typeof(int);
                        break;
                    case "byte":
                        tmpCol.DataType = typeof(byte);
                        break;
                    case "long":
                    case "int64":
                        tmpCol.DataType = typeof(long);
                        break;
                }

                dtab.Columns.Add(tmpCol);
                columnCount++;
            }
            #endregion


            #region naladit do nich data
            // Every item in source must be an ArrayList, or the cast in the foreach throws. Values
            // are assigned by position, and extra values beyond the defined columns are ignored.
            foreach (ArrayList row in source)
            {                
                DataRow d1 = dtab.NewRow();

                for (int i = 0; i < columnCount; i++)
                {
                    if (i < row.Count) { d1[i] = row[i]; }
                    else //do default (no argument)
                    {
                        // Missing trailing values are filled by type. The match is on the CLR type
                        // name, lowered: int32, int64, byte, single, double and decimal get 0,
                        // datetime gets DateTime.MinValue, and everything else gets an empty
                        // string. The labels "float", "int" and "long" never match a CLR name.
                        switch (dtab.Columns[i].DataType.Name.ToLower())
                        {
                            case "float":
                            case "decimal":
                            case "int":
                            case "int32":
                            case "long":
                            case "int64":
                            case "byte":
                            case "single":
                            case "double":
                                d1[i] = 0; break;
                            case "datetime": d1[i] = DateTime.MinValue; break;
                            default: d1[i] = string.Empty; break;
                        }
                    }
                }
                dtab.Rows.Add(d1);

            }
            #endregion

            return dtab;
        }
        /// <summary>
        /// metoda pro plneni pole ze vstupnych dat, v format retazec, retazec, retazec .. do pola
        /// </summary>
        /// <param name="source">zdroje (naplnenie toho, je treba dat do vystupu)</param>
        /// <param name="defineCols">stringova defignicia vystupnych stlpcov. Ak stlpec konci hranatou zatvorkou, zadava sa aj jeho typ</param>
        /// <param name="separatorCols">oddelovaci charakter pre defineCols</param>
        public static DataView GetFromArrayDataView(ArrayList source, string defineCols, string separatorCols)
        {
            return new DataView(GetFromArrayTable(source, defineCols, separatorCols));
        }
        #endregion

        #region Connection String (crypt and decrypt)
        /// <summary>
        /// metoda naha sifrovane spojeni a to s rozdilnym klicem (baseCode a myCode)
        /// </summary>
        /// <param name="baseCode">CRYPTO KLIC NUL, max char 32</param>
        /// <param name="myCode">CRYPTO KLIC 1, max char 32</param>
        /// <param name="connString">Connection String pred sifrou</param>
        public static string GetConnectionStringCrypted(string baseCode, string myCode, string connString)
        {
            return NLCrypts.GetConnectionStringCrypted(baseCode, myCode, connString);
        }

        /// <summary>
        /// metoda naha sifrovane spojeni a to s rozdilnym klicem (baseCode a myCode dava zalvito - nezname)
        /// </summary>        
        /// <param name="myCode">CRYPTO KLIC 1, max char 32</param>
        /// <param name="connString">Connection String pred sifrou</param>
        public static string GetConnectionStringCryptedByZalvito(string myCode, string connString)
        {
            return NLCrypts.GetConnectionStringCryptedByZalvito(myCode, connString);
        }
        /// <summary>
        /// metoda naha desifrovane spojeni pro MS SQL a to s rozdilnym klicem (baseCode a myCode)
        /// </summary>        
        /// <param name="baseCode">CRYPTO KLIC NUL, max char 32</param>
        /// <param name="myCode">CRYPTO KLIC 1, max char 32</param>
        /// <param name="connString">Connection String pred sifrou</param>
        public static string GetConnectionString(string baseCode, string myCode, string connString)
        {
            return NLCrypts.GetConnectionString(baseCode, myCode, connString);
        }

        /// <summary>
        /// metoda naha desifrovane spojeni pro MS SQL a to s rozdilnym klicem (baseCode a myCode dava zalvito - nezname)
        /// </summary>        
        /// <param name="myCode">CRYPTO KLIC 1, max char 32</param>
        /// <param name="connString">Connection String pred sifrou</param>
        public static string GetConnectionStringByZalvito(string myCode, string connString)
        {
            return NLCrypts.GetConnectionStringByZalvito(myCode, connString);
        }
        #endregion
    }
}
