using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace ZalviTo
{
    /// <summary> Parametry pro SQL dotaz </summary>
    /// <remarks> Add( new SqlParameter( "prijmeni", prijmeni ), "VALUES ( @prijmeni )" ); </remarks>
    /// <remarks> vytvoreno : 2014/04/09 </remarks>
    [Serializable]
    public class NLSqlParameters : List<SqlParameter>
    {
        #region ADD VALUES

        /// <summary> prida do kolekce SQL parametru jeden dalsi parametr  </summary>
        /// <param name="name"> pojmenovani SQL parametru </param>
        /// <param name="val"> hodnota SQL parametru </param>
        /// <param name="addNullsPars"> priznak, zda se ma nastavit i NULL hodnota </param>
        public bool AddParam( string name, object val, bool addNullsPars )
        {
            if ( String.IsNullOrEmpty( name ) ) return false;
            if ( !addNullsPars && val == null ) return false;

            for ( int i = 0; i < Count; i++ )
            {
                // Names are compared case-insensitively, and "@id" and "id" count as different
                // names. On a duplicate, the existing parameter is kept and false is returned.
                if ( this[ i ].ParameterName.ToLower() == name.ToLower() )
                    return false;
            }

            // A null value is stored as DBNull.Value because SqlClient treats a parameter whose
            // Value is null as not supplied.
            Add( new SqlParameter( name, val ?? DBNull.Value ) );
            return true;
        }


        /// <summary> prida do kolekce SQL parametru jeden dalsi parametr </summary>
        /// <param name="name"> pojmenovani SQL parametru </param>
        /// <param name="val"> hodnota SQL parametru </param>
        public bool AddParam( string name, object val )
        {
            if ( String.IsNullOrEmpty( name ) ) return false;
            return AddParam( name, val, false );
        }


        /// <summary> prida do kolekce SQL parametru jeden dalsi parametr </summary>
        /// <param name="name"> pojmenovani SQL parametru </param>
        /// <param name="val"> hodnota SQL parametru </param>
        /// <param name="addNullsPars"> priznak, zda se ma nastavit i NULL hodnota </param>
        public bool SetParam( string name, object val, bool addNullsPars )
        {
            if ( String.IsNullOrEmpty( name ) ) return false;
            if ( !addNullsPars && val == null ) return false;

            for ( int i = 0; i < Count; i++ )
            {
                if ( this[ i ].ParameterName.ToLower() == name.ToLower() )
                {
                    // The parameter object is replaced rather than its Value changed. A name not
                    // yet present is not added and returns false.
                    this[ i ] = new SqlParameter( name, val ?? DBNull.Value );
                    return true;
                }
            }

            return false;
        }

        #endregion ADD VALUES

        #region toArray

        /// <summary> Do kolekce SQL parametru vytvori nove hodnoty SQLParams </summary>
        public void Recreate()
        {
            // Fresh objects are created because a SqlParameter can belong to only one
            // SqlParameterCollection. Only name and value are copied, so direction, type and size
            // return to their defaults.
            SqlParameter[] pars = ToArray();
            Clear();
            for ( int i = 0; i < pars.Length; i++ )
                Add( new SqlParameter( pars[ i ].ParameterName, pars[ i ].Value ) );
        }

        #endregion  toArray
    }
}
