#region USINGS

using System;
using System.Collections;
using System.Data.SqlClient;

#endregion USINGS

namespace ZalviTo
{
    /// <summary> Class SQL pro linkovani </summary>
    /// <remarks> vytvorena: 2011/09/17 </remarks>
    /// <remarks> historie: 2014/02/24, 04/12 </remarks>
    public class NLSqlClass
    {
        #region STATIC

        /// <summary> priznak pri vkladani komplexnich nebo samostatnych INSERTu </summary>
        public static string SQL_SELECT_IDENTITY = "SELECT isnull( @@IDENTITY, 0 )";

        /// <summary> posledni sql update nebo select </summary>
        public static string LAST_SQL_OPERATION = string.Empty;

        #endregion STATIC

        #region Allocate operations

        /// <summary> Ziskat pocet pouzitych instanci NLSqlClass, pokud je mensi jak DataSettings.MaxSqlClassAllocate() lze zavolat "AllocateSqlAccess" </summary>
        [Obsolete( "Use NLSql.GetAllocateUsed()" )]
        public static int GetAllocateUsed()
        {
            return NLSql.GetAllocateUsed();
        }


        /// <summary> Alokuje k pouziti nove datove pripojeni a po pouziti je nutne volat DisposeSqlAccess() </summary>
        /// <param name="conn_string"> databazove pripojeni, pokud parametr zde neni tak je pouzito DataSettings.SqlConnString </param>
        [Obsolete( "Use NLSql.AllocateSqlAccess()" )]
        public static NLSqlClass AllocateSqlAccess( string conn_string = null )
        {
            return NLSql.AllocateSqlAccess( conn_string );
        }


        /// <summary> Je nutne volat po pouziti tridy, ktera je alokovana pomoci "AllocateSqlAccess" </summary>
        public void DisposeSqlAccess()
        {
            // This only clears the in-use marks. The instance holds no connection, because every
            // query opens its own, so nothing else needs releasing.
            nowUsed = false;
            nowUsedWhen = DateTime.MinValue;
        }

        #endregion Allocate operations

        /// <summary> SQL Language nastaveni pro chyby v hlaskach </summary>
        public string Language = "czech";
        /// <summary> priznak, ze se pred dotaz vlozi SET LANGUAGE </summary>
        public bool UseCzech;
        /// <summary> priznak, ze pouzit pri insertu select identity </summary>
        public bool ReturnSelectIdentity;
        /// <summary> throw Exceptions systemem, pokud je nastaveno na FALSE tak se preskoci i pri chybe spojeni (jen pri HlaskovaciOkno == false) </summary>
        public bool ThrowSystemException = true;

        /// <summary> Jazyk a nastaveni pro cestinu a vice jazyku </summary>
        public string SetLanguage = "SET LANGUAGE '{0}'";

        /// <summary>
        /// connectionBackup keeps the constructor's string so ResetConnectionDatabase can undo
        /// ChangeConnectionDatabase.
        /// </summary>
        private string connectionString = string.Empty;
        private string connectionBackup = string.Empty;
        /// <summary>
        /// nowUsedWhen is DateTime.MinValue whenever the instance is not marked in use.
        /// </summary>
        internal bool nowUsed;
        internal DateTime nowUsedWhen = DateTime.MinValue;


        /// <summary> Konstruktor </summary>
        /// <param name="connectionString"> pripojeni do databaze (napr.: 'server=SERVER;uid=USER;password=PASS;database=DATABASE;' ) </param>
        public NLSqlClass( string connectionString )
        {
            this.connectionString = connectionString;
            this.connectionBackup = connectionString;
            // An empty connection string is reported right away through NLExcepts rather than at
            // the first query.
            testConnString();
        }

        #region sql

        /// <summary> Provede sql dotaz, vraci prvni sloupec a prvni radek v tabulce </summary>
        /// <param name="select"> sql dotaz ve tvaru "SELECT * ..." .... "UPDATE constrains WITH ... constraint CHECK ..." </param>
        /// <returns> prvni sloupec a prvni radek v tabulce </returns>
        public object ExecuteScalar( string select )
        {
            // Each call builds and disposes its own connection, so the instance holds no open
            // connection between calls.
            var myConnection = new SqlConnection( connectionString );
            // The text after any SET LANGUAGE prefix is both executed and recorded in
            // LAST_SQL_OPERATION.
            select = getFullSelect( select );
            var myCommand = new SqlCommand( select, myConnection );
            myCommand.CommandType = System.Data.CommandType.Text;
            object resoult;
            using ( myConnection )
            {
                myConnection.Open();
                resoult = myCommand.ExecuteScalar();
            }

            // LAST_SQL_OPERATION is static and shared by every instance. It is set only after the
            // statement succeeds, so after an exception it still holds the previous statement.
            LAST_SQL_OPERATION = select;
            return resoult;
        }


        /// <summary> Provedeni procedury </summary>
        /// <param name="spName"> nazev procedury </param>
        /// <param name="pars"> pripadne parametry procedury </param>
        /// <returns> prvni sloupec a prvni radek v tabulce </returns>
        public object ExecuteScalar( string spName, SqlParameter[] pars )
        {
            var myConnection = new SqlConnection( connectionString );
            var myCommand = new SqlCommand( spName, myConnection );
            myCommand.CommandType = System.Data.CommandType.StoredProcedure;
            myCommand.Parameters.Clear();
            // Here a null pars means no parameters. The SqlParameter objects are added as they
            // are, and one already owned by another command's collection makes Add throw
            // ArgumentException.
            if ( pars != null ) foreach ( SqlParameter par in pars )
                    myCommand.Parameters.Add( par );

            object resoult;
            using ( myConnection )
            {
                myConnection.Open();
                resoult = myCommand.ExecuteScalar();
            }

            LAST_SQL_OPERATION = spName;
            return resoult;
        }


        /// <summary> Provedeni procedury </summary>
        /// <param name="spName"> nazev procedury </param>
        /// <param name="pars"> pripadne parametry procedury </param>
        public int ExecuteNonQuery( string spName, SqlParameter[] pars )
        {
            var myConnection = new SqlConnection( connectionString );
            var myCommand = new SqlCommand( spName, myConnection );
            myCommand.CommandType = System.Data.CommandType.StoredProcedure;
            myCommand.Parameters.Clear();
            // In this overload pars must not be null, because it is enumerated without a check.
            foreach ( SqlParameter par in pars )
                myCommand.Parameters.Add( par );

            int resoult;
            using ( myConnection )
            {
                myConnection.Open();
                // SqlClient reports rows affected here, or -1 for statements that change no rows,
                // such as a SELECT.
                resoult = NLConvs.PInt( myCommand.ExecuteNonQuery(), 0 );
            }

            LAST_SQL_OPERATION = spName;
            return resoult;
        }

        /// <summary> Provedeni procedury </summary>
        /// <param name="select"> jakykoliv dotaz pro SELECT nebo pro UPDATE constrains WITH ... constraint CHECK ...</param>
        /// <returns> Hodnota vrácená v provedeném příkazu </returns>
        public decimal ExecuteNonQuery( string select )
        {
            var myConnection = new SqlConnection( connectionString );
            select = getFullSelect( select );
            var myCommand = new SqlCommand( select, myConnection );
            myCommand.CommandType = System.Data.CommandType.Text;

            decimal resoult;
            using ( myConnection )
            {
                myConnection.Open();
                // The result is the affected-row count as a decimal, not a value selected by the
                // statement.
                resoult = NLConvs.PDecimal( myCommand.ExecuteNonQuery(), decimal.Zero );
            }

            LAST_SQL_OPERATION = select;
            return resoult;
        }


        /// <summary> Provedeni procedury </summary>
        /// <param name="spName"> nazev procedury </param>
        /// <param name="pars"> pripadne parametry procedury </param>
        /// <returns> vraci reader datareader </returns>
        public SqlDataReader ExecuteReader( string spName, SqlParameter[] pars )
        {
            var myConnection = new SqlConnection( connectionString );
            var myCommand = new SqlCommand( spName, myConnection );
            myCommand.CommandType = System.Data.CommandType.StoredProcedure;
            myCommand.Parameters.Clear();
            if ( pars != null ) foreach ( SqlParameter par in pars )
                    myCommand.Parameters.Add( par );

            // The connection is not in a using block because it must stay open while the reader is
            // consumed. CloseConnection closes it when the caller closes the reader, so every
            // caller must close or dispose the returned reader.
            openConnection( ref myConnection, "SP" );

            LAST_SQL_OPERATION = spName;
            return myCommand.ExecuteReader( System.Data.CommandBehavior.CloseConnection );
        }


        /// <summary> Provedeni procedury </summary>
        /// <param name="select"> prikaze 'SELECT ...' nebo  pro UPDATE ... constraint CHECK ...' </param>
        /// <returns> vraci reader datareader </returns>
        public SqlDataReader ExecuteReader( string select )
        {
            var myConnection = new SqlConnection( connectionString );
            select = getFullSelect( select );
            var myCommand = new SqlCommand( select, myConnection ) {CommandType = System.Data.CommandType.Text};
            myCommand.Parameters.Clear();

            // If the open fails with ThrowSystemException false, nothing is reported here and the
            // reader is requested on an unopened connection.
            openConnection( ref myConnection, "SELECT" );

            LAST_SQL_OPERATION = select;
            return myCommand.ExecuteReader( System.Data.CommandBehavior.CloseConnection );
        }

        #region ORG

        /// <summary> testuje nastaveni connection stringu </summary>
        private void testConnString()
        {
            if ( string.IsNullOrEmpty( connectionString ) ) NLExcepts.ZalvitoException( "NLSql", "testConnString#881", "Neni nastaven ConnectionsString (napr.: 'server=SERVER;uid=USER;password=PASS;database=DATABASE;' ), nelze se pripojit do databaze !", null );
        }


        /// <summary> Pokusi se oteviri datove spojeni </summary>
        private void openConnection( ref SqlConnection myConnection, string fce )
        {
            var test = myConnection.State;
            try
            {
                if ( myConnection.State != System.Data.ConnectionState.Open )
                    myConnection.Open();
            }
            catch ( Exception exc )
            {
                // When ThrowSystemException is false, the open failure returns silently. Otherwise
                // the message of exc is kept, but only exc.InnerException is passed on as the
                // inner exception.
                if ( !ThrowSystemException ) return;
                NLExcepts.ZalvitoException( "NLSql", "openConnection#897", string.Format( "ZalviTo.NLSql.OpenConnection() : {0}", exc.Message ), exc.InnerException );
            }
        }


        /// <summary> Vrati cely select pro jakykoliv dotaz </summary>
        private string getFullSelect( string select )
        {
            // Null or empty input becomes an empty command text, which SqlCommand rejects at
            // execution.
            if ( string.IsNullOrEmpty( select ) ) return string.Empty;

            if ( !UseCzech )
                return select;

            string lang = string.Format( SetLanguage, Language );
            if ( select.IndexOf( lang ) != -1 )
                return select;

            // With Language "czech", "SELECT 1" becomes "SET LANGUAGE 'czech' SELECT 1". The check
            // above skips text that already contains the prefix, so it is never added twice.
            return string.Format( "{0} {1}", lang, select );
        }

        #endregion ORG

        #endregion sql

        #region select

        /// <summary> Provede select dat z databaze a vrati pole poli s daty kde kazde subpole je jeden radek </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="select"> Select (jeden sql prikaz) .... lze dat i "{0} , {1}"</param>
        /// <param name="args"> lze dosadit ciselne hodnoty do argumentu formatu "{0} , {1}" </param>
        /// <returns> vraci pole SQL hodnot kde jsou v dalsim poli hodnoty v radku pokud jde o vice sloupcu</returns>
        public ArrayList Select( string select, params object[] args )
        {
            // Empty input gives null, not an empty list, so callers must check for both null and
            // Count 0.
            if ( string.IsNullOrEmpty( select ) ) return null;
            // The text is formatted only when args are given. With args, literal braces in the SQL
            // must be doubled as {{ }}; without args they pass through unchanged.
            if ( args.Length != 0 ) select = String.Format( select, args );

            var lst = new ArrayList();

            SqlDataReader reader = ExecuteReader( select );
            // Each row becomes an inner ArrayList in column order, and SQL NULL stays as
            // DBNull.Value.
            while ( reader.Read() )
            {
                var line = new ArrayList();
                for ( int i = 0; i < reader.FieldCount; i++ )
                    line.Add( reader[ i ] );
                lst.Add( line );
            }
            reader.Close();

            return lst;
        }


        /// <summary> Select bez argumentu</summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="select"> Select (jeden sql prikaz) .... </param>
        /// <param name="args"> lze dosadit ciselne hodnoty do argumentu formatu "{0} , {1}" </param>
        /// <returns> vraci pole SQL radku v poradi FieldCount </returns>
        public ArrayList Select_OneRow( string select, params object[] args )
        {
            if ( string.IsNullOrEmpty( select ) ) return null;
            if ( args.Length != 0 ) select = String.Format( select, args );

            var lst = new ArrayList();

            SqlDataReader reader = ExecuteReader( select );
            // All rows are flattened into one list: 2 rows of 3 columns give 6 items.
            while ( reader.Read() )
            {
                for ( int i = 0; i < reader.FieldCount; i++ )
                    lst.Add( reader[ i ] );
            }
            reader.Close();

            return lst;
        }


        /// <summary> Select bez argumentu z jednoho sloupce a jednoho FIELDu </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="select"> Select (jeden sql prikaz) .... </param>
        /// <param name="args"> lze dosadit ciselne hodnoty do argumentu formatu "{0} , {1}" </param>
        /// <returns> vraci pole SQL vsechny polozky jednoho sloupce a FIELDu </returns>
        public ArrayList Select_OneCol( string select, params object[] args )
        {
            if ( string.IsNullOrEmpty( select ) ) return null;
            if ( args.Length != 0 ) select = String.Format( select, args );

            var lst = new ArrayList();

            SqlDataReader reader = ExecuteReader( select );
            while ( reader.Read() )
            {
                // DBNull.ToString() gives an empty string, so SQL NULL appears as "".
                lst.Add( reader[ 0 ].ToString() );
            }
            reader.Close();

            return lst;
        }


        /// <summary> Select vraci text z prvniho sloupce a radku </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="select"> Select (jeden sql prikaz) .... </param>
        /// <param name="args"> lze dosadit ciselne hodnoty do argumentu formatu "{0} , {1}" </param>
        /// <returns> vraci textovou SQL hodnotu nacteneho sloupce a prvniho radku </returns>
        public string Select_OneRowCol( string select, params object[] args )
        {
            if ( string.IsNullOrEmpty( select ) ) return null;
            if ( args.Length != 0 ) select = String.Format( select, args );

            string resoult = string.Empty;
            SqlDataReader reader = ExecuteReader( select );
            // Every row is read and the last row's value is kept. No rows gives string.Empty,
            // while empty input gives null.
            while ( reader.Read() )
                resoult = reader[ 0 ].ToString();

            reader.Close();

            return resoult;
        }


        /// <summary> Select vraci hodnotu Decimal/Float z prvniho sloupce a radku </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="select"> Select (jeden sql prikaz) .... </param>
        /// <param name="args"> lze dosadit ciselne hodnoty do argumentu formatu "{0} , {1}" </param>
        /// <returns> vraci decimalni hodnotu nacteneho sloupce a prvniho radku </returns>
        public decimal Select_Decimal( string select, params object[] args )
        {
            if ( string.IsNullOrEmpty( select ) ) return 0;
            if ( args.Length != 0 ) select = String.Format( select, args );
            return NLConvs.PDecimal( Select_OneRowCol( select ), decimal.Zero );
        }


        /// <summary> Select vraci hodnotu Int z prvniho sloupce a radku </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="select"> Select (jeden sql prikaz) .... </param>
        /// <param name="args"> lze dosadit ciselne hodnoty do argumentu formatu "{0} , {1}" </param>
        /// <returns> vraci ciselnou hodnotu nacteneho sloupce a prvniho radku </returns>
        public int Select_Int( string select, params object[] args )
        {
            // The explicit decimal to int conversion truncates toward zero (2.9 gives 2, -2.9
            // gives -2) and throws OverflowException outside the int range.
            return ( int )Select_Decimal( select, args );
        }

        #endregion select

        #region SP

        /// <summary> Select z procedury </summary>
        public ArrayList SelectSP( string spName, SqlParameter[] pars )
        {
            var lst = new ArrayList();

            SqlDataReader reader = ExecuteReader( spName, pars );
            while ( reader.Read() )
            {
                var line = new ArrayList();
                for ( int i = 0; i < reader.FieldCount; i++ )
                    line.Add( reader[ i ] );
                lst.Add( line );
            }
            reader.Close();

            return lst;
        }

        #endregion SP

        #region Insert&Update

        /// <summary> Prida do prikazu select most recent identity (INSERT...;SELECT isnull( @@IDENTITY, 0 )); </summary>
        private void addSelectIdentity( ref string sql )
        {
            // This is one-shot: the flag is cleared once the SELECT has been appended, so it must
            // be set again before each insert. If sql is empty the flag stays set.
            if ( !ReturnSelectIdentity ) return;
            if ( string.IsNullOrEmpty( sql ) || string.IsNullOrEmpty( SQL_SELECT_IDENTITY ) ) return;
            // The statement is left alone if it already mentions @@IDENTITY, compared
            // case-insensitively.
            if ( sql.IndexOf( "@@IDENTITY", StringComparison.OrdinalIgnoreCase ) != -1 ) return;
            // Example: "INSERT INTO t VALUES (1)" becomes "INSERT INTO t VALUES (1) SELECT isnull(
            // @@IDENTITY, 0 )".
            sql = sql + " " + SQL_SELECT_IDENTITY;
            ReturnSelectIdentity = false;
        }


        /// <summary> Spusti dotaz a pocita bez vracene hodnoty </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="update"> Sql prikaz (UPDATE, INSERT, DELTE...) </param>
        /// <param name="args"> Parametry vstupuji ve formatu {0} ....</param>
        public decimal Update( string update, params object[] args )
        {
            if ( string.IsNullOrEmpty( update ) ) return 0;
            if ( args.Length != 0 ) update = String.Format( update, args );
            addSelectIdentity( ref update );

            // The identity row is not read here, because ExecuteNonQuery returns only the
            // affected-row count. Even so, the flag is consumed by addSelectIdentity.
            return ExecuteNonQuery( update );
        }


        /// <summary> Spusti dotaz a pocita bez vracene hodnoty </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="update"> Sql prikaz (UPDATE, INSERT, DELTE...) </param>
        /// <param name="args"> Parametry vstupuji ve formatu {0} ....</param>
        /// <returns> navratova hodnota - uspech </returns>
        public decimal UpdateAndResult( string update, params object[] args )
        {
            if ( string.IsNullOrEmpty( update ) ) return 0;
            if ( args.Length != 0 ) update = String.Format( update, args );
            addSelectIdentity( ref update );

            // ExecuteScalar returns the first column of the first row, which after an appended
            // identity SELECT is the new identity.
            return NLConvs.PDecimal( ExecuteScalar( update ), decimal.Zero );
        }


        /// <summary> Spusti ulozenou proceduru </summary>
        /// <param name="spName"> nazev ulozene procedury</param>
        /// <param name="pars"> Parametry procedury ve vstupuji ve formatu {0} ....</param>
        public int UpdateSP( string spName, SqlParameter[] pars )
        {
            return ExecuteNonQuery( spName, pars );
        }


        /// <summary> Spusti ulozenou proceduru </summary>
        /// <param name="spName"> nazev ulozene procedury</param>
        /// <param name="pars"> Parametry procedury ve vstupuji ve formatu {0} ....</param>
        /// <returns> navratova hodnota ulozene procedury </returns>
        public decimal UpdateSPAndResult( string spName, SqlParameter[] pars )
        {
            return NLConvs.PDecimal( ExecuteScalar( spName, pars ), decimal.Zero );
        }

        #endregion Insert&Update

        #region SELECT bytes

        /// <summary>
        /// Select vraci data jako byte []
        /// </summary>
        /// <remarks> pokud stufya nenajde data tak vraci pole s celkem 0 items </remarks>
        /// <param name="select"> Select (jeden sql prikaz) .... select a from b where id = 19077</param>
        public byte[] MySqlQuery_Binary( string select, params object[] args )
        {
            if ( string.IsNullOrEmpty( select ) ) return null;
            if ( args.Length != 0 ) select = String.Format( select, args );

            SqlDataReader reader = ExecuteReader( select );

            // All rows are read and the last non-null value is kept. No rows, or only NULLs, gives
            // null. A non-binary column fails the cast with InvalidCastException.
            var resoult = default( byte[] );
            while ( reader.Read() )
            {
                if ( reader[ 0 ] != null && reader[ 0 ] != DBNull.Value )
                    resoult = ( byte[] )reader[ 0 ];
            }
            reader.Close();

            return resoult;
        }

        #endregion

        #region connection

        public void ChangeConnectionDatabase( string newDatabase )
        {
            // This applies to the current string, not the backup, so successive changes stack up
            // until ResetConnectionDatabase.
            connectionString = NLTexts.PrepareSqlConnectionString( connectionString, newDatabase );
        }


        public void ResetConnectionDatabase()
        {
            connectionString = connectionBackup;
        }

        #endregion
    }
}
