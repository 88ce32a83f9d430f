/*
 * Handles requests to and replies from the server at the URL from NLTelmeVel.GetTelmeVelURL. Send
 * encrypts an XML payload with the pass bytes, frames it with the application name and posts it.
 * GetCommDataDecrypt later strips the status tag from the reply and decrypts the rest with the
 * same bytes. A reply may start with a tag such as [OK], [ERROR] or [EXCEPTION]; the static
 * GetCommData reads and removes that tag, and SetCommFlag replaces it.
 */
using System;
using System.Text;

namespace ZalviTo.TelmeVel
{
    ///<summary>
    /// Připojení serveru apl. zenteZa
    ///</summary>
    [Serializable]
    public class ServerComm
    {
        private byte[] int_pass;
        private string appName = string.Empty;
        private string url_server = NLTelmeVel.GetTelmeVelURL;

        ///<summary>
        /// Konstruktor, pass je heslo komunikace
        ///</summary>
        public ServerComm(string appName, string pass)
        {
            this.appName = appName;
            if(string.IsNullOrEmpty(appName)) throw new Exception("appName = EMPTY");
            if(string.IsNullOrEmpty(pass)) throw new Exception("pass = EMPTY");
            // Encoding.ASCII turns each non-ASCII character of pass into '?', so two passwords
            // that differ only in such characters give the same key bytes.
            this.int_pass = Encoding.ASCII.GetBytes(pass);
            this.url_server = NLTelmeVel.GetTelmeVelURL;
        }

        public string GetCommDataDecrypt(string content, out ZenteZaPageFlags flag)
        {
            flag = ZenteZaPageFlags.NONE;
            content = GetCommData(content, out flag);
            // The remainder is decrypted whatever flag was found, so callers check flag before
            // trusting the text.
            content = NLCrypts.GetDecryptCA24R11_String(content, this.int_pass);
            return content;
        }

        public static string GetCommData(string content)
        {
            ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
            return GetCommData(content, out flag);
        }

        ///<summary>
        /// Získá informace ze ServerComm včetně vyjmutí informace o chybě
        ///</summary>
        public static string GetCommData(string content, out ZenteZaPageFlags flag)
        {
            // Tags are tried in the order OK, ERROR, EXCEPTION, and only one is removed. The
            // prefix is the enum name in brackets: "[ERROR]Bad login" yields "Bad login" with flag
            // ERROR, while untagged text comes back unchanged with flag NONE.
            flag = ZenteZaPageFlags.OK;
            if (get_cd(ref content, flag)) return content;
            flag = ZenteZaPageFlags.ERROR;
            if (get_cd(ref content, flag)) return content;
            flag = ZenteZaPageFlags.EXCEPTION;
            if (get_cd(ref content, flag)) return content;
            flag = ZenteZaPageFlags.NONE;
            return content;
        }

        private static bool get_cd(ref string content, ZenteZaPageFlags flag)
        {
            if (string.IsNullOrEmpty(content)) return false;
            string prefix = string.Format("[{0}]", flag.ToString());
            if (content.StartsWith(prefix))
            {
                content = content.Remove(0, prefix.Length);
                return true;
            }
            else
            {
                return false;
            }
        }

        ///<summary>
        /// Nastaví do textu ServerComm daný flag ve formátu [FLAG]Data
        ///</summary>
        public static string SetCommFlag(string content, ZenteZaPageFlags flag)
        {
            // Any existing tag is removed first, so re-tagging replaces it rather than stacking a
            // second one: "[OK]x" tagged with ERROR becomes "[ERROR]x".
            content = GetCommData(content);
            return string.Format("[{0}]{1}", flag.ToString(), content);
        }

        /// <summary>
        /// Odešle zašifrovaná XML data na server zenteZa a vrátí odpověď
        /// </summary>
        public string Send(NLSimpleXml simple_xml)
        {
            byte[] int_pass = this.int_pass;
            // Four spaces are appended before encryption, so the decrypted request text ends with
            // them.
            string s = simple_xml.GetString() + "    ";
            s = NLCrypts.GetCryptCA24R11_String(s, int_pass);
            // The text sent is appName, a colon, the ciphertext and then the end marker.
            s = string.Format("{0}:{1}{2}", this.appName, s, "[ZENTEZA_END_OF_XML]");
            string exc = null;
            string mess = ZalviTo.WebCommunication.NLWebComm.HttpSend(this.url_server, s, out exc);
            // A transport error text is returned tagged EXCEPTION, so it passes through
            // GetCommData like a server reply. Otherwise the raw reply is returned untouched.
            if (!string.IsNullOrEmpty(exc)) return SetCommFlag(exc, ZenteZaPageFlags.EXCEPTION);
            return mess;
        }

    }
}
