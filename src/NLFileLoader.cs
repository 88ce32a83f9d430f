using System;

namespace ZalviTo
{
    /// <summary>
    /// načítá HTML šablony (včetně cachování). Funguje s regiony....
    /// <para>#REGION[register]</para>
    /// <para>#ENDREGION</para>
    /// </summary>
    public class NLFileLoader
    {






        /// <summary>
        /// pokud je tento zaznam v souboru, tak nenormalizuje odrovku (odstrani se \r\n a tabulatory)
        /// </summary>
        public const string NoTabsRemove = "*NO_TABS_REMOVE";


        /// <summary>
        /// pokud se načítá z regionu, pak se používá řetězec, označujicí začátek regionu.
        /// </summary>
        public const string RegStart = "#REGION";
        /// <summary>
        /// pokud se načítá z regionu, pak se používá řetězec, označujicí konec regionu.
        /// </summary>
        public const string RegEnd = "#ENDREGION";



        /// <summary>
        /// použít (simulovaný) CACHE - pokud se jednou deklaruje, poté se čte html kód z pole v paměti (místo soubor)
        /// </summary>
        public static bool UseCache = true;
        /// <summary>
        /// Internal cache, created on first use by saveCache or loadCache. Its keys are built by
        /// MyKey, and a missing key reads back as an empty string, so an empty text is
        /// indistinguishable from a miss.
        /// </summary>
        static NLListNames my_cache;
        /// <summary>
        /// vymazat cache - tuto metodu volat pokud se změnily texty šablony
        /// </summary>
        public static void ClearCache()
        {
            // Replaces the internal cache with an empty one; entries held by NLWeb.CacheLoad are
            // not affected.
            my_cache = new NLListNames();
        }
        private static string MyKey(string fileName, string controlRegion)
        {
            // Example: MyKey("a.html", "body") gives "NLFLDR_a.html_body". With an empty region
            // the key names the whole unprocessed file.
            return string.Format("NLFLDR_{0}_{1}", fileName, controlRegion);
        }
        private static void saveCache(string key, object obj)
        {
            if (my_cache == null) ClearCache();
            my_cache[key] = obj;
        }
        private static string loadCache(string key)
        {
            if (my_cache == null) ClearCache();

            object obj = my_cache[key];
            if (obj == null) return string.Empty;
            return obj.ToString();
        }
        






        /// <summary>
        /// ignoruj chyby (vyhazovat vyjimku) v pripade, ze nenajde soubor, jeho region nebo config retezec
        /// </summary>
        public static bool IgnoreExceptions = false;
        /// <summary>
        /// odstranovat tabulatory a ukončovac pri zjednodušeni radku HTML kodu? true = ano, odstraňovat.
        /// </summary>
        public static bool RemoveTabs = true;

        /// <summary>
        /// umisteni html sablon (pouzivaji se pri nacitani souboru ze souboru).
        /// </summary>
        public static string FileFolder = @"c:\html";





        /// <summary>
        /// nacte retezec ze souboru, kde je specifikovan region (explicitne regionem, nebo je soucasti nazvu souboru)
        /// </summary>
        public static string GetText(string fileName, string region)
        {
            if (string.IsNullOrEmpty(region))
            {
                return string.Empty;
            }
            else
            {
                return GetTextFile(fileName, region, RemoveTabs);
            }
        }
        /// <summary>
        /// load any file to string. 
        /// </summary>
        public static string GetText(string fileName)
        {
            return GetAnyFile(fileName, RemoveTabs);
        }
        /// <summary>
        /// Vrati hodnotu konfiguracniho retezce, ktera je ve vsech konfiguracnich souborech oznacena regionem. 
        /// Priklad: v tagu:
        /// <para>&quot;NLCFG[ENV]:cssClass=FieldErr&quot;, "cssClass")</para>
        /// Vrati hodnotu FieldErr
        /// </summary>
        /// <param name="fileName">nazev souboru, ze ktere se nacita (muze obsahovat i region)</param>
        /// <param name="region">region, ktery se prohledava, pokud explicitne neni specifikovan v nazvu souboru.</param>
        /// <param name="cfgKey">konfigurační klic, ktereho hodnota se ma vratit.</param>
        /// <param name="defValue">defaulti hodnota, pokud nebude nalezna</param>
        /// <param name="showError">pokud je nastavena na 'false', ignoruj vyjimky. (hyzi se pouze u null)</param>        
        public static string GetTextCfg(string fileName, string region, string cfgKey, string defValue, bool showError)
        {
            if (string.IsNullOrEmpty(region) || string.IsNullOrEmpty(cfgKey)) return defValue;

            // IgnoreExceptions is a shared static flag, so the caller's setting is saved here and
            // restored in the finally block even if GetTextFile throws; while it is overridden,
            // other threads see the temporary value.
            bool old_ignore = NLFileLoader.IgnoreExceptions;
            if (showError) NLFileLoader.IgnoreExceptions = false;
            else NLFileLoader.IgnoreExceptions = true;            

            string res;
            try
            {
                // Tabs and CR/LF are always stripped here, whatever RemoveTabs says, so a value
                // spanning lines is joined into one line before it is searched.
                res = GetTextFile(fileName, region, true);
            }
            finally
            {
                NLFileLoader.IgnoreExceptions = old_ignore;
            }
            if (string.IsNullOrEmpty(res)) return defValue;

            // Spaces are mapped to '=' only in the lowered copy used for searching, which keeps
            // every index equal to the same position in res. For example "cssClass = \"FieldErr\""
            // becomes "cssclass===\"fielderr\"", so "cssclass=" is found at the key and the quote
            // search below runs on the untouched text.
            int pos = res.ToLower().Replace(" ", "=").IndexOf(string.Format("{0}=", cfgKey.ToLower()));
            if (pos == -1) return defValue;

            // The value is the text between the first pair of double quotes after the key; a key
            // without a quoted value, or with the closing quote missing, yields defValue.
            pos = res.IndexOf("\"", pos);
            if (pos == -1) return defValue;
            pos++;
            int pos2 = res.IndexOf("\"", pos);
            if (pos2 == -1) return defValue;

            // Only the surrounding whitespace is trimmed; inner spaces and the original letter
            // case of the value are kept.
            res = res.Substring(pos, pos2 - pos).Trim();
            return res;
        }
        /// <summary>
        /// Vrati hodnotu konfiguracniho retezce, ktera je ve vsech konfiguracnich souborech oznacena regionem. 
        /// Priklad: v tagu:
        /// <para>&quot;NLCFG[ENV]:cssClass=FieldErr&quot;, "cssClass")</para>
        /// Vrati hodnotu FieldErr
        /// </summary>
        /// <param name="contentHtml">html text s nastavenim regionu (muze to byt i cely html dokument)</param>
        /// <param name="cfgKey">konfigurační klic, ktereho hodnota se ma vratit.</param>
        /// <param name="defValue">defaulti hodnota, pokud nebude nalezna</param>
        public static string GetTextCfgContent(string contentHtml, string cfgKey, string defValue)
        {
            if (string.IsNullOrEmpty(contentHtml) || string.IsNullOrEmpty(cfgKey)) return defValue;


            // Same search as in GetTextCfg, run on text the caller already holds, so no file,
            // cache or IgnoreExceptions setting is involved. The match is a plain substring, so a
            // longer key that ends with cfgKey (for example "mycssclass=" when looking for
            // "cssClass") matches too.
            int pos = contentHtml.ToLower().Replace(" ", "=").IndexOf(string.Format("{0}=", cfgKey.ToLower()));
            if (pos == -1) return defValue;

            pos = contentHtml.IndexOf("\"", pos);
            if (pos == -1) return defValue;
            pos++;
            int pos2 = contentHtml.IndexOf("\"", pos);
            if (pos2 == -1) return defValue;

            return contentHtml.Substring(pos, pos2 - pos).Trim();
        }


        /// <summary>
        /// načte celý soubor odstraní HTML z regionum. Default region dakazdy.
        /// GetHtmlFile("test.html", "region1"), GetHtmlFile("test.html:region1") jsou stejne zapisy.
        /// </summary>
        /// <param name="fileName">jmeno HTML souboru (.html), muze obsahovat specifikaci regionu (PR.: MKN2MKP.html:region-body)</param>
        /// <param name="region">region, ktery se prohledava, pokud explicitne neni specifikovan v nazvu souboru.</param>
        /// <param name="removeTabs">odstranit tabulatory, cr a lf?
        /// V odrovce se budou nachazet texty nactene ze souboru. Pokud si chceme nechat formatovaci znaky (cr, lf, tab,...
        /// pridame tento retezec: NLFileLoader.NoTabsRemove)
        /// </param>
        /// <remarks>
        /// <seealso cref="RegStart"/>
        /// <seealso cref="RegEnd"/>
        /// </remarks>        
        public static string GetTextFile(string fileName, string region, bool removeTabs)
        {
            // An empty region returns an empty string before the file name is parsed or anything
            // is loaded.
            if (string.IsNullOrEmpty(region))
            {
                return string.Empty;
            }

            //************** musim najit ostry region, jinak se hleda jenom text "#REGION" a "#ENDREGION", jsou stejne u vsech regionu

            region = region.ToLower();
            // A colon after the fifth character starts the region specification, so
            // "file.html:region1=body;" loads file.html. A colon at index 4 or earlier (as in
            // "http:" or "c:\") is treated as part of the path.
            int posit = fileName.IndexOf(":");
            string addTxt;
            int posit2;
            if (posit != -1 && posit > 4)   //aby nedelalo bordel s http://, https://, ftp://
            {
                addTxt = fileName.Remove(0, posit + 1);
                fileName = fileName.Substring(0, posit);
                

                // The region argument is looked up inside the text after the colon and acts as a
                // selector: with region "region1" and the text "region1=body;", the region
                // actually read is "body". If the argument is not found there, it is used as the
                // region name unchanged.
                posit = addTxt.ToLower().IndexOf(region);
                if (posit != -1)
                {
                    posit = addTxt.IndexOf("=", posit);
                    // With IgnoreExceptions set, a missing '=' leaves posit at -1 and the region
                    // name stays as given.
                    if (posit == -1 && !IgnoreExceptions)
                    {
                        throw new Exception("ZalviTo: GetHtmlFile() : Neni spravne specifikovan retezec HtmlOutput. Chyba u '='.");
                    }
                    // The mapped region name must end with ';'. Without it the name stays as
                    // given, or an exception is thrown when exceptions are not ignored.
                    posit2 = posit == -1 ? -1 : addTxt.IndexOf(";", posit);
                    if (posit2 > posit)
                    {
                        region = addTxt.Substring(posit + 1, posit2 - posit - 1).ToLower();
                    }
                    else if (!IgnoreExceptions)
                    {
                        throw new Exception("ZalviTo: GetHtmlFile() : Neni spravne specifikovan retezec HtmlOutput. Chyba u ';'.");
                    }
                }
            }

            // **************** test url
            string path = fileName;
            // A name with no backslash, or one starting with "~" or "/", is taken as relative to
            // FileFolder: "/" becomes "\" and a leading "~" is dropped. A name holding any
            // backslash and starting with neither is used as a full path.
            if (path.IndexOf("\\") == -1 || path.StartsWith("~") || path.StartsWith("/"))
            {
                path = path.Replace("/", "\\");
                if (path.StartsWith("~"))
                {
                    path = path.Remove(0, 1);
                }
                path = NLTexts.PathCombine(FileFolder, path);
            }




            string html = string.Empty;
            // A ... zkus cache v Asp.NET aplikaci
            if (UseCache)
            {
                // The web cache is keyed by the original file name and the resolved region, so a
                // hit returns the already cut and normalized text and skips every step below.
                object htmlCache = NLWeb.CacheLoad(MyKey(fileName, region));
                if (htmlCache != null) return htmlCache.ToString();
            }


            // B ... zkus interni cache
            if (UseCache)
                html = loadCache(MyKey(path, string.Empty));

            // C ... no je to v cachi ?
            if (string.IsNullOrEmpty(html))
            {
                // Files are read in the Windows-1250 code page. An empty result counts the same as
                // a missing file.
                html = NLFiles.LoadTextFile(path, null, NLFiles.DEFAULT_WINDOWS_ENCODING);
                if (html != string.Empty && UseCache)
                    saveCache(MyKey(path, ""), html);
            }

            // ****** vypust, neni to ani v cachi, ani se tam nepovedlo najit ...
            if (string.IsNullOrEmpty(html))
            {
                if (!IgnoreExceptions)
                {
                    throw new Exception(string.Format("ZalviTo: GetHtmlFile() : Nelze nalezt soubor: {0}, path: {1}, htmlPath: {2}", fileName, path, NLFileLoader.FileFolder));
                }
                else
                {
                    return string.Empty;
                }
            }





            // When the file has no "#REGION" marker the whole text is used and the region name is
            // ignored.
            if (html.IndexOf(RegStart) == -1 || region == string.Empty)
            {
                //no region keyword - takze nic nehledam a nezkracuju html retezec
            }
            else
            {
                bool found_ok = false;
                bool reg_ok = false;
                int posit_start = 0;
                int posit_end = 0;
                int local_right_pos = 0;
                int local_tab_noPos = 0;
                string tabNo;

                // Each pass finds the next "#REGION", reads the name between the following '[' and
                // ']', and compares it to the lowered region, so region names match without regard
                // to case. The first match replaces html with the text between its ']' and the
                // next "#ENDREGION".
                do
                {
                    // After a match, posit_start points past the cut text, so it can exceed
                    // html.Length; this check ends the loop before IndexOf would throw.
                    if (posit_start > html.Length) break; // i dokument nema 2^31 bytu jako INT. A pokud, tak se vyjimka v cyklu orizne. (subString nikdy nevrati null, takze je ok)

                    //find region name [registr] .... [registr2] ....
                    posit_start = html.IndexOf(RegStart, posit_start);
                    found_ok = false;
                    if (posit_start != -1)
                    {
                        tabNo = "";
                        local_right_pos = html.IndexOf("[", posit_start);
                        local_tab_noPos = local_right_pos;
                        if (local_right_pos != -1)
                            local_tab_noPos = html.IndexOf("]", local_right_pos);
                        if (local_tab_noPos > local_right_pos) tabNo = html.Substring(local_right_pos + 1, local_tab_noPos - local_right_pos - 1);
                        if (tabNo.ToLower() == region)
                        {
                            //found region - extract, exit for cycle
                            local_right_pos = html.IndexOf(RegEnd, local_tab_noPos);
                            html = html.Substring(local_tab_noPos + 1, local_right_pos - local_tab_noPos - 1);
                            reg_ok = true;
                        }
                        // The search resumes one character past the ']' of the current marker, or
                        // past the "#REGION" keyword when no ']' follows, so the same marker is
                        // never read twice.
                        posit_start = (local_tab_noPos > posit_start ? local_tab_noPos : posit_start) + 1;
                        found_ok = true;
                    }
                } while (found_ok);

                //not found...
                if (!reg_ok)
                {
                    if (!IgnoreExceptions)
                    {
                        throw new Exception(string.Format("ZalviTo: GetHtmlFile() : Nebyl nalezen region '{0}' v HTML souboru '{1}'", region, fileName));
                    }
                    else
                    {
                        return string.Empty;
                    }
                }

            }   //if html contains region keyword




            // The "*NO_TABS_REMOVE" marker is searched only in the text that was kept, so inside a
            // region it works only when placed in that region; it overrides the removeTabs
            // argument. Only "\r\n" pairs and tabs are removed; a lone '\n' stays.
            if (html.IndexOf(NoTabsRemove) != -1)
            {
                removeTabs = false; //neodstranuj odradkováni v html
            }

            if (removeTabs)
            {
                html = html.Replace("\r\n", "").Replace("\t", ""); //odstranit tabulatory a newlines z html souboru
            }

            //odstranit REM sekce - tj. obsah: <!-- text -->
            html = NLTexts.RemoveWebRems(html, false);


            // The result is saved in the internal cache under the file name and the resolved
            // region; the web cache lookup above builds the same key but reads NLWeb's cache.
            if (UseCache)
                saveCache(MyKey(fileName, region), html);

            return html;
        }

        /// <summary>
        /// load any type of file to string
        /// </summary>
        static string GetAnyFile(string fileName, bool removeTabs)
        {
            // **************** test url
            string path = fileName;
            if (path.IndexOf("\\") == -1 || path.StartsWith("~") || path.StartsWith("/"))
            {
                path = path.Replace("/", "\\");
                if (path.StartsWith("~"))
                {
                    path = path.Remove(0, 1);
                }
                path = NLTexts.PathCombine(FileFolder, path);
            }



            string html = string.Empty;
            // A ... zkus pole v pameti
            if (UseCache)
            {
                html = loadCache(MyKey(path, "ANY"));
                // A cache hit is returned as stored; the tab and comment processing below ran
                // before it was saved. Its region "ANY" is upper case, so no lowered region name
                // of GetTextFile, nor its raw whole file (empty region), shares the key.
                if (html != string.Empty) return html;
            }

            // B ... no je to v cachi ?
            if (string.IsNullOrEmpty(html))
            {
                html = NLFiles.LoadTextFile(path, null, NLFiles.DEFAULT_WINDOWS_ENCODING);
            }

            // C ... vypust, neni to v cachi, ani se tam nepovedlo najit ...
            if (string.IsNullOrEmpty(html))
            {
                // A missing or empty file throws unless IgnoreExceptions is set, in which case an
                // empty string is returned.
                if (!IgnoreExceptions)
                {
                    throw new Exception(string.Format("ZalviTo: GetAnyFile() : Nelze nalezt soubor: {0}, path: {1}, htmlPath: {2}", fileName, path, NLFileLoader.FileFolder));
                }
                else
                {
                    return string.Empty;
                }
            }



            // The "*NO_TABS_REMOVE" marker anywhere in the file overrides the removeTabs argument.
            if (html.IndexOf(NoTabsRemove) != -1)
            {
                removeTabs = false; //neodstranuj odradkováni v html
            }

            if (removeTabs)
            {
                html = html.Replace("\r\n", "").Replace("\t", ""); //odstranit tabulatory a newlines z html souboru
            }

            //odstranit REM sekce - tj. obsah: <!-- text -->
            html = NLTexts.RemoveWebRems(html, false);


            if (UseCache)
                saveCache(MyKey(path, "ANY"), html);


            return html;
        }



    }
}
