using System;
using System.Web;
using System.Web.Configuration;
using System.Net.NetworkInformation;
using System.Linq;

namespace ZalviTo
{
	/// <summary>
	/// Kolekce povolených IP adres.
	/// </summary>
	public class NLIPCollection
	{
		/// <summary>
		/// Holds lowercased, trimmed entries. It is null until SetIpCollection runs, and an empty
		/// array when the text held no entry.
		/// </summary>
		string[] ips;

	
        #region IP COLLECTION TEST: HaveIP
        
        /// <summary>
        /// Získá IP adresu requestu (pokud = null, zkusí si sám dohledat) a poté porovná IP zda existuje v zadané kolekci.
        /// Pokud je v kolekci, tak vrátí true.
        /// </summary>
        /// <param name="ip">pokud  nezadaná, zkusí najít session</param>
        /// <returns></returns>
        public static bool HaveIP(NLIPCollection ipColl, string ip = null)
        {
            if (ipColl == null)
                return false;
            
            if (string.IsNullOrEmpty(ip))
            {
                
                ip = NLWeb.GetNowIp(null);
            }
            return ipColl.HaveIP(ip);
        }
        
        /// <summary>
        /// Falls back to the current HTTP request. Outside a request context the answer is false.
        /// </summary>
        public static bool HaveIP(NLIPCollection ipColl, HttpRequest request = null)
        {
            if (ipColl == null)
                return false;

            if (request == null)
            {
                if (HttpContext.Current == null)
                    return false;

                request = HttpContext.Current.Request;
                if (request == null)
                    return false;

            }

            return ipColl.HaveIP(request.UserHostAddress);
        }
        #endregion


        public NLIPCollection(string ip = null, char? separator = null)
        {
            SetIpCollection(ip, separator);
        }

        /// <summary>
        /// Nastaví kolekci IP adres z textu. Pokud není zadán oddělovač, použijí se mezera, čárka, pomlčka a lomítko.
        /// </summary>
        public bool SetIpCollection(string ip, char? separator = null)
        {
            if (string.IsNullOrEmpty(ip))
                ip = string.Empty;

            if (!separator.HasValue)
            {
                ip = NLTexts.MultipleReplace(ip, " ,-/", ";");
                separator = ';';
            }

            string[] parts = ip.Split(new char[] { separator.Value });
            string part = string.Empty;
            NLListString list = new NLListString();
            for (int i = 0; i < parts.Length; i++)
            {
                part = parts[i];
                if (part != null)
                {
                    // Entries are lowercased so IPv6 hex digits match in any case. Empty pieces
                    // from doubled separators are dropped.
                    part = part.Trim().ToLower();
                    if (!string.IsNullOrEmpty(part))
                        list.Add(part);
                }
            }

            ips = list.ToArray();
            // False means the collection is empty, and every HaveIP call will then return false.
            return ips.Length != 0;
        }

        public bool HaveIP(string ip)
        {
            if (string.IsNullOrEmpty(ip) || ips == null)
                return false;

            // Matching is exact text equality after the same trim and lowercase. There are no
            // masks or ranges.
            ip = ip.ToLower().Trim();
            for (int i = 0; i < ips.Length; i++)
            {
                if (ips[i] == ip)
                    return true;
            }

            return false;
        }

        public bool HaveMyIp(HttpRequest request = null)
        {
            if (request == null)
            {
                if (HttpContext.Current == null)
                    return false;

                request = HttpContext.Current.Request;
            }

            if (request == null)
                return false;

            return this.HaveIP(request.UserHostAddress);
        }

		
	}
}
