using System;
using System.Linq;
using System.Text;

namespace ZalviTo
{
    /// <summary>
    /// Trida slouzi k zesnadneni priprav souboru, ktere se volaji za jejich prostrednictvim s parametry
    /// </summary>
    public class NLFileArgumentBuilder
    {
        /// <summary>
        /// Obsahuje hodnoty pod argumentama jak jsou v poli: args
        /// </summary>
        NLListString values;

        /// <summary>
        /// Obsahuje nazvy argumentu
        /// </summary>
        NLListString args;

        /// <summary>
        /// [*DEF: "/"]
        /// Pokud je prazdny ok,
        /// Pokud je neprazdny, pak je defaultne kazdy novy argument zacinat tímto separatem a do retezce je vlozen retezec v args
        /// napr. pokud je separator: "/", pak se argumenty Add vzdy zobrazuji jakko: /jmenoArgumentuhodnotaArgumemtu
        /// popr. pokud se pouzije add: Add("jmenoArgumentu2", "hodnotaArgumemta2")
        /// a po tomto radku se provede 
        /// ToString() metody pak dojde k zobrazeni: /jmenoArgumentuhodnotaArgumemta /jmenoArgumentu2hodnotaArgumemta2
        /// </summary>
        public string DefaultSeparator = "/";

        /// <summary>
        /// Pokud je zadan text pro separator, pokud nektery pridany text nebude zacinat timto separatorem, bude se automaticky doplnovat
        /// </summary>
        public NLFileArgumentBuilder( string separator = "/" )
        {
            // A null or empty separator turns off prefixing, so names are stored exactly as given.
            DefaultSeparator = separator;
            values = new NLListString();
            args = new NLListString();
        }

        /// <summary>
        /// Prida atribut se zadanym textem, pokud je set value prazdny, ignoruje se...
        /// </summary>
        public bool AddWithValue( string argName, object value = null )
        {
            if( string.IsNullOrEmpty( argName ) )
                return false;

            // Unlike Add, a value that converts to an empty string adds nothing, not even the bare
            // name.
            if( string.IsNullOrEmpty( NLConvs.PString( value ) ) )
                return false;

            return Add( argName, value );
        }

        /// <summary>
        /// Prida zadany atribut, pokud je set value prazdny, ve vypisu se pripise atribut bez hodnoty
        /// </summary>
        public bool Add( string argName, object value = null )
        {
            if( string.IsNullOrEmpty( argName ) )
                return false;

            // Prefixing before lookup makes "out" and "/out" the same key, so either spelling
            // replaces or removes the same entry.
            autoRepairArg( ref argName );

            // An existing name keeps its position and only its value changes; args and values are
            // parallel lists and must stay the same length.
            int x = args.IndexOf( argName );
            if( x >= 0 )
            {
                values[x] = NLConvs.PString( value ).Trim();
                return true;
            }

            args.Add( argName );
            values.Add( NLConvs.PString( value ).Trim() );

            return true;
        }

        /// <summary>
        /// Odstrani dany ardgument a jeho set value
        /// </summary>
        public bool Remove( string argName )
        {
            if( string.IsNullOrEmpty( argName ) )
                return false;

            autoRepairArg( ref argName );

            int x = args.IndexOf( argName );
            if( x < 0 )
                return false;

            if( x >= args.Count )
                return false;

            // Both lists drop the same index so names and values stay aligned.
            args.RemoveAt( x );
            values.RemoveAt( x );
            return true;
        }

        /// <summary>
        /// Statut se zadanym separatorem pred, retezec je ulchya osetren
        /// </summary>
        private void autoRepairArg( ref string argName )
        {
            if( string.IsNullOrEmpty( DefaultSeparator ) )
                return;

            if( !argName.StartsWith( DefaultSeparator ) )
                argName = DefaultSeparator + argName;

        }

        /// <summary>
        /// Vraci retezec pozadovaneho prikazu jako jeden string
        /// </summary>
        public override string ToString()
        {
            StringBuilder strb = new StringBuilder();
            // Name and value are joined with no space: Add("out","a.txt") then Add("v") gives
            // "/outa.txt /v", and Trim drops the trailing space.
            for( int x = 0; x < args.Count; x++ )
                strb.AppendFormat( "{0}{1} ", args[x], values[x] );

            return strb.ToString().Trim();
        }
    }
}
