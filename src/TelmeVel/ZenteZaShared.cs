/*
 * Generates random codes and formats activation codes. Random values come from a shared
 * cryptographic RandomNumberGenerator created in the static constructor. GenerateRndChars draws
 * characters from it, GenerateRndCodes repeats that until it holds the requested number of
 * distinct codes, and GenerateCode produces one code of CSIZE characters. AppCodeDbFormat
 * normalizes a code for storage, and AppCodeFormatter groups that normalized form into blocks of
 * four.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Cryptography;

using System.Net.NetworkInformation;
using System.Net.Sockets;

using ZalviTo;
using ZalviTo.DalsanoSerializer;
using ZalviTo.TelmeVel;

namespace ZalviTo.TelmeVel
{
    ///<summary>
    /// Share data pro Dalsano všude.
    ///</summary> 
    public class ZenteZaShared
    {
        public const int _MAX_LOMPART = 100;
        public const string S_SEP = "/";
        /// <summary>
        /// This is the length of generated codes, and AppCodeDbFormat truncates stored codes to it.
        /// </summary>
        public const int CSIZE = 16;

        private static RandomNumberGenerator rnd;

        static ZenteZaShared()
        {
            if (rnd == null) rnd = RandomNumberGenerator.Create();
        }        

        private static int nextRnd(int max)
        {
            byte[] b = new byte[4];
            rnd.GetBytes(b);
            // Four random bytes are read as an unsigned integer and reduced modulo max, giving 0
            // to max - 1. max must be positive, since 0 divides by zero.
            return (int)(BitConverter.ToUInt32(b, 0) % (uint)max);
        }

        ///<summary>
        /// Daný počet znaků CSIZE co nejméně se bude opakovat.
        ///</summary> 
        public static string GenerateCode()
        {
            if (rnd == null) rnd = RandomNumberGenerator.Create();
            return ZenteZaShared.GenerateRndChars(CSIZE);
        }

        ///<summary>
        /// Vygeneruje daný počet náhodných znaků.
        ///</summary> 
        public static string GenerateRndChars(int count)
        {
            if (rnd == null) rnd = RandomNumberGenerator.Create();
            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < count; i++)
            {
                // Each character starts as a letter A to Z. When the second draw lands on 71 to 99
                // (29 of 100 values), it becomes a digit 1 to 9 instead, so 0 never appears.
                int code = nextRnd(26) + 65;
                if (nextRnd(100) > 70)
                    code = nextRnd(9) + 49;
                char cha = (char)code;
                sb.Append(cha);
            }
            return sb.ToString().ToUpper();
        }

        ///<summary>
        /// Generuje seznam countCodes různých kódů o délce chars
        ///</summary>
        public static NLListString GenerateRndCodes(int countCodes, int chars)
        {
            NLListString nls = new NLListString();
            string s = null;
            int attempts = 0;

            do
            {
                attempts++;
                // The loop gives up after countCodes * 1000 attempts. For countCodes 0 or less,
                // the first attempt already exceeds the limit and throws. With chars 1 only 35
                // distinct codes exist, so asking for 40 throws after 40000 tries.
                if (attempts > countCodes * 1000)
                    throw new Exception("generateRndCodes#379: Pozadovane mnozstvi nelze vygenerovat!");
                s = GenerateRndChars(chars);
                // Duplicates are dropped, so the number of attempts can exceed the number of codes
                // returned.
                if (!nls.Contains(s))
                    nls.Add(s);
            } while (nls.Count < countCodes);

            return nls;
        }

        ///<summary>
        /// Vrátí aktivační kód ve formě #### #### #### ####
        ///</summary>        
        public static string AppCodeFormatter(string code)
        {
            code = AppCodeDbFormat(code);
            code = code.ToUpper();

            int k = 0;

            // Spaces go at indexes 4, 9 and 14, each index counting the spaces already inserted.
            // ABCDEFGHIJKLMNOP becomes ABCD EFGH IJKL MNOP, a 6-character code gives ABCD EF, and
            // a 4-character code gets no space.
            for (int i = 1; i <= 3; i++)
            {
                k = i * 4 + (i - 1);
                if (code.Length <= k) break;
                code = code.Insert(k, " ");
            }

            return code;
        }

        ///<summary>
        /// Vrátí formát pro uložení do databáze (bez mezer)
        ///</summary>
        public static string AppCodeDbFormat(string code)
        {
            // Spaces, underscores and hyphens are removed and the result is cut to 16 characters;
            // abcd-efgh_ijkl mnop-q gives ABCDEFGHIJKLMNOP. A null code throws.
            code = code.ToUpper().Replace(" ", "").Replace("_", "").Replace("-", "");
            if (code.Length > ZenteZaShared.CSIZE)
                code = code.Substring(0, ZenteZaShared.CSIZE);
            return code;
        }
    }
}
