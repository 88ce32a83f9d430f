using System;
using System.Collections.Generic;
using System.Web;
using System.Drawing;

namespace ZalviTo
{
    /// <summary>
    /// Text umoznujici ukladat jednotlive sekce...
    /// (slouzi na opakovane spojovani textu v jeden retezec, napr. sekce uloz... a nektera dalsi casem ubyde, pridej...)
    /// </summary>
    public class NLSectionText
    {
        /// <summary>
        /// Obsahuje dany retezec proneseny skrze tyto sekce...
        /// </summary>
        string __text;

        public NLSectionText()
        {
            __text = string.Empty;
        }

        /// <summary>
        /// Pokud je zadan text, rovnou se nastavi tato instance...
        /// </summary>
        /// <param name="text">Predem pripraveny plny string pro aktualizaci</param>
        public NLSectionText(string text)
        {
            if( string.IsNullOrEmpty(text) )
                text = string.Empty;

            __text = text;
        }
        
        /// <summary>
        /// Nastavi hodnotu dane sekce...
        /// </summary>
        public bool SetSection(string sekce, object obj)
        {
            if (obj == null)
                return false;
            return SetSection(sekce, obj.ToString());
        }
        public bool SetSection(string sekce, string text)
        {
            text = NLTexts.GetSafeTagToText(text);

            Point p = findSection(sekce);

            if (p == Point.Empty)
            {
                // Sections are stored back to back as "<name>text", e.g. "<a>1<b>2"; a section's
                // text runs up to the next "<", so a raw "<" in stored text would cut it short.
                __text += string.Format("<{0}>{1}", sekce, text);
                return true;
            }

            if (!RemoveSekce(sekce))
                return false;

            // Replacing removes the old section and re-appends it, so an updated section moves to
            // the end of the text.
            return SetSection(sekce, text);
        }

        /// <summary>
        /// Vraci text v dane sekci, popr. prazdny retezec...
        /// </summary>
        public string GetSection(string sekce)
        {
            Point p = findSection(sekce);

            // Point.Empty is unambiguous as "not found": real content starts after its "<name>"
            // tag, so X is at least 2.
            if (p == Point.Empty)
                return string.Empty;

            else
                sekce = __text.Substring(p.X, p.Y);

            sekce = NLTexts.GetTextFromSafeTag(sekce);
            return sekce;
        }

        /// <summary>
        /// Smaze celou sekci z indikovane textu...
        /// </summary>
        public bool RemoveSekce(string sekce)
        {
            Point p = findSection(sekce);

            if (p == Point.Empty)
                return false;

            sekce = "<" + sekce + ">";
            // X moves back over the tag and Y grows by its length, so tag and content go together;
            // for "<a>1<b>2" removing "a" cuts 4 characters from index 0, leaving "<b>2".
            p.X -= sekce.Length;
            p.Y += sekce.Length;
            __text = __text.Remove(p.X, p.Y);

            return true;
        }

        /// <summary>
        /// Vraci index sekce, pod kterou je soucasny text...
        /// V pripade chyby vraci start.PointEmpty...
        /// </summary>
        private Point findSection(string sekce)
        {
            if (string.IsNullOrEmpty(__text))
                return Point.Empty;

            sekce = "<" + sekce + ">";
            int pos = __text.IndexOf(sekce);

            if (pos == -1)
                return Point.Empty;

            pos = pos + sekce.Length;

            int posEnd = __text.IndexOf("<", pos);
            if (posEnd == -1)
                posEnd = __text.Length;

            return new Point(pos, posEnd - pos);
        }

        public override string ToString()
        {
            return __text;
        }
    }
}
