using System;
using System.Collections.Generic;

namespace ZalviTo
{
    /// <summary>
    /// Pomocna trida pro vytahovani HTML secky ze souboru. Pouziva cache serveru.
    /// </summary>
    public class NLHtmlLoader
    {
        /// <summary>
        /// Predpripravena konstanta ve formatu:
        /// <example>#ENDREGION*NO_TABS_REMOVE#ENDREGION</example>
        /// </summary>
        public const string NoTabsRemove = "*NO_TABS_REMOVE";

        /// <summary>
        /// Predpripravena konstanta <c>#REGION</c>
        /// </summary>
        public const string RegStart = "#REGION";

        /// <summary>
        /// Predpripravena konstanta <c>#ENDREGION</c>
        /// </summary>
        public const string RegEnd = "#ENDREGION";

        /// <summary>
        /// Adresar v aplikaci, kde jsou ulozeny vsechny HTML soubory.
        /// </summary>
        public static string HtmlFolder = "htmls";

        #region KonfigQue pro kesovani

        // ......................:
        // KONFIGURACE PRO CACHE:
        // ......................:

        /// <summary>
        /// Urcuje, zda ma byt pouzit cache serveru na nacitane soubory.
        /// </summary>
        public static bool UseCache = true;

        /// <summary>
        /// Pocet sekund, po ktere jsou polozky cache drzeny - platnost
        /// </summary>
        public static int CacheTime = 30;

        /// <summary>
        /// PredVytvorena 'definice' na klic polozky kesovani. <c>{0}</c> je nazev souboru, <c>{1}</c>
        /// je region HTML sekce.
        /// Muze byt zmenena, ale pak je nutne dodrzet format!
        /// </summary>
        public static string CacheKeyDefine = "NLHL_{0}_{1}";

        #endregion

        /// <summary>
        /// Pokud <c>true</c>, pak metody GetHtml....() nebudou vyhazovat vyjimky,
        /// kdyz nenajdou spravny soubor nebo sekci. Namisto toho by vracely 
        /// buď string.empty nebo predvolenou defValue.
        /// </summary>
        public static bool IgnoreExceptions = false;
        /// <summary>
        /// Pokud <c>true</c> (defaultne) tak metoda <see cref="GetHtmlFile"/> vyhodi z
        /// HTML tagu tabulatory a konce radku.
        /// </summary>
        public static bool UseRemoveTabs = true;

        /// <summary>
        /// The whole file is cached as read under the region "]", which no region name can hold,
        /// and as processed under the empty region. For "a.html" these are "NLHL_a.html_]" and
        /// "NLHL_a.html_", and a region "top" gives "NLHL_a.html_top".
        /// </summary>
        private static string MyKey(string fileName, string controlRegion)
        {
            return string.Format(CacheKeyDefine, fileName, controlRegion);
        }

        /// <summary>
        /// Vraci HTML sekci nebo cely HTML soubor (pokud je region prazdny).
        /// Pokud neexistuje hodi vyjimku nebo vraci <c>string.Empty</c>.
        /// </summary>
        public static string GetHtml(string fileName, string region, System.Web.HttpRequest req)
        {
            return GetHtmlFile(fileName, region, UseRemoveTabs, req);
        }

        /// <summary>
        /// Vraci HTML sekci nebo cely HTML soubor (pokud je region prazdny).
        /// Pokud neexistuje hodi vyjimku nebo vraci <c>string.Empty</c>.
        /// </summary>
        public static string GetHtml(string fileName, System.Web.HttpRequest req)
        {
            return GetAnyFile(fileName, UseRemoveTabs, req);
        }

        /// <summary>
        /// Vraci hodnotu pro zadanou konfig sekci (v HTML sekci) v zadanem regionu v
        /// danem html souboru. Pokud neexistuje vraci preddefinovanou hodnotu - default value.
        /// </summary>
        public static string GetHtmlCfg(string fileName, string region, string cfgKey, System.Web.HttpRequest hreq, string defValue, bool showError)
        {
            if (
                string.IsNullOrEmpty(region) || string.IsNullOrEmpty(cfgKey)
                ) return defValue;

            // IgnoreExceptions is static and shared, so it is switched for this one call and put
            // back in the finally block even if an exception is thrown. Other requests running at
            // the same time see the switched value.
            bool oldIgnoreExcptions = IgnoreExceptions;


            if (showError)
            {
                IgnoreExceptions = false;
            }
            else
            {
                IgnoreExceptions = true;
            }
            string val;
            try
            {
                // Tabs and line breaks are always removed before the key is searched for.
                val = GetHtmlFile(fileName, region, true, hreq);
            }
            finally
            {
                IgnoreExceptions = oldIgnoreExcptions;
            }
            if (val == string.Empty) return defValue;

            // Spaces are turned into "=" so that both key="v" and key "v" match. The lowered copy
            // has the same length, so the index is valid in val. The key is not lowered, so it
            // must be given in lower case. It can also match as the end of a longer name.
            int valInd = val.ToLower().Replace(" ", "=").IndexOf(string.Format("{0}=", cfgKey));
            if (valInd == -1) return defValue;
            // The value is the text between the first pair of double quotes after the key. For
            // width="300" the result is "300".
            valInd = val.IndexOf("\"", valInd);
            if (valInd == -1) return defValue;
            valInd++;
            int endPos = val.IndexOf("\"", valInd);
            if (endPos == -1) return defValue;

            val = val.Substring(valInd, endPos - valInd).Trim();

            return val;
        }

        /// <summary>
        /// Vraci hodnotu pro zadanou konfig sekci (v HTML sekci) v zadanem regionu v
        /// danem html souboru. Pokud neexistuje vraci preddefinovanou hodnotu - default value.
        /// </summary>
        public static string GetHtmlCfgContent(string contentHtml, string cfgKey, System.Web.HttpRequest hreq, string defValue)
        {
            if (
                string.IsNullOrEmpty(contentHtml) || string.IsNullOrEmpty(cfgKey)
                ) return defValue;
            int valInd = contentHtml.ToLower().Replace(" ", "=").IndexOf(string.Format("{0}=", cfgKey));
            if (valInd == -1) return defValue;
            valInd = contentHtml.IndexOf("\"", valInd);
            if (valInd == -1) return defValue;
            valInd++;
            int endPos = contentHtml.IndexOf("\"", valInd);
            if (endPos == -1) return defValue;

            return contentHtml.Substring(valInd, endPos - valInd).Trim();
        }

        /// <summary>
        /// !!! Confign string kazde vetve je omezen na ';'. 
        /// 
        /// </summary>
        public static string GetHtmlFile(string fileName, string region, bool removeTabs, System.Web.HttpRequest req)
        {
            #region Add
            if (string.IsNullOrEmpty(region)) region = string.Empty;
            region = region.ToLower();
            // A name can carry a region map after a colon, such as "page:top=head;foot=bottom;".
            // It is used only when the colon is past index 4, so a drive letter such as "c:" is
            // not read as one.
            int p = fileName.IndexOf(":");
            // Jde o svobodnejsi udaj. Nemusi byt zadan region pres parametry region,
            // ale v nazvu souboru v parametrech fileName. Jde to pro riadek :
            if (p != -1 && p > 4)
            {
                string formula = fileName.Remove(0, p + 1);
                fileName = fileName.Substring(0, p);
                // The current region is searched for in the map, and its value runs from the next
                // "=" to the next ";". The search is a substring match, and an empty region
                // matches at position 0.
                p = formula.ToLower().IndexOf(region);
                if (p != -1)
                {
                    p = formula.IndexOf("=", p);
                    if (p == -1 && !IgnoreExceptions) throw new Exception("ZalviTo: GetHtmlFile() : Neni spravne specifikovan retezec HtmlOutput. Chyba u '='.");
                    // The ";" search starts after the "=", or at the beginning when "=" is missing
                    // and exceptions are ignored (p is -1).
                    int endin = formula.IndexOf(";", p + 1);
                    if (endin > p)
                    {
                        region = formula.Substring(p + 1, endin - p - 1);
                    }
                    else
                    {
                        if (!IgnoreExceptions) throw new Exception("ZalviTo: GetHtmlFile() : Neni spravne specifikovan retezec HtmlOutput. Chyba u ';'.");
                    }
                }
            }

            // The ".html" suffix is added before the cache key is built, so "a" and "a.html" share
            // the same cache entries.
            if (!fileName.EndsWith(".html")) fileName = string.Format("{0}.html", fileName);
            bool thisUseCache = UseCache;
            // Specialni podminka pro reset cache:
            if (thisUseCache && req != null && req.Url.Query.IndexOf("cache=reset") != -1) thisUseCache = false;

            string diskFilePath = fileName;
            // Names that are relative, start with "~" or start with "/" are resolved inside
            // HtmlFolder. Only names that contain a backslash and do not start with these
            // characters are used as they are.
            if (
                (diskFilePath.IndexOf("\\") == -1) ||
                (diskFilePath.StartsWith("~")) ||
                (diskFilePath.StartsWith("/"))
                )
            {
                diskFilePath = diskFilePath.Replace("/", "\\");
                if (diskFilePath.StartsWith("~")) diskFilePath = diskFilePath.Remove(0, 1);
                diskFilePath = NLTexts.PathCombine(HtmlFolder, diskFilePath);
            }

            // obsah celeho souboru:
            string fileContent = string.Empty;

            // ...........
            // Cache:
            // ...........
            if (thisUseCache)
            {
                object co = NLWeb.CacheLoad(MyKey(fileName, region));
                if (co != null)
                {
                    return co.ToString();
                }
            }

            // Pokud je zapojena cache a neni nactena cilova sekce, pak zda nactena
            // verze cele stranky.
            if (thisUseCache)
            {
                // When the region itself is not cached, the whole file is taken from the cache, so
                // that several regions of one file need only one disk read.
                object co = NLWeb.CacheLoad(MyKey(fileName, "]"));
                if (co != null)
                {
                    fileContent = co.ToString();
                }
            }
            #endregion

            // Zde nezachazim do DataProtectionu (pokud je v nastaveni):
            if (string.IsNullOrEmpty(fileContent))
            {
                // Files are read as Windows-1250.
                fileContent = NLFiles.LoadTextFile(diskFilePath, null, NLFiles.DEFAULT_WINDOWS_ENCODING);
                if (fileContent != string.Empty)
                {
                    if (UseCache)
                    {
                        NLWeb.CacheSave(MyKey(fileName, "]"), fileContent, CacheTime);
                    }
                }
            }

            if (string.IsNullOrEmpty(fileContent))
            {
                if (!IgnoreExceptions)
                {
                    throw new Exception(string.Format("ZalviTo: GetHtmlFile() : Nelze nalezt soubor: {0}, path: {1}, htmlPath: {2}", fileName, diskFilePath, HtmlFolder));
                }
                return string.Empty;
            }

            //
            // Ziskej zadanou sekci z Html souboru:
            //    (Pokud je predana region sekce, anebo pokud se ma cachovat)
            //
            if (!(fileContent.IndexOf(RegStart) == -1) && !string.IsNullOrEmpty(region))
            {
                bool search = false; bool found = false;
                int startFromPos = 0;
                int regInHtml = 0;
                int squa1 = 0;
                int squa2 = 0;
                string cregion = string.Empty;
                do
                {
                    // Each RegStart marker is checked in turn. The name between the first [ and ]
                    // after the marker is compared with the region, ignoring case.
                    if (startFromPos > fileContent.Length) break;
                    regInHtml = fileContent.IndexOf(RegStart, startFromPos);
                    search = false;
                    if (regInHtml != -1)
                    {
                        // Test na region ..  nacteni hranatych zavorek
                        cregion = "";
                        squa1 = fileContent.IndexOf("[", regInHtml);
                        squa2 = squa1; if (squa1 != -1) squa2 = fileContent.IndexOf("]", squa1);
                        if (squa2 > squa1) cregion = fileContent.Substring(squa1 + 1, squa2 - squa1 - 1);
                        if (cregion.ToLower() == region)
                        {
                            squa1 = fileContent.IndexOf(RegEnd, squa2);
                            // The region text runs from after "]" up to the next RegEnd. fileContent
                            // is replaced with it, but the loop goes on scanning the shortened
                            // text.
                            fileContent = fileContent.Substring(squa2 + 1, squa1 - squa2 - 1);
                            found = true;
                        }
                        // Prepis zpet
                        startFromPos = squa2 + 1;
                        search = true;
                    }

                } while (search);
                if (!found)
                {
                    if (!IgnoreExceptions) throw new Exception(string.Format("ZalviTo: GetHtmlFile() : Nebyl nalezen region '{0}' v HTML souboru '{1}'", region, fileName));
                    return string.Empty;
                }
            }

            // Opet test na HTML tagy => [EP]
            if (fileContent.IndexOf(NoTabsRemove) != -1)
            {
                removeTabs = false;
            }

            if (removeTabs)
            {
                // Odstraneni taxu [PPP] cache ::
                fileContent = fileContent.Replace("\r\n", "").Replace("\t", "");
            }

            fileContent = NLTexts.RemoveWebRems(fileContent, false);


            if (UseCache)
            {
                // The result after processing is cached under the region key, apart from the raw
                // whole file.
                NLWeb.CacheSave(MyKey(fileName, region), fileContent, CacheTime);
            }
            return fileContent;
        }

        /// <summary>
        /// Vraci cely text (i binarni) zadaneho souboru. Kazdopadne pokud je zapojena
        /// cache, tak se jedna o cache indikovano response.
        /// </summary>
        public static string GetAnyFile(string fileName, bool removeTabs, System.Web.HttpRequest req)
        {
            bool thisUseCache = UseCache;
            // Specialni podminka pro reset cache:
            if (thisUseCache && req != null && req.Url.Query.IndexOf("cache=reset") != -1) thisUseCache = false;

            string diskFilePath = fileName;
            if (
                (diskFilePath.IndexOf("\\") == -1) ||
                (diskFilePath.StartsWith("~")) ||
                (diskFilePath.StartsWith("/"))
                )
            {
                diskFilePath = diskFilePath.Replace("/", "\\");
                if (diskFilePath.StartsWith("~")) diskFilePath = diskFilePath.Remove(0, 1);
                diskFilePath = NLTexts.PathCombine(HtmlFolder, diskFilePath);
            }


            // ...........
            // Cache:
            // ...........
            if (thisUseCache)
            {
                // The key here is built from the resolved disk path, not from the file name, so it
                // never matches the keys used by GetHtmlFile.
                object co = NLWeb.CacheLoad(MyKey(diskFilePath, string.Empty));
                if (co != null)
                {
                    return co.ToString();
                }
            }

            string fileContent = NLFiles.LoadTextFile(diskFilePath, null, NLFiles.DEFAULT_WINDOWS_ENCODING);
            // Zde nezachazim do DataProtectionu (pokud je v nastaveni):
            if (string.IsNullOrEmpty(fileContent))
            {
                if (!IgnoreExceptions)
                {
                    throw new Exception(string.Format("ZalviTo: GetAnyFile() : Nelze nalezt soubor: {0}, path: {1}, htmlPath: {2}", fileName, diskFilePath, HtmlFolder));
                }
                return string.Empty;
            }

            // Opet test na HTML tagy => [EP]
            if (fileContent.IndexOf("*NO_TABS_REMOVE") != -1)
            {
                removeTabs = false;
            }

            if (removeTabs)
            {
                // Odstraneni taxu [PPP] cache ::
                fileContent = fileContent.Replace("\r\n", "").Replace("\t", "");
            }

            fileContent = NLTexts.RemoveWebRems(fileContent, false);


            // This tests UseCache and not thisUseCache, so a cache=reset request still saves its
            // result.
            if (UseCache)
            {
                NLWeb.CacheSave(MyKey(diskFilePath, string.Empty), fileContent, CacheTime);
            }
            return fileContent;
        }

    }
}
