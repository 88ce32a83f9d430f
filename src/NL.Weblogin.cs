using System;
using System.Security.Principal;
using System.Web;
using System.Web.Security;

namespace ZalviTo
{
    /// <summary>
    /// Vestavena prihlaseni pro jednotlive WEB aplikace ZalviTo ...
    /// </summary>
    [Serializable]
    public class NLWebLogin 
    {
        /// <summary>
        /// Data jsou ulozena pod://login/pass~text1/text2/...
        /// -> kde ~ je 2 ASCII znak, ktery slouzi jako typovy oddelovac ts. prvni-vlastni, 
        /// vse ostatni je jin. oddel.
        /// ! nelze ve vlatstnim stringu pouzivat oddelovac [~], proto je vse co je: myString.replace( ~, "/" );
        /// </summary>
        /// <param name="userId">Id konkretneho uzivatele</param>
        public static void Login( string cookieName, string login, int userId, string data )
        {
            // Any existing forms authentication is signed out before the new cookie is issued.
            FormsAuthentication.SignOut();

            // An empty separator becomes "/", so "~" in data turns into "/": userId 42 and data
            // "a~b" give "42~a/b".
            data = ZalvitoIdentity.CompressData( login, userId, data, "" );

            // The forms cookie is non-persistent; the user data travels separately in the
            // cookieName cookie written by MakeAuth.
            FormsAuthentication.SetAuthCookie(login, false);
            MakeAuth( cookieName, login, data );
        }

        /// <summary>
        /// Provadi se odhlaseni daneho objektu, ktery je v nem identifikovan
        /// </summary>
        public static void Logout(string cookieName, HttpCookieCollection responseCookies )
        {
            FormsAuthentication.SignOut();
            // The Response.Cookies indexer creates the cookie if absent; a past expiry makes the
            // browser drop it, and Path must equal the path it was set with or the browser keeps
            // the old cookie.
            responseCookies[cookieName].Value = String.Empty;
            responseCookies[cookieName].Expires = new DateTime(2000, 01, 01);
            responseCookies[cookieName].Path = CookiePath;
        }

        /// <summary>
        /// Vrací True, pokud je daný životní cyklus (http_session) identifikován
        /// </summary>
        public static bool IsAuthenticated()
        {
            return HttpContext.Current.User.Identity.IsAuthenticated;
        }

        /// <summary>
        /// Provadi se nastaveni konkretnich hodnot...
        /// </summary>
        private static void MakeAuth( string cookieName, string login, string data )
        {
            int version = 2;
            string name = login;
            // The ticket lives ExpireTicket minutes and the cookie ExpireCookie minutes, both 60
            // by default; renewal checks the ticket's expiry.
            DateTime issueDate = DateTime.Now,
                expirationDate = DateTime.Now.AddMinutes(ExpireTicket);

            FormsAuthenticationTicket tiket = new FormsAuthenticationTicket(
                version, name, issueDate, expirationDate, false, data);

            // Encrypt uses the application's machine key settings, so every server reading this
            // cookie needs the same keys.
            string cookieData = FormsAuthentication.Encrypt( tiket );

            HttpResponse response = HttpContext.Current.Response;
            HttpCookieCollection coll = response.Cookies;

            coll[cookieName].Value = cookieData;
            coll[cookieName].Path = CookiePath;
            coll[cookieName].Expires = DateTime.Now.AddMinutes(ExpireCookie);
        }

        /// <summary>
        /// Z enternetu (t.j. zapojit do ASP.NET aplikce):
        /// The Import Users method adds the authenticatation cookie on regular time intervals
        /// to the current User object...
        /// </summary>
        public static void GlobalAuthenticate( string cookieName, HttpApplication app )
        {
            // Runs only after forms authentication has accepted the request.
            if (app.Request.IsAuthenticated)
            {
                ZalvitoIdentity id = null;

                // A missing or empty data cookie is rebuilt from the current identity, but only
                // when that is already a ZalvitoIdentity.
                if (app.Request.Cookies[cookieName] == null || app.Request.Cookies[cookieName].Value == string.Empty)
                {
                    if ((id = HttpContext.Current.User.Identity as ZalvitoIdentity) == null)
                        return;

                    MakeAuth(cookieName, id.Name, id.RawData);
                }
                else
                {
                    FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(app.Context.Request.Cookies[cookieName].Value);

                    // z tcketu se vezmou atributy [user] do plneni konstaktniho objektu...
                    id = new ZalvitoIdentity(ticket.Name, ticket.UserData);
                    // The principal is replaced with one holding no roles. A ticket with
                    // ExpireRenew minutes or fewer left is reissued: with 60-minute tickets and
                    // the default 10, a request after minute 50 renews it; an already expired
                    // ticket gives a negative difference and is reissued too.
                    HttpContext.Current.User = new GenericPrincipal(id,null);

                    // pokud do kazde stranky se predava cookie, ktera je ale starsi nez System.DateTime.Now.DateDiff...
                    if ((ticket.Expiration - System.DateTime.Now).TotalMinutes  <= ExpireRenew )
                        MakeAuth(cookieName, id.Name, id.RawData);
                }
            }
        }
        
        /// <summary>
        /// Obecna cesta systemu...
        /// </summary>
        public static string CookiePath = "/";

        /// <summary>
        /// Delka platnosti identifikace v min.
        /// </summary>
        public static int ExpireCookie = 60;

        /// <summary>
        /// Doba, kdy je cookie obnovena, pokud je tato platnost pod danou hodnotu...
        /// </summary>
        public static int ExpireRenew = 10;

        /// <summary>
        /// Doba, kdy je tiket platny v minutach...
        /// </summary>
        public static int ExpireTicket = 60;

        /// <summary>
        /// Kvuli automaticke serializaci se tato trida serializuje a ulozi se na server vsechna data. Proto je nutne
        /// v tomto objektu udrzovat minimalni mnozstvi dat a primarni informace je nutne ukladat do prohlizece(cookie)...
        /// </summary>
        [Serializable]
        public class ZalvitoIdentity : MarshalByRefObject, IIdentity
        {
            public int UserId
            {
                get
                {
                    return (int)getData(0, true);
                }
            }

            public string MyData
            {
                get
                {
                    return (string)getData(1,false);
                }
            }

            /// <summary>
            /// Vraci kompletni zakodovany retezec UserId~Data
            /// </summary>
            public string RawData
            {
                get
                {
                    return data;
                }
            }

            /// <summary>
            /// Vrací hodnotu z daného pole v datech, dané pozice (pozice je zerobased)
            /// </summary>
            private object getData( int poz, bool is_number)
            {
                object o = null;
                try
                {
                    // Data built by CompressData splits on "~" into two parts: [0] the user id,
                    // [1] the own data.
                    string[] pos = data.Split(RAW_DELIMITER[0]);

                    if (is_number)
                    {
                        // The fallback is stored before converting, so any failure (bad number,
                        // missing index, null data) yields -1 or an empty string through the empty
                        // catch.
                        o = -1;
                        o = Convert.ToInt32(pos[poz]);
                    }
                    else
                    {
                        o = string.Empty; 
                        o = pos[poz].ToString();
                    }
                }
                catch { }

                return o;
            }

            /// <summary>
            /// Do objektu se ulozi s pev. pozice [0] - Id usera a pak dalsi mnozstvi zadanych dat...
            /// </summary>
            /// <param name="userId"> Id uzivatele </param>
            /// <param name="separator"> [DEF: ""] separator od upraveny jako pohledově void znak, jako separator beriz podminku,
            /// ze cokoli se prida, muze byt pouzito pro příkaz Split(...);
            /// DATA NESMI OBSAHOVAT ~ jako vlastni (pokud ano bude doplnovano pouzitym v [separator])</param>
            public ZalvitoIdentity(string name, int userId, string myData, string separator)
            {
                // GenericIdentity(name) has an empty AuthenticationType and reports authenticated
                // for any non-empty name.
                geni = new GenericIdentity(name);
                data = CompressData(name, userId, myData, separator);
            }

            /// <summary>
            /// Vytvari se z jiz existujici hodnoty - napr. z cookie...
            /// </summary>
            public ZalvitoIdentity(string name, string rawData)
            {
                geni = new GenericIdentity(name);
                // rawData is kept as is, without the "~" replacement, so it may split into more
                // than two parts.
                data = rawData;
            }

            /// <summary>
            /// Z dodanych dat se vytvori kompaktni data k ulozeni v geni...
            /// </summary>
            public static string CompressData(string name, int userId, string myData, string separator)
            {
                // myData must not be null, since Replace is called on it.
                if (string.IsNullOrEmpty(separator))
                    separator = "/";

                // kvuli oddelovacim klafesum je nutne, aby uvnitr tohoto stringu nebyl ~ - proto se doplni...
                myData = myData.Replace(RAW_DELIMITER, separator);

                // poradi zachovat, na ukladani je to uzasny pomale !!! (skoda, ze nelze serializovat
                // selektivne). Poradi je: UserId to je Int a slouzi k rychlejsimu zpracovani a myData 
                // obsahuje retezec kompletni...
                return string.Format("{0}{1}{2}",userId, RAW_DELIMITER[0], myData);
            }

            #region IIdentity Members

            public string AuthenticationType
            {
                get { return geni.AuthenticationType; }
            }

            public bool IsAuthenticated
            {
                get { return geni.IsAuthenticated; }
            }

            public string Name
            {
                get { return geni.Name; }
            }

            #endregion

            private string data = "";
            private const string RAW_DELIMITER = "~"; //ASCII Znak...

            private GenericIdentity geni;
        }
    }
}
