using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalviTo
{
    /// <summary>
    /// Knihovna pro réžii stringbuilder...
    /// </summary>
    public class StringHtmlBuilder
    {
        /// <summary>
        /// Obsahuje aktualni retezec...
        /// </summary>
        StringBuilder strb;

        /// <summary>
        /// [DEF: <br />] Tag, kterym se oddelovavaji dalsi radky...
        /// Tato varianta je pouze v pripade ze se nebudou pouzivat metody: AppendLine()...
        /// Pokud se bude pouzivat tak se pouzije delimiter: StringBuilder.AppendLine()...
        /// </summary>
        public string LineSeparator = "<br />";

        /// <summary>
        /// Konstruktor, ktery inicializuje html objekt...
        /// </summary>
        /// <param name="startText">Pocatecni text pro vyplneni objektu...</param>
        public StringHtmlBuilder(string startText = null)
        {
            if (startText == null)
                startText = string.Empty;

            strb = new StringBuilder(startText);
        }

        public StringHtmlBuilder(string startText, params object[] args)
        {
            if (startText == null)
                startText = string.Empty;

            // Formatting happens only when args are passed, so a start text with braces and no
            // args is kept literally.
            if (args.Length > 0)
                startText = string.Format(startText, args);

            strb = new StringBuilder(startText);
        }
        
        /// <summary>
        /// Delka dosavadniho retezce...
        /// </summary>
        public int Length
        {
            get
            {
                if (strb == null)
                    return 0;

                return strb.Length;
            }
        }

        /// <summary>
        /// Smaze aktualni obsah tohoto objektu...
        /// </summary>
        public void Clear()
        {
            if (strb == null || strb.Length == 0)
                return;

            strb.Remove(0, strb.Length);
        }

        /// <summary>
        /// Prida dalsi text do objektu...
        /// Prida oddelovac s dalsim textem...
        /// </summary>
        public bool Append(object text)
        {
            // Null or empty text adds neither the text nor the separator, so skipped items leave
            // no empty line.
            if (!AppendNoLine(text))
                return false;

            strb.Append(LineSeparator);
            return true;
        }

        public bool AppendNoLine(object text)
        {
            if (text == null)
                return false;

            string textStr = text.ToString();
            if (string.IsNullOrEmpty(textStr))
                return false;

            strb.Append(textStr);
            return true;
        }
        
        /// <summary>
        /// fomat varianta...
        /// </summary>
        public bool AppendFormat(string text, params object[] args)
        {
            if (!AppendFormatNoLine(text, args))
                return false;

            strb.Append(LineSeparator);
            return true;
        }

        public bool AppendFormatNoLine(string text, params object[] args)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            // text is a composite format string; literal braces must be doubled.
            strb.AppendFormat(text, args);
            return true;
        }

        public bool AppendLine()
        {
            // Appends LineSeparator, never a real newline, even with no preceding text.
            strb.Append(LineSeparator);
            return true;
        }

        public override string ToString()
        {
            return strb.ToString();
        }

        /// <summary>
        /// Nahreadi text v aktualnim objektu...
        /// </summary>
        /// <param name="oldText">Start text</param>
        /// <param name="newText">New ends text</param>
        /// <param name="useFastMethod">[DEF: true] Kontroluje se zda existuje dany text a pokud ne, neprovadi se rychlost zvysovani...</param>
        public bool Replace(string oldText, string newText, bool useFastMethod = true)
        {
            if (newText == null)
                newText = string.Empty;

            if (strb == null || string.IsNullOrEmpty(oldText))
                return false;

            // A missing oldText leaves the content unchanged and returns false, so the result
            // tells whether anything was replaced.
            if (strb.ToString().IndexOf(oldText) == -1)
                return false;

            strb = strb.Replace(oldText, newText);
            return true;
        }

        /// <summary>
        /// Pokud se predchozi text soucasneho objektu strb konci danym textem [end], smaze se ...
        /// (pokud je strb prazdny, vraci se true, v obecnem pripadě se vraci false)
        /// </summary>
        /// <param name="end">Mozna ukoncovaci prtit textu</param>
        public bool RemoveIfEnd(string end)
        {
            return NLTexts.RemoveIfEnd(ref strb, end);
        }
        
        /// <summary>
        /// Smaze vse od daneho indexu, o dane delce znaku...
        /// </summary>
        /// <param name="startIndex">index od ktereho se da smazat (zerobased)</param>
        /// <param name="length"> pocet znaku v zadanem poradi (v max. tolik kolik zbyva)</param>
        public bool Remove(int startIndex, int length = 0)
        {
            int rest = strb.Length - startIndex;
            // A length of 0 or past the remaining text removes to the end: with Length 10,
            // Remove(4) removes 6 characters. A startIndex beyond Length makes rest negative and
            // StringBuilder.Remove throws ArgumentOutOfRangeException.
            if (length <= 0 || length > rest)
                length = rest;

            strb = strb.Remove(startIndex, length);
            return true;
        }
    }
}
