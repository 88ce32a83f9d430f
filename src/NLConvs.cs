using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZalviTo
{
	/// <summary>
	/// Třída slouží pro konvertování hodnot
	/// </summary>
	public class NLConvs : ZalvitoExceptions
	{
        #region --- additional hotfixing variables

        static public string __DecimalParseCharFrom = ".";
        static public string __DecimalParseCharTo = ",";
 
        #endregion



        /***************************************************************************************************************/

        #region --- NLConvs sub-class

        // public variables

        /// <summary>
        /// Datumový formát pro převod
        /// </summary>
        public static string DateTimeParseFormat
        {
            get => dateTimeParseFormat;
            set
            {
                if (dtpf_backup == string.Empty) { dtpf_backup = value; }
                dateTimeParseFormat = value;
            }
        }
        #region ----- private variables -----

        private static string dateTimeParseFormat = "dd.MM.yyyy";
        private static string dtpf_backup = string.Empty;

        /// <summary>
        /// Datumový formát, který byla po převodu data detekován
        /// </summary>
        public static CultureInfo DateTimeRecognized = null;

        private static bool detected_FP = false;

        /// <summary>
        /// Obsahuje znak desetinné čárky dle systému detekovaný.
        /// </summary>
        private static string symbolFP = ",";

        private static bool date_recognized = false;
        #endregion

        /// <summary>
        /// Kódování používané při převodu textu do a z base64
        /// </summary>
        public static Encoding SetEncodingBase64 = Encoding.UTF8;

        /// <summary>
        /// Resetuje parsovací formát data do výchozích hodnot.
        /// </summary>
        public static void ResetDateTimeParseFormat()
        {
            if (dtpf_backup == string.Empty) { return; }
            dateTimeParseFormat = dtpf_backup;
        }

        /// <summary>
        /// Vrátí typ objektu, nebo typu - teda [ T ] v případě, že objekt je null.
        /// Funguje pouze pokud je tato funkce volána přímo v aplikaci.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Type GetObjectType<T>(T obj)
        {
            Type rv = null;
            if (obj == null)
                rv = typeof(T);
            else
                rv = obj.GetType();
            return rv;
        }

        static private void autoDetectFP()
        {
            if (detected_FP) { return; }

            string tst = "123.456";
            float tf = 0;
            if (float.TryParse(tst, NumberStyles.Float, CultureInfo.CurrentCulture, out tf))
            { symbolFP = "."; }
            else if (float.TryParse("123,456", out tf))
            { symbolFP = ","; }
            else
            { symbolFP = string.Empty; }

            if (symbolFP != string.Empty) detected_FP = true;
        }

        /// <summary>
        /// Vrátí symbol desetinné čárky v systému
        /// v případě neúspěchu vrátí prázdný řetězec
        /// </summary>
        public static string AutodetectFloatingPoint()
        {
            detected_FP = false;
            autoDetectFP();
            return symbolFP;
        }
        #region --- konverze čísel ---

        /// <summary>
        /// Obsoletní záležitost, používá se <see cref="PDecimal"/> s parametrem true.
        /// </summary>
        /// <param name="cislo"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        [Obsolete("Use PDecimal()", true)]
        public static decimal PDecimalSafe(Object cislo, decimal def = 0)
        { return PDecimal(cislo, def); }


        /// <summary>
        /// Provede konverzi čísla na požadovaný typ, při chybě vrací zadané konst
        /// </summary>
        /// <param name="cislo">Číslo k převedení</param>
        /// <param name="def">Výchozí hodnota při nepřevoditelnosti</param>
        /// <returns>Zkonvertované číslo</returns>
        public static decimal PDecimal(Object cislo, decimal def = 0)
        {
            if (cislo == null) { return def; }
            string szc = cislo.ToString();
            if (szc == string.Empty) { return def; }

            autoDetectFP();
            szc = szc.Replace(",", symbolFP).Replace(".", symbolFP);

            decimal vysl = def;
            if (!decimal.TryParse(szc, out vysl)) { vysl = def; }
            return vysl;
        }

        [Obsolete("Use PFloat()", true)]
        public static float PFloatSafe(Object cislo, float def = 0)
        { return PFloat(cislo, def); }

        /// <summary>
        /// Provede konverzi čísla na požadovaný typ, při chybě vrací zadané konst
        /// </summary>
        /// <param name="cislo">Číslo k převedení</param>
        /// <param name="def">Výchozí hodnota při nepřevoditelnosti</param>
        /// <returns>Zkonvertované číslo</returns>
        public static float PFloat(Object cislo, float def = 0)
        {
            if (cislo == null) { return def; }
            string szc = cislo.ToString();
            if (szc == string.Empty) { return def; }

            autoDetectFP();
            szc = szc.Replace(",", symbolFP).Replace(".", symbolFP);

            float vysl = def;
            if (!float.TryParse(szc, out vysl)) { vysl = def; }
            return vysl;
        }


        [Obsolete("Use PDouble()", true)]
        public static double PDoubleSafe(Object cislo, double def = 0)
        { return PDouble(cislo, def); }

        /// <summary>
        /// Provede konverzi čísla na požadovaný typ, při chybě vrací zadané konst
        /// </summary>
        /// <param name="cislo">Číslo k převedení</param>
        /// <param name="def">Výchozí hodnota při nepřevoditelnosti</param>
        /// <returns>Zkonvertované číslo</returns>
        public static double PDouble(Object cislo, double def = 0)
        {
            if (cislo == null) { return def; }
            string szc = cislo.ToString();
            if (szc == string.Empty) { return def; }

            autoDetectFP();
            szc = szc.Replace(",", symbolFP).Replace(".", symbolFP);

            double vysl = def;
            if (!double.TryParse(szc, out vysl)) { vysl = def; }
            return vysl;
        }


        [Obsolete("Use PInt()", true)]
        public static int PIntSafe(Object cislo, int def = 0)
        { return PInt(cislo, def); }

        /// <summary>
        /// Provede konverzi čísla na požadovaný typ, při chybě vrací zadané konst
        /// </summary>
        /// <param name="cislo">Číslo k převedení</param>
        /// <param name="def">Výchozí hodnota při nepřevoditelnosti</param>
        /// <returns>Zkonvertované číslo</returns>
        public static int PInt(Object cislo, int def = 0)
        {
            if (cislo == null) { return def; }
            string szc = cislo.ToString();
            if (szc == string.Empty) { return def; }

            int vysl = def;
            if (!Int32.TryParse(szc, out vysl)) { vysl = def; }
            return vysl;
        }


        [Obsolete("Use PLong()", true)]
        public static long PLongSafe(Object cislo, long def = 0)
        { return PLong(cislo, def); }

        /// <summary>
        /// Provede konverzi čísla na požadovaný typ, při chybě vrací zadané konst
        /// </summary>
        /// <param name="cislo">Číslo k převedení</param>
        /// <param name="def">Výchozí hodnota při nepřevoditelnosti</param>
        /// <returns>Zkonvertované číslo</returns>
        public static long PLong(Object cislo, long def = 0)
        {
            if (cislo == null) { return def; }
            string szc = cislo.ToString();
            if (szc == string.Empty) { return def; }

            long vysl = def;
            if (!Int64.TryParse(szc, out vysl)) { vysl = def; }
            return vysl;
        }


        [Obsolete("Use PBool()", true)]
        public static bool PBoolSafe(Object cislo, bool def = false)
        { return PBool(cislo, def); }
        /// <summary>
        /// Provede konverzi čísla na požadovaný typ, při chybě vrací zadané konst
        /// </summary>
        /// <param name="cislo">Číslo k převedení</param>
        /// <param name="def">Výchozí hodnota při nepřevoditelnosti</param>
        /// <returns>Zkonvertované číslo</returns>
        public static bool PBool(Object cislo, bool def = false)
        {
            if (cislo == null) { return def; }
            string szc = cislo.ToString();
            if (szc == string.Empty) { return def; }

            if (Int32.TryParse(szc, out int n)) { return n > 0; }

            bool vysl = def;
            if (!Boolean.TryParse(szc, out vysl)) { vysl = def; }
            return vysl;
        }


        [Obsolete("Use PByte()", true)]
        public static byte PByteSafe(Object cislo, byte def = 0)
        { return PByte(cislo, def); }
        /// <summary>
        /// Provede konverzi čísla na požadovaný typ, při chybě vrací zadané konst
        /// </summary>
        /// <param name="cislo">Číslo k převedení</param>
        /// <param name="def">Výchozí hodnota při nepřevoditelnosti</param>
        /// <returns>Zkonvertované číslo</returns>
        public static byte PByte(Object cislo, byte def = 0)
        {
            if (cislo == null) { return def; }
            string szc = cislo.ToString();
            if (szc == string.Empty) { return def; }

            byte vysl = def;
            if (!byte.TryParse(szc, out vysl)) { vysl = def; }
            return vysl;
        }


        /// <summary>
        /// Převede celé číslo do byte tak, aby nedocházelo k chybám, při převodu.
        /// </summary>
        /// <param name="cislo">Číslo, ke konverzi</param>
        /// <returns>Byte</returns>
        public static byte ToByte(int cislo)
        {
            if (cislo < 0) { cislo = 0; }
            if (cislo > 0xFF) { cislo = 0xFF; }
            return (byte)cislo;
        }

        [Obsolete("Use PDateTime()", true)]
        /// <summary>
        /// Obsoletní funkce. Použijte PDateTime(datum);
        /// </summary>
        public static DateTime PDateTimeSafe(Object datum)
        {
            if (datum == null)
                return DateTime.MinValue;

            return PDateTime(datum, DateTime.MinValue);
        }

        /// <summary>
        /// Provede konverzi čísla na požadovaný typ
        /// </summary>
        /// <param name="datum">Datum ke konverzi</param>
        /// <returns>Výsledek</returns>        
        public static DateTime PDateTime(Object datum)
        {
            if (datum == null)
                return DateTime.MinValue;

            return PDateTime(datum, DateTime.MinValue);
        }
        /// <summary>
        /// Provede konverzi na zadaný typ datumu
        /// </summary>
        /// <param name="datum">Datum ke konverzi</param>
        /// <param name="def">defaultní datum</param>
        /// <returns></returns>
        public static DateTime PDateTime(Object datum, DateTime def)
        {
            if (datum == null)
                return def;

            DateTime tdt = def;
            if (!DateTime.TryParse(datum.ToString(), out tdt))
            {
                tdt = def;

                if (!date_recognized)
                {
                    CultureInfo inlIp = new CultureInfo(CultureInfo.CurrentCulture.LCID);
                    inlIp.DateTimeFormat.ShortDatePattern = dateTimeParseFormat;
                    if (DateTime.TryParse(datum.ToString(), inlIp, DateTimeStyles.None, out tdt))
                    {
                        DateTimeRecognized = inlIp;
                        date_recognized = true;
                    }
                    else { tdt = def; }
                }
                else if (!DateTime.TryParse(datum.ToString(), DateTimeRecognized, DateTimeStyles.None, out tdt))
                { tdt = def; }

            }
            return tdt;
        }

        #endregion

        #region --- Knihové HELP funkce ---        

        [Obsolete("USe NLTexts.GetTime()", true)]
        /// <summary>
        /// Převede časový údaj do slovního vyjádření
        /// </summary>
        /// <param name="withSecs">Definuje zda do času zahrnout pozici sekund</param>
        public static string GetTime(TimeSpan cas, bool withSecs = false)
        { return NLTexts.GetTimeHMS(cas, withSecs); }

        /// <summary>
        /// Vrátí String z hodnoty objektu (nikdy se nevrací null)
        /// </summary>
        /// <param name="obj">Návratový objekt</param>
        public static string PString(Object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return string.Empty;

            return obj.ToString();
        }


        /// <summary>
        /// Vrátí String z hodnoty objektu
        /// </summary>
        /// <param name="obj">Návratový objekt</param>
        /// <param name="defaulVal">Výchozí hodnota není-li přednastavena</param>
        public static string PString(Object obj, string defaulVal)
        {
            if (obj == null || obj == DBNull.Value)
                return defaulVal;

            return obj.ToString();
        }

        /// <summary>
        /// Převede string na zadaný Enum
        /// </summary>
        /// <param name="enumType">pomocí typeof(EnumType)</param>
        /// <param name="enumText">text enumu, který se má převést na enum</param>
        /// <param name="defaultValue">Výchozí hodnota, pokud převod selže</param>
        /// <returns>objekt <see cref="object"/> hodnoty v enumu</returns>
        public static object PEnum(Type enumType, object enumText, object defaultValue = null)
        {
            object ret = defaultValue;
            try // jakákoliv chyba, chceme defaultní hodnotu, proto try....
            {
                ret = Enum.Parse(enumType, PString(enumText), true);
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Metoda pro získání více než jednoho enumu z textu, jako př.
        /// z textu "CliEvent,srrEvent,Value6" je zde výsledek [srrEvent,Value6]
        /// </summary>
        /// <param name="typeEnum">Typ enumu, i polí tohto enumu</param>
        /// <param name="enumList">Text zdroje</param>
        /// <param name="defaultValue">Výchozí hodnota pro custom result</param>
        /// <param name="enumSeparator">Separátor pro rozdělovaní zdrojů</param>
        public static object[] PEnumMulti(Type typeEnum, string enumList, string defaultValue = null, char enumSeparator = ',')
        {
            List<object> en = new List<object>();
            string[] sr = enumList.Split(enumSeparator);
            object tempEnum = null;

            foreach (string onstr in sr)
            {
                tempEnum = defaultValue;

                try { tempEnum = Enum.Parse(typeEnum, onstr, true); }
                catch { tempEnum = null; }

                if (tempEnum != null)
                {
                    en.Add(tempEnum);
                }
            }

            return en.ToArray();
        }

        /// <summary>
        /// Převede text s čísly na pole čísel, rozoznává oddělovací znak
        /// </summary>
        /// <param name="stringInts">Text k rozdělení/převedení</param>
        /// <param name="separator">Oddělovací znak, vývhodný je znak ,</param>
        public static int[] GetIntsFromStr(string stringInts, char separator = ',')
        {
            if (string.IsNullOrEmpty(stringInts)) { return new int[1]; }

            ZalvitoExceptions.EXC_Clear();
            stringInts = stringInts.Replace(" ", "");
            string[] pidArray = stringInts.Split(separator);
            int[] pid = new int[pidArray.Length];
            int i = 0;
            try
            {
                foreach (string item in pidArray)
                { pid[i++] = int.Parse(item); }
            }
            catch (Exception exc)
            { ZalvitoExceptions.EXC_Save(exc); }

            return pid;
        }

        /// <summary>
        /// Převede text s čísly na pole čísel, rozoznává oddělovací znak
        /// </summary>
        /// <param name="stringBytes">Text k rozdělení/převedení</param>
        /// <param name="separator">Oddělovací znak, vývhodný je znak ,</param>
        public static byte[] GetBytesFromStr(string stringBytes, char separator = ',')
        {
            if (string.IsNullOrEmpty(stringBytes)) { return new byte[1]; }

            ZalvitoExceptions.EXC_Clear();
            stringBytes = stringBytes.Replace(" ", "");
            string[] bidArray = stringBytes.Split(separator);
            int i = 0;
            byte[] bid = new byte[bidArray.Length];
            try
            {
                foreach (string item in bidArray)
                { bid[i++] = byte.Parse(item); }
            }
            catch (Exception exc)
            { ZalvitoExceptions.EXC_Save(exc); }

            return bid;
        }

        /// <summary>
        /// Vrátí číslo v nezaokrouhleném tvaru v požadavaném tvaru pro databáze SQL
        /// </summary>
        /// <param name="f">Číslo</param>
        /// <returns></returns>
        public static string GetSafeFloat(double f)
        { return f.ToString().Replace(",", "."); }

        /// <summary>
        /// Vrátí číslo v nezaokrouhleném tvaru v požadavaném tvaru pro databáze SQL
        /// </summary>
        /// <param name="f">Číslo</param>
        /// <returns></returns>
        public static string GetSafeFloat(Object doubleObject, double defaultValue = 0.0F)
        {
            return PDouble(doubleObject, defaultValue).ToString().Replace(",", ".");
        }

        /// <summary>
        /// Prohledá daný text a vrátí z něj první číslo
        /// </summary>
        /// <param name="text">Text k rozeznání</param>
        /// <param name="with_float">Povolí převod desetinného čísla</param>
        /// <param name="defVal">Návratová hodnota v případě chybné extrakce</param>        
        public static float GetNumberFromStr(string text, bool with_float, float defVal)
        {
            if (string.IsNullOrEmpty(text)) { return defVal; }
            StringBuilder vysl = new StringBuilder();

            float nvel = 0;
            bool dig = false;
            char c = ' ';
            bool dot = false;

            for (int i = 0; i < text.Length; i++)
            {
                c = text[i];
                if (dig == false)
                {
                    if (Char.IsDigit(c) || c == '-')
                    {
                        dig = true;
                    }
                }
                else
                {
                    bool finish = false;
                    if (!Char.IsDigit(c)) { finish = true; }

                    if (with_float && !dot)
                    {
                        if (c == ',' || c == '.')
                        {
                            dot = true;
                            finish = false;
                        }
                    }

                    if (finish) { dig = false; break; }
                }

                if (dig) { vysl.Append(text[i]); }
            }

            if (with_float)
            { nvel = PFloat(vysl, defVal); }
            else
            { nvel = PInt(vysl, (int)defVal); }

            return nvel;
        }

        /// <summary>
        /// Rozdělí spojitý text (hodnoty v kolekci) ve tvaru číslo oddělovací znak číslo ... ve tvaru 15,1,5 do pole celých celých čísel.
        /// </summary>
        /// <param name="items_col">Kolekce s textovými hodnotami</param>
        /// <param name="defaultValues">Defaultní hodnota</param>        
        /// <returns></returns>
        public static int[] GetIntsFrom(System.Collections.ArrayList items_col, int defaultValues = 0)
        {

            if (items_col == null) { return new int[0]; }
            int[] vysl = new int[items_col.Count];
            for (int i = 0; i < items_col.Count; i++)
            { vysl[i] = PInt(items_col[i], defaultValues); }
            return vysl;

        } // and method

        /// <summary>
        /// Převede list čísel na text, mezi čísly je zařazen daný text jako oddělovací znak.
        /// </summary>
        /// <param name="pole">Pole k převedení, slouží k zařazení do SQL dotazu</param>
        /// <param name="separator">Je daný oddělovač. Standardně ','</param>
        /// <returns></returns>
        public static string IntArrayToString(int[] pole, string separator = ",")
        {
            if ((pole == null) || (pole.Length == 0)) { return string.Empty; }
            if (separator == null) { separator = string.Empty; }

            StringBuilder rets = new StringBuilder();
            foreach (int item in pole)
            {
                rets.AppendFormat("{0}{1}", item, separator);
            }

            string retfs = rets.ToString();
            if (retfs.Length > 0) { retfs = NLTexts.RemoveEnd(retfs, separator.Length); }

            return retfs;
        } // and func

        /// <summary>
        /// Převede list čísel na text, mezi čísly je zařazen daný text jako oddělovací znak.
        /// </summary>
        /// <param name="pole">Pole k převedení, slouží k zařazení do SQL dotazu</param>
        /// <param name="separator">Je daný oddělovač. Standardně ','</param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] pole, string separator = ",")
        {
            if ((pole == null) || (pole.Length == 0)) { return string.Empty; }
            if (separator == null) { separator = string.Empty; }

            StringBuilder rets = new StringBuilder();
            foreach (int item in pole)
            {
                rets.AppendFormat("{0}{1}", item, separator);
            }

            string retfs = rets.ToString();
            if (retfs.Length > 0) { retfs = NLTexts.RemoveEnd(retfs, separator.Length); }

            return retfs;
        } // and func

        /// <summary>
        /// Převede číslo do šestnáctkové soustavy
        /// </summary>
        /// <param name="cislo">číslo k převodu</param>
        public static string ToHexaNumber(uint cislo)
        { return cislo.ToString("X"); }

        /// <summary>
        /// Převede číslo do šestnáctkové soustavy
        /// </summary>
        /// <param name="cislo">číslo k převodu</param>
        public static string ToHexaNumber(int cislo)
        {
            return cislo.ToString("X");
        }

        /// <summary>
        /// Převede šestnáctkové číslo na desítkovou reprezentaci
        /// </summary>
        /// <param name="hexa">Šestnáctkové číslo</param>
        public static int ToIntFromHexa(string hexa)
        {
            if (hexa == null) { return 0; }
            return Convert.ToInt32(hexa, 16); ;
        }


        /// <summary>
        /// Převede string klíč do podoby base64
        /// </summary>
        /// <param name="toEncode">klíč k encodování</param>
        public static string StringTo64(string toEncode)
        {
            if (toEncode == null) { return string.Empty; }
            return Convert.ToBase64String(SetEncodingBase64.GetBytes(toEncode));
        }

        /// <summary>
        /// Převede string base64 klíč zpět do textu
        /// </summary>
        /// <param name="encodedData">klíč k decodování</param>
        public static string StringFrom64(string encodedData)
        {
            if (encodedData == null) { return string.Empty; }
            byte[] todecode_byte = Convert.FromBase64String(encodedData);
            return SetEncodingBase64.GetString(todecode_byte);
        }


        /// <summary>
        /// Privátní proměnná sloužící ke konverzi do římských čísel
        /// </summary>
        static private int[] _rmn_values = new int[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        /// <summary>
        /// Privátní proměnná sloužící ke konverzi do římských čísel
        /// </summary>
        static private string[] _rmn_numerals = new string[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        /// <summary>
        /// Privátní enum sloužící ke konverzi do římských čísel
        /// </summary>
        private enum RomanDigit { I = 1, V = 5, X = 10, L = 50, C = 100, D = 500, M = 1000 }

        /// <summary>
        /// Prevede zadané arabské číslo do římského číselného zápisu
        /// </summary>
        /// <param name="cislo">číslo pro konverzi</param>
        public static string IntToRoman(int cislo)
        {
            if ((cislo < 0) || (cislo > 3999)) { return string.Empty; }
            if (cislo == 0) { return "N"; }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < _rmn_values.Length; i++)
                while (cislo >= _rmn_values[i])
                {
                    cislo -= _rmn_values[i];
                    builder.Append(_rmn_numerals[i]);
                }
            return builder.ToString();
        }


        /// <summary>
        /// Převede zadaný římský zápis na arabské číslo
        /// </summary>
        /// <param name="roman">Řetězec s římským číslem</param>
        /// <returns>Pokud se konverze nezdaří, vrací int.MinValue</returns>
        public static int RomanFromInt(string roman)
        {
            if (roman == null) { return 0; }
            roman = roman.ToUpper().Trim();

            if (roman == "N") { return 0; }

            if ((roman.Split('V').Length > 2) || (roman.Split('L').Length > 2) || (roman.Split('D').Length > 2))
                return int.MinValue;

            int count = 1; char lastChar = 'Z';

            foreach (char c in roman)
            {
                if ("IVXLCDM".IndexOf(c) == -1) { return int.MinValue; }

                if (c == lastChar)
                {
                    count++;
                    if (count == 4) { return int.MinValue; }
                }
                else
                {
                    count = 1;
                    lastChar = c;
                }
            }

            int pos = 0;
            var lst = new List<int>();
            int maxV = 1000;
            int val = 0;
            while (pos < roman.Length)
            {
                char letter = roman[pos];
                val = (int)Enum.Parse(typeof(RomanDigit), letter.ToString());

                if (val > maxV) { return int.MinValue; }


                int nextVal = 0;
                if (pos < (roman.Length - 1))
                {
                    char nextC = roman[pos + 1];
                    nextVal = (int)Enum.Parse(typeof(RomanDigit), nextC.ToString());

                    if (nextVal > val)
                    {
                        if (("IXC".IndexOf(letter) == -1) ||
                            (nextVal > (val * 10)) ||
                            (roman.Split(letter).Length >= 4))
                            return int.MinValue;

                        maxV = (val - 1);
                        val = nextVal - val;
                        pos++;
                    }
                }

                lst.Add(val);
                pos++;
            } // and while cycle

            for (int ax = 0; ax < (lst.Count - 1); ax++)
            {
                if (lst[ax] < lst[ax + 1]) { return int.MinValue; }
            }

            int retv = 0;
            foreach (var itm in lst) { retv += itm; }

            return retv;
        }

        /// <summary>
        /// Provede konverzi textu ze Schránky - k výstupům, které mají na vstupu problém s konverzí
        /// Enkódování by mělo být pro výstupy správné.
        /// </summary>
        /// <param name="text">text ze schránky</param>
        /// <returns></returns>
        public static string ClipboardTextConversion(string text)
        {
            if (text == null) { return string.Empty; }
            Encoding srcEnc = System.Text.Encoding.Default;
            Encoding dstEnc = System.Text.Encoding.UTF8;
            byte[] srcBytes = srcEnc.GetBytes(text);
            return dstEnc.GetString(srcBytes);
        } // and def

        /// <summary>
        /// Převede memory stream do bytového pole.
        /// </summary>
        /// <param name="stream">Stream zdroj</param>
        /// <param name="disposeStream">Zda má být stream po dokončení konverze zlikvidován</param>
        [Obsolete("Use NLMemory.MemStreamToBytes()")]
        public static byte[] MemStreamToBytes(Stream stream, bool disposeStream)
        {
            return NLMemory.MemStreamToBytes(stream, disposeStream);
        }

        /// <summary>
        /// Převede bytové pole do memory streamu
        /// </summary>        
        /// <param name="buffer">Bytes [] s daty</param>
        [Obsolete("Use NLMemory.MemStreamFromBytes()")]
        public static Stream MemStreamFromBytes(byte[] buffer)
        {
            return NLMemory.MemStreamFromBytes(buffer);
        }



        #endregion

    } // and class

    #endregion
} // and namespace
