using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalviTo
{
 /// <summary>
 /// Prace s textem
 /// </summary>
 public class NLTexts
 {
  [Obsolete("Not used anymore")]
  public static bool UseVersion0_9_4;

  private static string[] __sada;
  private static string[] __sada2;
  private static int[] __sada2conv;

  #region Where statements

  public static string AddTwoSqlWheres( string sql1, string sql2,
      string sqlAdd = "AND",
      bool addFirstBrackets = true,
      bool addSecondBrackets = true
   )
  {
   if ( sql1 == null )
   {
    sql1 = string.Empty;
   }
   if ( sql2 == null )
   {
    sql2 = string.Empty;
   }
   sql1 = sql1.Trim();
   sql2 = sql2.Trim();
   if ( string.IsNullOrEmpty( sql1 ) && string.IsNullOrEmpty( sql2 ) )
   {
    return string.Empty;
   }
   // A leading "where", then "and" or "or", is removed as a whole word, so "WHERE AND x" becomes "x".
   sql1 = Regex.Replace( sql1, @"^(where\b)?\s*(and\b|or\b)?\s*", "", RegexOptions.IgnoreCase );
   sql2 = Regex.Replace( sql2, @"^(where\b)?\s*(and\b|or\b)?\s*", "", RegexOptions.IgnoreCase );
   if ( string.IsNullOrEmpty( sql1 ) )
   {
    return sql2;
   }
   // ... sql1 is there
   if ( string.IsNullOrEmpty( sql2 ) )
   {
    return sql1;
   }
   // ... sql2 is there, too
   if ( sqlAdd == null )
   {
    sqlAdd = string.Empty;
   }
   sqlAdd = sqlAdd.Trim().ToUpper();
   if ( addFirstBrackets )
   {
    sql1 = String.Format( "({0})", sql1 );
   }
   if ( addSecondBrackets )
   {
    sql2 = String.Format( "({0})", sql2 );
   }
   // No spaces are put around the operator, so callers rely on the brackets: "(a=1)AND(b=2)".
   sql1 = sql1 + sqlAdd + sql2;
   return sql1;
  }


  public static string AddSqlWhere( string select, string where,
      string sqlAdd = "AND"
   )
  {
   if ( select == null )
   {
    select = String.Empty;
   }
   if ( where == null )
   {
    where = String.Empty;
   }
   select = select.Trim();
   where = where.Trim();
   if ( string.IsNullOrEmpty( select ) && string.IsNullOrEmpty( where ) )
   {
    return string.Empty;
   }
   select = Regex.Replace( select, @"^(where\b)?\s*(and\b|or\b)?\s*", "", RegexOptions.IgnoreCase );
   where = Regex.Replace( where, @"^(where\b)?\s*(and\b|or\b)?\s*", "", RegexOptions.IgnoreCase );
   if ( string.IsNullOrEmpty( select ) )
   {
    return where;
   }
   // ... select is there
   if ( string.IsNullOrEmpty( where ) )
   {
    return select;
   }
   // ... where is there, too
   if ( sqlAdd == null )
   {
    sqlAdd = String.Empty;
   }
   sqlAdd = sqlAdd.Trim().ToUpper();
   // Unlike AddTwoSqlWheres, only the second part is bracketed and the operator gets spaces on
   // both sides.
   select = String.Format( "{0} {1} ({2})", select, sqlAdd, where );
   return select;
  }
  #endregion

  #region Create where list from array
  /// <summary>
  /// Vrati prepsany string, kde za kazdu polozku je zadany pattern
  /// Pouziti. Mame napr. pole hodnot
  /// string[] names = new string[] { "Radek", "Honza", "Kamila" };
  /// string where = "AND ( " + CreateWhereList( names );
  /// ... a to nam da hodnotu do stringu where : "Radek OR Honza OR Kamila ". 
  /// Ted by bylo potreba aji odzdrazit ten posledni OR, aby by 
  /// dotaz byl platny     
  /// </summary>
  /// <param name="myArray"></param>
  /// <param name="repeat_pattern"></param>
  /// <returns></returns>
  public static string CreateWhereList( ArrayList list, string repeat_pattern = "{0} OR " )
  {
   if ( String.IsNullOrEmpty( repeat_pattern ) )
   {
    return String.Empty;
   }
   // removeLength is the text after the last "}" of the pattern, so the trailing joiner is cut
   // off. For "{0} OR " that is 4 characters, and "a OR b OR " becomes "a OR b".
   int removeLength = repeat_pattern.IndexOf( "}" );
   removeLength = repeat_pattern.Length - removeLength - 1;
   StringBuilder str = new StringBuilder();
   foreach ( string item in list )
   {
    str.AppendFormat( repeat_pattern, item );
   }
   return RemoveEnd( str.ToString(), removeLength );
  }


  /// <summary>
  /// Vrati prepsany string, kde za kazdu polozku je zadany pattern 
  /// Pouziti. Mame napr. pole hodnot string[] names = new string[] { "Radek", "Honza", "Kamila" };
  /// string where = "AND ( " + CreateWhereList(names);
  /// ... a to nam da hodnotu do stringu where :  "Radek OR Honza OR Kamila ". 
  /// Ted by bylo potreba aji odzdrazit ten posledni OR, aby by dotaz byl platny     
  /// </summary>
  public static string CreateWhereList( string repeat_pattern, params object[] items)
  {
   if ( string.IsNullOrEmpty( repeat_pattern ) )
   {
    return string.Empty;
   }
   if ( items.Length == 0 )
   {
    return string.Empty;
   }
   int removeLength = repeat_pattern.IndexOf( "}" );
   removeLength = repeat_pattern.Length - removeLength - 1;
   StringBuilder str = new StringBuilder();
   foreach ( object item in items )
   {
    str.AppendFormat( repeat_pattern, item );
   }
   return RemoveEnd( str.ToString(), removeLength );
  }
  #endregion

  #region Sql methods
  public static string GetSqlDatabaseName( string connString )
  {
   if ( string.IsNullOrEmpty( connString ) )
   {
    return string.Empty;
   }
   string lower = connString.ToLower();
   // The key is searched without regard to case. The value ends at a quote, a semicolon or a space
   // after the value has begun; spaces before it are skipped.
   int i = lower.IndexOf( "database=" );
   if ( i == -1 )
   {
    return string.Empty;
   }
   i = i + ("database=" ).Length;
   char quote = char.Parse( @"'" );
   StringBuilder answer = new StringBuilder();
   for ( int a = i; a < connString.Length; a++ )
   {
    if ( a >= connString.Length )
    {
     break;
    }
    char c = connString[a];
    if ( c == ' ' )
    {
     if ( answer.Length == 0 )
     {
      continue;
     }
     else
     {
      break;
     }
    }
    if ( c == '"' || c == quote || c == ' ' || c == ';' )
    {
     break;
    }
    answer.Append( c );
   }
   return answer.ToString().Trim();
  }

  public static string PrepareSqlConnectionString( string connStr, string db )
  {
   if ( string.IsNullOrEmpty( connStr ) )
   {
    return String.Empty;
   }
   if ( string.IsNullOrEmpty( db ) )
   {
    return connStr;
   }
   const int delkaStringu = 8; // delka stringu "database"
   int i = connStr.ToLower().IndexOf( "database" );
   if ( i != -1 )
   {
    try
    {
     i++;
     int ii = connStr.IndexOf( ";", i );
     if ( ii == -1 )
     {
      ii = connStr.Length;
     }
     ii = ii - ( i + delkaStringu );
     connStr = connStr.Remove( i + delkaStringu, ii );
     connStr = connStr.Insert( i + delkaStringu, db );
    }
    catch ( Exception ex )
    {
     NLExcepts.ZalvitoException( "NLTexts", "PrepareConnString#478",
      "Chyba pri PrepareConnString()", ex );
    }
   }
   else
   {
    NLExcepts.ZalvitoException( "NLTexts", "PrepareConnString#482",
         "Zrejme spatny format ConnectionString", null );
   }
   return connStr;
  }
  #endregion

  #region URL: anchor
  /// <summary>
  /// Pokud url je prazdna, bere se webova aktualni adresa
  /// </summary>
  /// <param name="url"></param>
  /// <param name="autoFillUrl"></param>
  /// <returns></returns>
  private static bool checkUrl( ref string url, bool autoFillUrl )
  {
   // oprava adresy
   if ( !string.IsNullOrEmpty( url ) )
   {
    return true;
   }
   if ( autoFillUrl )
   {
    // An empty URL is replaced with the current address when autoFill is on. False means no URL is
    // available.
    url = NLWeb.GetNowUrl( null, false );
    if ( !string.IsNullOrEmpty( url ) )
    {
     return true;
    }
   }
   return false;
  }
  [Obsolete( "Use UrlAddAnchor()", true )]
  public static string AddAnchor( string url, string anchor, bool autoFillUrl = true )
  {
   return NLTexts.UrlAddAnchor( url, anchor, autoFillUrl );
  }

  [Obsolete( "Use UrlGetAnchor()", true )]
  public static string GetAnchor( ref string url, bool removeAnchor, bool autoFillUrl = true )
  {
   return NLTexts.UrlGetAnchor( ref url, removeAnchor, autoFillUrl );
  }

  [Obsolete( "Use UrlRemoveAnchor()", false )]
  public static string UrlWithoutAnchor( string url, bool autoFillUrl = true )
  {
   return UrlRemoveAnchor( url, autoFillUrl );
  }

  /// <summary>
  /// Kotva muze byt zadana s # na zacatku, nebo i bez nej. 
  /// Pote se aktualni kotva odstrani a da se zadana kotva.
  /// </summary>
  /// <param name="url"></param>
  /// <param name="anchor"></param>
  /// <param name="autoFillUrl">true - pokud je prazdna URL, bere se ta aktualni</param>
  /// <returns></returns>
  public static string UrlAddAnchor( string url, string anchor, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   if ( String.IsNullOrEmpty( anchor ) )
   {
    return url;
   }
   // odstraneni pripadneho puvodniho anchoru
   int i = url.IndexOf( "#" );
   if ( i != -1 )
   {
    url = url.Remove( i );
   }
   // pridani noveho ..
   RemoveIfStart( ref anchor, "#" );
   url = String.Format( "{0}#{1}", url, anchor );
   return url;
  }


  /// <summary>
  /// Funkce najde kotvu v url. Vrati
  /// nalezenou kotvu BEZ # na zacatku !
  /// </summary>
  /// <param name="url"></param>
  /// <param name="removeAnchor"></param>
  /// <param name="autoFillUrl">true - pokud je prazdna URL, bere se ta aktualni</param>
  /// <returns></returns>
  public static string UrlGetAnchor( ref string url, bool removeAnchor, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return string.Empty;
   }
   int i = url.IndexOf( "#" );
   if ( i == -1 )
   {
    return string.Empty;
   }
   string result = url.Substring( i + 1 );
   if ( removeAnchor )
   {
    url = url.Remove( i );
   }
   return result;
  }

  /// <summary>
  /// Odstrani v zadane url kotvu
  /// </summary>
  /// <param name="url"></param>
  /// <param name="autoFillUrl">true - pokud je prazdna URL, bere se ta aktualni</param>
  /// <returns></returns>
  public static string UrlRemoveAnchor( string url, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   NLTexts.UrlGetAnchor( ref url, true );
   return url;
  }
  #endregion

  #region WEB methods
  /// <summary>
  /// Za kazde & da &amp; null nevraci
  /// </summary>
  /// <param name="url"></param>
  /// <returns></returns>
  public static string GetUrlFullAmps( string url )
  {
    if ( string.IsNullOrEmpty( url ) )
   {
    return String.Empty;
   }
   // Decoding first, then encoding again, makes the result the same whether the input was already
   // encoded or not.
   url = url.Replace("&amp;", "&").Replace("&", "&amp;");
   return url;
  }

  /// <summary>
  /// Muze vratit i zkracenou variantu.
  /// </summary>
  /// <param name="webPath"></param>
  /// <returns></returns>
  public static bool IsCompleteWebPath( string webPath )
  {
   if ( String.IsNullOrEmpty( webPath ) )
   {
    return false;
   }
   webPath = webPath.ToLower();
   // Any "://" counts, so other schemes such as ftp are complete too.
   if ( webPath.StartsWith( "http:" ) || webPath.StartsWith( "https:" ) ||
    webPath.IndexOf( "://" ) != -1 )
   {
    return true;
   }
   return false;
  }

  /// <summary>
  /// Z url odstrani cast za otaznikem ? vcetne otaznika. 
  /// </summary>
  /// <param name="absoluteUri"></param>
  /// <returns></returns>
  public static string CleanUrl( string absoluteUri, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref absoluteUri, autoFillUrl ) )
   {
    return String.Empty;
   }
   int i = absoluteUri.IndexOf( "?" );
   if ( i != -1 )
   {
    absoluteUri = absoluteUri.Substring( 0, i );
   }
   return absoluteUri;
  }

  /// <summary>
  /// Z url se odstrani vsechno az po posledni / 
  /// </summary>
  /// <param name="url"></param>
  /// <returns></returns>
  public static string GetUrlWithoutScript( string url, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   int i = url.LastIndexOf( "/" );
   if ( i == -1 )
   {
    return url;
   }
   url = url.Substring( 0, i + 1 );
   return url;
  }

  /// <summary>
  /// Pokud mame napr. URL http://localhost/?par=1 - vrati znak slozeni parametru ( ? nebo &)
  /// </summary>
  /// <param name="url"></param>
  /// <returns></returns>
  public static string GetUrlQuerySeparator( string url )
  {
   if ( String.IsNullOrEmpty( url ) )
   {
    return "?";
   }
   int i = url.IndexOf( "?" );
   if ( i != -1 )
   {
    return "&";
   }
   return "?";
  }

  /// <summary>
  /// Zmeni script v url za nove zadany. URL bez scriptu pak opet vrati s timto scriptem na konci
  /// </summary>
  /// <param name="url"></param>
  /// <param name="newScript"></param>
  /// <returns></returns>
  public static string UrlChangeScript( string url, string newScript, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   if ( String.IsNullOrEmpty( newScript ) )
   {
    return url;
   }
   // Oddeleni spodni casti
   string bottomPart = String.Empty;
   int i = url.IndexOf( "?" );
   if ( i != -1 )
   { // oddeleni bottom casti
    // The query part, with its "?", is kept and put back after the new script. Everything after
    // the last "/" before the query is replaced.
    bottomPart = url.Remove( 0, i );
    url = url.Substring( 0, i );
   }
   i = url.LastIndexOf( "/" );
   url = url.Substring( 0, i );
   url = String.Format( "{0}/{1}{2}", url, newScript, bottomPart );
   return url;
  }

  /// <summary>
  /// Z zadane adresy odstrani cast domeny a vrati zbytek. Je-li hodnota removeFirstSlash = true, 
  /// pak na zacatku odstrani / znak (pokud je tam )
  /// </summary>
  /// <param name="url"></param>
  /// <param name="removeFirstSlash"></param>
  /// <returns></returns>
  public static string GetUrlWithoutDomain( string url, bool removeFirstSlash = false, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   url = url.Replace( "//", "*" );
   int i = url.IndexOf( "/" );
   if ( i == -1 )
   {
    return String.Empty;
   }
   url = url.Substring( i );
   if ( removeFirstSlash )
   {
    RemoveIfStart( ref url, "/" );
   }
   return url;
  }

  /// <summary>
  /// Z zadane url vrati domenu
  /// </summary>
  /// <param name="url"></param>
  /// <returns></returns>
  public static string GetUrlDomain( string url, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   url = url.Replace( "//", "**" );
   int i = url.IndexOf( "/" );
   if ( i == -1 )
   {
    i = url.Length;
   }
   url = url.Substring( 0, i );
   url = url.Replace( "**", "//" );
   return url;
  }

  public static string GetUrlWithRemovePar( string url, bool autoFillUrl, params string[] pars )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   for ( int i = 0; i < pars.Length; i++ )
   {
    url = NLTexts.UrlRemovePar( url, pars[i], '&', true );
   }
   return url;
  }
  /// <summary>
  /// Dostaneme url včetně parametru a vrátíme hodnotu požadovaného parametru:
  /// URL = http://localhost/prohlizeni?ID=585&IL=2&IP=0
  /// vrací GetUrlParam(URL,"IL") = "2";
  /// </summary>
  /// <param name="fullUrl"></param>
  /// <param name="parName"></param>
  /// <param name="parVal"></param>
  /// <returns></returns>
  public static string GetUrlParam( string fullUrl, string parName, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref fullUrl, autoFillUrl ) )
   {
    return String.Empty;
   }
   // Izolujeme parametry
   int i = fullUrl.IndexOf( "?" );
   if ( i != -1 )
   {
    fullUrl = fullUrl.Remove( 0, i );
   }
   else
   { // Neni tu treba parametr
    return String.Empty;
   }
   parName = parName.ToLower();
   // The anchor is removed so it does not become part of the last value.
   UrlGetAnchor( ref fullUrl, true, false );
   // Izolujeme jednotlive parametry
   if ( fullUrl.StartsWith( "?" ) )
   {
    // An "&" is appended so that every parameter, the last one included, ends with "&".
    fullUrl = fullUrl.Remove( 0, 1 ) + "&";
   }
   fullUrl = fullUrl.Replace( "&amp;", "&" );
   // Rozbijeme je na pole
   string[] pars = fullUrl.Split( '&' );
   string[] sParVal = null;
   for ( i = 0; i < pars.Length; i++ )
   {
    sParVal = pars[i].Split( '=' );
    if ( sParVal.Length >= 2 )
    {
     if ( sParVal[0].ToLower() == parName )
     {
      return pars[i].Substring( parName.Length + 1 );
     }
    }// if (sParVal.Length >= 2)
   }
   return String.Empty;
  }

  /// <summary>
  /// z zadane url odstrani adresu a vrati pouze zadny script se zadanymi parametry ( pokud je zada withPars = true)
  /// </summary>
  /// <param name="url"></param>
  /// <param name="withPars"></param>
  /// <returns></returns>
  public static string GetUrlScript( string url, bool withPars, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   string bottomPart = String.Empty;
   int i = url.IndexOf( "?" );
   if ( i != -1 )
   { // oddeleni bottom casti
    if ( withPars )
    {
     bottomPart = url.Remove( 0, i );
    }
    url = url.Substring( 0, i );
   }
   i = url.LastIndexOf( "/" );
   if ( i == -1 )
   {
    // With no "/", the text before "?" counts as the script and the query is not put back.
    return url;
   }
   // Izolace jen scriptu
   url = url.Remove( 0, i + 1 );
   if ( bottomPart != String.Empty )
   {
    // A "?" is appended only when neither side already has one, and bottomPart here always starts
    // with "?".
    if ( !url.EndsWith( "?" ) && !bottomPart.StartsWith( "?" ) )
    {
     bottomPart += "?";
    }
    url = url + bottomPart;
   }
   return url;
  }

  /// <summary>
  /// Vrati script aktualni stranky, pokud je withPars = true, pak s parametry, pokud je = false, pak jen script
  /// </summary>
  /// <param name="withPars"></param>
  /// <returns></returns>
  public static string GetUrlScript( bool withPars )
  {
   return NLTexts.GetUrlScript( null, withPars );
  }

  /// <summary>
  /// Funkce par zadane url vrati pouze parametry (non case sensitive),
  /// pokud neni parametr nalezen, vraci prazdny string 
  /// </summary>
  /// <param name="url"></param>
  /// <param name="withOtaznik">pokud je true, vraci vcetne otaznika za url</param>
  /// <returns></returns>
  public static string GetUrlParameters( string url, bool withOtaznik = false, bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref url, autoFillUrl ) )
   {
    return String.Empty;
   }
   int i = url.IndexOf( "?" );
   if ( i == -1 )
   {
    return String.Empty;
   }
   else if ( i >= url.Length )
   {
    return String.Empty;
   }
   url = url.Trim().Remove( 0, i );
   if ( !withOtaznik && url.StartsWith( "?" ) )
   {
    url = url.Remove( 0, 1 );
   }
   return url;
  }

  /// <summary>
  /// Skladani 2 adres WEBove, 2. adresa muze zacinat ../ 
  /// </summary>
  /// <param name="path1"></param>
  /// <param name="path2"></param>
  /// <returns></returns>
  public static string PathWebCombine( string path1, string path2, bool removeFolderJumps = false )
  {
   // osetreni null vstupu
   if ( path1 == null )
   {
    path1 = String.Empty;
   }
   if ( path2 == null )
   {
    path2 = String.Empty;
   }
   path1 = path1.Replace( @"\", @"/" );
   path2 = path2.Replace( @"\", @"/" );
   // odstraneni znaku ~ pokud je hned na zacatku ...
   if ( path2.StartsWith( "~" ) )
   {
    path2 = path2.Remove( 0, 1 );
   }
   if ( removeFolderJumps )
   {
    // odstraneni pripadnych ..
    RemoveIfStart( ref path2, ".." );
   }
   // zpracovani pomlcek
   RemoveIfEnd( ref path1, "/" );
   RemoveIfStart( ref path2, "/" );
   // Exactly one "/" joins the parts: the end of path1 and the start of path2 are trimmed first.
   path1 = String.Format( "{0}/{1}", path1, path2 );
   return path1;
  }

  /// <summary>
  /// Slozeni vice casti cest k webu dohromady
  /// </summary>
  /// <param name="url_parts"></param>
  /// <returns></returns>
  public static string PathWebsCombine( params object[] url_parts)
  {
   if ( url_parts.Length == 0 )
   {
    return String.Empty;
   }
   string answer = NLConvs.PString( url_parts[0] );
   if ( string.IsNullOrEmpty( answer ) )
   {
    return string.Empty;
   }
   string nextPart = null;
   for ( int i = 1; i < url_parts.Length; i++ )
   {
    nextPart = NLConvs.PString( url_parts[i] );
    if ( string.IsNullOrEmpty( nextPart ) )
    {
     continue;
    }
    answer = PathWebCombine( answer, nextPart, true );
   }
   return answer;
  }


  /// <summary>
  /// Ze zadane url a url s adresou vrati cestu pro vstup do teto webu
  /// </summary>
  /// <param name="url"></param>
  /// <param name="withUrl"></param>
  /// <returns></returns>
  public static string WebUrlCombine( string url, string withUrl )
  {

   if ( url == null )
   {
    url = String.Empty;
   }
   if ( withUrl == null )
   {
    withUrl = String.Empty;
   }
   // Je-li zadana kompletni w eb adresa, pak pouze tu vracime
   if ( withUrl.ToLower().StartsWith( "http" ) )
   {
    return withUrl;
   }
   // odstraneni vsech ../ z zadaneho URL
   int _cJump = 0;
   bool _isFolderJumpSitu;
   string _workUrl = withUrl;
   string _url1Down = url.ToLower();
   // Every leading "../" is removed and counted. Each one steps one folder up from the base URL.
   do
   {
    _isFolderJumpSitu = _workUrl.StartsWith( @"../" );
    if ( _isFolderJumpSitu )
    {
     _workUrl = _workUrl.Remove( 0, 3 );
     _cJump++;
    }
   }
   while ( _isFolderJumpSitu );
   string _begin = String.Empty;
   int _i = url.IndexOf( @"//" );
   if ( _i != -1 )
   {
    // The scheme including "//" is moved into _begin, so the segment split below sees only the
    // host and the path.
    _i = _i + 2; // delka stringu //
    _begin = url.Substring( 0, _i );
    url = url.Remove( 0, _i );
   }
   string[] _parts = url.Split( '/' );
   ArrayList _wtemp = new ArrayList();
   foreach ( string _part in _parts )
   {
    if ( string.IsNullOrEmpty( _part ) )
    {
     continue;
    }
    _wtemp.Add( _part );
   }
   _i = _wtemp.Count - 1 - _cJump;
   if ( _i <= 0 )
   {
    _i = 0;
   }
   // Slozeni vysledku
   StringBuilder _aww = new StringBuilder( _begin );
   for ( int _ccc = 0; _ccc < _i; _ccc++ )
   {
    _aww.AppendFormat( @"{0}/", _wtemp[_ccc] );
   }
   string _ansWeb = _aww.ToString();
   if ( _ansWeb.Length > 0 )
   {
    _ansWeb = _ansWeb.Substring( 0, _ansWeb.Length - 1 );
   }
   _ansWeb = PathWebCombine( _ansWeb, _workUrl, removeFolderJumps:false );
   return _ansWeb;
  }

  /// <summary>
  /// Rozsiri/upravi vstupni url o zadany parametr s hodnotou.
  /// Pokud vstupn parametr existuje, bude nahrazen zadany par=val a nesobrazi se duplicitni 
  /// parametr, jinak bude pripojen
  /// </summary>
  /// <param name="url"></param>
  /// <param name="newPar"></param>
  /// <param name="newVal"></param>
  /// <returns></returns>
  public static string UrlCompose( string url, string newPar, object newVal )
  {
   // oprava adresy
   if ( !checkUrl( ref url, true ) )
   {
    return String.Empty;
   }
   RemoveIfStartOrEnd( ref newPar, "=" );
   return NLTexts.UrlCompose( url, String.Format( "{0}={1}", newPar, NLConvs.PString( newVal ) ) );
  }

  /// <summary>
  /// Rozsiri/upravi vstupni url o zadany parametr s hodnotou, 
  /// pokud vstupn parametr existuje, bude nahrazen zadany par=val a nesobrazi se duplicitni parametr,
  /// jinak bude pripojen 
  /// </summary>
  /// <param name="url"></param>
  /// <param name="newParVal"></param>
  /// <returns></returns>
  public static string UrlCompose( string url, string newParVal )
  {
   // oprava adresy
   if ( !checkUrl( ref url, true ) )
   {
    return String.Empty;
   }
   if ( String.IsNullOrEmpty( url ) )
   {
    return String.Empty;
   }
   if ( String.IsNullOrEmpty( newParVal ) )
   {
    return url;
   }
   // izolaci  kotvy
   string _anchor = null;
   // The anchor is taken off first, so the query split below never sees "#". It is put back at the
   // end.
   _anchor = UrlGetAnchor( ref url, true );
   RemoveIfStartOrEnd( ref newParVal, "?" );
   RemoveIfStartOrEnd( ref newParVal, "&" );
   int _otaznik = url.IndexOf( "?" );
   // zadna ?
   if ( _otaznik == -1 )
   {
    return UrlAddAnchor( String.Format( "{0}?{1}" , url, newParVal), _anchor, false );
   }
   // ... ? tam je
   string webPath = url.Substring(0, _otaznik );
   // Everything after the first "?" is split on "&" as the existing parameters.
   string[] pars = url.Remove( 0, _otaznik + 1 ).Split( '&' );
   NLListString gene = new NLListString();
   string[] par_val = newParVal.Split( '=' );
   // A new pair without "=" leaves the URL unchanged, its anchor put back.
   if ( par_val.Length < 2 )
   {
    return UrlAddAnchor( url, _anchor, false );
   }
   // The name is matched together with "=", so "id" does not match "idx=1". Every existing
   // occurrence is replaced by the new pair.
   string par = par_val[0] + "=";
   bool nasel = false;
   foreach ( string item in pars )
   {
    if ( item.StartsWith( par ) )
    {
     gene.Add( newParVal );
     nasel = true;
    }
    else
    {
     gene.Add( item );
    }
   }
   if ( !nasel )
   {
    gene.Add( newParVal );
   }
   StringBuilder sb = new StringBuilder();
   foreach ( string item in gene )
   {
    sb.AppendFormat( "&{0}", item );
   }
   url = String.Format( "{0}?{1}", webPath, sb.ToString().Remove( 0, 1 ) );
   if ( !String.IsNullOrEmpty( _anchor ) )
   {
    url = NLTexts.UrlAddAnchor( url, _anchor );
   }
   return url;
  }

  /// <summary>
  /// Rozsiri/upravi vstupni url o zadany parametr s hodnotou,
  /// pokud vstupn parametr existuje, bude nahrazen zadany par=val a nesobrazi se duplicitni parametr,
  /// jinak bude pripojen
  ///  + pripoji i na konec anchor 
  /// </summary>
  /// <param name="url"></param>
  /// <param name="newPar"></param>
  /// <param name="newVal"></param>
  /// <param name="anchor">nemusi obsahovat znak #; pokud je null, tak se ignoruje</param>
  /// <returns></returns>
  public static string UrlComposeAnchor( string url, string newPar, object newVal, string anchor )
  {
   return UrlComposeAnchor( url, String.Format( "{0}={1}", newPar, NLConvs.PString( newVal ) ), anchor );
  }

  /// <summary>
  /// Rozsiri/upravi vstupni url o zadany parametr s hodnotou,
  /// pokud vstupn parametr existuje, bude nahrazen zadany par=val a nesobrazi se duplicitni parametr,
  /// jinak bude pripojen
  ///  + pripoji i na konec anchor
  /// </summary>
  /// <param name="url"></param>
  /// <param name="newPar"></param>
  /// <param name="newVal"></param>
  /// <param name="anchor">nemusi obsahovat znak #; pokud je null, tak se ignoruje</param>
  /// <returns></returns>
  public static string UrlComposeAnchor( string url, string newParVal, string anchor )
  {
   // oprava adresy
   if ( !checkUrl( ref url, true ) )
   {
    return String.Empty;
   }
   UrlGetAnchor( ref url, true );
   url = UrlCompose( url, newParVal );
   if ( !string.IsNullOrEmpty( anchor ) )
   {
    url = UrlAddAnchor( url, anchor, false );
   }
   return url;
  }

  /// <summary>
  /// Rozsiri/upravi vstupni url o zadane parametry s hodnotou,
  /// pokud vstupni parametr existuje, bude nahrazen zadany par=val a nesobrazi se duplicitni parametr,
  /// jinak bude pripojen 
  /// Parametry jsou ve formatu "&par=val&par2=val2..."
  /// </summary>
  /// <param name="url"></param>
  /// <param name="newParsVals"></param>
  /// <returns></returns>
  public static string UrlComposeMulti( string url, string newParsVals )
  {
   // oprava adresy
   if ( !checkUrl( ref url, true ) )
   {
    return String.Empty;
   }
   if ( string.IsNullOrEmpty( newParsVals ) )
   {
    return url;
   }
   // Odstraneni nepatricnych pocatecnich znaku
   if ( newParsVals.StartsWith( "?" ) || newParsVals.StartsWith( "&" ) )
   {
    newParsVals = newParsVals.Remove( 0, 1 );
   }
   // izolaci  kotvy
   string anchor = null;
   anchor = UrlGetAnchor( ref url, true, false );
   int i = url.IndexOf( "?" );
   // zadna ?
   if ( i == -1 )
   {
    string s = String.Format( "{0}?{1}", url, newParsVals );
    return UrlAddAnchor( s, anchor, false );
   }
   string webPath = url.Substring( 0, i );
   string[] pars = url.Remove( 0, i + 1 ).Split( '&' );
   string[] newPars = newParsVals.Split( '&' );
   string[] newParsOnly = new string[newPars.Length];
   string[] newValsOnly = new string[newPars.Length];
   // Zjisteni jen hodnot a hodnot pro porovnavani jen se jmeny parameteru
   string[] temp = null;
   // A piece without "=" keeps its name and gets an empty value, so "&flag" is handled as flag
   // with an empty value.
   for ( int m = 0;  m < newPars.Length;  m++ )
   {
    temp = newPars[m].Split( '=' );
    newParsOnly[m] = temp[0];
    if ( temp.Length > 1 )
    {
     newValsOnly[m] = temp[1];
    }
    else
    {
     newValsOnly[m] = String.Empty;
    }
   }
   NLListString genePars = new NLListString();
   NLListString geneNew = new NLListString();
   int vysledkyPos = -1;
   string par;
   string val;
   string spar = string.Empty;
   for ( int k = 0;  k < pars.Length;  k++ )
   {
    par = pars[k];
    vysledkyPos = -1;
    // A URL parameter matches the first new name that is its whole name, so "id" does not match
    // "idx=5". The matched name is stored in geneNew so it is not appended again below.
    for ( int j = 0; j < newParsOnly.Length; j++ )
    {
     vysledkyPos = -1;
     spar = newParsOnly[j];
     // Test na nalezeni parametru
     if ( ( par + "=" ).StartsWith( spar + "=" ) )
     {
      geneNew.Add( spar );
      vysledkyPos = j;
      break;
     }
    } // for (int j = 0; j < newParsOnly.Length; j++)
    if ( vysledkyPos >= 0 )
    { // parametr byl nalezen, je tedy treba ho nahradit novym parametrem
     genePars.Add( String.Format( "{0}={1}", spar, newValsOnly[vysledkyPos] ) );
    }
    else
    {
     genePars.Add( par );
    }
   } // for (int k = 0; k < pars.Length; k++)
   // zapsani zbylych novych parametru
   for ( int j = 0;  j < newParsOnly.Length;  j++ )
   {
    val = newParsOnly[j];
    if ( !geneNew.Contains( val ) )
    {
     genePars.Add( newPars[j] );
    }
   }
   StringBuilder sb = new StringBuilder();
   foreach ( string item  in genePars )
   {
    sb.AppendFormat( "&{0}", item );
   }
   url = String.Format( "{0}?{1}", webPath, sb.ToString().Remove( 0, 1 ) );
   if ( !String.IsNullOrEmpty( anchor ) )
   {
    url = NLTexts.UrlAddAnchor( url, anchor, false );
   }
   return url;
  }

  /// <summary>
  /// Rozsiri/upravi vstupni url o zadane parametry s hodnotou,
  /// pokud vstupni parametr existuje, bude nahrazen zadany par=val a nesobrazi se duplicitni parametr,
  /// jinak bude pripojen. Parametry oddeleny po par-value.
  /// </summary>
  /// <param name="url"></param>
  /// <param name="parsAndValues"></param>
  /// <returns></returns>
  public static string UrlComposeMultiPars( string url, params object[] parsAndValues )
  {
   // oprava adresy
   if ( !checkUrl( ref url, true ) )
   {
    return String.Empty;
   }
   if ( parsAndValues.Length == 0 )
   {
    return url;
   }
   StringBuilder str = new StringBuilder();
   int len = parsAndValues.Length;
   int indexVal = 0;
   for ( int i = 0; i < len; i ++)
   {
    // The arguments are read as pairs: index 2*i is the name and 2*i+1 is the value. An odd count
    // leaves the last name with an empty value.
    indexVal = i * 2;
    if ( indexVal >= len )
    {
     break;
    }
    string par = null;
    string val = NLConvs.PString(parsAndValues[indexVal]);
    if ( indexVal + 1 < len )
    {
     par = NLConvs.PString( parsAndValues[indexVal+1] );
    }
    // Despite their names, val holds the parameter name and par holds its value. The output is
    // "&name=value".
    str.AppendFormat( "&{0}={1}", val, par );
   }
   url = NLTexts.UrlComposeMulti( url, str.ToString() );
   return url;
  }

  /// <summary>
  /// Funkce z zadane adresy, v pripade ze najde zadany parametr par, odstrani jej (tento parametr) z adresy
  /// </summary>
  /// <param name="baseUrl"></param>
  /// <param name="par"></param>
  /// <param name="separatorPar">znak, kterym je v par oddeleno vice parametru</param>
  /// <param name="autoFillUrl"></param>
  /// <returns></returns>
  public static string UrlRemovePar( string baseUrl, string par, char separatorPar = '&', bool autoFillUrl = true )
  {
   // oprava adresy
   if ( !checkUrl( ref baseUrl, autoFillUrl ) )
   {
    return String.Empty;
   }
   if ( String.IsNullOrEmpty( baseUrl ) )
   {
    return String.Empty;
   }
   if ( String.IsNullOrEmpty( par ) )
   {
    return baseUrl;
   }
   RemoveIfStartOrEnd( ref par, "=" );
   string newUrl = baseUrl;
   if ( baseUrl.IndexOf( "?" ) == -1 )
   {
    return baseUrl;
   }
   // izolace kotvy
   string anchor = UrlGetAnchor( ref baseUrl, true, false );
   string allPars = GetUrlParameters( baseUrl, false, false );
   if ( allPars == String.Empty )
   {
    return baseUrl;
   }
   baseUrl = CleanUrl( baseUrl, false );
   string[] parts = par.Split( separatorPar );
   string[] partsPars = allPars.Split( '&' );
   ArrayList gene = new ArrayList();
   string searchPar = String.Empty;
   bool nalezeno = true;
   for ( int j = 0;  j < partsPars.Length;  j++ )
   {
    // Test zda tuto polozku budeme dale replikovat
    nalezeno = false;
    for ( int pp = 0;  pp < parts.Length;  pp++ )
    {
     searchPar = parts[pp];
     if ( searchPar == String.Empty )
     {
      continue;
     }
     // The whole name is matched, so removing "id" keeps "idx=1". Empty names from doubled
     // separators are skipped.
     if ( partsPars[j].StartsWith( searchPar + "=" ) )
     {
      nalezeno = true;
      break;
     }
    }
    if ( !nalezeno )
    {
     gene.Add( partsPars[j] );
    }
   } // for (int j = 0; j < partsPars.Length; j++)
   StringBuilder sb = new StringBuilder();
   foreach ( string _parSep  in gene )
   {
    sb.AppendFormat( "&{0}", _parSep );
   }
   newUrl = sb.ToString();
   // overeni , zda se nejaka hodnota zmenila, jinak vracime puvodni url
   if ( newUrl.Length == 0 )
   {
    return UrlAddAnchor( baseUrl, anchor, false );
   }

   if ( newUrl.StartsWith( "&" ) )
   {
    newUrl = newUrl.Remove( 0, 1 );
   }
   newUrl = String.Format( "{0}?{1}", baseUrl, newUrl );
   if ( !String.IsNullOrEmpty( anchor ) )
   {
    newUrl = UrlAddAnchor( newUrl, anchor, false );
   }
   return newUrl;
  }

  /// <summary>
  /// Identifikuje HTML REMy
  /// </summary>
  /// <param name="obsah"></param>
  /// <param name="poz"></param>
  /// <param name="delka"></param>
  /// <returns></returns>
  public static bool IsInHtmlRem( string obsah, int poz, int delka )
  {
   int _rem_begin = 0;
   int _rem_end = 0;
   int _rem_from = 0;
   bool bokTestuj = true;
   do
   {
    // The comments are checked in order. The position is inside a comment only when it lies
    // strictly between an opening "<!--" and the next "-->". Reaching a comment that starts after
    // the position ends the check.
    _rem_begin = obsah.IndexOf( "<!--", _rem_from );
    if ( _rem_begin == -1 )
    {
     return false;
    }
    _rem_end = obsah.IndexOf( "-->", _rem_begin );
    if ( poz < _rem_begin )
    {
     return false;
    }
    if ( poz > _rem_begin && poz < _rem_end )
    {
     return true;
    }
    _rem_from = _rem_begin + 1;
    if ( _rem_from >= obsah.Length )
    {
     bokTestuj = false;
    }
   }
   while ( bokTestuj );
   return false;
  }

  /// <summary>
  /// v zadanem HTML stringu testuje, zda je obsah what_inside (napr "src") v zadanem string_in (napr. "<img src=\"" )
  /// </summary>
  /// <param name="str"></param>
  /// <param name="what_inside"></param>
  /// <param name="string_in"></param>
  /// <returns></returns>
  public static bool IsInsideStringOfTag( string str, string what_inside, string strSeparator )
  {
   // kontrola vstupu
   if ( str == null || what_inside == null )
   {
    return false;
   }
   int myPoz = str.IndexOf( what_inside );
   if ( myPoz == -1 )
   {
    return false;
   }
   int inStrBefore = str.LastIndexOf( strSeparator, myPoz );
   int inStrAfter = str.IndexOf( strSeparator, myPoz );
   if ( inStrBefore == -1 || inStrAfter == -1 )
   {
    return false;
   }
   // The match must lie within one tag: between the last "<" and the next ">". The separators must
   // enclose the match and lie inside that tag too.
   int tagBefore = str.LastIndexOf( "<", myPoz );
   int tagAfter = str.IndexOf( ">", myPoz );
   // When the searched text starts at a ">", the closing bracket is searched again one character
   // further on.
   if ( myPoz == tagAfter )
   {
    tagAfter = str.IndexOf( ">", myPoz + 1 );
   }
   if ( tagBefore == -1 || tagAfter == -1 )
   {
    return false;
   }
   if ( myPoz < tagBefore || myPoz > tagAfter )
   {
    return false;
   }
   if ( ( inStrBefore < myPoz && inStrAfter > myPoz ) &&
    ( inStrBefore > tagBefore && inStrBefore < tagAfter ) &&
    ( inStrAfter > myPoz && inStrAfter < tagAfter )
    )
   {
    return true;
   }
   return false;
  }

  /// <summary>
  /// Reseni odebrani rem z webovych stranek
  /// </summary>
  /// <param name="obsah"></param>
  /// <param name="all"></param>
  /// <returns></returns>
  public static string RemoveWebRems( string obsah, bool all )
  {
   // osetreni vstupu
   if ( obsah == null )
   {
    return String.Empty;
   }
   string _rem_begin = "<!--";
   string _rem_end = "-->";
   int _rem_start = 0;
   int _rem_from = 0;
   bool _bokTestu = true;
   do
   { // Odstraneni azievidentnich rem z webove stranky
    _rem_start = obsah.IndexOf( _rem_begin, _rem_from );
    if ( _rem_start == -1 )
    {
     return obsah;
    }
    int _rr = obsah.IndexOf( _rem_end, _rem_start );
    int _to = _rr + _rem_end.Length;
    // A comment with no end is removed up to the end of the text.
    if ( _rr <= _rem_start )
    {
     _to = obsah.Length;
    }
    obsah = obsah.Remove( _rem_start, _to - _rem_start );
    if ( all == false )
    {
     _bokTestu = false;
    }
    // The next search starts where the removed comment began, as the text has already moved left
    // and a comment right after it now starts there.
    _rem_from = _rem_start;
    if ( _rem_from >= obsah.Length )
    {
     _bokTestu = false;
    }
   }
   while ( _bokTestu );
   return obsah;
  }
  /// <summary>
  /// z daneho textu odstrani HTML tag casti
  /// </summary>
  /// <param name="orig"></param>
  /// <param name="startTag"></param>
  /// <param name="endTag"></param>
  /// <returns></returns>
  public static string RemoveHtmlTag( string orig, string startTag, string endTag )
  {
   // kontrola vstupu
   if ( orig == null || startTag == null || endTag == null )
   {
    return String.Empty;
   }
   string origLow = orig.ToLower();
   string origNew = orig;
   startTag = startTag.ToLower();
   endTag = endTag.ToLower();

   bool rightStop = true;
   int start, end;
   do
   {
    start = origLow.IndexOf( startTag );
    if ( start == -1 )
    {
     break; ;
    }
    // The search always restarts at the beginning of the lower-case copy. It is kept in step with
    // origNew after each removal so that the indices match.
    end = origLow.IndexOf( endTag, start );
    if ( end == -1 )
    {
     break;
    }
    end = end + endTag.Length;
    if ( end > start )
    {
     origNew = origNew.Remove( start, end - start );
     origLow = origNew.ToLower();
    }
   }
   while ( rightStop );
   return origNew;
  }

  /// <summary>
  /// Zrusi rem, tabulatory a newliny v JS sourci
  /// </summary>
  /// <param name="source"></param>
  /// <returns></returns>
  [Obsolete( "Use ...",true)]
  public static string OptimalizingJS( string source )
  {
   return NLWeb.JS_OptimizeSource( source, false );
  }

  /// <summary>
  /// Zmena WEB domeny v adrese zadane URL. Vrati se cela kompletni zmenena adresa
  /// </summary>
  /// <param name="url"></param>
  /// <param name="new_domain"></param>
  /// <returns></returns>
  public static string ChangeWebDomain( string url, string new_domain )
  {
   if ( string.IsNullOrEmpty( url ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( new_domain ) )
   {
    return url;
   }
   int i = url.IndexOf( "//" );
   string protocol = "";
   if ( i >= 0 )
   {
    i = i + 2;
    protocol = url.Substring( 0, i );
    url = url.Remove( 0, i );
   }
   // The host is cut at the first "/". A URL with no path after the host gives the new host alone.
   url = url.IndexOf( "/" ) < 0 ? string.Empty : RemoveTo( url, "/" );
   if ( string.IsNullOrEmpty( url ) )
   {
    return protocol + new_domain;
   }
   url = PathWebCombine( protocol + new_domain, url );
   return url;
  }

  private string ToCzechHtml( string str )
  {
   if ( str == null )
   {
    return String.Empty;
   }
   // 30 letters map one to one to the numeric entities in _parts2; both arrays must stay in the
   // same order.
   const int pocetZamen = 30; // pocet zamen
   string[] _parts1 = new string[pocetZamen];
   string[] _parts2 = new string[pocetZamen];
   int _i = 0;
   _parts1[_i++] = "Á"; _parts1[_i++] = "á";
   _parts1[_i++] = "Č"; _parts1[_i++] = "č";
   _parts1[_i++] = "Ď"; _parts1[_i++] = "ď";
   _parts1[_i++] = "É"; _parts1[_i++] = "é";
   _parts1[_i++] = "Ě"; _parts1[_i++] = "ě";
   _parts1[_i++] = "Í"; _parts1[_i++] = "í";
   _parts1[_i++] = "Ň"; _parts1[_i++] = "ň";
   _parts1[_i++] = "Ó"; _parts1[_i++] = "ó";
   _parts1[_i++] = "Ř"; _parts1[_i++] = "ř";
   _parts1[_i++] = "Š"; _parts1[_i++] = "š";
   _parts1[_i++] = "Ť"; _parts1[_i++] = "ť";
   _parts1[_i++] = "Ú"; _parts1[_i++] = "ú";
   _parts1[_i++] = "Ů"; _parts1[_i++] = "ů";
   _parts1[_i++] = "Ý"; _parts1[_i++] = "ý";
   _parts1[_i++] = "Ž"; _parts1[_i++] = "ž";
   // 2.cast
   _i = 0;
   _parts2[_i++] = "&#193;"; _parts2[_i++] = "&#225;";
   _parts2[_i++] = "&#268;"; _parts2[_i++] = "&#269;";
   _parts2[_i++] = "&#270;"; _parts2[_i++] = "&#271;";
   _parts2[_i++] = "&#201;"; _parts2[_i++] = "&#233;";
   _parts2[_i++] = "&#282;"; _parts2[_i++] = "&#283;";
   _parts2[_i++] = "&#205;"; _parts2[_i++] = "&#237;";
   _parts2[_i++] = "&#327;"; _parts2[_i++] = "&#328;";
   _parts2[_i++] = "&#211;"; _parts2[_i++] = "&#243;";
   _parts2[_i++] = "&#344;"; _parts2[_i++] = "&#345;";
   _parts2[_i++] = "&#352;"; _parts2[_i++] = "&#353;";
   _parts2[_i++] = "&#356;"; _parts2[_i++] = "&#357;";
   _parts2[_i++] = "&#218;"; _parts2[_i++] = "&#250;";
   _parts2[_i++] = "&#366;"; _parts2[_i++] = "&#367;";
   _parts2[_i++] = "&#221;"; _parts2[_i++] = "&#253;";
   _parts2[_i++] = "&#381;"; _parts2[_i++] = "&#382;";
   // Testovani vsech nahrad
   string _ret = str;
   for ( int a = 0; a < pocetZamen; a++ )
   {
    _ret = _ret.Replace( _parts1[a], _parts2[a] );
   }
   return _ret;
  }
  #endregion // WEB methods

  #region Clean flots text and convert XML to HTML
  /// <summary>
  /// Preklad formatovaneho  textu napr. xml retezce na jen text
  /// </summary>
  /// <param name="xmlOrHtmlText"></param>
  /// <returns></returns>
  public static string GetPureText( string xmlOrHtmlText )
  {
   if ( string.IsNullOrEmpty( xmlOrHtmlText ) )
   {
    return string.Empty;
   }
   int start = 0; // adresa, kde byl tag nalezen 
   int end = 0; // adresa, kde byl konec html tagu nalezen 
   int length = 0; // delka jednoho html tagu tagu a koneckolik je potreba smazat ze stringu 
   string txt = xmlOrHtmlText.Replace( "\r", "" ).Replace( "\n", "" );
   // odstraneni REMku v HTML textu
   while ( true )
   {
    if ( start >= txt.Length )
    {
     break;
    }
    // HTML comments are removed before tags. Otherwise "<!-- a > b -->" would be cut at its first
    // ">" and leave text behind.
    start = txt.IndexOf( "<!-", start );
    if ( start == -1 )
    {
     break;
    }
    end = txt.IndexOf( @"->", start );
    if ( end == -1 )
    {
     end = txt.Length;
    }
    // end points at "->", so adding 2 also removes the closing "->". The length is clamped when
    // the comment has no end.
    length = end - start + 2; // vzdalenst o jeden doleva prec
    if ( start + length > txt.Length )
    {
     length = txt.Length - start;
    }
    txt = txt.Remove( start, length );
    start = 0;
   }
   // konec odstraneni rem casti v HTML stringu
   start = 0; // adresa, kde byl tag nalezen 
   end = 0; // adresa, kde byl konec html tagu nalezen 
   length = 0; // delka jednoho html tagu tagu a koneckolik je potreba smazat ze stringu 
   // zruseni vsech HTML Tagu
   while ( true )
   {
    if ( start >= txt.Length )
    {
     break;
    }
    start = txt.IndexOf( "<", start );
    if ( start == -1 )
    {
     break;
    }
    end = txt.IndexOf( ">", start );
    if ( end == -1 )
    {
     end = txt.Length;
    }
    length = end - start + 1; // vzdalenst o jeden doleva prec
    if ( start + length > txt.Length )
    {
     length = txt.Length - start;
    }
    // Each tag is replaced by one space, so words on either side of a tag stay separate. The final
    // Trim removes the spaces at the ends.
    txt = txt.Remove( start, length ); // smazani jednoho tagu z celeho stringu
    txt = txt.Insert( start, " " );
    // The scan position moves back and is clamped to 0, so the search continues from at or before
    // the inserted space.
    start -= length;
    if ( start < 0 )
    {
     start = 0;
    }
   }
   // konec
   // odstraneni bilych znaku
   txt = txt.Trim();
   return txt;
  }

  public static string GetXmlReadyText( string text )
  {
   if ( text == null )
   {
    return string.Empty;
   }
   // Existing "&amp;" is decoded first so it is not encoded twice. "a &amp; b" and "a & b" both
   // give "a &amp; b".
   text = text.Replace( "&amp;", "&" );
   text = text.Replace( "&", "&amp;" );
   text = text.Replace( "&#60;", "<" ).Replace( "<", "&#60;" );
   text = text.Replace( "&#62;", ">" ).Replace( ">", "&#62;" );
   StringBuilder sb = new StringBuilder();
   char ch = ' ';
   for ( int i = 0; i < text.Length; i++ )
   {
    ch = text[i];
    // Control characters (tab, CR and LF included) become spaces.
    if ( ch < ' ' )
    {
     ch = ' ';
    }
    sb.Append( ch );
   }
   return sb.ToString();
  }

  public static void ConvertLinesToHtml( ref string str )
  {
   if ( string.IsNullOrEmpty( str ) )
   {
    return;
   }
   str = str.Replace( "\r\n", "<br />" );
  }

  public static void ConvertLinesFromHtml( ref string str )
  {
   if ( string.IsNullOrEmpty( str ) )
   {
    return;
   }
   str = str.Replace( "<br>", "\r\n" );
   str = str.Replace( "<br />", "\r\n" );
   str = str.Replace( "<br/>", "\r\n" );
  }
  #endregion

  #region Unsafe tag to text test

  public static string GetSafeTagToText( string text )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( text.IndexOf( ">" ) != -1 )
   {
    text = text.Replace( ">", "&gt;" );
   }
   if ( text.IndexOf( "<" ) != -1 )
   {
    text = text.Replace( "<", "&lt;" );
   }
   return text;
  }

  public static string GetTextFromSafeTag( string text )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( text.IndexOf( "&gt;" ) != -1 )
   {
    text = text.Replace( "&gt;", ">" );
   }
   if ( text.IndexOf( "&lt;" ) != -1 )
   {
    text = text.Replace( "&lt;", "<" );
   }
   return text;
  }
  #endregion

  private static StringComparison getStringComparison( bool case_sensitive )
  {
   if ( case_sensitive )
   {
    return StringComparison.Ordinal;
   }
   return StringComparison.OrdinalIgnoreCase;
  }
  /// <summary>
  /// Funkce hleda a nahrazuje podstring a to bez ohledu na velkost pismen
  /// </summary>
  /// <param name="text"></param>
  /// <param name="oldValue"></param>
  /// <param name="newValue"></param>
  /// <returns></returns>
  public static string ReplaceNoCaseSensitive( string text, string oldValue, string newValue )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( oldValue ) )
   {
    return text;
   }
   if ( newValue == null )
   {
    newValue = string.Empty;
   }
   // testReplaces caps the loop at text.Length rounds, so it always ends even when the replacement
   // text brings back a new match.
   int testReplaces = 0;
   int startTest = 0;
   int where = 0;
   string textLow = text.ToLower();
   string oldValLow = oldValue.ToLower();
   do
   {
    testReplaces++;
    if ( testReplaces > text.Length )
    {
     break;
    }
    where = textLow.IndexOf( oldValLow, startTest );
    if ( where == -1 )
    {
     break;
    }
    // Searching resumes after the inserted text, so a newValue that contains oldValue is not
    // matched again at once.
    startTest = where + newValue.Length; // od tohoto mista se znovu hleda
    text = text.Remove( where, oldValLow.Length );
    text = text.Insert( where, newValue );
    textLow = text.ToLower(); // prepisovat novy obsah
   }
   while (true);
   return text;
  }
  /// <summary>
  /// V textu nahradi kazdy ze zadanych znaku zadanym stringem
  /// </summary>
  /// <param name="text"></param>
  /// <param name="replaceChars"></param>
  /// <param name="replaceToString"></param>
  /// <returns></returns>
  public static string MultipleReplace( string text, string replaceChars, string replaceToString )
   {
   if ( text == null || replaceChars == null )
   {
    return string.Empty;
   }
   if ( replaceToString == null )
   {
    replaceToString = string.Empty;
   }
   for ( int i = 0; i < replaceChars.Length; i++ )
   {
    text = text.Replace( replaceChars[i].ToString(), replaceToString );
   }
   return text;
  }

  /// <summary>
  /// V textu nahradi kazdy ze zadanych stringu hodnotou replaceTo
  /// </summary>
  /// <param name="text"></param>
  /// <param name="replaceTo"></param>
  /// <param name="replaceStrings"></param>
  /// <returns></returns>
  public static string MultipleReplace( string text, string replaceTo, params string[] replaceStrings )
  {
   if ( text == null || replaceTo == null )
   {
    return string.Empty;
   }
   for ( int i = 0; i < replaceStrings.Length; i++ )
   {
    if ( replaceStrings[i] != null )
    {
     text = text.Replace( replaceStrings[i], replaceTo );
    }
   }
   return text;
  }

  /// <summary>
  /// Vraci, zda ma soubor zadanou posledni ext ( NE VICEPRIPONOVA )
  /// </summary>
  /// <param name="file"></param>
  /// <param name="ext"></param>
  /// <returns></returns>
  public static bool HaveFileExt( string file, string ext )
   {
   if ( string.IsNullOrEmpty( file ) || string.IsNullOrEmpty( ext ) )
   {
    return false;
   }
   if ( !ext.StartsWith( "." ) )
   {
    ext = String.Format( ".{0}", ext );
   }
   // Only the last extension is checked: "a.tar.gz" has "gz", not "tar.gz".
   return file.EndsWith( ext, StringComparison.OrdinalIgnoreCase );
  }


  /// <summary>
  /// Funkce z cesty na vstupu odstrani nazev souboru a vrati zbytek - jen cestu "c:\\folder\\file.txt" -> "c:\\folder"
  /// </summary>
  /// <param name="cesta"></param>
  /// <returns></returns>
  public static string GetOnlyPath( string cesta )
  {
   if ( cesta == null )
   {
    return String.Empty;
   }
   cesta = cesta.Replace( @"/", @"\" );
   int i = cesta.LastIndexOf( "\\" );
   if ( i == -1 )
   {
    return cesta;
   }
   return cesta.Remove( i, cesta.Length - i );
  }

  /// <summary>
  /// Funkce z cesty na vstupu odstrani cestu a vrati soubor - jen soubor s vcetne   "c:\\folder\\file.txt" -> "file.txt"
  /// </summary>
  /// <param name="cesta"></param>
  /// <returns></returns>
  public static string GetOnlyFile( string cesta )
  {
   if ( cesta == null )
   {
    return String.Empty;
   }
   cesta = cesta.Replace( @"/", @"\" );
   int i = cesta.LastIndexOf( "\\" );
   if ( i == -1 )
   {
    return cesta; // tohle by byl dost neobvykly vstup, string s cestou zde opravdu nebude 
   }
   return cesta.Remove( 0, i + 1 ); // bez lomitka
  }

  /// <summary>
  /// Smazani zakladni cesty z uplnyho souboru, je potom vrácen relativní soubor
  /// napr.GetRealtiveFile("c:\\jakesi\\adresare","c:\\jakesi\\adresare\\novacci\\\adresare\\slozky");
  /// ... vrati novacci\\\adresare\\slozky
  /// </summary>
  /// <param name="cesta"></param>
  /// <returns></returns>
  public static string GetRelativeFile( string cesta, string fileFull )
   {
   if ( fileFull == null )
   {
    return String.Empty;
   }
   if ( cesta == null )
   {
    return fileFull;
   }
   int delka = cesta.Length;
   return fileFull.Remove( 0, delka );
  }

  /// <summary>
  /// Vrati extensi souboru ( jen text za posledni teckou). Z "c:\\testy\\file.txt" je vracena hodnota "txt". 
  /// Pokud je withPoint = true, pak bude pred extenzi vkladana tecka
  /// </summary>
  /// <param name="file"></param>
  /// <returns></returns>
  public static string GetExt( string file, bool withPoint = false )
  {
   if ( file == null )
   {
    return String.Empty;
   }
   int i = file.LastIndexOf( "." );
   if ( i == -1 )
   {
    return String.Empty;
   } // spatny format
   file = file.Substring( i + 1 ).ToLower();
   if ( withPoint && !file.StartsWith( "." ) )
   {
    file = String.Format( ".{0}", file );
   }
   return file;
  }

  /// <summary>
  /// Funkce zkontroluje zadany string a vrati ho ve tvaru, 
  /// v kterem muze byt snadno zapsan do souboru nebo adresare
  /// </summary>
  /// <param name="str"></param>
  /// <param name="allowDiacritics">true - pokud se vsechny znaky jen otestuji na validitu
  /// false - vsechny speci znaky se prevedou na nektere z ASCII</param>
  /// <returns></returns>
  public static string GetSafeFileOrFolderName( string name, bool allowDiacritics = false, string replString = "_" )
  {
   if ( String.IsNullOrEmpty( name ) )
   {
    return String.Empty;
   }
   // The characters listed are those Windows does not allow in file names. Each becomes "_"
   // whatever replString is.
   name = NLTexts.MultipleReplace( name, @"\/:*?""<>|", "_" );
   if ( allowDiacritics == false )
   {
    name = NLTexts.ToCestina( name );
   }
   return name;
  }

  /// <summary>
  /// Ke zdane karte fileName prida zadany string add, vypocet je proveden
  /// tak, ze string se vlozi pred poslednim 
  /// bodem za nazev souboru (a extensi)
  /// </summary>
  /// <param name="fileName"></param>
  /// <param name="add"></param>
  /// <param name="fileNew"></param>
  /// <returns></returns>
  public static string AddToFileName( string fileName, string add )
  {
   if ( fileName == null )
   {
    return String.Empty;
   }
   int i = fileName.LastIndexOf( "." );
   if ( i == -1 )
   {
    return fileName;
   }
   return fileName.Insert( i, add );
  }

  /// <summary>
  /// Funkce rozdeli vstupni soubor na 2 casti, funkce vrati soucast do posledniho bodu vcetne bodu
  /// </summary>
  /// <param name="fileName"></param>
  /// <param name="withPoint">pokud je true, tak je soucastí returnu i znak bodu na konci</param>
  /// <returns></returns>
  public static string GetFileWithoutExt( string fileName, bool withPoint = false )
  {
   if ( fileName == null )
   {
    return String.Empty;
   }
   int i = fileName.LastIndexOf( "." );
   if ( i == -1 )
   {
    return fileName;
   }
   if ( withPoint )
   {
    i++;
   }
   fileName = fileName.Substring( 0, i );
   return fileName;
  }

  /// <summary>
  /// Funkce ve 3 kotvového stringu vrati posledni kotvu "c:\\dirOne\\dirTwo\\..." -> dirTwo, vrati se i pokud je zadan soubor na konci
  /// </summary>
  /// <param name="fullFile"></param>
  /// <returns></returns>
  public static string GetFolderLast( string fullFile )
  {
   if ( string.IsNullOrEmpty( fullFile ) )
   {
    return String.Empty;
   }
   fullFile = fullFile.Replace( @"/", @"\" );
   int i = fullFile.LastIndexOf( "\\" );
   if ( i == -1 )
   {
    return string.Empty;
   }
   // zadan soubor byl_v_ceste
   int i2 = fullFile.LastIndexOf( "." );
   if ( i2 != -1 && i2 > i )
   {
    fullFile = fullFile.Substring( 0, i );
    i = fullFile.LastIndexOf( "\\" );
   }
   return fullFile.Remove( 0, i + 1 );
  }

  /// <summary>
  /// Funkce z vstupnu cesty a souboru fileFull odstani foldery tak jak jsou zadany ve 3. prom folder
  /// </summary>
  /// <param name="folderFull"></param>
  /// <param name="fileFull"></param>
  /// <returns></returns>
  public static string RemoveFolderFromFile( string folderFull, string fileFull )
  {
   if ( String.IsNullOrEmpty( fileFull ) )
   {
    return String.Empty;
   }
   if ( String.IsNullOrEmpty( folderFull ) || folderFull.Length > fileFull.Length )
   {
    return fileFull;
   }
   // The folder must appear somewhere in the file's path, case-insensitively. The prefix is then
   // cut by length only.
   if ( GetOnlyPath( fileFull ).ToLower().IndexOf( folderFull.Replace( @"/", @"\" ).ToLower() ) == -1 )
   {
    return String.Empty;
   }
   fileFull = fileFull.Remove( 0, folderFull.Length );
   if ( fileFull.StartsWith( "\\" ) || fileFull.StartsWith( "/" ) )
   {
    fileFull = fileFull.Remove( 0, 1 ); // odstraneni pocatecniho slasha
   }
   return fileFull;
  }

  public static bool IsCompletePath( string path )
  {
   if ( path == null )
   {
    return false;
   }
   // A path counts as complete when it contains a drive separator ":\"; UNC paths and forward
   // slashes do not qualify.
   return path.ToLower().Contains( @":\");
  }

  /// <summary>
  /// Odstraneni masky z nazvu
  /// </summary>
  /// <param name="path"></param>
  /// <param name="mask"></param>
  /// <returns></returns>
  public static string GetFolderMasked( string path, string mask )
  {
   return GetFolderMasked( path, mask, false );
  }

  /// <summary>
  /// Odstraneni masky z nazvu
  /// </summary>
  /// <param name="path"></param>
  /// <param name="mask"></param>
  /// <param name="caseSensitive"></param>
  /// <returns></returns>
  public static string GetFolderMasked( string path, string mask, bool caseSensitive )
  {
   if ( path == null || mask == null )
   {
    return string.Empty;
   }
   string pathLow = path.ToLower();
   string maskLow = mask.ToLower();
   // Only the first characters are compared before the mask is removed. The mask is removed from
   // every place it occurs, not just the start.
   if ( pathLow[0] != maskLow[0] )
   {
    return string.Empty;
   }
   pathLow = pathLow.Replace( maskLow, "" );
   if ( !caseSensitive )
   {
    pathLow = RemoveIfStart( pathLow, @"\" );
    return pathLow;
   }
   throw new NotImplementedException( "Zalvito: Not implemented !" );
  }

  /// <summary>
  /// Funkce z vstupnu cesty odstran vse od foldru zadaneho ve vstupu
  /// </summary>
  /// <param name="full_path"></param>
  /// <param name="from_folder"></param>
  /// <returns></returns>
  public static string GetFolderFrom( string full_path, string from_folder)
  {
   return GetFolderFrom( full_path, from_folder, true);
  }
  /// <summary>
  /// Funkce z vstupnu cesty odstran vse od foldru zadaneho ve vstupu
  /// </summary>
  /// <param name="full_path"></param>
  /// <param name="from_folder"></param>
  /// <returns></returns>
  public static string GetFolderFrom( string full_path, string from_folder, bool vcetneFromFolder)
  {
   if ( string.IsNullOrEmpty( full_path ) || string.IsNullOrEmpty( from_folder ) )
   {
    return string.Empty;
   }
   from_folder = from_folder.Replace( @"\", "" );
   // The path is wrapped in backslashes so that a folder at either end can also be found. The
   // index is then shifted back by one in Remove to make up for the leading backslash.
   int i = string.Format( @"\{0}\", full_path.ToLower() ).IndexOf( from_folder.ToLower() );
   if ( i == -1 )
   {
    return string.Empty;
   }
   if ( !vcetneFromFolder )
   {
    i = i + from_folder.Length + 1;
   }
   full_path = full_path.Remove( 0, i - 1 );
   return full_path;
  }

  public static string AddFileExt( string fileName, string ext )
  {
   if ( string.IsNullOrEmpty( fileName ) )
   {
    return String.Empty;
   }
   if ( string.IsNullOrEmpty( ext ) )
   {
    return fileName;
   }
   if ( !ext.StartsWith( "." ) )
   {
    ext = String.Format( ".{0}", ext );
   }
   string fileLow = fileName.ToLower();
   string extLow = ext.ToLower();
   // The extension is compared without regard to case, so "a.TXT" with "txt" stays unchanged.
   if ( !fileLow.EndsWith( extLow ) )
   {
    fileName = fileName + ext;
   }
   return fileName;
  }

  /// <summary>
  /// Vstupni souboru odstrani nebo prelozi nektery znaky,
  /// vraci bezpecny nazev souboru
  /// </summary>
  /// <param name="fileName"></param>
  /// <returns></returns>
  public static string GetGoodFileName( string fileName, bool allowDiacritics = true)
  {
   if ( string.IsNullOrEmpty( fileName ) )
   {
    return string.Empty;
   }
   StringBuilder stb = new StringBuilder();
   if ( allowDiacritics == false )
   {
    fileName = NLTexts.ToCestina( fileName );
   }
   // testovani na jine nezadane znaky
   fileName = fileName.Replace( "-", "_" ).Replace( " ", "_" );
   fileName = NLTexts.MultipleReplace( fileName, @"/\:*?'""<>|", "" );
   char c;
   // Punctuation is dropped except '_'. Other separators and whitespace become '_'. Hyphens and
   // spaces were already turned into '_' above.
   for ( int i = 0; i < fileName.Length; i++ )
   {
    c = fileName[i];
    if ( c != '_' )
    {
     if ( char.IsPunctuation( c ) )
     {
      continue;
     }
     if ( char.IsSeparator( c ) || char.IsWhiteSpace( c ) )
     {
      c = '_';
     }
    }
    stb.Append( c );
   }
   return stb.ToString();
  }

  /// <summary>
  /// Funkce spoji dve cesty do jedne finalni
  /// </summary>
  /// <param name="path1"></param>
  /// <param name="path2"></param>
  /// <returns></returns>
  public static string PathCombine( string path1, string path2 )
  {
   // osetreni null vstupu
   if ( path1 == null )
   {
    path1 = String.Empty;
   }
   if ( path2 == null )
   {
    path2 = String.Empty;
   }
   path1 = path1.Replace( @"/", @"\" );
   path2 = path2.Replace( @"/", @"\" );
   // zpracovani pomlcek
   RemoveIfEnd( ref path1, @"\" );
   RemoveIfStart( ref path2, @"~" );
   RemoveIfStart( ref path2, @"\" );
   // osetreni empty stringu
   if ( string.IsNullOrEmpty( path1 ) )
   {
    return path2;
   }
   // ... napred se overi, zda se nahodou nejedna o totez
   if ( path2.Length > 2 )
   {
    // A drive-letter path ("x:\...") under path1 becomes relative. Any other drive path loses its
    // first three characters ("x:\").
    if ( path2[1] == ':' )
    {
     // testeni zda je sablona stejna i pokud je mala/ velka
     if ( path2.StartsWith( path1 ) )
     {
      // odstranění z teto cesty
      if ( !string.IsNullOrEmpty( path1 ) )
      {
       path2 = path2.Replace( path1, "" );
      }
      if ( path2.StartsWith( @"\" ) )
      {
       path2 = path2.Remove( 0, 1 );
      }
     }
     else
     {
      path2 = path2.Remove( 0, 3 ); // odstraneni pismena disku
     }
    }
   }
   // back folder jump v adrese
   if ( path2.StartsWith( @"..\" ) )
   {
    path2 = path2.Remove( 0, 3 );
    int i = path1.LastIndexOf( @"\" );
    if ( i != -1 )
    {
     path1 = path1.Remove( i, path1.Length - i );
    }
   }
   path1 = String.Format( @"{0}\{1}", path1, path2 );
   // Joining can double the backslash, so "\\" is collapsed to one.
   path1 = path1.Replace( @"\\", @"\" );
   return path1;
  }

  /// <summary>
  /// Funkce spoji x casti adres do jedne celkove adresi, vsechny adresy je treba testovat
  /// na pocatecni lomitka
  /// </summary>
  /// <param name="path_parts"></param>
  /// <returns></returns>
  public static string PathsCombine( params object[] path_parts )
  {
   if ( path_parts.Length == 0 )
   {
    return String.Empty;
   }
   string answer = NLConvs.PString(path_parts[0]);
   if ( string.IsNullOrEmpty( answer ) )
   {
    return string.Empty;
   }
   string nextPart = null;
   for ( int i = 1; i < path_parts.Length; i++ )
   {
    nextPart = NLConvs.PString(path_parts[i]);
    if ( string.IsNullOrEmpty( nextPart ) )
    {
     continue;
    }
    answer = PathCombine( answer, nextPart );
   }
   return answer;
  }
  #region string cut
  /// <summary>
  /// Strinfcut druhy na delku, case sensitive
  /// </summary>
  /// <param name="str"></param>
  /// <param name="len"></param>
  /// <param name="cutChar"></param>
  /// <param name="endString"></param>
  /// <param name="clearHtml"></param>
  /// <returns></returns>
  /// 
  public static string StringCut( string str, int len, string endString = " ...", bool clearHtml = false )
  {
   if ( string.IsNullOrEmpty( str ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( endString) )
   {
     endString = string.Empty;
   }
   if ( str.Length <= len )
   {
    return str;
   }
   if ( clearHtml )
   {
    str = NLTexts.GetPureText( str );
    if ( str.Length <= len )
    {
     return str;
    }
   }
   // The cut keeps len - endString.Length characters, so the total length equals len. For example,
   // len 10 with " ..." keeps 6 characters.
   str = str.Substring( 0, len - endString.Length );
   return str + endString;

  }

  /// <summary>
  /// Strinfcut od druhe strany, na delku, case sensitive
  /// </summary>
  /// <param name="str"></param>
  /// <param name="len"></param>
  /// <param name="cutChar"></param>
  /// <param name="endString"></param>
  /// <param name="clearHtml"></param>
  /// <returns></returns>
  public static string StringCutRight( string str, int len, string startString = " ...", bool clearHtml = false )
  {
   if ( string.IsNullOrEmpty( str ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( startString ) )
   {
    startString = string.Empty;
   }
   if ( str.Length <= len )
   {
    return str;
   }
   if ( clearHtml )
   {
    str = NLTexts.GetPureText( str );
    if ( str.Length <= len )
    {
     return str;
    }
   }
   str = str.Substring( str.Length - ( len - startString.Length ) );
   return startString + str;
  }

  /// <summary>
  /// Vraci zadany string o zadane velikosti ktera neoddeluje SLOVO, Pokud je vstup null nebo empty, vraci se prazdny znak
  /// </summary>
  /// <param name="myString">string na vstupu</param>
  /// <param name="cutChar">znak podle ktereho odstraneni probiha (muze byt i multiznak)</param>
  /// <param name="len">delka stringu ktera se ma ziskat</param>
  /// <param name="endString">pokud je null, ignoruje se, jinak se na konec stringu da tento parametr</param>
  /// <returns></returns>
  [Obsolete( "Use NatureCut( string, int )",true)]
  public static string NatureCut( string myString, string cutChar, int len, string endString = "...", bool clearHtml = false )
  {
   return NatureCut( myString, len, cutChar, endString, clearHtml );
  }

  public static string NatureCut( string myString, int len, string cutChar = " ", string endString = "...", bool clearHtml = false )
  {
   if ( string.IsNullOrEmpty( myString ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( endString) )
   {
    endString = string.Empty;
   }
   if ( clearHtml )
   {
    myString = NLTexts.GetPureText( myString );
   }
   if ( myString.Length < len )
   {
    return myString;
   }
   // Room is kept for endString, so the result fits len. Words are cut at the last cutChar until
   // the text fits.
   len -= endString.Length;
   int count = 0;
   bool stop = true;
   int i= 0;
   do
   {
    count++;
    // The 1000-round cap ensures the loop ends.
    if ( count > 1000 ) // ochrana, kdyby nbyla nalezena fraze dlouho
    {
     break;
    }
    i = myString.LastIndexOf( cutChar );
    if ( i == -1 ) // fraze nenalelna
    {
     break;
    }
    myString = myString.Substring( 0, i );
   }
   while ( ( myString.Length > len ) && ( stop != false ) );
   myString = myString + endString;
   return myString;
  }

  /// <summary>
  /// Z vstupniho textu udela natural break o zadane maximalni delce.
  /// Hodnota len je maximalni delka jednoho radku.
  /// Hodnota spaceSep je znak, kterym je text mozno utnout. 
  /// Breakchar je vlozen do original textu, nedochazi k odstraneni zadneho dilciho znaku. 
  /// </summary>
  /// <param name="text"></param>
  /// <param name="len"></param>
  /// <param name="spaceSep"></param>
  /// <param name="breakChar"></param>
  /// <returns></returns>
  public static string NatureBreaking( string text, int len, string spaceSep, string breakSep, bool hardCut, bool clearHtml = false )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( clearHtml )
   {
    text = GetPureText( text );
   }
   if ( text.Length <= len )
   {
    return text;
   }
   bool stop = true;
   int p = len;
   int before = 0;
   bool make_hard_cut = false;
   if ( string.IsNullOrEmpty( breakSep ) )
   {
    breakSep = "\r\n";
   }
   if ( string.IsNullOrEmpty( spaceSep ) )
   {
    spaceSep = " ";
   }
   do
   {
    if ( p >= text.Length )
    {
     break;
    }
    make_hard_cut = true;

    // A break goes after the last spaceSep found at or before p and after the previous break. p
    // then moves forward one line length plus the inserted separator.
    int p2 = text.LastIndexOf( spaceSep, p );

    if ( p2 == -1 )
    {
     make_hard_cut = false;
    }
    // A separator at or before the previous break would give an empty or reversed line, so it is
    // treated as not found.
    if ( p2 <= before )
    {
     make_hard_cut = false;
    }
    // When no separator is found: with hardCut the text is cut at p; without it this line is left
    // long and the scan moves on.
    if ( !make_hard_cut )
    {
     if ( hardCut )
     {
      p2 = p;
      if ( p2 >= text.Length )
      {
       break;
      }
     }
     else
     {
      p = p + (len + breakSep.Length);
      before = p - len;
      continue;
     }
    }
    p = p + ( len + breakSep.Length );
    before = p - len;
    text = text.Insert( p2 + 1, breakSep );
   }
   while ( stop ); // proste navez doleva
   return text;
  }
  #endregion
  #region text remove ... cover
  /// <summary>
  /// Funkce odstrani z vstupniho stringu vsechny casti stringu, mezi zadanymi vstupnimi parametry,
  /// vcetné vstupních parametrů
  /// </summary>
  /// <param name="obsah"></param>
  /// <param name="beginWord"></param>
  /// <param name="endWord"></param>
  /// <param name="startPoz"></param>
  /// <param name="caseSensitive"></param>
  /// <returns></returns>
  public static string RemoveBetween( string obsah, string beginWord, string endWord, ref int startPoz, bool caseSensitive = false )
  {
   // startPoz returns where the removed part began, or -1. RemoveBetweenAll repeats until it is -1
   // or nothing more is removed.
   startPoz = 0;
   if ( obsah == null || beginWord == null || endWord == null )
   {
    return String.Empty;
   }
   // pokud je case sensitive
   StringComparison cp = NLTexts.getStringComparison( caseSensitive );

   int beginPoz = obsah.IndexOf( beginWord, cp );
   startPoz = beginPoz;
   int endPoz = 0;
   if ( beginPoz != -1 )
   {
    endPoz = obsah.IndexOf( endWord, beginPoz, cp );
    if ( endPoz != -1 )
    {
     endPoz = endPoz + endWord.Length;
    }
    else
    {
     endPoz = obsah.Length;
    }
    // oprava na objem vstupnich parametru (vse)
    obsah = obsah.Remove( beginPoz, endPoz - beginPoz );
    return obsah;
   }
   return obsah;
  }

  public static string RemoveBetween( string obsah, string beginWord, string endWord, bool caseSensitive = false )
  {
   int spoz = 0;
   return RemoveBetween( obsah, beginWord, endWord, ref spoz, caseSensitive );
  }

  /// <summary>
  /// Funkce odstrani z vstupniho stringu vsechny casti stringu, mezi zadanymi vstupnimi parametry, vcetné vstupních parametrů
  /// </summary>
  /// <param name="obsah"></param>
  /// <param name="beginWord"></param>
  /// <param name="endWord"></param>
  /// <param name="caseSensitive"></param>
  /// <returns></returns>
  public static string RemoveBetweenAll( string obsah, string beginWord, string endWord, bool caseSensitive = false )
  {
   int startPoz = 0;
   string result = obsah, before;
   do
   {
    before = result;
    result = RemoveBetween( result, beginWord, endWord, ref startPoz, caseSensitive );
   }
   while ( startPoz >= 0 && result != before );
   return result;
  }
  #endregion
  #region Get between
  /// <summary>
  /// Odstraneni casti stringu obsah, pokud funkce nenalezne zadane slovo v obsah,
  /// pak je vracen tato funkce vraci prazdny string
  /// pokud jsou nalezeny slova beginWord  a endWord, je jejich obsah uzel stringu vcetne koncu a zacatku nebo bez
  /// v ojekten parametru obsah je vracen zadny obsah mimo tento uzel.
  /// brano v potaz presne sekvence vstupu
  /// pokud neni nalezen endword z beggining pointu, pak se vraci empty
  /// </summary>
  /// <param name="obsah">souce-text ve kterem probiha testovani</param>
  /// <param name="beginWord">zacatek testovaneho segmentu</param>
  /// <param name="endWord">konec otestovaneho segmentu</param>
  /// <param name="slovaVcetne">true pokud jsou navratovou hodnotou pri nalezu segmentu vracani take begginning a ending tekst</param>
  /// <param name="removeAfter">true pokud je ze vstupniho Obsah"u odstraneny zadany fragment</param>
  /// <returns></returns>
  public static string GetBetween( string obsah, string beginWord, string endWord, bool slovaVcetne = false, bool removeAfter = false, bool caseSensitive = true )
   {
   return NLTexts.GetBetween( ref obsah, beginWord, endWord, slovaVcetne, removeAfter, caseSensitive );
  }

  /// <summary>
  /// Funkce dostane podretezec ze vstupniho obsah podle zadany kriterii
  /// </summary>
  /// <param name="obsah"></param>
  /// <param name="beginWord"></param>
  /// <param name="endWord"></param>
  /// <param name="slovaVcetne"></param>
  /// <param name="removeAfter"></param>
  /// <param name="caseSensitive"></param>
  /// <returns></returns>
  public static string GetBetween( ref string obsah, string beginWord, string endWord, bool slovaVcetne = false, bool removeAfter = false, bool caseSensitive = true )
  {
   if ( obsah == null || string.IsNullOrEmpty( beginWord ) || string.IsNullOrEmpty( endWord ) )
   {
    return string.Empty;
   }
   StringComparison cp = NLTexts.getStringComparison( caseSensitive );
   string _vysledek = String.Empty; // navratova hodnota
   // Zpracovani vstupnich informaci
   int beginPoz = obsah.IndexOf( beginWord, cp );
   int endPoz = 0;; // pozice konce znaku  
   endPoz = 0;
   // test na nalezeni stringu beginPoz
   if ( beginPoz != -1 )
   {
    // test na nalezeni stringu endword(v aktualnim obsahu)
    endPoz = obsah.IndexOf( endWord, beginPoz + beginWord.Length, cp );
    if ( endPoz == -1 )
    {
     return _vysledek;
    }
    int efectBegin = beginPoz;
    int efectEnd = endPoz;
    if ( slovaVcetne )
    {
     if ( endPoz != -1 )
     {
      endPoz = endPoz + endWord.Length; // vcetne musime pripocitat k endu i rozmer znaku
     }
     efectEnd = efectEnd + endWord.Length; // je tu i konec pozice, je delka textu
    }
    else
    {
     // Without the words, the result runs from after beginWord to before endWord. A removal still
     // cuts both words from obsah.
     beginPoz = beginPoz + beginWord.Length;
     efectBegin = beginPoz - beginWord.Length;
     efectEnd = endPoz + endWord.Length;
    }
    // aplikace vyhodnoceni, extraktace parametru mezi zadanymi znaky
    _vysledek = obsah.Substring( beginPoz, endPoz - beginPoz ); // hodnota sama
    // Smazani z originalni promenne
    if ( removeAfter )
    {
     obsah = obsah.Remove( efectBegin, efectEnd - efectBegin );
    }
   }// beginPoz != -1 
   return _vysledek;
  }

  /// <summary>
  /// Funkce vraci true, pokud je zadana pozice a zadana velikost pozice uvnitr promene begin a end
  /// </summary>
  /// <param name="obsah"></param>
  /// <param name="beginWord"></param>
  /// <param name="endWord"></param>
  /// <param name="myPoz"></param>
  /// <param name="myLength"></param>
  /// <param name="caseSensitive"></param>
  /// <returns></returns>
  public static bool IsBetween( string obsah, string beginWord, string endWord, int myPoz, int myLength, bool caseSensitive = true )
  {
   if ( obsah == null || beginWord == null || endWord == null )
   {
    return false;
   }
   if ( myPoz > obsah.Length )
   {
    return false;
   }
   if ( myPoz + myLength > obsah.Length )
   {
    return false;
   }
   StringComparison cp = NLTexts.getStringComparison( caseSensitive );
   // The begin word must start strictly before myPoz, and the end word must start at or after
   // myPoz+myLength.
   int beginPoz = obsah.LastIndexOf( beginWord, myPoz, cp );
   if ( beginPoz == -1 )
   {
    return false;
   }
   // pripocteni delky od beggini poz otestujene pozice
   int endPoz = obsah.IndexOf( endWord, myPoz + myLength, cp );
   if ( endPoz == -1 )
   {
    return false;
   }
   return ( beginPoz < myPoz && endPoz >= myPoz + myLength - 1 );
  }
  #endregion
  #region Convert text positions
  /// <summary>
  /// Funkce set stringem, na ktery aplikuje padding, jak vlevo tak vpravo
  /// </summary>
  /// <param name="text"></param>
  /// <param name="total_len"></param>
  /// <param name="padChar"></param>
  /// <param name="spaceFromRight"></param>
  /// <param name="addLengthIfShorter">pokud je zadana hodnota >= 0 a text je delsi nez total_len, prida se k textu tento pocet znaku</param>
  /// <returns></returns>
  public static string StringPad( string text, int total_len, char padChar = ' ', bool spaceFromRight = true, int addLengthIfShorter = -1 )
  {
   if ( text == null )
   {
    text = String.Empty;
   }
   // deta is the number of characters missing. Negative means the text is too long; with
   // addLengthIfShorter >= 0 the text is padded to its length plus that number instead of being
   // cut.
   int deta = total_len - text.Length;
   if ( deta == 0 )
   {
    return text;
   }
   if ( deta < 0 && addLengthIfShorter >= 0 )
   {
    deta = addLengthIfShorter;
    total_len = text.Length + deta;
   }
   if ( deta < 0 )
   {
    return StringCut( text, total_len, "" );
   }
   if ( spaceFromRight )
   {
    text = text.PadRight( total_len, padChar );
   }
   else
   {
    text = text.PadLeft( total_len, padChar );
   }
   return text;
  }
  #endregion 

  #region text remove ...
  /// <summary>
  /// Odstrani vsechny znaky az do zadaneho mezniho retezce
  /// pokud je dany retezec identifikovan v zadanem textu, pak je vracen text
  /// od tohoto retezce (vcetne)
  /// </summary>
  /// <param name="text"></param>
  /// <param name="remove_to"></param>
  public static string RemoveTo( string text, string remove_to, bool caseSensitive = false )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( remove_to ) )
   {
    return text;
   }
   int i = text.IndexOf( remove_to, NLTexts.getStringComparison( caseSensitive ) );
   if ( i < 0 || i >= text.Length )
   {
    return text;
   }
   text = text.Remove( 0, i );
   return text;
  }

  public static bool RemoveIfEnd( ref StringBuilder strb, char endChar )
  {
   if ( strb == null || strb.Length == 0 )
   {
    return false;
   }
   if ( strb[strb.Length - 1] == endChar )
   {
    strb = strb.Remove( strb.Length - 1, 1 );
    return true;
   }
   return false;
  }

  public static bool RemoveIfEnd( ref StringBuilder strb, string end )
  {
   if ( strb == null || strb.Length == 0 )
   {
    return false;
   }
   if ( string.IsNullOrEmpty( end ) )
   {
    return false;
   }
   // The end is compared character by character from its starting position. Only a full match
   // removes it.
   int start = strb.Length - end.Length;
   if ( start < 0 )
   {
    return false;
   }
   for ( int i = 0; i < end.Length; i++ )
   {
    if ( strb[start + i] != end[i] )
    {
     return false;
    }
   }
   strb = strb.Remove( strb.Length - end.Length, end.Length );
   return true;
  }

  public static string RemoveEnd( string text, int kolik )
  {
   return RemoveFromEnd( text, kolik );
  }

  public static string RemoveFromEnd( string text, int kolik )
  {
   if ( text == null )
   {
    return string.Empty;
   }
   // kolik greater than the length leaves the text unchanged instead of emptying it.
   if ( text.Length < kolik )
   {
    return text;
   }
   return text.Substring( 0, text.Length - kolik );
  }

  public static string RemoveStart( string text, int kolik )
  {
   return RemoveFromStart( text, kolik );
  }

  public static string RemoveFromStart( string text, int kolik )
  {
   if ( text == null )
   {
    return string.Empty;
   }
   if ( text.Length < kolik )
   {
    return text;
   }
   return text.Substring( kolik );
  }

  public static string RemoveIfStart( string text, string start, bool caseSensitive = false )
  {
   if ( text == null || start == null )
   {
    return string.Empty;
   }
   if ( !caseSensitive )
   {
    if ( text.ToLower().StartsWith( start.ToLower() ) )
    {
     text = text.Remove( 0, start.Length );
    }
   }
   else if ( text.StartsWith( start ) )
   {
    text = text.Remove( 0, start.Length );
   }
   return text;
  }

  public static void RemoveIfStart( ref string text, string start, bool caseSensitive = false )
  {
   if ( text == null || start == null )
   {
    return;
   }
   if ( !caseSensitive )
   {
    if ( text.ToLower().StartsWith( start.ToLower() ) )
    {
     text = text.Remove( 0, start.Length );
    }
   }
   else if ( text.StartsWith( start ) )
   {
    text = text.Remove( 0, start.Length );
   }
  }

  public static string RemoveIfEnd( string text, string end, bool caseSensitive = false )
  {
   if ( text == null )
   {
    return string.Empty;
   }
   if ( end == null )
   {
    return text;
   }
   if ( caseSensitive )
   {
    if ( !text.EndsWith( end ) )
    {
     return text;
    }
   }
   else if ( !text.ToLower().EndsWith( end.ToLower() ) )
   {
    return text;
   }
   int len = end.Length;
   text = RemoveEnd( text, len );
   return text;
  }

  public static void RemoveIfEnd( ref string text, string end, bool caseSensitive = false )
  {
   if ( text == null || end == null )
   {
    return;
   }
   text = RemoveIfEnd( text, end, caseSensitive );
  }

  public static void RemoveIfStartOrEnd( ref string text, string start, string end, bool caseSensitive = false )
  {
   if ( text == null )
   {
    text = string.Empty;
   }
   if ( !string.IsNullOrEmpty( start ) )
   {
    RemoveIfStart( ref text, start, caseSensitive );
   }
   if ( !string.IsNullOrEmpty( end ) )
   {
    RemoveIfEnd( ref text, end, caseSensitive );
   }
  }

  public static string RemoveIfStartOrEnd( string text, string start, string end, bool caseSensitive = false )
  {
   RemoveIfStartOrEnd( ref text, start, end, caseSensitive );
   return text;
  }

  /// <summary>
  /// The same marker is removed from both ends, once each.
  /// </summary>
  public static void RemoveIfStartOrEnd( ref string text, string startOrEnd, bool caseSensitive = false )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    text = string.Empty;
   }
   RemoveIfStartOrEnd( ref text, startOrEnd, startOrEnd, caseSensitive );
  }

  public static string RemoveIfStartOrEnd( string text, string startOrEnd, bool caseSensitive = false )
  {
   RemoveIfStartOrEnd( ref text, startOrEnd, caseSensitive );
   return text;
  }

  public static bool AddIfNotStart( ref string text, string start, bool caseSensitive = false )
  {
   if ( string.IsNullOrEmpty( text ) || string.IsNullOrEmpty( start ) )
   {
    return false;
   }
   if ( !caseSensitive )
   {
    if ( !text.ToLower().StartsWith( start.ToLower() ) )
    {
     text = start + text;
     return true;
    }
   }
   else if ( !text.StartsWith( start ) )
   {
    text = start + text;
    return true;
   }
   return false;
  }

  public static string AddIfNotStart( string text, string start, bool caseSensitive = false )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( start ) )
   {
    return text;
   }
   AddIfNotStart( ref text, start, caseSensitive );
   return text;
  }

  public static bool AddIfNotEnd( ref string text, string end, bool caseSensitive = false )
  {
   if ( string.IsNullOrEmpty( text ) || string.IsNullOrEmpty( end ) )
   {
    return false;
   }
   if ( !text.EndsWith( end, getStringComparison( caseSensitive ) ) )
   {
    text = text + end;
    return true;
   }
   return false;
  }

  public static string AddIfNotEnd( string text, string end, bool caseSensitive = false )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( end ) )
   {
    return text;
   }
   if ( !text.EndsWith( end, getStringComparison( caseSensitive ) ) )
   {
    text = text + end;
   }
   return text;
  }

  /// <summary>
  /// Always true for non-empty input, even when nothing was added.
  /// </summary>
  public static bool AddIfNotStartOrEnd( ref string text, string startOrEnd, bool caseSensitive = false )
  {
   if ( string.IsNullOrEmpty( text ) || string.IsNullOrEmpty( startOrEnd ) )
   {
    return false;
   }
   AddIfNotStart( ref text, startOrEnd, caseSensitive );
   AddIfNotEnd( ref text, startOrEnd, caseSensitive );
   return true;
  }
  #endregion
  /// <summary>
  /// Funkce z textu odstrani vse az po zadany retezec a vrati zbytek textu
  /// </summary>
  /// <param name="text"></param>
  /// <param name="remove_to"></param>
  /// <returns></returns>
  public static string GetSubstringFrom( string text, string endBy, bool caseSensitive = true, bool withStartBy = false,
     bool autoTrimEnd = true, int startEndBy = 0)
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return String.Empty;
   }
   if ( endBy == null )
   {
    return text;
   }
   string copy = text;

   // A start index past the end falls back to 0, so the whole text is searched.
   if ( startEndBy >= copy.Length )
   {
    startEndBy = 0; // reset na delsi vstupy
   }

   int i = copy.IndexOf( endBy, startEndBy, NLTexts.getStringComparison( caseSensitive ) );
   if ( i == -1 )
   {
    return text;
   }
   if ( !withStartBy )
   {
    // Without withStartBy the marker itself is removed as well.
    i = i + endBy.Length;
   }
   text = text.Remove( 0, i );
   if ( autoTrimEnd )
   {
    text = text.TrimEnd();
   }
   return text;
  }
  /// <summary>
  /// Funkce vrati cast vstupniho textu od zacatku k polozce endBy
  /// </summary>
  /// <param name="text"></param>
  /// <param name="endBy"></param>
  /// <param name="caseSensitive"></param>
  /// <param name="withEndBy"></param>
  /// <param name="autoTrimEnd"></param>
  /// <param name="startEndBy"></param>
  /// <returns></returns>
  public static string GetSubstringTo( string text, string endBy, bool caseSensitive = true, bool withEndBy = false, 
   bool autoTrimEnd = true, int startEndBy = 0 )
   {
   if ( string.IsNullOrEmpty( text ) )
   {
    return String.Empty;
   }
   if ( endBy == null )
   {
    return text;
   }
   string copy = text;

   if ( startEndBy >= copy.Length )
   {
    startEndBy = 0; // reset na delsi vstupy
   }
   
   int i = copy.IndexOf( endBy, startEndBy, NLTexts.getStringComparison( caseSensitive ) );
   if ( i == -1 )
   {
    return text;
   }
   text = text.Substring(0, i );
   if ( autoTrimEnd )
   {
    text = text.TrimEnd();
   }
   if ( withEndBy )
   {
    text = text + endBy;
   }
   return text;
  }
  #region CZECH TEST ...
  /// <summary>
  /// Funkce ziska cesky typ datumu
  /// </summary>
  /// <param name="datum"></param>
  /// <param name="withTime">pokud je true, pak se vraci i primy cas</param>
  /// <returns></returns>
  public static string GetCzDatum( DateTime datum, bool withTime )
  {
   if ( !withTime )
   {
    return String.Format( "{0}.{1}.{2}" , datum.Day, datum.Month , datum.Year);
   }
   return String.Format( "{0}.{1}.{2} {3}:{4:00}:{5:00}", datum.Day, datum.Month ,
    datum.Year, datum.Hour , datum.Minute, datum.Second  );
  }

  public static int GetPercent( int cast, int total, bool borders = true )
  {
   return NLNums.GetPercent( cast, total, borders );
  }

  public static string GetAutoBytes( long bytes, int decPlaces = 1 )
  {
   double bytesFull = bytes;
   // Values under 1000 are shown as whole bytes with no decimals.
   if ( bytes < 1000 )
   {
    return string.Format( "{0} B", bytes );
   }
   NLNums.ClampInt( ref decPlaces, 0, 5 );
   string formatOne = "{0:0}";
   if ( decPlaces > 0 )
   {
    // Padding an empty string with '0' gives decPlaces zeros. With 2 the format becomes
    // "{0:0.00}". decPlaces is clamped to 0..5 first.
    formatOne = NLTexts.StringPad( "", decPlaces, '0' );
    formatOne = "{0:0." + formatOne + "}";
   }
   // The size step uses decimal thousands (1000), not 1024. For example, 1 536 000 bytes gives
   // "1.5 MB" with one decimal place.
   bytes = ( bytes / 1000 );
   if ( bytes < 1000 )
   {
    return string.Format( formatOne + " kB", bytesFull / 1E+03 );
   }
   bytes = ( bytes / 1000 );
   if ( bytes < 1000 )
   {
    return string.Format( formatOne + " MB", bytesFull / 1E+06 );
   }
   bytes = ( bytes / 1000 );
   return string.Format( formatOne + " GB", bytesFull / 1E+09 );
  }

  /// <summary>
  /// Zobrazi presny delta cas ve formatu H:M:SS pokud withMs == false, jinak je vcetne ms
  /// </summary>
  /// <param name="ts"></param>
  /// <param name="withMs"></param>
  /// <returns></returns>
  public static string GetDeltaTime( TimeSpan ts, bool withMs = false )
  {
   // The hours come from TotalHours, so they can go above 24. Minutes and seconds are padded to
   // two digits, as in "26:05:09".
   string ret = string.Format( "{0}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds );
   if(withMs)
   {
    ret = string.Format( "{0}.{1:000}", ret, ts.Milliseconds );
   }
   return ret;
  }
  /// <summary>
  /// Zobrazeni delta casu ve formátu H:M:SS, pripadne i v ms
  /// </summary>
  /// <param name="miliseconds"></param>
  /// <param name="withMs"></param>
  /// <returns></returns>
  public static string GetDeltaTime( int miliseconds, bool withMs = false )
  {
   return GetDeltaTime( TimeSpan.FromMilliseconds( miliseconds ), withMs );
  }

  /// <summary>
  /// Zobrazi presny delta cas od zadaneho casu ve tvaru H:M:SS, pripadne i s ms
  /// </summary>
  /// <param name="timeStart"></param>
  /// <param name="withMs"></param>
  /// <returns></returns>
  public static string GetDeltaTime( DateTime timeStart, bool withMs = false )
  {
   // DateTime.MinValue means "not started" and gives an empty string.
   if ( timeStart == DateTime.MinValue )
   {
    return string.Empty;
   }
   return GetDeltaTime( DateTime.Now - timeStart, withMs );
  }

  /// <summary>
  /// Zobrazi delta cas ve zvolenem poctu milisekund
  /// </summary>
  /// <param name="miliseconds"></param>
  /// <param name="withMs"></param>
  /// <returns></returns>
  public static string GetDeltaTimeText( int miliseconds, bool showMiliSeconds = false )
  {
   return GetDeltaTimeText( TimeSpan.FromMilliseconds( miliseconds ), showMiliSeconds );
  }

  /// <summary>
  /// Zobrazi delta cas jako rozdíl od zadaneho casu do aktualniho casu
  /// </summary>
  /// <param name="timeStart"></param>
  /// <param name="showMiliSeconds"></param>
  /// <returns></returns>
  public static string GetDeltaTimeText( DateTime timeStart, bool showMiliSeconds = false )
  {
   if ( timeStart == DateTime.MinValue )
   {
    return string.Empty;
   }
   return GetDeltaTimeText( DateTime.Now - timeStart, showMiliSeconds );
  }

  /// <summary>
  /// Zobrazi textovou pesnou formu casu
  /// </summary>
  /// <param name="ts"></param>
  /// <param name="showMiliSeconds"></param>
  /// <returns></returns>
  public static string GetDeltaTimeText( TimeSpan ts, bool showMiliSeconds = false )
  {
   string format = "{2}h {1}m {0}s";
   if ( showMiliSeconds )
   {
    format = "{2}h {1}m {0}s {3}ms";
   }
   // Hours use TotalHours, so a span of 30 h gives "30h 0m 0s" rather than wrapping at 24.
   format = string.Format( format, ts.Seconds, ts.Minutes, (int)ts.TotalHours, ts.Milliseconds );
   // Only when milliseconds are asked for and the span is over 24 hours does the output change to
   // days, hours and minutes.
   if ( showMiliSeconds && (int)ts.TotalHours > 24 )
   {
    format = "{2}d {1}h {0}m";
    format = string.Format( format, ts.Minutes, ts.Hours, (int)ts.TotalDays );
   }
   return format;
  }

  /// <summary>
  /// Funkce formatuje cas ve smyslu delta casu (napr pro vypocet rychlosti programu)
  /// </summary>
  /// <param name="cas"></param>
  /// <param name="withSecs">true pokud se mají zobrazit i sekundy</param>
  /// <returns></returns>
  public static string GetTimeHMS( TimeSpan cas, bool withSecs = false )
  {
   if ( withSecs )
   {
    return string.Format( "{0}:{1:00}:{2:00}", (int)cas.TotalHours, cas.Minutes, cas.Seconds );
   }
   return string.Format( "{0}:{1:00}", (int)cas.TotalHours, cas.Minutes );
  }

  /// <summary>
  /// Zjisti, kolik sekund zbyva do ukonceni rade (cyklu)
  /// </summary>
  /// <param name="startTime"></param>
  /// <param name="item"></param>
  /// <param name="itemsTotal"></param>
  /// <returns></returns>
  public static float GetLeftSeconds( DateTime startTime, long item, long itemsTotal )
  {
   // done is the completed fraction. Remaining time = elapsed/done - elapsed. For example, 25 of
   // 100 items after 10 s gives 30 s left. When nothing is done yet, the division gives an
   // infinite result.
   float done = (float)item / (float)itemsTotal;
   TimeSpan ts = DateTime.Now - startTime;
   float sec = (float)ts.TotalSeconds;
   // Negative results, which occur when item > itemsTotal, are clamped to 0.
   float leftSec = ((1.0f / done) * sec) - sec;
   if ( leftSec < 0  )
   {
    leftSec = 0;
   }
   return leftSec;
   }
  #endregion

  /// <summary>
  /// Vezme testovany string, vrati jen string, kde jsou pouze ASCII znaky
  /// </summary>
  /// <param name="text"></param>
  /// <returns></returns>
  public static string GetAsciiSafeText( string text )
  {
   return GetAsciiSafeText( text, 32, 256 );
  }

  public static string GetAsciiSafeText( string text, int minAscii, int maxAscii = 65000)
  {
   if ( text == null )
   {
    return string.Empty;
   }
   StringBuilder str = new StringBuilder();
   int num = 0;
   for ( int a = 0; a < text.Length;a++)
   {
    num = text[a];
    if ( num >= minAscii && num <= maxAscii)
    {
     str.Append( text[a] );
    }
   }
   return str.ToString();
  }

  public static float GetNumberFromStr( string text, bool with_float, float defVal )
  {
   return NLConvs.GetNumberFromStr( text, with_float, defVal );
  }

  /// <summary>
  /// Vezme vstupni string, prevede charaktery, ktere jsou ceske, na obycejne znaky
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static string ToCestina( string str )
  {
   if(string.IsNullOrEmpty( str ))
   {
    return string.Empty;
   }
   // The lookup table is built once, on first use, and kept in static fields. It is indexed by the
   // accented character's code and holds the plain letter's code, so each character costs one
   // array read.
   if ( __sada2 == null )
   {
    string before = "áäčďéěíĺľňóôřŕšśťúůýž";
    string after = "aacdeeillnoorrsstuuyz";
    // The upper-case forms are appended so that both strings keep the same length. Position i in
    // "before" must map to position i in "after"; editing one string without the other breaks the
    // mapping.
    before = before + before.ToUpper();
    after = after + after.ToUpper();
    int max = 0;
    for ( int i = 0; i < before.Length; i++ )
    {
     if ( before[i] > max )
     {
      max = before[i];
     }
    }
    // The table is sized to the largest accented code plus one, so every listed character is a
    // valid index. Any slot not filled stays 0, which the loop below reads as "no replacement".
    __sada2conv = new int[max + 1];
    int a, b;
    for ( int i = 0; i < before.Length; i++ )
    {
     a = before[i];
     b =after[i];
     __sada2conv[a] = b;
    }
   }
   // Each character below 128 is copied as is. Characters with a code beyond the table, or with a
   // zero entry, pass through unchanged. Only the accented letters listed in the table are
   // replaced.
   int s = 0;
   int c  =0;
   StringBuilder stb = new StringBuilder( str.Length );
   for ( int i = 0; i < str.Length; i++ )
   {
    s = str[i];
    if ( s < 128 )
    {
     stb.Append( str[i] );
    }
    else if(s >= __sada2conv.Length)
    {
     stb.Append( str[i] );
    }
    else
    {
     c = __sada2conv[s];
     if(c == 0)
     {
      stb.Append( str[i] );
     }
     else
     {
      stb.Append( (char) c );
     }
    }
   }
   return stb.ToString();
  }

  /// <summary>
  /// Funkce precte vstupni string a odstrani vsechny ceske znaky ze stringu
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static string ToCestinaOld( string str )
  {
   if ( string.IsNullOrEmpty( str ) )
    {
    return string.Empty;
    }
   if ( __sada == null )
   {
    __sada = new string[] {
     "á|ä", "a",
     "č", "c",
     "ď", "d",
     "é|ě", "e",
     "í", "i",
      "ĺ|ľ", "l",
      "ň", "n",
      "ó|ô", "o",
      "ř|ŕ", "r",
      "š", "s",
      "ť", "t",
     "ú|ů", "u",
      "ý", "y",
      "ž", "z",
      "Á|Ä", "A",
      "Č", "C",
      "Ď", "D",
      "É|Ě", "E",
      "Í", "I",
      "Ĺ|Ľ", "L",
      "Ň", "N",
      "Ó|Ô", "O",
      "Ř|Ŕ", "R",
      "Š", "S",
      "Ť", "T",
     "Ú|Ů", "U",
      "Ý", "Y",
      "Ž", "Z",
      "&#237;", "í",
      "&#225;", "a"
    };
   }
   // The pairs are applied in order as regular expressions, so "á|ä" replaces either letter. The
   // last two entries turn numeric HTML entities back into letters and run after the letter rules.
   for ( int i = 0; i < __sada.Length; i += 2 )
     {
    str = Regex.Replace( str, __sada[i], __sada[i + 1] );
   }
   return str;
  }

  public static void TestSafeAsciiString( ref string str, string replString )
  {
   if ( replString == null )
   {
    replString = " ";
   }
    if ( str == null )
    {
    str = string.Empty;
    return;
    }
   string str2 = ToCestina( str );
   StringBuilder sb = new StringBuilder();
   int count = 0;
   int i1 = 0;
   for ( int i = 0; i < str2.Length; i++ )
   {
    i1 = str2[i];
    // Characters that are still not ASCII after ToCestina are replaced. A run of them yields only
    // one replString, because count stays above 1 until a normal character resets it.
    if ( i1 < 32 || i1 >= 128 )
    {
     count++;
     if ( count <= 1 )
     {
      sb.Append( replString );
     }
    }
    else
    {
     // This appends from the original str, not from str2. The two strings have the same length
     // because ToCestina maps one character to one.
     sb.Append( str[i] );
     count = 0;
    }
   }
   str = sb.ToString();
  }

  [Obsolete("Use NLConvs.__DecimalParseCharFrom",true)]
  public static string __DecimalParseCharFrom		// default null = [,.]
   {
   get
   {
    return NLConvs.__DecimalParseCharFrom;
    }
   set
   {
    NLConvs.__DecimalParseCharFrom = value;
   }
  }

  [Obsolete("Use NLConvs.__DecimalParseCharTo",true)]
  public static string __DecimalParseCharTo		// default null = (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
   {
   get
   {
    return NLConvs.__DecimalParseCharTo;
    }
   set
   {
    NLConvs.__DecimalParseCharTo = value;
    }
  }

  [Obsolete("Use NLConvs.PDecimal",true)]
  public static decimal DecimalParse( string dec )
  {
   return NLConvs.PDecimal( dec, decimal.Zero );
  }

  #region texty specifické nugmetody

  /// <summary>
  /// Udela to, ze v textu spocita, kolikrat se zadany retezec obsahuje
  /// </summary>
  /// <param name="text"></param>
  /// <param name="forCount"></param>
  /// <returns></returns>
  public static int GetCountInText( string text, string forCount, bool caseSensitive = true )
   {
   if ( text == null )
   {
    return 0;
   }
   StringComparison comp = NLTexts.getStringComparison( caseSensitive );
   int theCount = 0;
   int startPoz = 0;
   bool stop = true;
   int a = 0;
   do
   {
    // The search restarts one character after the previous hit, so overlapping hits count: "aaa"
    // contains "aa" twice.
    a = text.IndexOf( forCount, startPoz, comp );
    if ( a == -1 )
    {
     stop = false;
    }
    else
    {
     theCount++;
    }
    startPoz = a + 1;
    if ( startPoz >= text.Length )
    {
     stop = false;
    }
   }
   while ( stop );
   return theCount;
  }

  public static ArrayList GetItemsInText( string obsah,
	  string startItem, string endItem,
	  bool caseSensitive = true,
	  bool addOnlyOnce = false )
	 {
   ArrayList ret = new ArrayList();
   if ( string.IsNullOrEmpty( obsah ) )
   {
    return ret;
   }
   if ( string.IsNullOrEmpty( startItem ) )
   {
    return ret;
   }
   if ( string.IsNullOrEmpty( endItem ) )
   {
    return ret;
   }
   // counters
   int begPoz = 0;
   int endPoz = 0;
   int chFrom = 0;
   bool stop = true;
   bool addIt = true;
   StringComparison comp = NLTexts.getStringComparison( caseSensitive );
   do
   {
    begPoz = obsah.IndexOf( startItem,chFrom, comp );
    if ( begPoz == -1 )
    {
     return ret;
    }
    // begPoz points to the text after startItem. Only pieces with an endItem after a non-empty
    // body are added.
    begPoz = begPoz + startItem.Length;
    endPoz = obsah.IndexOf( endItem, begPoz, comp );
    if ( endPoz > begPoz )
    {
     string str = obsah.Substring( begPoz, endPoz - begPoz );
     addIt = true;
     if ( addOnlyOnce && ret.Contains( str ) )
     {
      addIt = false;
     }
     if ( addIt )
     {
      ret.Add( str );
     }
    }
    // The next search starts one character after the start of the current body, not after its end,
    // so nested or overlapping pairs are visited too.
    chFrom = begPoz + 1;
    if ( chFrom >= obsah.Length )
    {
     stop = false;
    }
   }
   while ( stop );
   return ret;
  }

  public static ArrayList GetIndexOfInText( string obsah, string text, bool caseSensitive )
   {
   int zacatek = 0;
   int chFrom = 0;
   bool stop = true;
   ArrayList ret = new ArrayList();
   if ( obsah == null || text == null )
   {
    return ret;
   }
   StringComparison comp = NLTexts.getStringComparison( caseSensitive );
   do
   {
    zacatek = obsah.IndexOf( text, chFrom, comp );
    if ( zacatek == -1 )
    {
     return ret;
    }
    // zacatek textu
    ret.Add( zacatek );
    chFrom = zacatek + 1;
    if ( chFrom >= obsah.Length )
    {
     stop = false;
    }
   }
   while ( stop );
   return ret;
  }

  #region pozice textù
  public static string GetIndexedText( string text, int index, int maxChecks = 20 )
	  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   // The text is read as sections labelled "[n]". The section body runs to the next bracket whose
   // content parses as an integer >= 0, or to the end of the text.
   string find = string.Format( "[{0}]", index );
   int where = text.IndexOf( find );
   if ( where == -1 )
   {
    return "NO_ADDR " + find;
   }
   where = where + find.Length;
   int testFrom = where;
   int beg = 0;
   for ( int a = 0; a < maxChecks; a++ )
   {
    beg = text.IndexOf( "[", testFrom );
    if ( beg == -1 )
    {
     return text.Substring( where );
    }
    int end = text.IndexOf( "]", beg );
    if ( end == -1 )
    {
     return text.Substring( where );
    }
    beg++;
    find = text.Substring( beg, end - beg );
    // testFrom moves past the bracket content and its ']', so brackets that are not numbers are
    // skipped.
    testFrom = beg + find.Length + 1;
    if ( NLConvs.PInt( find, int.MinValue ) >= 0 )
    {
     beg--;
     return text.Substring( where, beg - where );
    }
   }
   return string.Empty;
  }
  #endregion

  public static string[] SplitByStringWithCompactTexts( string text, string splitString,
   char quoteSymbol = '"',
   int maxSplits = int.MaxValue,
   bool autoQuotesRemove = true
   )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return new string[0];
   }
   NLListString list = new NLListString();
   // nenahovana null
   if ( string.IsNullOrEmpty( splitString ))
   {
    list.Add( text );
    return list.ToArray();
   }
   // pozice oddelovacu uvnitr uvozovek
   NLListInt excepts = new NLListInt();
   bool quoteWas = false;
   for ( int i = 0; i < text.Length; i++ )
   {
    if(text[i]== quoteSymbol)
    {
     quoteWas = !quoteWas;
     continue;
    }
    if ( quoteWas == false )
    { // mimo uvozovky se nic neuchovava
     continue;
    }
    // tato cast aktivni jen uvnitr uvozovek
    if ( text.IndexOf( splitString, i ) != i )
    {
     continue;
    }
    excepts.Add( i ); // toto puvodne index je kandidatem k uchovani pozice
   }
   // rozdeleni podle steil textu
   int where = 0;
   int from = 0;
   int last = 0;
   int count = 0;
   string val = null;
   bool exists = false;
   do
   {
    where = text.IndexOf( splitString, from );
    // IndexOf returns -1 at the end, and -1 is never in excepts, so the end case always reaches
    // the branch that adds the last piece.
    exists = excepts.Contains( where );
    if ( !exists )
    {
     if ( where == -1 )
     {
      // konec prace
      val = text.Substring( last );
      if ( autoQuotesRemove )
      {
       val = val.Replace( quoteSymbol.ToString(),"");
      }
      list.Add( val );
      break;
     }
     val = text.Substring( last, where - last );
     if ( autoQuotesRemove )
     {
      val = val.Replace( quoteSymbol.ToString(), "" );
     }
     list.Add( val );
     count++;
     if ( count >= maxSplits )
     {
      break;
     }
    }
    // For a separator inside quotes, "from" moves past it but "last" stays put. The quoted
    // separator therefore ends up inside the piece.
    from = where + splitString.Length;
    if ( !exists )
    {
     last = from;
    }
   }
   while ( true );
   return list.ToArray();
  }

  public static string[] SplitByString( string text, string splitString,
   int maxSplits = int.MaxValue
   )
  {
   if ( string.IsNullOrEmpty( text ) )
   {
    return new string[0];
   }
   NLListString list = new NLListString();
   // nenahovana null
   if ( string.IsNullOrEmpty( splitString ) )
   {
    list.Add( text );
    return list.ToArray();
   }
   // pocet_max_splitu
   int from = 0;
   int count = 0;
   int where = 0;
   string addStr = null;
   // With maxSplits = 2, "a;b;c;d" yields "a" and "b" only. The loop stops after two cuts and does
   // not add the rest.
   do
   {
    where = text.IndexOf( splitString, from );
    if ( where == -1 )
    {
     list.Add( text.Substring( from ) );
     break;
    }
    addStr = text.Substring( from, where - from );
    list.Add( addStr );
    from = where + splitString.Length;
    count++;
   }
   while ( count < maxSplits );
   return list.ToArray();
  }

  #endregion
  #region test softwarovych gramot
  /// <summary>
  /// Funkce vraci validitu stringu proti zadanemu pravidlu
  /// </summary>
  /// <param name="pattern"></param>
  /// <param name="val"></param>
  /// <returns></returns>
  private static bool RegTest( string pattern, string val )
  {
   if ( pattern == null || val == null )
   {
    // A null pattern or value counts as no match. The test ignores case.
    return false;
   }
   Regex rek = new Regex( pattern, RegexOptions.IgnoreCase );
   return rek.IsMatch( val );
 }

  /// <summary>
  /// Funkce testuje pravidla
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static bool TestEmail( string str )
   {
   return RegTest( @"^([a-zA-Z0-9.\-_]+)@([\w-\-._]+)\.([a-zA-Z]+)$", str );
  }

  /// <summary>
  /// Funkce testuje pravidla
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static bool TestPsc( string str )
   {
   return RegTest( @"^([0-9]{3})\ {0,1}([0-9]{2})$", str );
 }

  /// <summary>
  /// Funkce testuje pravidla
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static bool TestPscStrict( string str )
   {
   return RegTest( @"^([0-9]{3})\ {1}([0-9]{2})$", str );
 }

  /// <summary>
  /// Funkce testuje pravidla
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static bool TestTel( string str )
   {
   return RegTest( @"^((\+)?[0-9\ \/\+]{5,15})$", str );
  }

  /// <summary>
  /// Funkce testuje pravidla
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static bool TestHeslo( string str )
   {
   return RegTest( @"^([a-zA-Z0-9\-_]+)$", str );
  }

  /// <summary>
  /// Funkce testuje pravidla
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static bool TestCislo( string str )
   {
   return RegTest( "^([0-9]+)$", str );
  }

  /// <summary>
  /// Funkce testuje pravidla
  /// </summary>
  /// <param name="str"></param>
  /// <returns></returns>
  public static bool TestDatum( string str )
   {
   // This pattern has no anchors, so a date anywhere in the text matches.
   return RegTest( @"[0-9]{1,2}\.[0-9]{1,2}\.[0-9]{4}", str );
  }
  #endregion
  #region test zda je text presmatchovan

  /// <summary>
  /// Funkce testuje pravidla, a porovnava je s jejich vysledkem po replace
  /// </summary>
  /// <param name="pattern"></param>
  /// <param name="patternNew"></param>
  /// <param name="content"></param>
  /// <returns></returns>
  public static bool IsAllMatches( string pattern, string patternNew, string content )
  {
   int poz = 0;
   bool stop = false;
   Regex regPat = new Regex( pattern );
   Regex regPatNew = new Regex( patternNew );
   int count = 0;
   do
   {
    stop = false;
    Match match = regPat.Match( content, poz );
    if ( match.Success )
    {
     stop = true;
     count++;
     poz = match.Index + 1;
    }
   }
   while ( stop );
   // True when the second pattern matches at least as often as the first. The first pattern's
   // count includes overlapping matches, since each search restarts one character after the last
   // hit.
   return ( regPatNew.Matches( content, 0 ).Count >= count );
  }
  #endregion
  #region Crypt, HASH and HEX methods

  /// <summary>
	/// Funkce vezme vstupni parametr a da ho do md5 stringu
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	public static string StringToMD5( string text )
	{
   return NLCrypts.CreateMD5Hash( text );
	}

	/// <summary>
	/// Funkce vezme vstupni string a prevede ho do hexa hodnota
	/// </summary>
	/// <param name="text"></param>
	/// <param name="separator">znak ktery se ma pouzit jako separator ( napr. , nebo -)</param>
	/// <returns></returns>
	public static string StringToHex( string text, string separator = "" )
	{
   StringBuilder str = new StringBuilder();
   string txt = text;
   char ch = ' ';
   for ( int a = 0; a < txt.Length; a++ )
   {
    ch = txt[a];
    // Each character is written as lower-case hex without padding, so 'A' gives "41" and '\n'
    // gives "a".
    str.AppendFormat( "{0}{1}", Convert.ToInt32( ch ).ToString( "x" ), separator );
   }
   return str.ToString();
	}

	/// <summary>
	/// Funkce vezme vstupni string a prevede ho do hash kody
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	public static int ComputeHashCode( string text )
	{
   return NLCrypts.GetHashCode( text );
	}

	public static int ComputeHashCode( byte[] bytes )
	{
   return NLCrypts.GetHashCode( bytes );
  }
 #endregion // Crypt, HASH and HEX methods
  #region Test znaků
  public static bool IsEmptyText( string text )
	{
   if ( string.IsNullOrEmpty( text ) )
   {
    return true;
   }
   text = text.Trim( );
   return string.IsNullOrEmpty( text );
	}

	public static bool IsEmptyText( object text )
	{
   if ( text == null )
   {
    return true;
   }
   return IsEmptyText( text.ToString() );
  }

	/// <summary>
	/// Funkce odstrani mezery, tak ze nezadprovue nikdy zadane maximum spacemy ye
	/// vstupniho texu. allowSpaces take urcuje velikost spaceu ktere se nemboou odstrnaovat.
	/// Napr. pcu odstrani klasicky 2 spaceu " " z texu "hello   world" po zavlanani hodnoty 2
	///pokud je vstupu string null, vraci empty.
	/// </summary>
	/// <param name="text"></param>
	/// <param name="allowSpaces"></param>
	/// <param name="autoTrim">true pokud probiha replace i nakonci nebo na zacatku vraceneho
	/// textu</param>
	/// <returns></returns>
	public static string RemoveMultiSpaces( string text, int allowSpaces = 1,
	   bool autoTrim = true )
	{
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( allowSpaces < 1 )
   {
    allowSpaces = 1;
   }
   // Each pass replaces allowSpaces+1 spaces with allowSpaces, until no run longer than
   // allowSpaces is left. For example, with 1, "a    b" becomes "a b".
   string spaceOld = " ".PadLeft(allowSpaces+1, ' ');
   string spaceNew = " ".PadLeft( allowSpaces, ' ');
   bool stop = true;
   do
   {
    if ( !text.Contains( spaceOld ) )
    {
     break;
    }
    text = text.Replace( spaceOld, spaceNew );
   }
   while ( stop );
   if ( autoTrim )
   {
    text = text.Trim();
   }
   return text;
  }

	/// <summary>
  /// Funkce odstrani mezery, tak ze nezadprovue nikdy zadane maximum spacemy ye
	/// vstupniho texu. allowSpaces take urcuje velikost spaceu ktere se nemboou odstrnaovat.
	/// Napr. pcu odstrani klasicky 2 spaceu " " z texu "hello   world" po zavlanani hodnoty 2
    /// Vraci prepsany stinrg, vstupni je ignorovan
    /// </summary>
	/// <param name="text"></param>
    /// <param name ="allowSpaces"> pocet spaaces ktery x spaceu ktere by meli byt zachovany</param>
    /// <param name ="autoTrim"> pokue je dana hodnota true, tak se na zacatku a na konci trimuje. Kdyz string vznikne null, pak vraci empty</param>
    public static void RemoveMultiSpaces( ref string text, int allowSpaces = 1,
	   bool autoTrim = true )
	{
   text = RemoveMultiSpaces( text, allowSpaces, autoTrim );
	}

	/// <summary>
	/// Funkce, odstrani mezery mimo uvozovky, ( mezi teimi zustavaji), vraci
	/// prepsany string
	/// </summary>
	/// <param name="text"></param>
	/// <param name="quote"></param>
	/// <returns></returns>
	public static string RemoveSpacesOutOfQuotes( string text,
	   char quote_start = '\"', char quote_end = '\"',
	   bool addNonTextChars = false
	   )
	{
   if ( string.IsNullOrEmpty( text ) )
    {
    return string.Empty;
   }
   text = text.Trim();
   StringBuilder stb = new StringBuilder( text.Length );
   bool quota = false;
   for ( int a = 0; a < text.Length; a++ )
   {
    char c = text[a];
    // The same character can open and close a quote, so any quote character switches the state.
    // The quote characters themselves are kept.
    if ( c == quote_start || c == quote_end )
    {
     if ( quota == false )
     {
      quota = true;
     }
     else
     {
      quota = false;
     }
    }
    if ( quota )
    {
     stb.Append( c );
     continue;
    }
    // Outside quotes spaces are dropped, and control characters too unless addNonTextChars is
    // true.
    if ( quota == false && c == ' ' )
    {
     continue;
    }
    if ( !addNonTextChars )
    {
     if ( c < ' ' )
     {
      continue;
     }
    }
    stb.Append( c );
   }
   return stb.ToString();
	}

	/// <summary>
	/// Returns the first non-whitespace character after position where (where itself is not
	/// checked). whereFind gets its index, or -1 if only whitespace or nothing follows, in which
	/// case a space is returned.
	/// </summary>
	public static char GetNextChar( string str, int where, out int whereFind )
	{
   whereFind = -1;
   where++;
   if ( string.IsNullOrEmpty( str ) || where >= str.Length )
   {
    return ' ';
   }
   int len = str.Length;
   char thisChar = ' ';
   for ( int a = 0; a < len; a++ )
   {
    if ( (where + a ) >= len )
    {
     break;
    }
    thisChar = str[where + a];
    if ( !char.IsWhiteSpace( thisChar ) )
    {
     whereFind = where + a;
     return thisChar;
    }
   }
   return ' ';
  }

	/// <summary>
	/// A word is the first run of characters not in spaceChars, starting after position where. A
	/// word that reaches the end of the string without a following separator gives an empty result.
	/// </summary>
	public static string GetNextWord( string str, int where, out int whereFind,
	   string spaceChars = " {};." )
	{
   whereFind = -1;
   where++;
   if ( string.IsNullOrEmpty( str ) || where >= str.Length )
   {
    return string.Empty;
   }
   if ( string.IsNullOrEmpty( spaceChars ) )
   {
    spaceChars = " ";
   }
   int len  = str.Length;
   char thischar = ' ';
   bool stop = false;
   StringBuilder stb = new StringBuilder();
   for ( int a = 0; a < len; a++ )
   {
    if ( (where + a) >= len )
    {
     break;
    }
    thischar = str[where + a];
    if ( spaceChars.Contains( thischar.ToString() ) )
    {
     if ( stop )
     {
      return stb.ToString();
     }
    }
    else
    {
     if ( !stop )
     {
      whereFind = where + a;
      stop = true;
     }
     if ( stop )
     {
      stb.Append( thischar );
     }
    }
   }
   return string.Empty;
  }

	/// <summary>
	/// Funkce vstupni vstup string, kde se na prvni pozici jednoho charakteru
	/// provede conversionToUp
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	public static string GetFirstUp( string text )
	{
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( text.Length == 1 )
   {
    return text;
   }
   // Only the first character is upper-cased; the rest stays as it is. One-character input is
   // returned unchanged.
   text = text[0].ToString( ).ToUpper( ) + text.Remove( 0, 1 );
   return text;
	}
  #endregion

	/// <summary>
	/// Funkce vezme vstupni texty a spoji je zadanym separatorem
	/// (separator se nezdvojuje, pokud jim text konci nebo dalsi text zacina)
	/// </summary>
	/// <param name="sepatator"></param>
	/// <param name="texts"></param>
	/// <returns></returns>
  public static string StringConcat(string separator, params object[] texts)
	{
   if ( texts.Length == 0 )
   {
    return string.Empty;
   }
   if ( texts.Length == 1 )
   {
    return NLConvs.PString( texts[ 0 ] ).Trim();
   }
   StringBuilder answer = new StringBuilder( );
   string new_ones = null;
   bool nextContains = false;
   for ( int i = 0; i < texts.Length; i++ )
   {
    if ( texts[ i ] == null )
    {
     continue;
    }
    new_ones = NLConvs.PString( texts[ i ] ).Trim( );
    if ( string.IsNullOrEmpty( new_ones ) )
    {
     continue;
    }
    answer.Append( new_ones );
    nextContains = false;
    // No separator is added when the current text already ends with it or the next one starts with
    // it, so it is never doubled between two texts. The trailing one is removed at the end.
    if ( i + 1 < texts.Length )
    {
     if ( NLConvs.PString(texts[i+1]).Trim().StartsWith( separator ) )
     {
      nextContains = true;
     }
    } // if ( i + 1 < texts.Length )
    if ( ( !new_ones.EndsWith( separator ) ) && ( !nextContains ) )
    {
     answer.Append( separator );
    }
   }
   NLTexts.RemoveIfEnd(ref answer, separator );
   return answer.ToString();
  }

	public static void Clear( ref StringBuilder strb )
	{
   if ( strb == null )
   {
    return;
   }
   strb = strb.Remove( 0, strb.Length );
	}

	/// <summary>
	/// Funkce vraci hodnotu zadaneho atributu z HTML textu
	/// </summary>
	/// <param name="text"></param>
	/// <param name="attr_name"></param>
	/// <param name="quota_symbol"></param>
	/// <returns></returns>
	public static string GetTextAttribute( string text, string attr_name,
	   char quota_symbol = '\"', bool use_case_sensitive = false,
	   bool use_auto_trim = true )
	{
   if ( string.IsNullOrEmpty( text ) || string.IsNullOrEmpty( attr_name ) )
   {
    return string.Empty;
   }
   return GetTextAttribute( ref text, attr_name, false, quota_symbol,
	    use_case_sensitive, use_auto_trim );
  }

	public static string GetTextAttribute( ref string text, string attr_name,
  bool removeAttr,
	   char quota_symbol = '\"', bool use_case_sensitive = false,
	   bool use_auto_trim = true )
	{
   if ( string.IsNullOrEmpty( text ) || string.IsNullOrEmpty( attr_name ) )
   {
    return string.Empty;
   }
   string copyText = text;
   StringComparison comp = getStringComparison( use_case_sensitive );
   attr_name = attr_name.Trim();
   if ( !attr_name.EndsWith( "=" ) )
   {
    attr_name = attr_name + "=";
   }
   // The first try looks for "name=" directly. If that fails, the name is searched alone and
   // whitespace is allowed between it and "=".
   int attr_begin = copyText.IndexOf( attr_name, comp );
   if ( attr_begin == -1 )
   {
    // je soub atributu, muze to byt varianta se \r \n, nebo tabulatorem
    attr_name = NLTexts.RemoveIfEnd( attr_name, "=" );
    if ( copyText.IndexOf( attr_name, comp ) < 0 )
    {
     return string.Empty;
    }
    for ( int a = 0; a < copyText.Length; a++ )
    {
     attr_begin = copyText.IndexOf( attr_name, a, comp );
     if ( attr_begin < 0 )
     {
      break;
     }
     // pokud je hned za nazvem "=", znamena to, ze klicove slovo bylo pouze
     // oddeleno bilymi znaky
     int lastPos = 0;
     // GetNextChar skips whitespace, so "name \r\n = \"x\"" is found as well.
     if ( NLTexts.GetNextChar( copyText, attr_begin + attr_name.Length - 1,
      out lastPos ) == '=' )
     {
      if ( lastPos > attr_begin )
      {
       attr_begin = lastPos;
       break;
      }
     }
     a = attr_begin;
    }
   }
   if ( attr_begin == -1 )
   {
    return string.Empty;
   }
   int oldPoz = attr_begin;

   // The value is taken from the first quote after the match up to the next quote. Removing it
   // cuts from the match through the closing quote.
   attr_begin = text.IndexOf( quota_symbol.ToString(), attr_begin, comp );
   if ( attr_begin == -1 )
   {
    return string.Empty;
   }
   attr_begin = attr_begin + 1;
   int attr_end = text.IndexOf( quota_symbol.ToString(), attr_begin, comp );
   if ( attr_end == -1 )
   {
    return string.Empty;
   }
   string ret = text.Substring( attr_begin, attr_end - attr_begin );
   if ( removeAttr )
   {
    attr_end = attr_end + 1;
    text = text.Remove( oldPoz, attr_end - oldPoz );
   }
   if ( use_auto_trim )
   {
    ret = ret.Trim();
   }
   return ret;
	}

	/// <summary>
	/// Vrati text ze zadaneho pole podle indexu. Pokud je index mimo pole, 
	/// vrati se text na defaultIndex.
	/// Pokud je to stejne spatnej parametr, vrati se prvni.
	/// </summary>
	/// <param name="texts"></param>
	/// <param name="index"></param>
	/// <param name="defaultIndex"></param>
	/// <returns></returns>
  public static string GetTextFromArray(string[] texts, int index, int defaultIndex = 0)
	{
   if ( texts.Length == 0 )
   {
    return string.Empty;
   }
   // An index out of range falls back to defaultIndex, and a bad defaultIndex falls back to 0.
   if ( index < 0 || index >= texts.Length )
   {
    if ( defaultIndex < 0 || defaultIndex >= texts.Length )
    {
     defaultIndex = 0;
    }
    return texts[ defaultIndex ];
   }
   return texts[ index ];
	}

  #region Convert text positions

	public static string GetNearText( string text,
	   int position, int show_before, int show_after = 0 )
	{
   if ( string.IsNullOrEmpty( text ) )
   {
    return string.Empty;
   }
   if ( show_before <= 0 )
   {
    show_before = 10;
   }
   if ( show_after <= 0 )
   {
    show_after = show_before;
   }
   if ( position <0 || position >= text.Length )
   {
    return "[Position is out of text]";
   }
   // The window is clamped to the text. A zero or negative show_before means 10, and show_after
   // defaults to show_before.
   int n1 = position - show_before;
   if ( n1 < 0 )
   {
    n1 = 0;
   }
   int n2 = position + show_after;
   if ( n2 >= text.Length )
   {
    n2 = text.Length;
   }
   if ( n2 <= n1 )
   {
    return "[Bad position]";
   }
   return text.Substring( n1, n2 - n1 );
	}

	static public string StringFormatAdd( string strFormat, params object[] args )
	{
   // Nothing is formatted when every argument is null or empty, so an empty group leaves no label
   // behind.
   bool add = false;
   for ( int a = 0; a < args.Length; a++ )
   {
    if ( !string.IsNullOrEmpty( NLConvs.PString(args[a]) ) )
    {
     add = true;
     break;
    }
   }
   if ( !add )
   {
    return string.Empty;
   }
   return string.Format(strFormat, args );
	}

	static public bool StringFormatAdd( ref StringBuilder strb,
	   string strFormat, params object[] args )
	{
   if ( strb == null || string.IsNullOrEmpty( strFormat ) )
   {
    return false;
   }
   bool add = false;
   for ( int a = 0; a < args.Length; a++ )
   {
    if ( !string.IsNullOrEmpty( NLConvs.PString( args[ a ] ) ) )
    {
     add = true;
     break;
    }
   }
   if ( !add )
   {
    return false;
   }
   strb.AppendFormat( strFormat, args );
   return true;
	}

	public static string RemoveHtmlTags( string htmlOrXml )
	{
   if ( string.IsNullOrEmpty( htmlOrXml ) )
   {
    return string.Empty;
   }
   Regex grr = new Regex( @"<[^>]*>", RegexOptions.None );
   htmlOrXml = grr.Replace( htmlOrXml, "" );
   return htmlOrXml;
	}

	public static NLListString StringToRows( string str,
	bool addEmptyRows = true, bool autoTrim = false
	)
	{
   NLListString list = new NLListString();
   if ( string.IsNullOrEmpty( str ) )
   {
    return list;
   }
   string[] radky_1 = str.Replace( "\r", "" ).Split( '\n' );
   string line = null;
   for ( int i = 0; i < radky_1.Length; i++ )
   {
    line = radky_1[i];
    if ( autoTrim )
    {
     line = line.Trim();
    }
    if ( addEmptyRows || !String.IsNullOrEmpty( line ) )
    {
     list.Add( line );
    }
   }
   return list;
	}

  /// <summary>
  /// Udelani z jedne textu
  /// </summary>
  /// <param name="str"></param>
  /// <param name="seps"></param>
  /// <returns></returns>
	public static string[] GetStrings( string str, string seps, bool allowEmptyItems)
	{
   if ( string.IsNullOrEmpty( str ) || string.IsNullOrEmpty( seps ) )
   {
    return new string[0];
   }
   for ( int a = 0; a < seps.Length; a++ )
   {
    // Every separator character is first mapped to ';', so a ';' in the input also splits.
    str = str.Replace( seps[ a ].ToString( ), ";" );
   }
   string[] ss = str.Split( new char[]{';'});
   if ( allowEmptyItems )
   {
    return ss;
   }
   List<string> ret = new List<string>();
   foreach ( var s in ss )
   {
    if ( s == string.Empty )
    {
     continue;
    }
    ret.Add( s );
   }
   return ret.ToArray();
	}

  /// <summary>
  /// Udela se string z listu
  /// </summary>
  /// <param name="list"></param>
  /// <param name="strBefore"></param>
  /// <param name="sep"></param>
  /// <returns></returns>
  public static string GetStringOfList( NLListString list, string strBefore, string strAfter )
	{
   if ( list == null || list.Count == 0 )
   {
    return string.Empty;
   }
   if ( strBefore == null )
   {
    strBefore = string.Empty;
   }
   if ( strAfter == null )
   {
    strAfter = string.Empty;
   }
   StringBuilder stb = new StringBuilder();
   foreach ( string itm in list )
   {
    stb.AppendFormat( "{0}{1}{2}", strBefore, itm, strAfter );
   }
   string ret = stb.ToString();
   // Every item is wrapped in strBefore and strAfter. The trailing strAfter is then cut off, so it
   // acts as a separator. The result is trimmed.
   if ( ret.Length > strAfter.Length)
   {
    ret = ret.Substring( 0, ret.Length - strAfter.Length );
   }
   ret = ret.Trim();
   return ret;
  }

  /// <summary>
  /// Udela se string z listu
  /// </summary>
  /// <param name="list"></param>
  /// <param name="sep"></param>
  /// <returns></returns>
  public static string GetStringOfList( NLListString list, string sep )
  {
    return GetStringOfList( list, string.Empty, sep );
  }

	[Obsolete("Use StringToRows()",false)]
	public static ArrayList ConvertStrToList( string str )
	{
	 ArrayList list = new ArrayList();
	 if ( str == null )
	 {
	  return list;
	 }
	 string[] radky_1 = str.Replace( "\r", "" ).Split( '\n' );
	 list.AddRange( radky_1 );
	 return list;
	}
	#region SOFTWARE OBSOLETE METHODS

	[Obsolete("Use StringToRows()",false)]
	public static NLListString ConvertStrToGeneList( string str )
	{
	 return StringToRows( str, true, false );
	}
	#endregion // SOFTWARE OBSOLETE METHODS
	#endregion // texty specifické nugmetody
 }
}
