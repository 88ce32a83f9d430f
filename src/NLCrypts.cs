using System;
using System.Text;

using System.Security.Cryptography;

using System.IO;
using System.Security;

namespace ZalviTo
{
    /// <summary>
    /// Třída zajišťující šifrování i dešifrování řetězců
    /// </summary>
    public class NLCrypts
    {
        /***** CONSTANTS ******/

        public static bool USE_RANDOMING_CODE = false;

        /// <summary>
        /// Příklad klíče
        /// </summary>
        public const string ExampleKey = "<3DES-KEY-BASE64>";

        /// <summary>
        /// Privátní rnd proměnná
        /// </summary>
        static Random rnd = null;

        /// <summary>
        /// Privátní konstanta ovC
        /// </summary>
        const int ovCount = 52;


        /***** Construcotrs *****/

        /// <summary>
        /// Vytvoří instanci třídy NLCrypts s defaultním kódem uvedeným v příkladu.
        /// </summary>
        public NLCrypts() : this(NLCrypts.ExampleKey) { }


        string myKey = NLCrypts.ExampleKey;
        /// <summary>
        /// Vektor použitý při kryptografické konverzi crypt/decrypt
        /// </summary>
        public string MyVector = "j3ksd72kAj3=";
        /// <summary>
        /// Kódování textového řetězce při převodu crypt/decrypt
        /// </summary>
        public string MyEncoding = string.Empty;

        /// <summary>
        /// Vytvoří instanci objektu NLCrypts s daným kódem pro šifrování, není-li zadán defaultní kód je udán v objektu.
        /// </summary>
        /// <param name="cryptKey">šifrovací kód</param>
        public NLCrypts(string cryptKey)
        {
            myKey = cryptKey;
        }

        /// <summary>
        /// Převede string do MD5 hash formátu
        /// </summary>
        /// <param name="input">Vstupní řetězec</param>        
        public static string CreateMD5Hash(string input)
        {
            MD5 md5Hash = MD5.Create();
            byte[] data = Encoding.ASCII.GetBytes(input);
            byte[] hash = md5Hash.ComputeHash(data);
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            { builder.Append(hash[i].ToString("X2")); }

            return builder.ToString();
        }

        /// <summary>
        /// Provede input hash na textovém řetězci
        /// </summary>
        /// <param name="text">Vstupní řetězec</param>        
        public static int GetHashCode(string text)
        {
            if (string.IsNullOrEmpty(text)) { return 0; }

            int sum = 1;
            int val = 0;
            for (int i = 0; i < text.Length; i++)
            {
                val = text[i] - 32;
                val = (val * (i + 1)) + i;
                sum *= val;
            }

            return sum;
        }

        /// <summary>
        /// Provede input has na bytech
        /// </summary>
        /// <param name="bytes">Vstupní pole bytes</param>        
        public static int GetHashCode(byte[] bytes)
        {
            if ((bytes == null) || (bytes.Length == 0)) { return 0; }

            int sum = 1;
            int val = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                val = bytes[i] - 32;
                val = (val * (i + 1)) + i;
                sum *= val;
            }

            return sum;
        }

        /// <summary>
        /// Provede input hash na textovém řetězci
        /// </summary>
        /// <param name="text">Vstupní řetězec</param>        
        public static int ComputeHashCode(string text)
        { return GetHashCode(text); }

        /// <summary>
        /// Provede input hash na bytech
        /// </summary>
        /// <param name="bytes">Vstupní pole bytes</param>        
        public static int ComputeHashCode(byte[] bytes)
        { return GetHashCode(bytes); }

        /// <summary>
        /// Převede číslo do kódu AZ0123
        /// </summary>
        /// <param name="poz">Číslo k převodu</param>
        private static string ToAzCode(int poz)
        {
            string code = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return code[poz].ToString();
        }

        private static void DivideAZ(ref string az, ref int cislo)
        {
            string x = "";
            int number2 = cislo / 36;
            x = ToAzCode(cislo % 36);
            az = x + az;

            if (number2 > 35)
            {
                DivideAZ(ref az, ref number2);
                return;
            }

            if (number2 > 0)
            { az = ToAzCode(number2) + az; }
        }

        /// <summary>
        /// Převede byte pole do text řetězce
        /// </summary>
        /// <param name="pole">Byte pole</param>
        /// <returns>text s číslicemi od 0 do 255</returns>
        public static string ConvertArrToStr(byte[] pole)
        {
            StringBuilder nss = new StringBuilder();
            foreach (byte z in pole) { nss.Append(z); }
            return nss.ToString();
        }

        /// <summary>
        /// Převede číslo na text se znaky od 0-9 a A-Z diskrétní - nerovná se HEX - protože začíná čísly a nejede v tom logika tak jak u HEXA
        /// </summary>
        /// <param name="cislo">Číslo k převodu</param>
        public static string IntToAZ09(int cislo)
        {
            string az = string.Empty;
            int c = cislo;
            DivideAZ(ref az, ref c);
            return az;
        }

        /// <summary>
        /// Převede text s čísly od 000000 do 255255 na diskrétní text
        /// </summary>
        /// <param name="cislo">Řetězec k převodu</param>
        public static string StringToAZ09(string cislo)
        {
            int i = 0, ii = 0;
            StringBuilder rets = new StringBuilder();
            StringBuilder texts = new StringBuilder();

            do
            {
                rets.Append(cislo[i]);
                i++; ii++;
                if ((ii == 6) || (i == cislo.Length))
                {
                    texts.Append(IntToAZ09(int.Parse(rets.ToString())));
                    rets = new StringBuilder();
                    ii = 0;
                }
            } while (i < cislo.Length);

            return texts.ToString();
        }

        /// <summary>
        /// Převede bytové pole na text s čísly od 000000 do 255255 poté na diskrétní text
        /// </summary>
        /// <param name="cislo">Pole k převodu</param>
        /// <returns></returns>
        public static string StringToAZ09(byte[] cislo)
        {
            return StringToAZ09(ConvertArrToStr(cislo));
        }

        /// <summary>
        /// Převede textový řetězec s kódem A-Z0-9 na číselný odpovídající excelovskému formátu správnosti
        /// </summary>
        /// <param name="az">Text azkódu od A-Z0-9</param>
        public static int AZ09ToInt(string az)
        {
            int mocnina = 0;
            int vysledek = 0;
            int aktualni = 0;
            int lpoz = 0;
            az = az.ToUpper();

            for (int i = (az.Length - 1); i >= 0; i--)
            {
                char ch = az[i];
                if ((ch) >= 'A' && (ch <= 'Z')) { aktualni = (byte)ch - 65; }
                if ((ch) >= '0' && (ch <= '9')) { aktualni = (byte)ch - 22; }
                lpoz++;
                mocnina = (int)Math.Pow(36, lpoz - 1);
                vysledek += mocnina * aktualni;
            }
            return vysledek;
        }

        /// <summary>
        /// Převede číslo na text se znaky od A-Z a a-z diskrétní - nerovná se HEX - protože začíná čísly a nejede v tom logika tak jak u HEXA
        /// </summary>
        /// <param name="cislo">Číslo k převodu</param>
        public static string IntToAzaz(int cislo)
        {
            string az = string.Empty;
            int c = cislo;
            divideAZaz(ref az, ref c);
            return az;
        }

        private static string ToAzazCode(int poz)
        {
            string code = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            return code[poz].ToString();
        }

        private static void divideAZaz(ref string az, ref int cislo)
        {
            string x = "";
            int number2 = cislo / ovCount;

            x = ToAzazCode(cislo % ovCount);
            az = x + az;

            if (number2 > 51)
            {
                divideAZaz(ref az, ref number2);
                return;
            }

            if (number2 > 0)
            { az = ToAzazCode(number2) + az; }
        }

        /// <summary>
        /// Převede textový řetězec s kódem A-Za-z na číselný odpovídající excelovskému formátu správnosti
        /// </summary>
        /// <param name="az">Text azkódu od A-Za-z</param>
        private static int AZazToInt(string az)
        {
            int mocnina = 0;
            int vysledek = 0;
            int aktualni = 0;
            int lpoz = 0;

            for (int i = (az.Length - 1); i >= 0; i--)
            {
                char ch = az[i];
                if ((ch) >= 'A' && (ch <= 'Z')) { aktualni = (byte)ch - 65; }
                if ((ch) >= 'a' && (ch <= 'z')) { aktualni = (byte)ch - 71; }
                lpoz++;
                mocnina = (int)Math.Pow(ovCount, lpoz - 1);
                vysledek += mocnina * aktualni;
            }
            return vysledek;
        }

        private static bool AcceptChar(int znak)
        {
            return ((znak >= 65) && (znak <= 90)) || ((znak >= 97) && (znak <= 122));
        }

        private static bool IsSpecial(int znak)
        {
            return (znak >= 49) && (znak <= 57);
        }

        private static bool IsNula(int znak)
        {
            return znak == 48;
        }

        private static int CodingMech(int znak, int pozice)
        {
            return znak + 7;
        }

        private static int DecodingMech(int znak, int pozice)
        {
            return znak - 7;
        }

        private static int NextSpecial(string crypt, int start)
        {
            for (int i = start + 1; i < crypt.Length; i++)
            {
                int ch = crypt[i];
                if (IsSpecial(ch) || IsNula(ch)) { return i; }
            }
            return -1;
        }

        /// <summary>
        /// Převede string do zašifrované podoby
        /// </summary>
        /// <param name="original">Původní text v požadovaném kódování, převod na ansi</param>
        /// <returns>Zašifrovaný text k uložení kamkoliv</returns>
        public static string CryptOvString(string original)
        {
            if (string.IsNullOrEmpty(original)) { return string.Empty; }

            StringBuilder vysl = new StringBuilder();
            if (rnd == null) { rnd = new Random(); }
            bool paralel = false;

            bool rnd_pitch = USE_RANDOMING_CODE;

            int correct = original.Length % 7;
            int corready = 0;

            for (int i = 0; i < original.Length; i++)
            {
                int znak = original[i];
                znak = CodingMech(znak, i);

                if (AcceptChar(znak))
                {
                    if (paralel) { vysl.Append("0"); paralel = false; }
                    vysl.AppendFormat("{0}", (char)znak);
                }
                else
                {
                    int nPitch = 1;
                    if (rnd_pitch)
                    {
                        nPitch = (rnd.Next(9)) + 1;
                    }
                    else
                    {
                        corready++;
                        nPitch = correct + ((i + corready) % 5) + 1 + corready;
                        if (nPitch > 9)
                        {
                            nPitch = nPitch / 2;
                            corready = 0;
                        }
                    }
                    vysl.AppendFormat("{0}{1}", nPitch, IntToAzaz(znak));
                    paralel = true;
                }
            }// and while

            USE_RANDOMING_CODE = false;
            return vysl.ToString();
        }

        /// <summary>
        /// Převede zašifrovaný string zpět do původní podoby
        /// </summary>
        /// <param name="crypt">Zašifrovaný text</param>
        /// <returns>Původní text</returns>
        public static string DecryptOvString(string crypt)
        {
            if (string.IsNullOrEmpty(crypt)) { return string.Empty; }
            StringBuilder vysl = new StringBuilder();
            int corready = 0;

            for (int i = 0; i < crypt.Length; i++)
            {
                int znak = crypt[i];

                if (!IsNula(znak))
                {
                    if (IsSpecial(znak))
                    {
                        int next = NextSpecial(crypt, i);
                        if (next == -1) { next = crypt.Length; }
                        string hms = crypt.Substring(i + 1, next - i - 1);
                        znak = AZazToInt(hms); i += hms.Length;
                    }

                    znak = DecodingMech(znak, corready);
                    corready++;
                    vysl.AppendFormat("{0}", (char)znak);
                }
            }

            return vysl.ToString();
        }

        /// <summary>
        /// Kryptuje vstuní string do výstupu konverzí kryptografie
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <param name="key">Klíč přístupu</param>
        /// <returns>Výsledek ve 3DES kódování</returns>
        public string Crypt(string str, string key)
        { return Crypt(str, key, MyEncoding); }

        /// <summary>
        /// Kryptuje vstuní string do výstupu konverzí kryptografie
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <returns>Výsledek ve 3DES kódování</returns>
        public string Crypt(string str)
        { return Crypt(str, myKey, MyEncoding); }

        /// <summary>
        /// Kryptuje vstuní string do výstupu konverzí kryptografie s předdefinovanou znakovou sadou
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <param name="encoding">Řetězec popisující znakovou sadu kódování</param>
        /// <returns>Výsledek ve 3DES kódování</returns>
        public string CryptEnc(string str, string encoding)
        { return Crypt(str, myKey, encoding); }

        /// <summary>
        /// Dekryptuje vstuní string do výstupu konverzí kryptografie s předdefinovanou znakovou sadou
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <param name="encoding">Řetězec popisující znakovou sadu kódování</param>
        /// <returns>Výsledek konverze</returns>
        public string DecryptEnc(string str, string encoding)
        { return Decrypt(str, myKey, encoding); }


        /// <summary>
        /// Dekryptuje vstuní string do výstupu konverzí kryptografie
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <param name="key">Klíč přístupu</param>
        /// <returns>Výsledek konverze</returns>
        public string Decrypt(string str, string key)
        { return Decrypt(str, key, MyEncoding); }

        /// <summary>
        /// Dekryptuje vstuní string do výstupu konverzí kryptografie
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <returns>Výsledek konverze</returns>
        public string Decrypt(string str)
        { return Decrypt(str, myKey, MyEncoding); }



        /// <summary>
        /// Kryptuje vstuní string do výstupu konverzí kryptografie
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <param name="key">Klíč přístupu použitý pro ověření</param>
        /// <param name="encoding">Řetězec popisující znakovou sadu kódování</param>
        /// <returns>Výsledek ve 3DES kódování</returns>
        public string Crypt(string str, string key, string encoding)
        {
            if (string.IsNullOrEmpty(encoding)) { encoding = "Windows-1250"; }
            MemoryStream ms = new MemoryStream();

            TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
            provider.Key = System.Convert.FromBase64String(key);
            provider.IV = System.Convert.FromBase64String(MyVector);

            CryptoStream crStream = new CryptoStream(ms, provider.CreateEncryptor(), CryptoStreamMode.Write);
            byte[] tmp = Encoding.GetEncoding(encoding).GetBytes(str);

            crStream.Write(tmp, 0, tmp.Length);

            crStream.Flush(); crStream.Close();
            ms.Flush();

            string outp = Convert.ToBase64String(ms.ToArray());
            ms.Close(); return outp;
        }

        /// <summary>
        /// Dekryptuje vstuní string do výstupu konverzí kryptografie
        /// </summary>
        /// <param name="str">Vstupní text k překonvertování</param>
        /// <param name="key">Klíč přístupu použitý pro ověření</param>
        /// <param name="encoding">Řetězec popisující znakovou sadu kódování</param>
        /// <returns>Výsledek konverze</returns>        
        public string Decrypt(string str, string key, string encoding)
        {
            if (string.IsNullOrEmpty(encoding)) { encoding = "Windows-1250"; }
            string retval = string.Empty;
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(str));
                TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();

                provider.Key = Convert.FromBase64String(key);
                provider.IV = Convert.FromBase64String(MyVector);
                CryptoStream crStream = new CryptoStream(ms, provider.CreateDecryptor(), CryptoStreamMode.Read);
                retval = new StreamReader(crStream, Encoding.GetEncoding(encoding), false).ReadToEnd();

                crStream.Close(); ms.Close();
            }
            catch { }
            return retval;
        }

        /// <summary>
        /// Provede v vlastní kódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách.
        /// </summary>
        /// <param name="original">Text ke kódévání</param>
        /// <param name="pass">Heslo pro kódování</param>        
        public static string GetCryptCA24R11_String(string original, byte[] pass)
        {
            if (string.IsNullOrEmpty(original) || (pass == null)) { return string.Empty; }

            if (rnd == null) { rnd = new Random(); }

            StringBuilder retV = new StringBuilder();
            bool paralel = false;

            //<<< Získání Hash kódu z hesla pass
            int passHash = NLTexts.ComputeHashCode(pass);
            if (passHash == 0) { passHash = 2410; }

            bool rnd_pitch = USE_RANDOMING_CODE;

            int correct = original.Length % 7;
            int corready = 0;
            int count = 0;
            int pitch = 0;

            for (int i = 0; i < original.Length; i++)
            {
                int znak = original[i];

                pitch = pass[count] * passHash / (count + 1);
                znak += (byte)pitch;
                count++;
                if (count >= pass.Length) { count = 0; }

                znak = CodingMech(znak, i);

                if (AcceptChar(znak))
                {
                    if (paralel) { retV.Append("0"); paralel = false; }
                    retV.AppendFormat("{0}", (char)znak);
                }
                else
                {
                    int nPitch = 1;
                    if (rnd_pitch)
                    {
                        nPitch = (rnd.Next(9)) + 1;
                    }
                    else
                    {
                        corready++;
                        nPitch = correct + ((i + corready) % 5) + 1 + corready;
                        if (nPitch > 9)
                        {
                            nPitch = nPitch / 2;
                            corready = 0;
                        }
                    }
                    retV.AppendFormat("{0}{1}", nPitch, IntToAzaz(znak));
                    paralel = true;
                }
            }// and while

            USE_RANDOMING_CODE = false;
            return retV.ToString();
        }

        /// <summary>
        /// Provede v vlastní dekódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách.
        /// </summary>
        /// <param name="crypt">Zašifrovaný text</param>
        /// <param name="pass">Heslo pro dekódování</param>
        /// <returns>Dešifrovaný text</returns>
        public static string GetDecryptCA24R11_String(string crypt, byte[] pass)
        {
            if (string.IsNullOrEmpty(crypt) || (pass == null)) { return string.Empty; }
            StringBuilder retV = new StringBuilder();
            int corready = 0;

            //<<< Získání Hash kódu z hesla pass
            int passHash = NLTexts.ComputeHashCode(pass);
            if (passHash == 0) { passHash = 2410; }

            int count = 0;
            int pitch = 0;

            for (int i = 0; i < crypt.Length; i++)
            {
                int znak = crypt[i];

                if (!IsNula(znak))
                {
                    if (IsSpecial(znak))
                    {
                        int next = NextSpecial(crypt, i);
                        if (next == -1) { next = crypt.Length; }
                        string hms = crypt.Substring(i + 1, next - i - 1);
                        znak = AZazToInt(hms); i += hms.Length;
                    }

                    znak = DecodingMech(znak, corready);

                    //<<< Odkodování pomocí kódovacího hesla
                    pitch = pass[count] * passHash / (count + 1);
                    znak -= (byte)pitch;
                    count++;
                    if (count >= pass.Length) { count = 0; }

                    corready++;
                    retV.AppendFormat("{0}", (char)znak);
                }
            }

            return retV.ToString();
        }

        /// <summary>
        /// Provede v vlastní kódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách.
        /// </summary>
        /// <param name="original">Text ke kódévání</param>
        /// <param name="pass">Heslo pro kódování</param>        
        public static string GetCryptCA24R11_String(string original, string pass)
        {
            if (string.IsNullOrEmpty(original) || string.IsNullOrEmpty(pass)) { return string.Empty; }
            byte[] pass_byte = Encoding.ASCII.GetBytes(pass);
            return GetCryptCA24R11_String(original, pass_byte);
        }

        /// <summary>
        /// Provede v vlastní dekódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách.
        /// </summary>
        /// <param name="original">Zašifrovaný text</param>
        /// <param name="pass">Heslo pro dekódování</param>
        /// <returns>Dešifrovaný text</returns>
        public static string GetDecryptCA24R11_String(string original, string pass)
        {
            if (string.IsNullOrEmpty(original) || string.IsNullOrEmpty(pass)) { return string.Empty; }
            byte[] pass_byte = Encoding.ASCII.GetBytes(pass);
            return GetDecryptCA24R11_String(original, pass_byte);
        }

        /// <summary>
        /// Provede v vlastní kódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách. Výstup je bufer kódů.
        /// </summary>
        /// <param name="data">Bufer kódu s daty</param>
        /// <param name="pass">Heslo pro kódování</param>
        public static byte[] GetCryptCA24R11(byte[] data, byte[] pass)
        {
            int passHash = GetHashCode(pass); 
            if (passHash == 0) { passHash = 2410; }

            int count = 0;
            int pitch = 0;

            byte[] outp = (byte[])data.Clone();

            for (int i = 0; i < outp.Length; i++)
            {
                pitch = pass[count] * passHash / (count + 1);
                outp[i] += (byte)pitch;

                count++;
                if (count >= pass.Length) { count = 0; }
            }

            return outp;
        }

        /// <summary>
        /// Provede v vlastní dekódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách. 
        /// </summary>
        /// <param name="crypted">Bufer kódů k dekódování</param>
        /// <param name="pass">Heslo pro dekódování</param>        
        public static byte[] GetDecryptCA24R11(byte[] crypted, byte[] pass)
        {
            int passHash = GetHashCode(pass);
            if (passHash == 0) { passHash = 2410; }

            int count = 0;
            int pitch = 0;

            byte[] outp = (byte[])crypted.Clone();

            for (int i = 0; i < outp.Length; i++)
            {
                pitch = pass[count] * passHash / (count + 1);
                outp[i] -= (byte)pitch;

                count++;
                if (count >= pass.Length) { count = 0; }
            }

            return outp;
        }

        /// <summary>
        /// Provede v vlastní kódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách. Výstup je bufer kódů.
        /// </summary>
        /// <param name="data">Bufer kódu s daty</param>
        /// <param name="pass">Heslo pro kódování</param>
        public static byte[] GetCryptCA24R11(byte[] data, string pass)
        {
            byte[] pass_byte = Encoding.ASCII.GetBytes(pass);
            return GetCryptCA24R11(data, pass_byte);
        }

        /// <summary>
        /// Provede v vlastní dekódování náročný základní kód, který nelze uhodnout,
        /// je nutnou náhradou za SIGNED HASH na delších entitách. 
        /// </summary>
        /// <param name="crypted">Bufer kódů k dekódování</param>
        /// <param name="pass">Heslo pro dekódování</param>
        public static byte[] GetDecryptCA24R11(byte[] crypted, string pass)
        {
            byte[] pass_byte = Encoding.ASCII.GetBytes(pass);
            return GetDecryptCA24R11(crypted, pass_byte);
        }

        /// <summary>
        /// Vrátí šifrovaný textový řetězec daný klíčem odvozeným od základního kódu.
        /// </summary>
        /// <param name="baseCode">Základní kód</param>
        /// <param name="myCode">Kód osobní aplikace</param>
        /// <param name="connString">Vstupní text / Připojovací řetězec k databázi</param>
        public static string GetConnectionStringCrypted(string baseCode, string myCode, string connString)
        { return GetCryptCA24R11_String(connString, myCode + baseCode); }

        const string default_BC = "<BASE-CODE>";

        /// <summary>
        /// Vrátí šifrovaný textový řetězec dané klíčem udávajícím standardní kód ZalvitoExternal.
        /// </summary>        
        /// <param name="myCode">Kód osobní aplikace</param>
        /// <param name="connString">Vstupní text / Připojovací řetězec k databázi</param>
        public static string GetConnectionStringCryptedByZalvito(string myCode, string connString)
        { return GetConnectionStringCrypted(default_BC, myCode, connString); }

        /// <summary>
        /// Vrátí dešifrovaný textový řetězec daný klíčem odvozeným od základního kódu.
        /// </summary>
        /// <param name="baseCode">Základní kód</param>
        /// <param name="myCode">Kód osobní aplikace</param>
        /// <param name="connString">Vstupní text / Připojovací řetězec k databázi</param>
        public static string GetConnectionString(string baseCode, string myCode, string connString)
        { return GetDecryptCA24R11_String(connString, myCode + baseCode); }

        /// <summary>
        /// Vrátí dešifrovaný textový řetězec dané klíčem udávajícím standardní kód ZalvitoExternal.
        /// </summary>        
        /// <param name="myCode">Kód osobní aplikace</param>
        /// <param name="connString">Vstupní text / Připojovací řetězec k databázi</param>
        public static string GetConnectionStringByZalvito(string myCode, string connString)
        { return GetConnectionString(default_BC, myCode, connString); }
    }
}
