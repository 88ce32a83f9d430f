namespace ZalviTo
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class NLWeb
	{
		/// <summary>
		/// Používá se při načítání předpřipravených JS souborů ze zdrojů.
		/// Pozná se tak, že výraz v souboru je ohraničen /*#__KEY*/
		/// </summary>
		public static string JS_ADDDATA_PREFIX = "#";

		/// <summary>
		/// Nahradí kousek textu za nový kousek textu v souboru JS - npř soubor v zdrojích
		/// </summary>
		/// <param name="source">Zdrojový soubor musí obsahovat text: /*#__addDataName*/</param>
		/// <param name="addDataName">Název pro vyhledávání v souboru. Přídá se i znak "#"</param>
		/// <param name="addText"></param>
		/// <returns></returns>
		public static string JS_InsertData(string source, string addDataName, string addText, string prefixData = "#")
		{
			if (string.IsNullOrEmpty(source))
			{
				return string.Empty;
			}

			var delimit = string.Format("/*{0}{1}*/", prefixData, addDataName);

			var pos = source.IndexOf(delimit);
			if (pos == -1)
			{
				return source;
			}

			// Only the first occurrence is replaced; a missing marker returns source unchanged.
			source = source.Remove(pos, delimit.Length);
			source = source.Insert(pos, addText);

			return source;
		}

		/// <summary>
		/// */
		///		MYGLOVAR.translates =
		///		{
		///			"PRELOADERERROR": "ChybaPoteruje",
		///		};
		///	/*
		/// </summary>
		/// <param name="array"></param>
		/// <param name="maxCols"></param>
		/// <returns></returns>
		public static string JS_InsertAssociativeArray(NLListNames array, int maxCols = 10)
		{
			var list = new System.Text.StringBuilder();

			var count = 0;
			foreach (var key in array.Keys)
			{
				list.AppendFormat("\"{0}\": \"{1}\",", key, array[key]);
				count++;
				// The break comes after maxCols + 1 entries, so the default 10 puts 11 pairs on a
				// line.
				if (count > maxCols)
				{
					list.Append("\r\n");
					count = 0;
				}
			}

			var result = list.ToString();
			// Order matters: the line break is removed first so that the final comma in front of
			// it is exposed and removed next.
			NLTexts.RemoveIfEnd(ref result, "\r\n");
			NLTexts.RemoveIfEnd(ref result, ",");

			return result;
		}

		public static string JS_AddScriptTag(string source)
		{
			if (string.IsNullOrEmpty(source))
			{
				return string.Empty;
			}

			source = string.Format("<script type=\"text/javascript\"> {0} </script>", source);

			return source;
		}

		/// <summary>
		/// Words after "}" that must not receive a ";", as in "} else" or "} catch". The list is
		/// shared by all callers and built lazily by whichever method runs first.
		/// </summary>
		private static string[] MY_IGNORE_WORDS = new string[] { "else", "catch" };
		private static NLListString ignore_words = null;

		/// <summary>
		/// Ignoruje, pokud zadáte prázdná slova nebo pokud se prázdné slovo právě zpracovává
		/// </summary>
		/// <param name="add_ignore_words"></param>
		/// <returns></returns>
		public static bool JS_OptimizeAddIgnoreWords(params string[] add_ignore_words)
		{
			// Returns false only for an empty argument list, and true even when every word was
			// skipped. Words are trimmed and lowercased because lookups compare against lowercased
			// text.
			if (add_ignore_words.Length == 0)
			{
				return false;
			}

			if (ignore_words == null)
			{
				ignore_words = new NLListString(MY_IGNORE_WORDS);
			}

			string word = null;

			foreach (var tio in add_ignore_words)
			{
				if (string.IsNullOrEmpty(tio))
				{
					continue;
				}
				word = tio.Trim().ToLower();
				if (string.IsNullOrEmpty(word))
				{
					continue;
				}
				if (ignore_words.Contains(word))
				{
					continue;
				}
				ignore_words.Add(word);
			}

			return true;
		}

		/// <summary>
		/// Zjednduší zápis v JS v rozdělování instrukcí tzv. ";"
		/// </summary>
		/// <param name="source"></param>
		/// <param name="addScript">Zda se má přidat značka &lt;script&gt;</param>
		/// <returns></returns>
		public static string JS_OptimizeSource(string source, bool addScript)
		{
			if (string.IsNullOrEmpty(source))
			{
				return string.Empty;
			}

			if (ignore_words == null)
			{
				ignore_words = new NLListString(MY_IGNORE_WORDS);
			}

			var sb = new System.Text.StringBuilder();

			// Output is one line: each source line is trimmed and its tabs dropped (also inside
			// string literals), then joined with a single space. Whole-line "//" comments and
			// blank lines vanish.
			var words = source.Split('\n');
			var pos = 0;

			foreach (var tio in words)
			{
				var word = tio.Replace("\t", "").Replace("\r", "").Trim();
				if (word.Length == 0 || word.StartsWith("//"))
				{
					continue;
				}
				pos = word.IndexOf("//");
				if (pos != -1)
				{
					var remIt = true;
					if ((pos - 1) >= 0)
					{
						if (word[pos - 1] == ':')
						{
							remIt = false;
						}
					}
					if (remIt)
					{
						word = word.Remove(pos).Trim();
					}
				}

				pos = word.IndexOf("/*");
				if (pos != -1)
				{
					var remIt = true;
					if (pos + 2 < word.Length)
					{
						if (word[pos + 2] == JS_ADDDATA_PREFIX[0])
						{
							remIt = false;
						}
					}

					if (remIt)
					{
						word = NLTexts.RemoveBetween(word, "/*", "*/").Trim();
					}
				}

				sb.AppendFormat("{0} ", word);
			}

			var text = sb.ToString();

			var endPos = 0;
			// Inserts ";" after each "}" unless the next character is '}' or ';' or the next word
			// is an ignore word. "} var x" becomes "}; var x", while "} else {" stays. text grows
			// with each insert, and the bound is re-read every pass.
			for (int n = 0; n < text.Length - 1; )
			{
				pos = text.IndexOf("}", n);
				if (pos == -1)
				{
					break;
				}

				n = pos + 1;

				if (pos + 1 >= text.Length)
				{
					break;
				}
				var nextChar = NLTexts.GetNextChar(text, pos, out endPos);

				if (nextChar == '}' || nextChar == ';')
				{
					continue;
				}

				var nextWord = NLTexts.GetNextWord(text, pos, out endPos, " {};.").ToLower();
				if (ignore_words.Contains(nextWord))
				{
					continue;
				}

				text = text.Insert(pos + 1, ";");

				// hledam od toho stavu nebot je zde dalsi znak navic a mohlo by se to opakovat v nekonecnu- kdyz by tam byl jeden takovy slozenej show
				n = pos;
			}

			if (addScript)
			{
				text = JS_AddScriptTag(text);
			}

			return text;
		}

		/// <summary>
		/// Přídá položku do výběru položek na Web.
		/// Pokud je vstupní parametr prázdný, tak se vrací null
		/// </summary>
		/// <param name="lc"></param>
		/// <param name="text"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ListItem AddListItem(ListControl lc, string text, object value)
		{
			if (lc == null)
			{
				return null;
			}

			var li = new ListItem(text, NLConvs.PString(value));
			lc.Items.Add(li);

			return li;
		}

		/// <summary>
		/// Vybere položku v DropDownListeru if aviable
		/// </summary>
		/// <param name="ddl"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		public static bool DropDownSelecting(ref DropDownList ddl, object val)
		{
			if (ddl == null || ddl.Items.Count == 0)
			{
				return false;
			}

			var finded = val.ToString();
			if (ddl.Items.FindByValue(val.ToString()) == null)
			{
				return false;
			}

			ddl.SelectedValue = finded;
			// If the control did not accept the value, selection falls back to "0". This still
			// returns true.
			if (ddl.SelectedValue != finded)
			{
				ddl.SelectedValue = "0";
			}
			return true;
		}

		/// <summary>
		/// Přidá do ovládacího prvku text jako LiteralControl
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="textFormat"></param>
		/// <param name="pars"></param>
		/// <returns></returns>
		public static bool AddLiteral(System.Web.UI.Control ctrl, string textFormat, params object[] pars)
		{
			if (ctrl == null)
			{
				return false;
			}

			var text = textFormat;
			// With pars null the text is used verbatim, so braces are not treated as format items.
			if (pars != null)
			{
				text = string.Format(textFormat, pars);
			}

			var literal = new System.Web.UI.LiteralControl(text);
			ctrl.Controls.Add(literal);

			return true;
		}

		public static bool AddLiteral(System.Web.UI.Control ctrl, string textFormat)
		{
			// The cast passes a null array rather than an array holding one null, which keeps
			// braces in textFormat literal.
			return AddLiteral(ctrl, textFormat, (object[])null);
		}

		public static event EventHandler OnDetectedSqlInjection;

		public static void DebugInfo(string text)
		{
			if (HttpContext.Current == null || HttpContext.Current.Response == null)
			{
				return;
			}
			HttpContext.Current.Response.Write(string.Format("<div style='background-color: yellow; color:black;'>DEBUG:{0}</div>", text));
		}

		public static void DebugInfo(string text, params object[] args)
		{
			DebugInfo(string.Format(text, args));
		}

		/// <summary>
		/// Nastaví nebezpečná slova, které jsou zakázané, pokud najde takové slovo v textu, pak se ještě okolo doplní "_" pro ostrahu. Přes tu ochranu to sql nepustí
		/// Za každou nebo konec každé hodnoty se píše ";"
		/// DEFAULT='+OR+;+AND+;<!--;-->;UPDATE;INSERT;DELETE;DROP;EXEC;<SCRIPT'
		/// </summary>
		/// <param name="words">OR;AND;<! --;-->;UPDATE;INSERT;DELETE;DROP;EXEC;<SCRIPT</param>
		public static bool SetBadWords(string words = "+OR;+AND;<!--;-->;UPDATE;INSERT;DELETE;DROP;EXEC;<SCRIPT")
		{
			try
			{
				// Entries of one character or less, empty ones included, are dropped and the rest
				// lowercased. A null or failing input restores the defaults and returns false.
				var items = words.Split(';');
				var list = new NLListString();
				foreach (var item in items)
				{
					if (item.Length > 1)
					{
						list.Add(item.ToLower());
					}
				}
				bad_words = list.ToArray();
				bad_words_str = words;
			}
			catch
			{
				SetBadWords(); // defaults
				return false;
			}
			return true;
		}

		/// <summary>
		/// Nastaví nebezpečné znaky, ktere se v url nesmí vyskytovat / Sadu znaků zformátujte tak aby to používalo ";" jako oddělovač
		/// Must be double-regroup, becuause it wouldn't be worked in case like this:
		/// "set decLimit = 100;"
		/// FIRST: cast(
		/// FIRST: convert(
		/// SECOND: +declare+
		/// THIRD: =
		/// </summary>
		/// <param name="symbols">DEFAULT='=;';";\;+declare+;+set+;+cast+'</param>
		public static bool SetUrlBadSymbols(string symbols = "=;';\";\\;+declare+;+set+;+cast+")
		{
			try
			{
				var items = symbols.Split(';');
				var list = new NLListString();
				foreach (var item in items)
				{
					// Unlike SetBadWords, single characters are kept here, since entries like "="
					// and "'" are the point.
					if (item.Length > 0)
					{
						list.Add(item.ToLower());
					}
				}
				url_bad_symbols = list.ToArray();
				url_bad_symbols_str = symbols;
			}
			catch
			{
				SetUrlBadSymbols();
				// defaults
				return false;
			}
			return true;
		}

		/// <summary>
		/// Obsoleted - use SetBadWords(...)
		/// </summary>		
		[Obsolete("Use SetBadWords()", true)]
		public static bool SetBadWords_Default()
		{
			return SetBadWords();
		}

		/// <summary>
		/// Obsoleted - use SetUrlBadSymbols(...)
		/// </summary>		
		[Obsolete("Use SetUrlBadSymbols()", true)]
		public static bool SetUrlBadSymbols_Default()
		{
			return SetUrlBadSymbols();
		}

		public static string GetBadWords()
		{
			return bad_words_str;
		}

		public static string GetUrlBadSymbols()
		{
			return url_bad_symbols_str;
		}

		/// <summary>
		/// Per thread; every thread starts with false.
		/// </summary>
		[ThreadStatic]
		public static bool DISABLE_URL_SAFETY = false;

		private static string[] bad_words = null;
		private static string bad_words_str = null;
		private static string[] url_bad_symbols = null;
		private static string url_bad_symbols_str = null;

		/// <summary>
		/// Automaticaly fix/replace chars like: " ", ...
		/// </summary>
		/// <param name="tbs"></param>
		/// <param name="use_html"></param>
		/// <returns></returns>
		public static bool GetSafeTextBoxes(bool useHtml, params TextBox[] tbs)
		{
			if (tbs == null)
			{
				return false;
			}

			var found = false;
			var val = (string)null;

			foreach (var tb in tbs)
			{
				if (tb == null || string.IsNullOrEmpty(tb.Text))
				{
					continue;
				}
				val = tb.Text;
				tb.Text = GetSafeTextValue(val, useHtml);
				if (val != tb.Text)
				{
					found = true;
				}
			}

			return found;
		}

		/// <summary>
		/// Automatický upraví text aby odstranil SQL injections
		/// </summary>
		/// <param name="val"></param>
		/// <param name="use_html"></param>
		/// <returns></returns>
		public static string GetSafeTextValue(object val, bool use_html)
		{
			var res = NLConvs.PString(val);
			if (res == string.Empty)
			{
				return string.Empty;
			}

			if (bad_words == null)
			{
				SetBadWords(); // load defaults
			}

			var resLo = res.ToLower();

			// pokud by se uživatel sám pokusil vložit nejakej nebezpecející text do span tagu, pak se mu text ztratí (tolerovano)
			string suc = "_{0}_";
			if (use_html)
			{
				suc = "<span>{0}</span>";
			}

			var found = false;
			var looks = 0;
			var maxLooks = 0;
			// Caps the loop at five passes per input character across all words, re-checks
			// included. A 20-char text allows 100 passes; once exceeded, the remaining bad words
			// go unchecked.
			var maxMaxLooks = res.Length * 5;
			try
			{
				string bw = null;
				var enlargySearch = false;
				for (int n = 0; n < bad_words.Length; n++)
				{
					maxLooks++;
					if (maxLooks > maxMaxLooks)
					{
						break;
					}

					bw = bad_words[n];
					enlargySearch = false;

					var checkIt = false;
					var secondCh = '\0';
					var endCh = '\0';

					// A leading "+" marks a word that only counts when it stands apart from
					// letters and digits. Every "+" is stripped, so "+or" searches for "or".
					if (bw.StartsWith("+"))
					{
						bw = bw.Replace("+", "");
						checkIt = true;
					}

					var itPos = resLo.IndexOf(bw, looks);
					if (itPos != -1)
					{
						if (checkIt)
						{
							var checkedIt = false;

							// The hit must have a danger character both before and after it. A hit
							// at the very start or end of the text never qualifies, so "or" alone
							// is left as is.
							if (itPos > 0)
							{
								secondCh = resLo[itPos - 1]; if (isDangerChar(secondCh))
								{
									checkedIt = true;
								}
							}

							if (checkedIt && itPos + bw.Length < resLo.Length)
							{
								checkedIt = false;
								endCh = resLo[itPos + bw.Length]; if (isDangerChar(endCh))
								{
									checkedIt = true;
								}
							}

							// An embedded hit such as "or" inside "color" moves the search past
							// it, and n-- retries the same word from there.
							if (!checkedIt)
							{
								looks = itPos + 1;
								n--;
								continue;
							}

							// The match is widened to include its two neighbours, so " or " is
							// replaced rather than every "or". With the underscore wrap, "a or b"
							// becomes "a_ or _b".
							bw = string.Format("{0}{1}{2}", secondCh, bw, endCh);
							enlargySearch = true;
						}

						//find it again, becouse maybe the items was removed in **enlargySearch** operation
						var reFind = resLo.IndexOf(bw, looks);
						if (reFind == -1)
						{
							looks = 0;
							continue;
						}

						var replacer = string.Format(suc, bw);

						// res keeps the caller's casing. resLo is rebuilt after each replacement
						// so later positions refer to the changed text.
						res = NLTexts.ReplaceNoCaseSensitive(res, bw, replacer);

						resLo = res.ToLower();
						found = true;

						// After a replacement the loop moves on to the next word and restarts at
						// offset 0.
						looks = 0;
					}
					else
					{
						looks = 0;
					}
				}
				if (found)
				{
					// Raised once, with the final text, only when at least one replacement
					// happened.
					callEvent_SqlInjectionWarning(res);
				}
			}
			catch (Exception exx)
			{
				// Any exception ends the scan. Its message goes to the event, and the text
				// replaced so far is still returned.
				callEvent_SqlInjectionWarning(exx.Message);
			}

			return res;
		}

		private static bool isDangerChar(char ch)
		{
			// Anything except a letter, a digit, '.' or ',' counts as a boundary, e.g. a space,
			// '(' or an apostrophe.
			return (char.IsLetterOrDigit(ch) == false && ch != '.' && ch != ',');
		}

		private static void safeUrlContent(ref string url)
		{
			// One-shot switch: it skips exactly one sanitising call on this thread and then resets
			// itself.
			if (DISABLE_URL_SAFETY)
			{
				DISABLE_URL_SAFETY = false;
				return;
			}

			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			if (url_bad_symbols == null)
			{
				SetUrlBadSymbols(); // load defaults
			}

			var sens = url;
			string bs = null;

			for (int n = 0; n < url_bad_symbols.Length; n++)
			{
				bs = url_bad_symbols[n];
				// Each listed symbol becomes "_", e.g. "a=b" turns into "a_b". Single characters
				// use a plain ordinal Replace, longer entries a case-insensitive one. "+" in these
				// entries is matched literally.
				if (bs.Length <= 1)
				{
					url = url.Replace(bs, "_");
				}
				else
				{
					url = NLTexts.ReplaceNoCaseSensitive(url, bs, "_");
				}
			}

			if (url != sens)
			{
				// The event receives the value as it was before any replacement.
				callEvent_SqlInjectionWarning(sens);
			}
		}

		private static void callEvent_SqlInjectionWarning(string data)
		{
			// With no subscribers the request details are not collected at all.
			if (OnDetectedSqlInjection == null)
			{
				return;
			}

			var tags = new NLListNames();
			tags.Add("value", data);
			try
			{
				// Best effort: outside a request this throws and is swallowed, so only "value" is
				// sent. Subscribers get the tag list as sender and null event args.
				var request = HttpContext.Current.Request;
				tags.Add("ip", request.UserHostAddress);
				tags.Add("agent", request.UserAgent);
				tags.Add("url", request.Url);
			}
			catch { }

			OnDetectedSqlInjection(tags, null);
		}

		/// <summary>
		/// Opatrně! Parametr url programem automaticky upravovat na vyžádání.
		/// Umí smazat špatné znaky ještě před načtením page
		/// </summary>
		/// <param name="par"></param>
		/// <param name="url_full"></param>
		/// <returns></returns>
		public static string TestingParameterFromUrl(string par, string url_full)
		{
			var ur = new Uri(url_full);
			var qur = ur.Query;
			par = GetParameterValue(url_full, par);
			safeUrlContent(ref par);

			return par;
		}

		/// <summary>
		/// /page/paremetr1=100&parametr2=200#anchor
		/// </summary>
		/// <param name="url"></param>
		/// <param name="par"></param>
		/// <returns></returns>
		public static string GetParameterValue(string url, string par)
		{
			// url must be absolute or the Uri constructor throws. Query excludes the fragment and
			// keeps its percent-escapes, and the value is returned undecoded.
			var uri = new Uri(url);
			url = uri.Query;

			par = par.ToLower();
			if (url.StartsWith("?"))
			{
				url = url.Remove(0, 1);
			}
			var ps = url.Split('&');
			string[] our = null;
			foreach (var p in ps)
			{
				var pos = p.IndexOf("=");
				if (p.Length == 0 || pos == -1)
				{
					continue;
				}
				// Only the text between the first and second '=' is returned, so "a=b=c" yields
				// "b". The name is matched case-insensitively, and the first match wins.
				our = p.Split('=');
				if (our.Length >= 2)
				{
					if (our[0].ToLower() == par)
					{
						return our[1];
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Načte hodnotu parametru z aktuální URL a odstraní z ní nebezpečné znaky
		/// </summary>
		/// <param name="urlPar"></param>
		/// <param name="defaultVal"></param>
		/// <returns></returns>
		public static string FromUrl(string urlPar, string defaultVal)
		{
			if (HttpContext.Current == null)
			{
				NLExcepts.ZalvitoException("NLWeb", "FromUrl[CORE]#409", "HttpContext not exists!", null);
			}

			// The HttpRequest indexer also searches form fields, cookies and server variables, not
			// just the query string. The value is then sanitised, so "a=b" comes back as "a_b".
			var value = NLConvs.PString(HttpContext.Current.Request[urlPar], defaultVal);
			safeUrlContent(ref value);

			return value;
		}

		public static string FromUrl(string urlPar)
		{
			return FromUrl(urlPar, string.Empty);
		}

		public static decimal FromUrlDec(string urlPar, decimal defaultVal)
		{
			var value = FromUrl(urlPar);
			if (value == string.Empty)
			{
				return defaultVal;
			}
			// Sanitising happens before parsing, so a value containing '=' or an apostrophe is
			// parsed after replacement and usually falls back to defaultVal.
			return NLConvs.PDecimal(value, defaultVal);
		}

		public static decimal FromUrlDec(string urlPar)
		{
			return FromUrlDec(urlPar, 0m);
		}

		public static int FromUrlInt(string urlPar, int defaultVal)
		{
			var value = FromUrl(urlPar);
			if (value == string.Empty)
			{
				return defaultVal;
			}
			return NLConvs.PInt(value, defaultVal);
		}

		public static int FromUrlInt(string urlPar)
		{
			return FromUrlInt(urlPar, 0);
		}

		public static bool FromUrlBool(string urlPar, bool defaultVal)
		{
			var value = FromUrl(urlPar);
			if (value == string.Empty)
			{
				return defaultVal;
			}
			return NLConvs.PBool(value, defaultVal);
		}

		public static bool FromUrlBool(string urlPar)
		{
			return FromUrlBool(urlPar, false);
		}

		public static byte FromUrlByte(string urlPar, byte defaultVal)
		{
			var value = FromUrl(urlPar);
			if (value == string.Empty)
			{
				return defaultVal;
			}
			return NLConvs.PByte(value, defaultVal);
		}

		public static byte FromUrlByte(string urlPar)
		{
			return FromUrlByte(urlPar, 0);
		}

		public static DateTime FromUrlDate(string urlPar, DateTime defaultVal)
		{
			var value = FromUrl(urlPar);
			if (value == string.Empty)
			{
				return defaultVal;
			}
			return NLConvs.PDateTime((object)value, defaultVal);
		}

		public static DateTime FromUrlDate(string urlPar)
		{
			return FromUrlDate(urlPar, DateTime.MinValue);
		}

		/// <summary>
		/// Načte z URL seznam čísel oddělených separátorem
		/// </summary>
		/// <param name="urlPar"></param>
		/// <param name="separator"></param>
		/// <param name="allowMultipleSameNumbers"></param>
		/// <param name="orSeparators">Další znaky, které se nahradí za separátor</param>
		/// <returns></returns>
		public static int[] FromUrlInts(string urlPar, char separator = ';', bool allowMultipleSameNumbers = false, string orSeparators = null)
		{
			var value = FromUrl(urlPar);
			if (string.IsNullOrEmpty(value))
			{
				return new int[0];
			}

			if (!string.IsNullOrEmpty(orSeparators))
			{
				value = NLTexts.MultipleReplace(value, orSeparators, separator.ToString());
			}

			var list = new NLListInt();
			foreach (var part in value.Split(separator))
			{
				// int.MinValue marks an unparsable part, so an actual int.MinValue in the URL is
				// also dropped. Input order is kept.
				var number = NLConvs.PInt(part, int.MinValue);
				if (number == int.MinValue)
				{
					continue;
				}
				if (allowMultipleSameNumbers || !list.Contains(number))
				{
					list.Add(number);
				}
			}

			return list.ToArray();
		}

		public static void FromUrl(ref string parValue, string parUrl, bool canRead)
		{
			// With canRead false parValue is untouched. With true it is overwritten, with the
			// type's default if the parameter is absent.
			if (!canRead)
			{
				return;
			}
			parValue = FromUrl(parUrl);
		}

		public static void FromUrlDec(ref decimal parValue, string parUrl, bool canRead)
		{
			if (!canRead)
			{
				return;
			}
			parValue = FromUrlDec(parUrl);
		}

		public static void FromUrlInt(ref int parValue, string parUrl, bool canRead)
		{
			if (!canRead)
			{
				return;
			}
			parValue = FromUrlInt(parUrl);
		}

		public static void FromUrlBool(ref bool parValue, string parUrl, bool canRead)
		{
			if (!canRead)
			{
				return;
			}
			parValue = FromUrlBool(parUrl);
		}

		public static void FromUrlByte(ref byte parValue, string parUrl, bool canRead)
		{
			if (!canRead)
			{
				return;
			}
			parValue = FromUrlByte(parUrl);
		}

		public static void FromUrlDate(ref DateTime parValue, string parUrl, bool canRead)
		{
			if (!canRead)
			{
				return;
			}
			parValue = FromUrlDate(parUrl);
		}

		/// <summary>
		/// Obsoleted - use CacheLoad
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		[Obsolete]
		public static object LoadCache(string key)
		{
			return CacheLoad(key);
		}

		/// <summary>
		/// Obsoleted - use CacheLoadStr
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		[Obsolete]
		public static string LoadCacheStr(string key)
		{
			return CacheLoadStr(key);
		}

		/// <summary>
		/// Obsoleted - use CacheSave
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="key"></param>
		/// <param name="obj"></param>
		/// <param name="time"></param>
		/// <param name="priorita"></param>
		/// <returns></returns>
		[Obsolete]
		public static bool SaveCache(string key, object obj, int time, System.Web.Caching.CacheItemPriority priorita)
		{
			return CacheSave(key, obj, time, priorita);
		}

		/// <summary>
		/// Obsoleted - use CacheSave
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="key"></param>
		/// <param name="obj"></param>
		/// <param name="time"></param>
		/// <returns></returns>
		[Obsolete]
		public static bool SaveCache(string key, object obj, int time)
		{
			return CacheSave(key, obj, time, System.Web.Caching.CacheItemPriority.Normal);
		}

		/// <summary>
		/// Obsoleted - use CacheClear
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		[Obsolete]
		public static bool ClearCache(string key)
		{
			return CacheClear(key);
		}

		/// <summary>
		/// Nastaveno: EnableCache(bool)
		/// </summary>
		public static bool EnableCache = true;

		/// <summary>
		/// Načte hodnotu z mezipaměti cache. Ignoruje se pokud je EnableCache == false
		/// </summary>
		/// <param name="key">klíč</param>
		/// <returns>hodnota</returns>
		public static object CacheLoad(string key)
		{
			if (!EnableCache)
			{
				return null;
			}
			var context = System.Web.HttpContext.Current;
			if (context == null)
			{
				return null;
			}
			return context.Cache[key];
		}

		/// <summary>
		/// Načte hodnotu z mezipaměti cache. Ignoruje se pokud je EnableCache == false
		/// </summary>
		/// <param name="key">klíč</param>
		/// <returns>hodnota</returns>
		public static string CacheLoadStr(string key)
		{
			var task = CacheLoad(key);
			if (task == null)
			{
				return string.Empty;
			}
			return task.ToString();
		}

		/// <summary>
		/// Uloží hodnotu do mezipaměti cache. Ignoruje se pokud je EnableCache == false
		/// </summary>
		/// <param name="key">klíč</param>
		/// <param name="obj"> hodnota</param>
		/// <param name="time"> délka uložené hodnoty v minutách</param>
		/// <param name="priorita">Priorita - Jak brzo se může hodnota z Cache smazat</param>
		/// <returns>true když existuje možnost uložení (pokud nelze cachovat, vrací fasle - v tomto případě by se měla vždycky hodnota ukládat trvale!) </returns>
		public static bool CacheSave(string key, object obj, int time, System.Web.Caching.CacheItemPriority priorita)
		{
			if (!EnableCache)
			{
				return false;
			}
			// Zero minutes means "do not cache" and returns false.
			if (time == 0)
			{
				return false;
			}
			var context = System.Web.HttpContext.Current;
			if (context == null)
			{
				return false;
			}
			// Insert replaces any existing entry under the key, so both branches store obj. It
			// uses an absolute expiry in local time with no sliding expiry, and Cache.Insert
			// throws on a null obj.
			if (context.Cache[key] == null)
			{
				context.Cache.Insert(key, obj, null, DateTime.Now.AddMinutes(time), TimeSpan.Zero, priorita, null);
				return true;
			}
			context.Cache.Insert(key, obj, null, DateTime.Now.AddMinutes(time), TimeSpan.Zero, priorita, null);
			return true;
		}

		/// <summary>
		/// Uloží hodnotu do mezipaměti cache. Ignoruje se pokud je EnableCache == false
		/// </summary>
		/// <param name="key">klíč</param>
		/// <param name="obj"> hodnota</param>
		/// <param name="time"> délka uložené hodnoty v minutách</param>
		/// <returns>true když existuje možnost uložení (pokud nelze cachovat, vrací fasle - v tomto případě by se měla vždycky hodnota ukládat trvale!) </returns>
		public static bool CacheSave(string key, object obj, int time)
		{
			return CacheSave(key, obj, time, System.Web.Caching.CacheItemPriority.Normal);
		}

		/// <summary>
		/// Smaže položku z mezipaměti. Ignoruje se pokud je EnableCache == false
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static bool CacheClear(string key)
		{
			// Runs even when EnableCache is false, so entries stored earlier can still be removed.
			var context = System.Web.HttpContext.Current;
			if (context == null)
			{
				return false;
			}
			context.Cache.Remove(key);
			return true;
		}

		/// <summary>
		/// Pokud se url neudá, pak je to stejná page (včetně parametrů), jen se page načtě znovu (jejím vypnutím na serveru se ta aktuální ukončí)
		/// </summary>
		/// <param name="toUrl"></param>
		/// <param name="endResponse"></param>
		/// <returns></returns>
		public static bool RedirectToSelf(bool endResponse = true)
		{
			return RedirectTo(null, endResponse);
		}

		/// <summary>
		/// Zavolá efekt přesměrování na libovolnou URL
		/// </summary>
		/// <param name="to_url"></param>
		/// <param name="endResponse"></param>
		/// <returns></returns>
		public static bool RedirectTo(string to_url, bool endResponse = true)
		{
			HttpResponse r = null;
			HttpRequest rq = null;
			// Without a current context the property access throws, and the method returns false.
			try
			{
				r = HttpContext.Current.Response;
				rq = HttpContext.Current.Request;
			}
			catch { }
			if (rq == null || r == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(to_url))
			{
				// An empty target reloads the current absolute URL, query string included.
				to_url = rq.Url.AbsoluteUri;
			}
			// With endResponse true, Response.Redirect ends the request with a
			// ThreadAbortException, so the line after it is reached only for false.
			r.Redirect(to_url, endResponse);

			return true;
		}

		/// <summary>
		/// Zavolá efekt přesměrování na libovolnou URL
		/// </summary>
		/// <param name="to_url"></param>
		/// <param name="removeParsAndValues"></param>
		/// <param name="endResponse"></param>
		/// <returns></returns>
		public static bool RedirectToWithPars(string to_url, bool endResponse, params object[] addParsAndValues)
		{
			if (addParsAndValues.Length == 0)
			{
				return RedirectTo(to_url, endResponse);
			}

			if (string.IsNullOrEmpty(to_url))
			{
				// The current URL keeps its query, so the new parameters are added to the existing
				// ones.
				to_url = GetNowUrl(null, false);
			}

			if (string.IsNullOrEmpty(to_url))
			{
				return false;
			}

			to_url = NLTexts.UrlComposeMultiPars(to_url, addParsAndValues);

			if (string.IsNullOrEmpty(to_url))
			{
				return false;
			}

			return RedirectTo(to_url, endResponse);
		}

		/// <summary>
		/// Zavolá efekt přesměrování na libovolnou URL
		/// </summary>
		/// <param name="toUrl"></param>
		/// <param name="removeParsAndValues"></param>
		/// <param name="endResponse"></param>
		/// <returns></returns>
		public static bool RedirectToSelfWithPars(bool endResponse, params object[] addParsAndValues)
		{
			return RedirectToWithPars(null, endResponse, addParsAndValues);
		}

		/// <summary>
		/// Zavolá efekt přesměrování na libovolnou URL
		/// </summary>
		/// <param name="to_url"></param>
		/// <param name="removePars"></param>
		/// <param name="endResponse"></param>
		/// <returns></returns>
		public static bool RedirectToWithoutPars(string to_url, bool endResponse, params object[] removePars)
		{
			if (removePars.Length == 0)
			{
				return RedirectTo(to_url, endResponse);
			}

			if (string.IsNullOrEmpty(to_url))
			{
				to_url = GetNowUrl(null, false);
			}

			if (string.IsNullOrEmpty(to_url))
			{
				return false;
			}

			var sPar = (string)null;

			for (int n = 0; n < removePars.Length; n++)
			{
				// Each entry is converted to a string; empty ones are skipped and the rest removed
				// one at a time.
				sPar = NLConvs.PString(removePars[n]);
				if (!string.IsNullOrEmpty(sPar))
				{
					to_url = NLTexts.UrlRemovePar(to_url, sPar).Trim();
				}
			}

			return RedirectTo(to_url, endResponse);
		}

		/// <summary>
		/// Zavolá efekt přesměrování na libovolnou URL
		/// </summary>
		/// <param name="toUrl"></param>
		/// <param name="removePars"></param>
		/// <param name="endResponse"></param>
		/// <returns></returns>
		public static bool RedirectToSelfWithoutPars(bool endResponse, params object[] removePars)
		{
			return RedirectToWithoutPars(null, endResponse, removePars);
		}

		/// <summary>
		/// Získá kompletní URL
		/// </summary>
		/// <param name="request"></param>
		/// <param name="cleanUrl"></param>
		/// <returns></returns>
		public static string GetNowUrl(HttpRequest request = null, bool cleanUrl = false)
		{
			var url = string.Empty;
			try
			{
				if (request == null)
				{
					request = HttpContext.Current.Request;
				}
				url = request.Url.AbsoluteUri;
			}
			catch { }

			// With no request the empty url still passes through CleanUrl.
			if (cleanUrl)
			{
				url = NLTexts.CleanUrl(url, false);
			}

			return url;
		}

		public static string GetNowIp(HttpRequest request = null)
		{
			var ip = string.Empty;
			try
			{
				if (request == null)
				{
					request = HttpContext.Current.Request;
				}
				ip = request.UserHostAddress;
			}
			catch { }

			return ip;
		}

		/// <summary>
		/// Retrive HTTP request otherwise: HttpContext.Current.Request
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public static HttpRequest GetNowRequest(HttpRequest request = null)
		{
			if (request != null)
			{
				return request;
			}
			if (HttpContext.Current == null)
			{
				return null;
			}
			return HttpContext.Current.Request;
		}

		public static string GetNowUserAgent(HttpRequest request = null)
		{
			var agent = string.Empty;
			try
			{
				if (request == null)
				{
					request = HttpContext.Current.Request;
				}
				agent = request.UserAgent;
			}
			catch { }

			return agent;
		}

		/// <summary>
		/// Obsoleted: use IsCompleteWeb()
		/// </summary>
		/// <param name="webPath"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.IsCompleteWebPath()")]
		public static bool IsCompleteWebPath(string webPath)
		{
			return NLTexts.IsCompleteWebPath(webPath);
		}

		/// <summary>
		/// Obsoleted - use OnlyWebPath(..)
		/// </summary>
		/// <param name="absoluteUri"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.CleanUrl()")]
		public static string CleanUrl(string absoluteUri, bool autoFillUrl = true)
		{
			return NLTexts.CleanUrl(absoluteUri, autoFillUrl);
		}

		/// <summary>
		/// Obsoleted - ReplacedAsZalviToTools - use GetUrlQuerySep(string)
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.GetUrlQuerySeparator()", true)]
		public static string UrlQuerySep(string url)
		{
			return NLTexts.GetUrlQuerySeparator(url);
		}

		/// <summary>
		/// Get '?' or '&' for next parameters in url
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.GetUrlQuerySeparator()", true)]
		public static string GetUrlQuerySep(string url)
		{
			return NLTexts.GetUrlQuerySeparator(url);
		}

		/// <summary>
		/// Obsoleted - need rename. Use it's new name
		/// </summary>
		/// <param name="url"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.UrlWithoutAnchor()")]
		public static string UrlWithoutAnchor(string url, bool autoFillUrl = true)
		{
			return NLTexts.UrlRemoveAnchor(url, autoFillUrl);
		}

		/// <summary>
		/// Obsoleted - need rename. Use it's new name
		/// </summary>
		/// <param name="url"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.UrlChangeScript()")]
		public static string UrlChangeScript(string url, string newScript, bool autoFillUrl = true)
		{
			return NLTexts.UrlChangeScript(url, newScript, autoFillUrl);
		}

		/// <summary>
		/// Obsoleted - need rename. Use it's new name
		/// </summary>
		/// <param name="url"></param>
		/// <param name="removeFirstSlash"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.GetUrlWithoutDomain()")]
		public static string UrlWithoutDomain(string url, bool removeFirstSlash = false, bool autoFillUrl = true)
		{
			return NLTexts.GetUrlWithoutDomain(url, removeFirstSlash, autoFillUrl);
		}

		/// <summary>
		/// Obsoleted - need rename. Use it's new name
		/// </summary>
		/// <param name="url"></param>
		/// <param name="removeFirstSlash"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.GetUrlWithoutDomain()", true)]
		public static string GetUrlWithoutDomain(string url, bool removeFirstSlash = false, bool autoFillUrl = true)
		{
			return NLTexts.GetUrlWithoutDomain(url, removeFirstSlash, autoFillUrl);
		}

		/// <summary>
		/// Obsoleted - need rename. Use it's new name
		/// </summary>
		/// <param name="url"></param>
		/// <param name="removeFirstSlash"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use UrlAddAnchor()", true)]
		public static string AddAnchor(string url, string anchor, bool autoFillUrl = true)
		{
			return NLTexts.UrlAddAnchor(url, anchor, autoFillUrl);
		}

		/// <summary>
		/// Obsoleted - need rename. Use it's new name
		/// </summary>
		/// <param name="url"></param>
		/// <param name="removeFirstSlash"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use UrlGetAnchor()", true)]
		public static string GetAnchor(ref string url, bool removeAnchor, bool autoFillUrl = true)
		{
			return NLTexts.UrlGetAnchor(ref url, removeAnchor, autoFillUrl);
		}

		/// <summary>
		/// Obsoleted - use NLTexts.IsInHtmlRem()
		/// </summary>
		/// <param name="obsah"></param>
		/// <param name="poz"></param>
		/// <param name="delka"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.IsInHtmlRem()")]
		public static bool IsInHtmlRem(string obsah, int poz, int delka)
		{
			return NLTexts.IsInHtmlRem(obsah, poz, delka);
		}

		/// <summary>
		/// Obsoleted - use UrlCompose()
		/// </summary>
		/// <param name="url"></param>
		/// <param name="newPar"></param>
		/// <param name="newVal"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.UrlCompose()")]
		public static string UrlCompose(string url, string newPar, object newVal)
		{
			return NLTexts.UrlCompose(url, newPar, newVal);
		}

		/// <summary>
		/// Obsoleted - use UrlCompose()
		/// </summary>
		/// <param name="url"></param>
		/// <param name="newParVal"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.UrlCompose()")]
		public static string UrlCompose(string url, string newParVal)
		{
			return NLTexts.UrlCompose(url, newParVal);
		}

		/// <summary>
		/// Obsoleted - use UrlComposeMulti()
		/// </summary>
		/// <param name="url"></param>
		/// <param name="newParsVals"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.UrlComposeMulti()")]
		public static string UrlComposeMulti(string url, string newParsVals)
		{
			return NLTexts.UrlComposeMulti(url, newParsVals);
		}

		/// <summary>
		/// Obsoleted - use it's new rename
		/// </summary>
		/// <param name="baseUrl"></param>
		/// <param name="par"></param>
		/// <param name="separatorPar"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.UrlRemovePar()")]
		public static string UrlRemovePar(string baseUrl, string par, char separatorPar = '&', bool autoFillUrl = true)
		{
			return NLTexts.UrlRemovePar(baseUrl, par, separatorPar);
		}

		/// <summary>
		/// Obsoleted - use it's new rename
		/// </summary>
		/// <param name="baseUrl"></param>
		/// <param name="par"></param>
		/// <param name="separatorPar"></param>
		/// <param name="autoFillUrl"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.GetUrlParam()")]
		public static string GetUrlParam(string fullUrl, string parName, bool autoFillUrl = true)
		{
			return NLTexts.GetUrlParam(fullUrl, parName, autoFillUrl);
		}

		#region Kompozice odkazu

		/// <summary>
		/// Obsoleted - use PathWebCombine(..)
		/// </summary>
		/// <param name="path1"></param>
		/// <param name="path2"></param>
		/// <param name="path3"></param>
		/// <param name="path4"></param>
		/// <returns></returns>
		[Obsolete("Use NLTexts.GetUrlParam()")]
		public static string PathWebCombine(string path1, string path2)
		{
			return NLTexts.PathWebCombine(path1, path2, false);
		}

		[Obsolete("Use NLTexts.GetUrlScript()")]
		public static string GetScriptOfUrl(string url, bool withPars, bool autoFillUrl = true)
		{
			return NLTexts.GetUrlScript(url, withPars, autoFillUrl);
		}

		[Obsolete("Use NLTexts.GetUrlScript()")]
		public static string GetScriptOfUrl(bool withPars)
		{
			return NLTexts.GetUrlScript(withPars);
		}

		[Obsolete("Use NLTexts.GetUrlParameters()")]
		public static string GetParametersOfUrl(string url, bool withOtaznik = false, bool autoFillUrl = true)
		{
			return NLTexts.GetUrlParameters(url, withOtaznik, autoFillUrl);
		}

		[Obsolete("Use NLTexts.ConvertLinesToHtml()")]
		public static void RepairLinesToHtml(ref string str)
		{
			NLTexts.ConvertLinesToHtml(ref str);
		}

		[Obsolete("Use NLTexts.ConvertLinesFromHtml()")]
		public static void RepairLinesToString(ref string str)
		{
			NLTexts.ConvertLinesFromHtml(ref str);
		}
		#endregion

		/// <summary>
		/// Použij NLWebDownload.AcquireLoginPass
		/// </summary>
		/// <param name="url"></param>
		/// <param name="removeFromUrl"></param>
		/// <param name="login"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		[Obsolete("Use NLWebDownload.AcquireLoginPass()")]
		public static bool AcquireLoginPass(ref string url, bool removeFromUrl, out string login, out string password)
		{
			return NLWebDownload.AcquireLoginPass(ref url, removeFromUrl, out login, out password);
		}

		/// <summary>
		/// Zjistí, zda text obsahuje pouze písmena a číslice
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool CheckLoginPass(string str)
		{
			// ASCII letters and digits only, at least one character; an empty string fails. A null
			// str makes Regex.Match throw.
			var rx = new System.Text.RegularExpressions.Regex("^([a-zA-Z0-9]+)$");
			return rx.Match(str).Success;
		}

		/// <summary>
		/// Vrátí text, pokud obsahuje pouze písmena a číslice, jinak prázdný text
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string CheckString(string str)
		{
			if (!CheckLoginPass(str))
			{
				return string.Empty;
			}
			return str;
		}

		public static string GetHtmlTable(System.Collections.ArrayList items, int columns)
		{
			var sb = new System.Text.StringBuilder();

			var n = 0;
			var td = "";
			var endTd = "";
			var begTR = "";
			var endTR = "";
			var createTR_TD = true;
			// createTR_TD is always true, so cells get td tags only when columns > 1. With one
			// column each item becomes "<tr>item</tr>".
			if ((columns > 1) || (!createTR_TD))
			{
				td = "<td>";
				endTd = "</td>";
			}

			// Items must be strings or the foreach cast throws. Six items in three columns give
			// two complete rows, with no table tag around them.
			foreach (string item in items)
			{
				n++;

				begTR = "";
				endTR = "";

				if (n == 1)
				{
					begTR = "<tr>";
				}
				if (n == columns)
				{
					endTR = "</tr>";
				}

				if (n >= columns)
				{
					n = 0;
				}

				var it = string.Format("{0}{1}{2}{3}{4}", begTR, td, item, endTd, endTR);

				sb.Append(it);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Projde všechny své podřízené včetně podřízených podřízených a vrátí pole Control.
		/// </summary>
		/// <param name="parent">nadřízený</param>
		/// <param name="withId">true = jen ty se jmény, false = Všechny i bez jména</param>
		/// <param name="onlyType">true = jen určitý objekt typu null pro všechny</param>
		/// <returns></returns>
		public static System.Web.UI.Control[] FindAllControls(System.Web.UI.Control parent, bool withId = true, Type onlyType = null)
		{
			var ls = new List<System.Web.UI.Control>();
			if (parent == null)
			{
				return ls.ToArray();
			}
			_find_all_ctrls(ref ls, parent, withId, onlyType);
			return ls.ToArray();
		}

		private static void _find_all_ctrls(ref List<System.Web.UI.Control> list, System.Web.UI.Control parent, bool withId, Type onlyType)
		{
			if (parent == null)
			{
				return;
			}

			var controls = parent.Controls;
			if (controls.Count == 0)
			{
				return;
			}

			System.Web.UI.Control item = null;
			var add = true;
			for (int n = 0; n < controls.Count; n++)
			{
				item = controls[n];
				if (item != null)
				{
					add = true;
					if (withId && string.IsNullOrEmpty(item.ID))
					{
						add = false;
					}
					// The type must match exactly; subclasses of onlyType are excluded.
					if (add && onlyType != null && item.GetType() != onlyType)
					{
						add = false;
					}
					if (add)
					{
						list.Add(item);
					}
					// Children are searched even when their parent was not added. The order is
					// depth-first, parent before children, and parent itself is never included.
					_find_all_ctrls(ref list, item, withId, onlyType);
				}
			}
		}
	}
}
