using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace ZalviTo
{
    /// <summary>
    /// Trida pro Zkraceni parametru v url predavane v prvnim obecnem parametru oddelene Separatorem URL_PAR_SEPARATOR...
    /// Tzn. pokud nekdo zada napr. Http://www.seznam.cz, prohlizec jej automaticky zachycuje v parametru: 
    /// u tohoto parametru se rozdeli obsah mezi url_pars_separator.
    /// Napriklad: http://localhost/test-aa=bb-cc=dd
    /// jinak resene nedavalo smysl v takove vyplni.
    /// 
    /// Pouziti: 
    /// 1 pok. aa=bb cc=dd vytvoreni:
    /// UrlCompressedPars upar = new UrlCompressedPars();
    /// upar.AddValueFirst( "aa", "bb");
    /// upar.AddValue( "cc", "dd");
    /// string compressedUrl = upar.GetCompressedUrl();
    /// -> vytvori retezec: aa=bb-cc=dd
    /// 
    /// 2 pok. Nacitani parametru:
    /// hodnota parametru aa=bb se dostane prostrednictvim teto metody:
    /// UrlCompressedPars upar = new UrlCompressedPars("test");
    /// string aa = upar.GetValue("aa");  => hodnota "bb"
    /// 
    /// V druhe casti lze tyto hodnoty prehazovat (tj. zadat: upar.GetValue('cc')
    /// </summary>
    public class NLUrlCompressedPars
    {
        /// <summary>
        /// Oddelovac pamatovych retezcu v jendom obecnem - url parametru...
        /// </summary>
        public static string URL_PAR_SEPARATOR = "-";

        /// <summary>
        /// Prideli na jiny objekt...
        /// </summary>
        public static string DEBUG_NO_HTTPCONTEXT = string.Empty;

        /// <summary>
        /// Obsahuje nacteny text..
        /// </summary>
        string _value;

        /// <summary>
        /// Obsahuje stringy z value...
        /// </summary>
        string[] _values;

        /// <summary>
        /// Popisek parametru, na kterem se nacita (to na co se mluvi jako ru), do kolekce se zapisuji velka pismenna, zde jsou vzdy mala!
        /// </summary>
        string _par_name;

        /// <summary>
        /// Obsahuje vytvareny retezec (rezim CREATE)...
        /// </summary>
        StringBuilder _compr;

        /// <summary>
        /// Vraci true v pripade, ze se jedna o zakoduvany parameter URL, tj. o [urlPar] s obsahem po Connverzi: =x-v
        /// Vraci se false v pripade chyby...
        /// </summary>
        public static bool IsCompressedUrlPar(string urlPar, string enterUrlParValue = null)
        {
            if (string.IsNullOrEmpty(urlPar))
                return false;

            string p = string.Empty;
            if (!string.IsNullOrEmpty(enterUrlParValue))
                p = enterUrlParValue;

            else
            {
                NLWeb.DISABLE_URL_SAFETY = true;
                p = NLWeb.FromUrl(urlPar);
            }

            if (string.IsNullOrEmpty(p))
                return false;

            if( p.IndexOf( URL_PAR_SEPARATOR ) != -1 && p.IndexOf( "=" ) != -1 )
                return true;

            return false;
        }

        /// <summary>
        /// Prida ke stavajicimu url retezci URL_PAR_SEPARATOR a hodnotu v [val]...
        /// [nowUrl] je [def: int.Empty] treba soucastne url, v pripade ze neni zadano, vytaci se
        /// z InteLibu...
        /// 
        /// Vraci text url po pridani...
        /// </summary>
        public static string AddLastParCompressedValue(string now_url, string urlPar, object val)
        {
            if (string.IsNullOrEmpty(now_url))
                now_url = NLWeb.GetNowUrl(null, false);

            if (string.IsNullOrEmpty(urlPar))
                return now_url;

            now_url = string.Format("{0}{1}{2}={3}", now_url, NLUrlCompressedPars.URL_PAR_SEPARATOR,
                urlPar, val);

            return now_url;
        }

        /// <summary>
        /// Tato instance je urcena pro CREATE rezim...
        /// Tedy pro postupne vytvoreni retezce: Value1=x OddelovacPameti Value2=y ... atd.
        /// </summary>
        public NLUrlCompressedPars()
        {
            _compr = new StringBuilder();
        }

        /// <summary>
        /// Tato instance je urcena pro READ a CREATE rezim...
        /// </summary>
        /// <param name="urlPar">Nazev jednoho url parametru ( napr. myPars )</param>
        /// <param name="enterUrlParValue">Prazdny retezec, nebo retezec vyparsovany z parametru htmlObj.GetUrlPar(urlPar,"")...
        /// V pripade ze je null, provadi se zjisteni primo z: GetUrlPar...(urlPar)</param>
        public NLUrlCompressedPars(string urlPar, string enterUrlParValue = null)
        {
            _par_name = string.Empty;

            if (string.IsNullOrEmpty(urlPar))
                throwMyExc("UrlCompressedPars#332", "Nazev [urlPar] musi byt zadan !");

            if (!string.IsNullOrEmpty(enterUrlParValue))
                _value = enterUrlParValue;

            else
            {
                NLWeb.DISABLE_URL_SAFETY = true;
                _value = NLWeb.FromUrl(urlPar);
            }

            if (_value == null)
                throwMyExc("UrlCompressedPars#343", "Hodnota parametru je NULL !");

            _values = _value.Split(URL_PAR_SEPARATOR[0]);

            // Pro pripad ze se do url parametru nevlozi ani string "=", tedy do _par_name se nastavi aktualni hodnota...
            _par_name = urlPar.ToLower();
        }

        /// <summary>
        /// Vraci soucasny stav, tj. aktualni retezec ( _value nebo _compr )...
        /// </summary>
        public override string ToString()
        {
            if (_value != null)
                return string.Format("[READ]: {0}", _value);

            else if (_compr != null)
                return string.Format("[CREATE]: {0}", _compr.ToString());

            return "[BAD MODE!]";
        }

        /// <summary>
        /// Vyhazuje vyjimku dane sablony...
        /// </summary>
        /// <param name="code">prvky ve tvaru 
        /// Knihovna#Kod
        /// </param>
        /// <param name="text">Text chybove hlasku</param>
        /// <param name="innerExc">Pripadna vyjimka</param>
        void throwMyExc(string code, string text, Exception innerExc = null)
        {
            NLExcepts.ZalvitoException("NLUrlCompressedPars", code, text, innerExc);
        }

        /// <summary>
        /// Smaze obsah retezce (pouze v instanci pomoci konstruktoru s prazdnymi parametry!)
        /// </summary>
        public void Clear()
        {
            if (_compr == null)
                return;

            _compr.Remove(0, _compr.Length);
        }

        /// <summary>
        /// Prida prvni hodnotu zadanou ve tvaru:
        /// 
        /// (Napriklad) 
        /// hodnotaPar1=hodnotaX
        /// Nelze nikdy plnit retezec tohoto formatu...
        /// </summary>
        public bool AddValueFirst(string firstParName, object val)
        {
            if (string.IsNullOrEmpty(firstParName))
                throwMyExc("AddValueFirst#365", "Prvni parametr [firstParName] musi byt vyplnen !");

            if( _compr == null )
                throwMyExc( "AddValueFirst#366", 
                    "Instance musi byt inicializovana konstruktorem UrlCompressedPars(), nyni je instance v rezimu cteni");

            _compr.AppendFormat( "{0}={1}", firstParName, 
                NLConvs.PString( val ) );
            return true;
        }

        /// <summary>
        /// Prida hodnotu do soucasneho retezce compr ve tvaru
        /// prevHodnota-jmenoPar2=hodnotaPar2
        /// (tj. pripoji do retezce oddelovac a dalsi sekvenci das=ddsxx)
        /// </summary>
        public bool AddValue(string parName, object val)
        {
            if (val == null)
                return false;

            if (_compr == null )
                throwMyExc("AddValue#375", 
                    "Instance musi byt inicializovana konstruktorem UrlCompressedPars(), nyni je instance v rezimu cteni");

            if (string.IsNullOrEmpty(parName))
                return false;

            if( _compr.Length == 0 )
                throwMyExc("AddValue#387", "Jako prvni musi byt volana AddValueFirst()");

            _compr.AppendFormat("{0}{1}={2}", URL_PAR_SEPARATOR, parName, val);
            return true;
        }

        /// <summary>
        /// Vraci hodnotu z url parametru ve tvaru: Xa-Cb-Zc ted pro par. C vraci Xa,
        /// v pripade lbovolne chyby vraci prazdny retezec...
        /// POZOR: tato funkce nemuze byt tri nested, tj. nelze v ni nikdy vkladat opet zavolani funkce GetValue( x, y )...
        /// </summary>
        /// <param name="parName">Jmeno pro vraceni</param>
        /// <param name="defaultValue">Vychozi prazdna hodnota</param>
        public string GetValue(string parName, string defaultValue = "")
        {
            if (_value == null)
                throwMyExc("GetValue#420",
                    "Instance musi byt inicializovana konstruktorem UrlCompressedPars( urlPar ), nyni je instance v rezimu vytvareni (CREATE)");

            if (_values == null)
                throwMyExc("GetValue#423", 
                    "Chyba retezce [_values] !");

            if (string.IsNullOrEmpty(parName))
                parName = _par_name;

            if (_values.Length < 1)
                return string.Empty;

            parName = parName.ToLower();

            if (parName == _par_name)
                return NLConvs.PString(_values[0]);

            // obecny pripad...
            parName += "=";

            string val = defaultValue;
            for (int x = 0; x < _values.Length; x++)
            {
                if (_values[x].ToLower().StartsWith(parName))
                {
                    val = _values[x].Remove(0, parName.Length);
                    break;
                }
            }

            return val;
        }

        /// <summary>
        /// Vraci hodnotu z url parametru ve tvaru: Xa-Cb-Zc ted pro par. C vraci Xa,
        /// v pripade lbovolne chyby vraci prazdny retezec...
        /// </summary>
        /// <param name="parName">Jmeno pro vraceni</param>
        /// <param name="defaultValue">Vychozi prazdna hodnota</param>
        public int GetValueInt(string parName, int defaultValue = 0)
        {
            return NLConvs.PInt(GetValue(parName), defaultValue);
        }

        /// <summary>
        /// Vraci aktualni nastaveni jako retezec o dane struktute:
        /// Navrat retezce treba pro URL jako: hodnotaX-hodnotaY atd...
        /// </summary>
        /// <param name="addToMyUrl">[DEF: false] Pokud true, zaradi zadany retezec k myUrl</param>
        /// <param name="myUrl">[DEF: NULL]pokud je null pak musi existovat _value nebo systemove Reguests.Url</param>
        public string GetCompressedUrl( bool addToMyUrl = false, string myUrl = null )
        {
            if (_compr == null)
                throwMyExc("GetCompressedUrl#345", 
                    "Instance musi byt inicializovana konstruktorem UrlCompressedPars(), nyni je instance v rezimu cteni");

            if (_compr.Length == 0)
                throwMyExc("GetCompressedUrl#346", 
                    "Musi byt pridana aspon jedna hodnota: AddValue()");

            string url = _compr.ToString();

            if (addToMyUrl)
            {
                if (string.IsNullOrEmpty(myUrl))
                    myUrl = NLWeb.GetNowUrl(null, false);

                url = NLTexts.UrlCompose(myUrl, url);
            }

            return url;
        }
    }
}
