/*
 * Downloads web pages as text, raw bytes, images or XML over HttpWebRequest, and helps pull a
 * login and password out of a URL and test connectivity by pinging a list of hosts. Every download
 * method builds its request the same way from shared static settings: timeout, keep-alive, the
 * proxy in MyProxy, and the user agent and referer built from PrefixAgent, DownUserAgent and
 * DownReferer. Each download starts with EXC_Clear, and errors thrown inside its try block go to
 * EXC_Save while the method returns a fallback value. After each download, defaultSettings
 * restores the timeout and keep-alive, so a change to them lasts for one download.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Xml;
using System.Web;
using System.IO;
using System.Drawing;
using System.Xml.XPath;
using System.Net.NetworkInformation;


namespace ZalviTo
{
    public class NLWebDownload : ZalvitoExceptions
    {
        public static string PrefixAgent = "ZalviTo 6.0.1";
        public static string DownUserAgent = ".NET Framework/2.0";
        public static string DownReferer = string.Empty;
        /// <summary>
        /// Null by default; since every download assigns this to Proxy, null makes requests connect
        /// without a proxy.
        /// </summary>
        public static WebProxy MyProxy = null;
        /// <summary>
        /// DownloadWebPage returns this text instead of page content when the request fails, so
        /// callers compare against it.
        /// </summary>
        public const string TextNoResponded = "NOT RESPONDED.";

        private const string default_DownUserAgent = ".NET Framework/2.0";
        private const string default_PrefixAgent = "ZalviTo ";

        /// <summary>
        /// The download methods later overwrite UserAgent and Referer with getMyUserAgent and
        /// getMyReferrer, so these values do not reach the request; the empty catch ignores any
        /// error from setting the properties.
        /// </summary>
        internal static void updateWebRequest(HttpWebRequest webRequestObject)
        {
            if (webRequestObject == null)
                return;
            try
            {
                webRequestObject.UserAgent = string.Format("{0} {1}", PrefixAgent, DownUserAgent);
                webRequestObject.Referer = webRequestObject.UserAgent;
            }
            catch { }
        }


        /// <summary>
        /// Získá login a password z URL a případně i ocísti url od tohoto údaje
        /// </summary>
        /// <param name="url"></param>
        /// <param name="removeFromUrl"></param>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string AcquireLoginPass(string url, bool removeFromUrl, out string login, out string password)
        {
            // Returns the URL after the ref overload has run, so with removeFromUrl it is the
            // address without the login part; the bool result is dropped.
            AcquireLoginPass(ref url, removeFromUrl, out login, out password);
            return url;
        }

        /// <summary>
        /// Získá login a password z URL a případně i ocísti url od tohoto údaje
        /// </summary>
        /// <param name="url"></param>
        /// <param name="removeFromUrl"></param>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool AcquireLoginPass(ref string url, bool removeFromUrl, out string login, out string password)
        {
            EXC_Clear();
            login = string.Empty;
            password = string.Empty;

            if (string.IsNullOrEmpty(url))
                return false;

            NLTexts.AddIfNotStart(ref url, "http://", false);

            // Only an "@" before the path, query or fragment ends a login; one after them is part
            // of the address.
            int idx2 = url.IndexOf("@");
            int pathStart = url.IndexOfAny(new char[] { '/', '?', '#' }, url.IndexOf("//") + 2);
            if (pathStart != -1 && idx2 > pathStart) idx2 = -1;
            if (idx2 != -1)
            {
                try
                {
                    int idx1 = url.IndexOf("//");
                    if (idx1 != -1)
                    {
                        idx1 = idx1 + 2;

                        // Continuing the example, Substring(7, 14 - 7) gives "user:pw".
                        string str = url.Substring(idx1, idx2 - idx1);

                        if (removeFromUrl)
                            url = url.Remove(idx1, idx2 - idx1 + 1);

                        // Without a ':' in the login part, Split returns one element, so reading
                        // [1] throws and the catch returns false.
                        login = str.Split(':')[0];
                        password = str.Split(':')[1];
                    }
                }
                catch (Exception Exc)
                {
                    EXC_Save(Exc);
                    return false;
                }
            }
            else 
            {
                // No "@" before the path means no login; login and password stay empty.
                return false;
            }

            return true;
        }



        /// <summary>
        /// Adresy, které CheckForInternetConnection pinguje (oddělené ';')
        /// </summary>
        public static string PingAddresses = "8.8.8.8;http://www.google.com;http://www.microsoft.com;http://www.seznam.cz";

        /// <summary>
        /// Tries each address in PingAddresses in turn and returns true at the first successful
        /// ping reply within 1000 ms.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            string[] pingY = PingAddresses.Split(';');
            bool connnect = false;

            try
            {
                foreach (string pap in pingY)
                {
                    if (!string.IsNullOrEmpty(pap))
                    {
                        byte[] data = new byte[32];
                        int timeout = 1000;
                        PingOptions options = new PingOptions();
                        Ping pinger = new Ping();
                        // Entries containing "://" are reduced to their host name, since Ping
                        // takes a host or IP address, not a URL.
                        PingReply reply = pinger.Send(pap.Contains("://") ? new Uri(pap).Host : pap, timeout, data, options);

                        if (reply.Status == IPStatus.Success)
                        {
                            connnect = true;
                            break;
                        }
                    }
                }
            }
            catch
            {
                // An exception from any entry, such as a host that does not resolve, leaves the
                // loop at once and the method returns false, without trying the remaining
                // addresses.
                connnect = false;
            }

            return connnect;
        }




        /// <summary>
        /// Vytvoří proxy server
        /// </summary>
        /// <param name="url"></param>
        /// <param name="useToHttpSend">Zda proxy další použít</param>
        /// <returns></returns>
        public static WebProxy CreateProxy(string url, bool useToHttpSend = false)
        {
            // With useToHttpSend the proxy is stored in MyProxy and every later download uses it
            // until it is replaced.
            WebProxy webProxy = new WebProxy(url);
            if (useToHttpSend) MyProxy = webProxy;
            return webProxy;
        }

        /// <summary>
        /// Clears PrefixAgent so getMyUserAgent sends exactly myUserAgent; a null referrer becomes
        /// empty.
        /// </summary>
        public static bool CreateUserAgent(string myUserAgent, string myReferrer = null)
        {
            PrefixAgent = string.Empty;
            DownUserAgent = myUserAgent;
            if (myReferrer == null)
                myReferrer = string.Empty;
            DownReferer = myReferrer;
            return true;
        }

        /// <summary>
        /// Leaves DownReferer as it is, so a referrer set by CreateUserAgent stays in use.
        /// </summary>
        public static void ResetUserAgent()
        {
            PrefixAgent = default_PrefixAgent;
            DownUserAgent = default_DownUserAgent;
        }

        static string getMyUserAgent()
        {
            // With the initial values this gives "ZalviTo 6.0.1 .NET Framework/2.0"; with an empty
            // prefix only DownUserAgent is sent.
            if (!string.IsNullOrEmpty(PrefixAgent))
                return string.Format("{0} {1}", PrefixAgent, DownUserAgent);
            return DownUserAgent;
        }

        static string getMyReferrer()
        {
            return DownReferer;
        }

        static NetworkCredential createCredentials(string login, string pass)
        {
            // Credentials are created only when both login and password are non-empty; otherwise
            // the request goes without them.
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(pass)) return null;
            return new NetworkCredential(login, pass);
        }

        static Encoding createEncoding(Encoding myEncoding = null)
        {
            if (myEncoding != null)
                return myEncoding;

            // Text downloads are decoded as UTF-8 unless the caller passes an encoding.
            return Encoding.UTF8;
        }

        /// <summary>
        /// Nastavení dolaďujích parametrů, které po použití vrací na default, aby nebylo guessně
        /// </summary>
        static void defaultSettings()
        {
            // Called at the end of every download, whether it succeeded or failed.
            DownloadKeepAlive = DownloadKeepAliveDefault;
            DownloadTimeoutMs = DownloadTimeoutMsDefault;
        }

        public static int DownloadTimeoutMsDefault = 20 * 1000; // 20s
        public static int DownloadTimeoutMs = 20 * 1000; // 20s
        public static bool DownloadKeepAliveDefault = true;
        public static bool DownloadKeepAlive = true;

        public static string DownloadWebPage(string url, string login = null, string pass = null, Encoding myEncoding = null)
        {
            EXC_Clear();
            string result = string.Empty;
            myEncoding = createEncoding(myEncoding);

            // Create runs before the try block, so a malformed URL throws to the caller, and
            // defaultSettings is then not reached.
            HttpWebRequest webRequestObject = (HttpWebRequest)System.Net.WebRequest.Create(url);

            updateWebRequest(webRequestObject);
            StreamReader reader = null;
            NetworkCredential networkCredential = createCredentials(login, pass);

            try
            {
                webRequestObject.Timeout = DownloadTimeoutMs;
                webRequestObject.KeepAlive = DownloadKeepAlive;

                if (networkCredential != null)
                    webRequestObject.Credentials = networkCredential;

                webRequestObject.Proxy = MyProxy;

                webRequestObject.UserAgent = getMyUserAgent();
                webRequestObject.Referer = getMyReferrer();

                WebResponse webResponse = webRequestObject.GetResponse();
                Stream dataStream = webResponse.GetResponseStream();
                // The encoding decides how the response bytes become text; the response's own
                // charset header is not consulted.
                reader = new StreamReader(dataStream, myEncoding);
                result = reader.ReadToEnd();

                


                // These closes run only on success; on an exception the streams are left to the
                // runtime.
                dataStream.Close();
                webResponse.Close();
                reader.Close();
            }
            catch (Exception Exc)
            {
                EXC_Save(Exc);
                // Failure is reported by content, so the caller sees TextNoResponded rather than
                // an exception.
                result = TextNoResponded;
            }

            defaultSettings();
            return result;
        }
        /// <summary>
        /// načte data
        /// </summary>
        /// <param name="url">adresa webstránky pro načtení</param>
        public static byte[] DownloadWebPageAsBytes(string url, string login = null, string pass = null, Encoding myEncoding = null)
        {
            EXC_Clear();
            HttpWebRequest webRequestObject = (HttpWebRequest)System.Net.WebRequest.Create(url);
            updateWebRequest(webRequestObject);
            // Starts as an empty array, so a failed download returns zero bytes rather than null.
            byte[] outBytes = new byte[] { };
            myEncoding = createEncoding(myEncoding);
            NetworkCredential networkCredential = createCredentials(login, pass);


            try
            {
                webRequestObject.Timeout = DownloadTimeoutMs;
                webRequestObject.KeepAlive = DownloadKeepAlive;

                if (networkCredential != null)
                    webRequestObject.Credentials = networkCredential;

                webRequestObject.Proxy = MyProxy;

                webRequestObject.UserAgent = getMyUserAgent();
                webRequestObject.Referer = getMyReferrer();

                WebResponse webResponse = webRequestObject.GetResponse();
                BinaryReader binaryStream = new BinaryReader(webResponse.GetResponseStream(), myEncoding);


                MemoryStream allBytes = new MemoryStream();
                // Bytes are copied straight from BaseStream, so the encoding given to the
                // BinaryReader does not change them.
                binaryStream.BaseStream.CopyTo(allBytes);
                outBytes = allBytes.ToArray();

                binaryStream.Close();
                webResponse.Close();
            }
            catch (Exception Exc)
            {
                EXC_Save(Exc);
            }

            defaultSettings();
            return outBytes;
        }




        public static System.Drawing.Image DownloadImage(string url, string login = null, string pass = null)
        {
            EXC_Clear();

            HttpWebRequest webRequestObject = (HttpWebRequest)System.Net.WebRequest.Create(url);
            updateWebRequest(webRequestObject);

            NetworkCredential networkCredential = createCredentials(login, pass);

            // Stays null when the request or image decoding fails.
            System.Drawing.Image outImg = null;
            string result = string.Empty;

            try
            {
                webRequestObject.Timeout = DownloadTimeoutMs;
                webRequestObject.KeepAlive = DownloadKeepAlive;

                if (networkCredential != null)
                    webRequestObject.Credentials = networkCredential;

                webRequestObject.Proxy = MyProxy;

                webRequestObject.UserAgent = getMyUserAgent();
                webRequestObject.Referer = getMyReferrer();

                WebResponse webResponse = webRequestObject.GetResponse();
                Stream dataStream = webResponse.GetResponseStream();
                // The copy stays open, as the returned image reads from it for its whole life.
                MemoryStream imageStream = new MemoryStream();
                dataStream.CopyTo(imageStream);
                // FromStream throws when the data is not a supported image format, and the catch
                // then leaves the result null.
                outImg = System.Drawing.Image.FromStream(imageStream);


                dataStream.Close();
                dataStream.Dispose();
                webResponse.Close();
            }
            catch (Exception Exc)
            {
                EXC_Save(Exc);
            }

            defaultSettings();
            return outImg;
        }



        /// <summary>
        /// Returns null when the request fails, but an empty XmlDocument when the download works
        /// and LoadXml fails, because doc is created before parsing.
        /// </summary>
        public static XmlDocument DownloadXmlScript(string url, string login = null, string pass = null, Encoding myEncoding = null)
        {
            XmlDocument doc = null;
            EXC_Clear();
            myEncoding = createEncoding(myEncoding);
            NetworkCredential networkCredential = createCredentials(login, pass);

            try
            {
                HttpWebRequest webRequestObject = (HttpWebRequest)System.Net.WebRequest.Create(url);
                webRequestObject.Timeout = DownloadTimeoutMs;
                webRequestObject.KeepAlive = DownloadKeepAlive;

                if (networkCredential != null)
                    webRequestObject.Credentials = networkCredential;

                webRequestObject.Proxy = MyProxy;

                webRequestObject.UserAgent = getMyUserAgent();
                webRequestObject.Referer = getMyReferrer();

                StreamReader reader = new StreamReader(webRequestObject.GetResponse().GetResponseStream(), myEncoding);
                string xmlscript = reader.ReadToEnd();
                // Closing the reader closes the response stream and gives the connection back.
                reader.Close();

                doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the downloaded XML.
                doc.XmlResolver = null;
                doc.LoadXml(xmlscript);
            }
            catch (Exception Exc)
            {
                EXC_Save(Exc);
            }

            defaultSettings();
            return doc;
        }




        [Obsolete("Use NLWebComm.GetPageInputStream()")]
        public static string GetPageInputStream(HttpRequest request)
        {
            // Forwards unchanged to NLWebComm.GetPageInputStream.
            return WebCommunication.NLWebComm.GetPageInputStream(request);
        }
    }
}
