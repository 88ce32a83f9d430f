using System;
using System.Collections.Generic;

using ZalviTo.DalsanoSerializer;

using ZalviTo;

namespace ZalviTo.Languages
{
    /// <summary>
    /// OBJECT FOR LANGUAGE !
    /// </summary>
    public struct LangItem
    {
        /// <summary>
        /// ONLY READ !
        /// </summary>
        public string Name;
        /// <summary>
        /// ONLY READ !
        /// </summary>
        public string ImagePath;
        /// <summary>
        /// ONLY READ !
        /// </summary>
        public string Title;
        /// <summary>
        /// INDEX IN LIST
        /// </summary>
        internal int _index;
        public int Index
        {
            get { return _index; }
        }
        /// <summary>
        /// LANG IS READY : NAME IS NOT EMPTY !
        /// </summary>
        public bool IsReadyLanguage
        {
            // Only a default-initialized item such as LangItem.Empty has a null Name. The
            // constructor always sets a bracketed one.
            get { return !string.IsNullOrEmpty(Name); }
        }
        /// <summary>
        /// COMPARE with LANGUAGE, SAVED WITH BRECKETS !
        /// </summary>
        public bool IsMyName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            // The argument is normalized by NLLangs.GetLangName first, since Name is stored in
            // bracketed form.
            return this.Name == NLLangs.GetLangName(name);
        }
        /// <summary>
        /// COMPARE WITH LANGUAGE NAME WITHOUT BRECKETS - like 'cz'
        /// </summary>
        public bool IsMyTitle(string title)
        {
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(this.Title)) return false;
            // Case-insensitive. An empty title on either side never matches.
            return this.Title.ToLower() == title.ToLower();
        }

        /// <summary>
        /// WITHOUT BRECKETS !
        /// </summary>
        public string            GetShortName
        {
            get
            {
                return string.IsNullOrEmpty(Name) ? string.Empty : Name.Replace("[", "").Replace("]", "").ToLower();
            }
        }

        public object Obj;

        public LangItem(string name, string title, string imagePath = null, object obj = null)
        {
            if (name == null) name = string.Empty;
            if (title == null) title = string.Empty;
            // Name is always lowercased and wrapped in brackets, e.g. "[cz]". This is the form
            // that IsLangSupported and GetLanguage compare after NLLangs.GetLangName.
            this.Name = string.Format("[{0}]", NLTexts.MultipleReplace(name.ToLower(), "[]", ""));
            this.Title = title;
            this.ImagePath = imagePath;
            this.Obj = obj;
            _index = 0;
        }

        /// <summary>
        /// NAZEV + CESTA K OBRAZKU V RESOURCES
        /// </summary>
        public override string ToString()
        {
            return string.Format("#{3} {0}, Title={1}, Image={2}", Name, Title, ImagePath, Index);
        }

        public static bool operator ==(LangItem o1, LangItem o2)
        {
            // Equality compares only the short name, ignoring Title, ImagePath and Index, so
            // "[CZ]" and "[cz]" are equal.
            return o1.GetShortName == o2.GetShortName;
        }
        public static bool operator !=(LangItem o1, LangItem o2)
        {
            return o1.GetShortName != o2.GetShortName;
        }
        public override bool Equals(object obj)
        {
            return (LangItem)obj == this;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static readonly LangItem Empty;
    }

    /// <summary>
    /// ALL THE SUPPORTED LANGUAGES IN APP
    /// </summary>
    public class LangList : List<LangItem> 
    {
        /// <summary>
        /// LANGUAGE NAME IS SUPPORTED
        /// </summary>
        public bool IsLangSupported(string langName)
        {
            if (string.IsNullOrEmpty(langName)) return false;
            if (this.Count == 0) return false;
            langName = NLLangs.GetLangName(langName);
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name == langName) return true;
            }
            return false;
        }

        public LangItem GetDefaultLanguage()
        {
            // An empty list gets NLLangs.GetDefaultCz added, so the method always has an item to
            // return.
            if (this.Count == 0) Add(NLLangs.GetDefaultCz);
            int indexLang = NLLangs.DEFAULT_LANGUAGE_INDEX;
            // A DEFAULT_LANGUAGE_INDEX beyond the list falls back to the first item.
            if (indexLang >= this.Count) indexLang = 0;
            return this[indexLang];
        }
        public string GetDefaultLanguageName()
        {
            return GetDefaultLanguage().Name;
        }
        public int GetLanguageIndex(string name)
        {
            name = NLLangs.GetLangName(name);
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name == name)
                {
                    return i;
                }
            }
            // An unknown name returns DEFAULT_LANGUAGE_INDEX, not -1, so a miss looks like a match
            // at that index.
            return NLLangs.DEFAULT_LANGUAGE_INDEX;
        }

        /// <summary>
        /// LANGUAGE WITH NAME : 'cz'
        /// </summary>
        public LangItem GetLanguage(string name)
        {
            name = NLLangs.GetLangName(name);
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name == name)
                {
                    return this[i];
                }
            }
            return this[NLLangs.DEFAULT_LANGUAGE_INDEX];
        }

        /// <summary>
        /// TITLE WITHOUT BRECKETS IS COMPARED !
        /// </summary>
        public LangItem GetLanguageByTitle(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                // An empty title returns LangItem.Empty, whose IsReadyLanguage is false. An
                // unmatched title returns the item at the default index instead.
                return LangItem.Empty;
            }
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].IsMyTitle(title))
                {
                    return this[i];
                }
            }
            return this[NLLangs.DEFAULT_LANGUAGE_INDEX];
        }

        /// <summary>
        /// RETUEN FALSE IF SUCH A NAME EXISTS IN LIST ! (cz, sk, en, fr ... )
        /// </summary>
        public bool AddLangVersion(ref LangItem lang)
        {
            foreach (LangItem poz in this)
            {
                if (poz.Name == lang.Name) return false;
            }
            // The index is set on the caller's copy through ref because LangItem is a struct, so
            // both the caller and the list see it.
            lang._index = this.Count;
            this.Add(lang);
            return true;
        }

        internal void UpdateIndexes()
        {
            for (int i = 0; i < this.Count; i++)
            {
                // LangItem is a struct, so it is copied out, changed and written back. Assigning
                // this[i]._index directly would not compile.
                LangItem item = this[i];
                item._index = i;
                this[i] = item;
            }
        }
    }


}
