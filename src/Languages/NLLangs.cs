/*
 * Keeps a list of languages and reads and writes multilingual strings in which each translation
 * follows its bracketed language tag and the whole run ends with END_LANG, for example
 * "[cz]Ahoj[en]Hello[/]". Static underscore methods forward to one lazily created shared instance
 * that starts with the four default languages. GetLangText locates a tag with get_startLang and
 * the end of its section with get_endLang; SetLangText replaces that section or inserts a new tag
 * before the first END_LANG via add_endingLang. The list can also be replaced from a server reply
 * by LoadAvailableLanguages or written into a packet by ZalvitoOnline_PublicLanguages, both using
 * the same lang element attributes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalviTo.WebCommunication;
namespace ZalviTo.Languages {
	/// <summary>
	/// Languages ManagerH
	/// </summary>
	public class NLLangs {
		// END_LANG -> text into other language than [&lang].
		public const string END_LANG = "[/]";
		/// <summary>
		/// Static switch shared by all instances. In this class it is read only by SetLangText,
		/// which reports an unsupported language through NLExcepts.ZalvitoException when it is true
		/// and otherwise just returns false.
		/// </summary>
		public static bool THROW_EXCEPTIONS = false;
		
		#region --- static methods ----------------------------------------------------
		
		/// <summary>
		/// Creates the shared instance on first use with the default languages loaded. Every static
		/// underscore method below goes through here, so they all read and change that one
		/// instance.
		/// </summary>
		private static NLLangs getInstance() { 
			if(langs_instance == null) { 
				langs_instance = new NLLangs(true);
			}
			return langs_instance;
		}// getInstance

		public static bool _ClearLanguages() {
			return getInstance().ClearLanguages();
		}// _ClearLanguages

		public static bool _SetDefaultLanguages() {
			return getInstance().SetDefaultLanguages();
		}// _SetDefaultLanguages

		public static bool _SetDefaultLanguage(string name) {
			return getInstance().SetDefaultLanguage(name);
		}// _SetDefaultLanguage

		public static bool _SetDefaultLanguage(LangItem lang) {
			return getInstance().SetDefaultLanguage(lang);
		}// _SetDefaultLanguage
		
		public static bool _AddLanguage(string name, string title, string image=null, object obj=null, bool ignoreExceptions = false) { 
			return getInstance().AddLanguage(name, title, image, obj, ignoreExceptions); 
		}// _AddLanguage
		
		public static LangList _GetAvailableLanguages() { 
			return getInstance().GetAvailableLanguages(); 
		}// _GetAvailableLanguages

		public static void _UpdateLanguageIndexes() { 
			getInstance().UpdateLanguageIndexes(); 
		}// _UpdateLanguageIndexes
		
		public static string _GetLangText(LangItem lang, string text) { 
			return getInstance().GetLangText(lang, text); 
		}// _GetLangText
		public static string _GetLangText(string langName, string text) {
			return getInstance().GetLangText(langName, text);
		}// _GetLangText


		/// <summary>
		/// The ref overload writes the changed text back into the caller's variable, while the
		/// string-returning overload below hands back the new text and drops the success flag.
		/// </summary>
		public static bool _SetLangText(LangItem lang, ref string text, string new_text) {
			return getInstance().SetLangText(lang, ref text, new_text);
		}// _SetLangText
		
		public static string _SetLangText(string langName, string text, string new_text) {
			return getInstance().SetLangText(langName, text, new_text);
		}// _SetLangText
		public static bool _SetLangText(string langName, ref string text, string new_text) {
			return getInstance().SetLangText(langName, ref text, new_text);
		}// _SetLangText

		public static string _LoadAvailableLanguages(string app_id, string prefer_zalvito_url=null) {
			return getInstance().LoadAvailableLanguages(app_id, prefer_zalvito_url);
		}

		public static bool _IsLanguagesSupported(string text) {
			return getInstance().IsLanguagesSupported(text);
		}

		/// <summary>
		/// Return as '[{0}]';
		/// </summary>
		public static string GetLangName(string langName) {
			// Lowercases and wraps a bare name in brackets, so "EN" gives "[en]". A name already
			// holding "[" is only lowercased, so "[EN]" gives "[en]".
			if(String.IsNullOrEmpty(langName)) { return string.Empty; }
			langName = langName.ToLower();
			if(langName.IndexOf("[") != -1) { return langName; }
			return string.Format("[{0}]",langName);
		}// GetLangName
		/// <summary>
		/// Lowercases the name after NLTexts.MultipleReplace with "[] ". AddLanguage checks its 2
		/// to 5 character limit on this form.
		/// </summary>
		public static string GetClearLangName(string langName) {
			if(String.IsNullOrEmpty(langName)) { return string.Empty; }
			langName = NLTexts.MultipleReplace(langName, "[] ","").ToLower();
			return langName;
		}// GetClearLangName
		
		private static NLLangs langs_instance = null;
		/// <summary>
		/// Static, so it is shared by every instance, unlike the DefaultLanguage field.
		/// SetDefaultLanguage updates it, but SetDefaultLanguages does not.
		/// </summary>
		private static int __default_language_index = 0;
		private LangList langs;
		public LangItem DefaultLanguage;

		public static int DEFAULT_LANGUAGE_INDEX { get { return __default_language_index; } }
		private static LangItem GetDefaultLang(string shortName, string title) {
			return new LangItem(shortName, title, null, null);
		}// GetDefaultLang
		/// <summary>
		/// The trailing numbers match the order in which SetDefaultLanguages adds these items. Each
		/// access builds a new item with no image or object.
		/// </summary>
		public static LangItem GetDefaultCz { get { return GetDefaultLang("cz","Česky"); } }	// 0
		public static LangItem GetDefaultEn { get { return GetDefaultLang("en","English"); } }	// 1
		public static LangItem GetDefaultDe { get { return GetDefaultLang("de","Deutsche"); } }	// 2
		public static LangItem GetDefaultPl { get { return GetDefaultLang("pl","Polski"); } }	// 3
		#endregion ------ static methods -------------------------------------
		
		#region --- instance methods --------------------------------------------
		/// <summary>
		/// start by call SetDefaultLanguages();
		/// </summary>
		public NLLangs(bool setDefaultLanguages=true) { 
			// The list is created before SetDefaultLanguages, so passing false still leaves an
			// empty, usable list.
			langs = new LangList();
			if(setDefaultLanguages) { 
				SetDefaultLanguages();
			}
		}// NLLangs
		
		public override string ToString() {
			if(langs == null) { return "No languages."; }
			StringBuilder sb = new StringBuilder();
			// Builds "cz Česky, en English, ..." and trims the final separator. "No languages."
			// appears only when the list is null; an empty list adds no items.
			foreach(LangItem item in this.langs) { 
				sb.AppendFormat("{0} {1}, ", item.Name, item.Title);
			}// for item
			NLTexts.RemoveIfEnd(ref sb, ", ");
			return sb.ToString();
		}// ToString	

		/// <summary>
		/// All others exception uses: NLExcepts.ZalvitoException()
		/// </summary>
		/// <param name="code">e.g.: "#147"</param>
		/// <param name="text">"Cannot find [obj]"</param>
		private void throwMyExcept(string code, string text, Exception exc = null) {
			NLExcepts.ZalvitoException("NLLangs", code, text, exc);
		}// throwMyExcept

		public string DefaultLanguageName {
			get {
				if(!DefaultLanguage.IsReadyLanguage) { return string.Empty; }
				return DefaultLanguage.Name;
			}
		}// DefaultLanguageName
		
		#region --- Languages ----------------------------
		
		/// <summary>
		/// Delete all languages.
		/// </summary>
		public bool ClearLanguages() { 
			// DefaultLanguage and the static default index are not reset here, so they can still
			// name a language that is no longer listed.
			if(langs == null) { langs = new LangList(); }
			langs.Clear();
			return true;
		}// ClearLanguages
		
		/// <summary>
		/// Fill a languages to defaults languages.
		/// </summary>
		public bool SetDefaultLanguages() { 
			ClearLanguages();
			AddLanguage(GetDefaultCz, false);
			AddLanguage(GetDefaultEn, false); 
			AddLanguage(GetDefaultDe, false);
			AddLanguage(GetDefaultPl, false);
			// The first added item, cz, becomes the default and overrides what AddLanguage chose.
			// The static DEFAULT_LANGUAGE_INDEX keeps its previous value.
			DefaultLanguage = langs[0];
			return true; 
		}// SetDefaultLanguages
		
		/// <summary>
		/// Set default language by short name, e.g.: "en"
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool SetDefaultLanguage(string name) {
			if(langs == null || langs.Count == 0) { return false; }
			LangItem lang = langs.GetLanguage(name);
			// The IsMyName check rejects any item GetLanguage returns whose name does not match
			// the request, besides items that are not ready.
			if(!lang.IsReadyLanguage || !lang.IsMyName(name)) { return false; }
			DefaultLanguage = lang;
			__default_language_index = lang.Index;
			return true;
		}// SetDefaultLanguage
		
		/// <summary>
		/// Set as default language.
		/// </summary>
		/// <param name="lang"></param>
		/// <returns></returns>
		public bool SetDefaultLanguage(LangItem lang) {
			if(!lang.IsReadyLanguage) { return false; }
			if(langs == null || langs.Count == 0) { return false; }

			DefaultLanguage = lang;
			// Membership of lang in the list is not checked here; the index is whatever IndexOf
			// reports for it.
			__default_language_index = langs.IndexOf(lang);
			return true;
		}// SetDefaultLanguage
		
		/// <summary>
		/// If DefaultLanguage is Empty, set a load language as DefaultLanguage.
		/// </summary>
		/// <param name="name">Get in format 'en'</param>
		/// <param name="title">Get in format 'English'</param>
		public bool AddLanguage(string name, string title, string image=null, object obj=null, bool ignoreExceptions = false) {
			// Each failed check reports through throwMyExcept unless ignoreExceptions is set. In
			// every case it returns false without touching the list.
			if(String.IsNullOrEmpty(name)) { if(!ignoreExceptions) { throwMyExcept("AddLanguage#219", "[name] is empty", null); } return false; }
			// The limit applies to the GetClearLangName form, not to the raw argument.
			if(GetClearLangName(name).Length < 2 || GetClearLangName(name).Length > 5) { if(!ignoreExceptions) { throwMyExcept("AddLanguage#232", "[name] has not a correct length (2-5 chars) !", null); } return false; }
			if(String.IsNullOrEmpty(title)) { if(!ignoreExceptions) { throwMyExcept("AddLanguage#238", "[title] is empty!", null); } return false; }

			LangItem lang = new LangItem(name, title, image, obj);

			if(langs == null) { langs = new LangList(); }
			// The first valid language added while no default is ready becomes DefaultLanguage,
			// even if AddLangVersion then returns false.
			if(!DefaultLanguage.IsReadyLanguage) { DefaultLanguage = lang; } 
			
			return langs.AddLangVersion(ref lang);
		}// AddLanguage
		
		/// <summary>
		/// If DefaultLanguage is Empty, set a load language as DefaultLanguage.
		/// </summary>
		/// <param name="lang"></param>
		/// <returns></returns>
		public bool AddLanguage(LangItem lang, bool ignoreExceptions = false) {
			// Sends the item's fields through the full validation again, so a preset LangItem is
			// checked and rebuilt like any other.
			return AddLanguage(lang.Name, lang.Title, lang.ImagePath, lang.Obj, ignoreExceptions);
		}// AddLanguage

		/// <summary>
		/// Returns a all readu languages.
		/// </summary>
		public LangList GetAvailableLanguages() {
			if(langs == null) { langs = new LangList(); }
			return langs;
		}// GetAvailableLanguages
		
		/// <summary>
		/// Title is for "English", short name is for: "en".
		/// </summary>
		public object[] GetAvailableLanguageTitles(bool show_short_name = false) {
			if(langs == null) { langs = new LangList(); }
			List<object> lst = new List<object>();
			string getS = null;
			// Only ready languages are included. With show_short_name the Name replaces the title,
			// so the result holds either titles such as "Česky", "English" or the names.
			for(int i=0; i<langs.Count; i++) { 
				if(langs[i].IsReadyLanguage) { 
					getS = langs[i].Title;
					if(show_short_name) { getS = langs[i].Name; }
					lst.Add(getS);
				}
			}// for
			return lst.ToArray();
		}// GetAvailableLanguageTitles
		
		/// <summary>
		/// Returns a language in langs by short name. Returns empty language if not found.
		/// </summary>
		/// <param name="short_name"></param>
		/// <returns></returns>
		public LangItem GetLanguageByName(string short_name) {
			if(String.IsNullOrEmpty(short_name)) { return LangItem.Empty; }
			if(langs == null) { langs = new LangList(); }
			return langs.GetLanguage(short_name);
		}// GetLanguageByName
		
		/// <summary>
		/// Returns a language in langs by title. Returns empty language if not found.
		/// </summary>
		/// <param name="title"></param>
		/// <returns></returns>
		public LangItem GetLanguageByTitle(string title) {
			if(String.IsNullOrEmpty(title)) { return LangItem.Empty; }
			if(langs == null) { langs = new LangList(); }
			return langs.GetLanguageByTitle(title);
		}// GetLanguageByTitle
		
		/// <summary>
		/// In Langs is for each Lang index. EVERY TIME is have to be updated after any edit in langs.
		/// </summary>
		public void UpdateLanguageIndexes() {
			// LoadAvailableLanguages calls this once after adding all items.
			// SetDefaultLanguage(string) reads the Index values it maintains.
			if(langs == null) { return; }
			langs.UpdateIndexes();
		}// UpdateLanguageIndexes

		/// <summary>
		/// Tests text if contains any of supporter languages. e.g.: "[en]...". (true)
		/// Tests text if not contains any of supporter languages. Not here... (false)
		/// </summary>
		public bool IsLanguagesSupported(string text) {
			if(String.IsNullOrEmpty(text)) { return false; }
			// A Name found anywhere in the text counts, not only at its start. A null or empty
			// text gives false.
			for(int i=0; i<langs.Count; i++) { 
				if(text.Contains(langs[i].Name)) { return true; } 
			}
			return false;
		}// IsLanguagesSupported
		
		#endregion----- Languages ------------------
		
		#region --- Language text editing ----------
		public string GetLangText(LangItem lang, string text, bool ifNotFoundReturnOrig=false) {
			// A language that is not ready yields an empty string, even when ifNotFoundReturnOrig
			// is true.
			if(!lang.IsReadyLanguage) { return string.Empty; }
			return GetLangText(lang.Name, text, ifNotFoundReturnOrig);
		}// GetLangText
		
		public bool SetLangText(LangItem lang, ref string text, string new_text) {
			if(!lang.IsReadyLanguage) { return false; }
			// Returns true whenever lang is ready, even if the name-based SetLangText rejected the
			// language and left the text unchanged.
			text = SetLangText(lang.Name, text, new_text);
			return true;
		}// SetLangText
		
		public string SetLangText(LangItem lang, string text, string new_text) {
			if(!lang.IsReadyLanguage) { return text; }
			SetLangText(lang.Name, ref text, new_text);
			return text;
		}// SetLangText
		
		/// <summary>
		/// The success flag is discarded, so a caller sees only the possibly unchanged text.
		/// </summary>
		public string SetLangText(string langName, string text, string new_text) {
			SetLangText(langName, ref text, new_text);
			return text;
		}// SetLangText
		#endregion ----- Language text editing ----
		
		
		/// <summary>
		/// Worked example: for "[cz]Ahoj[en]Hello[/]" and "en", the tag "[en]" is found at 8, the
		/// section ends at the END_LANG at 17, and Substring(12, 5) returns "Hello".
		/// </summary>
		public string GetLangText(string langName, string text, bool ifNotFoundReturnOrig=false) {
			if(String.IsNullOrEmpty(text)) { return string.Empty; }
			// An empty langName means the list's default language.
			if(string.IsNullOrEmpty(langName)) { langName = langs.GetDefaultLanguageName(); }
			langName = GetLangName(langName);
			int startLang = get_startLang(text, 0, langName);
			// When the requested tag is missing, the default language's text is read instead. The
			// name GetDefaultLanguageName returns is used as is, without GetLangName.
			if(startLang == -1) {
				langName = langs.GetDefaultLanguageName();
				startLang = get_startLang(text, 0, langName);
			}// if
			// When neither tag is present, ifNotFoundReturnOrig decides between the whole original
			// text and an empty string.
			if(startLang == -1) {
				if(ifNotFoundReturnOrig) { return text; }
				return string.Empty;
			}// if
			
			// get_endLang adds one more, so the search begins two characters into the opening tag
			// and cannot stop on its own bracket.
			int endLang = get_endLang(text, startLang+1);
			startLang += langName.Length;
			// A tag followed directly by another tag or by END_LANG has an empty translation.
			if(endLang == startLang) { return string.Empty; }
			return text.Substring(startLang, endLang-startLang);
		}// GetLangText
		
		public bool SetLangText(string langName, ref string text, string new_text) {
			// A null text becomes empty, so the tagging steps below still run on it.
			if(text == null) { text = string.Empty; }
			if(string.IsNullOrEmpty(new_text)) { new_text = string.Empty; } // update: already is null possible!!
			langName = GetLangName(langName);
			if(langs == null || !langs.IsLangSupported(langName)) {
				if(THROW_EXCEPTIONS) { NLExcepts.ZalvitoException("NLLangs", "SetLangText#958", string.Format("Language [{0}] is not supported!",  langName), null); }
				return false;
			}// if
			// Plain text without any listed Name first becomes a default-language section. "Hello"
			// turns into the default Name followed by "Hello[/]", so the old text is kept as the
			// default translation.
			if(!IsLanguagesSupported(text)) { text = DefaultLanguage.Name + text; if(!text.Contains(END_LANG)) { text = text + END_LANG; } }

			// Markers are stripped from the new text so it cannot open or close sections. "Hi[/]"
			// becomes "Hi", and any listed Name inside it is removed too.
			if(new_text.Contains("[")) { 
				new_text = new_text.Replace(NLLangs.END_LANG, "");
				for(int i=0; i<langs.Count; i++) { 
					new_text = new_text.Replace(langs[i].Name, "");
				}// for-i
			}// if contains [

			int startTagPos = text.IndexOf(langName);
			int endPos;
			// For a new language, its tag and text go before the first END_LANG. For example,
			// "[cz]Ahoj[/]" with "[en]" and "Hello" becomes "[cz]Ahoj[en]Hello[/]".
			if(startTagPos == -1) {
				endPos = add_endingLang(ref text);
				text = text.Insert(endPos, string.Format("{0}{1}", langName, new_text) );
				return true;
			}// if
			// For an existing language, the old translation between the tag and the next tag or
			// END_LANG is removed and the new one inserted. "[cz]Ahoj[en]Hello[/]" with "Hi" gives
			// start 8, end 17, and then "[cz]Ahoj[en]Hi[/]".
			int endTagPos = get_endLang(text, startTagPos);
			if(endTagPos == -1) { return false; }
			if(startTagPos > endTagPos) { return false; }
			int oldEndPos = startTagPos + langName.Length;
			if(endTagPos > oldEndPos) { 
				text = text.Remove(oldEndPos, endTagPos - oldEndPos);
			}// if
			text = text.Insert(oldEndPos, new_text);
			return true;
		}// SetLangText

		/// <summary>
		/// Returns where new sections go: the first END_LANG, appending one first if the text has
		/// none. An empty text gives 0 with nothing appended.
		/// </summary>
		private int add_endingLang(ref string text) {
			if(string.IsNullOrEmpty(text)) { return 0; }
			int endPos = text.IndexOf(END_LANG);
			if(endPos == -1) { 
				text = text+ END_LANG;
				endPos = text.IndexOf(END_LANG);
			}// if
			return endPos;
		}// add_endingLang

		/// <summary>
		/// Finds the end of the section begun before startTest: the first "[" at or after
		/// startTest+1 where a listed Name or END_LANG begins exactly. A "[" that starts neither is
		/// treated as ordinary text. Without such a bracket it returns the text length, never -1.
		/// </summary>
		private int get_endLang(string text, int startTest) {
			int endPos = 0;
			startTest++;
			while(true) { 
				if(startTest >= text.Length) {
					break;
				}// if
				endPos = text.IndexOf("[", startTest);
				if(endPos == -1) { break; }
				for(int i=0; i<langs.Count; i++) {
					if(text.IndexOf(langs[i].Name , endPos) == endPos) { return endPos; }
				}// for-i
				// update: next is test if really is end of language.
				if(text.IndexOf(NLLangs.END_LANG, endPos) == endPos) { return endPos; }
				startTest = endPos+1;
			}// while
			return text.Length;
		}// get_endLang

		/// <summary>
		/// Returns the index of the first "[" at or after startTest at which nowLangName begins
		/// exactly, or -1 when there is none.
		/// </summary>
		private int get_startLang(string text, int startTest, string nowLangName)  {
			int startTagPos = 0;
			while(true) {
				if(startTest >= text.Length) { break; }
				startTagPos = text.IndexOf("[", startTest);
				if(startTagPos == -1) { break; }
				if(text.IndexOf(nowLangName, startTagPos) == startTagPos) {
					return startTagPos;
				}// if
				startTest = startTagPos+1;
			}// while
			return -1;
		}// get_startLang

		private int get_endLang_OLD(string text, string nowLangName, int startTest, bool forReading) {
			int testPosEnd = int.MaxValue;
			int testPos = 0;
			string tester = null;
			for(int i=1; i<langs.Count; i++) {
				tester = langs[i].Name;
				if(tester == nowLangName) { continue; }
				testPos = text.IndexOf(tester, startTest);
				if(testPos == -1) { continue; }
				if(testPos < testPosEnd) { testPosEnd = testPos; }
			}// for i
			testPos = -1;
			if(testPosEnd != int.MaxValue ) { testPos = testPosEnd; }
			bool isEnd = false;
			isEnd = testPos <= startTest;
			if(forReading) { isEnd = testPos < startTest; }
			if(testPos == -1 || isEnd) {
				testPos = text.IndexOf(END_LANG, startTest);
			}
			isEnd = testPos < startTest;
			if(forReading) { isEnd = testPos < startTest; }
			if(testPos == -1 || isEnd) { 
				testPos = text.Length;
			}
			return testPos;
		}// get_endLang_OLD
		#endregion ----- instance methods ---------------------------------------
		
		// web
		public string LoadAvailableLanguages(string app_id, string prefer_zalvito_url=null) {
			// Builds the request URL with mode=lang and the app id, downloads it, and unpacks it
			// with GetContent, which replaces downloaded with the unpacked body. A status other
			// than OK is reported through NLExcepts.ZalvitoException with the remote message. Any
			// exception in the try becomes the returned text; success returns an empty string.
			try {
				string url = NLWebComm.CreateUrl(prefer_zalvito_url, NLWebComm.DEFAULT_SCRIPT, string.Format("mode=lang&appid={0}", app_id));
				string downloaded = NLWebDownload.DownloadWebPage(url, null, null, null);
				string stateMessage = string.Empty;
				NLWebPacket packet = NLWebPacket.Empty;
				NLWebContentStatus status = NLWebComm.GetContent(ref downloaded, out packet); 
				if(status != NLWebContentStatus.OK) {
					stateMessage = packet.Message;
					NLExcepts.ZalvitoException("NLLangs", "LoadAvailableLanguages#343", string.Format("REMOTE_MESSAGE: [{0}]", stateMessage), null);
				}// if

				NLSimpleXml xml = new NLSimpleXml(downloaded);
				System.Xml.XmlElement[] items = xml.GetItems("lang");
				// The old list is cleared only here, after the download and status check. An
				// exception raised earlier leaves it in place; one raised while adding items
				// leaves a partly filled list.
				ClearLanguages();
				foreach(System.Xml.XmlElement item in items) { 
					string id = item.GetAttribute("id");
					string title = item.GetAttribute("title");
					string image = item.GetAttribute("image_link");
					// Entries lacking id or title are skipped quietly. Others still go through
					// AddLanguage's checks with exceptions enabled.
					if(!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(title)) { 
						AddLanguage(id, title, image, null, false);
					}
				}// for each
				UpdateLanguageIndexes();
			} catch(Exception exc) { return NLExcepts.GetExceptionString(exc); } return string.Empty;
		}// LoadAvailableLanguages
		
		/// <summary>
		/// Upload a public languages for web page.
		/// </summary>
		/// <returns>webPageContent</returns>
		public string ZalvitoOnline_PublicLanguages(string app_id, LangList langs=null, int commVersion=0, int commID=0) { 
			// The langs parameter shadows the field; null means this instance's list.
			if(langs == null) { langs = this.langs; }
			NLSimpleXml packet = new NLSimpleXml("langs", "utf-8", true);
			packet.AddAttribute("app_id", app_id);
			packet.AddAttribute("created", DateTime.Now.ToString());
			// Writes one lang element per ready language, with the same id, title and image_link
			// attributes that LoadAvailableLanguages reads back.
			foreach(LangItem lang in langs) {
				if(!lang.IsReadyLanguage) { continue; }
				packet.AddElement("lang", null);
				packet.AddAttribute("id", lang.GetShortName);
				packet.AddAttribute("title", lang.Title);
				packet.AddAttribute("image_link", lang.ImagePath );
			}// for each item

			string content = packet.GetXml();
			// commID and commVersion become the packet's message and version numbers.
			// CreateContent clamps them to 0..999999999 and 0..999 and, with no password set,
			// packs the XML without the GetCryptCA24R11_String step.
			NLWebPacket packet2 = NLWebPacket.CreateMe(NLWebContentStatus.OK, content, null);
			packet2.MessageId = commID; packet2.VersionId = commVersion;
			content = NLWebComm.CreateContent(NLWebContentStatus.OK, packet2);
			return content;
		}// ZalvitoOnline_PublicLanguages

	}// class NLLangs
}// ns
