/*
 * Holds the client's fixed name, title and file constants, and builds its version strings. At type
 * initialization, the text "0.9.7" is turned into an integer. MyVersionText formats that integer
 * again on each read, and MyVersion adds a fixed prefix to the result.
 */
using System.Windows.Forms;

namespace Britetix.TelmeVel.ZenteZaClient {
    internal class ZENTEZA_MY_APP {
        /// <summary>
        /// This reads MyVersionAssembly before its declaration without risk, because a const is
        /// fixed at compile time rather than set during static initialization.
        /// </summary>
        internal static readonly int APP_VERSION = ZalviTo.TelmeVel.NLTelmeVel.CreateZenteZaVersion(ZENTEZA_MY_APP.MyVersionAssembly);
        internal const string MyVersionAssembly = "0.9.7";

        internal const string APP_NAME = "ZENTEZA";
        internal const string MY_APP_TITLE = "TelmeVel Client";
        internal const string APP_VDI = "zenteza.vdi";

        internal const bool CFG_RESET_REG_BAD_HW = true;
        /// <summary>
        /// This is recomputed on every read and is never cached.
        /// </summary>
        internal static string MyVersionText{
            get {
                return
                    ZalviTo.TelmeVel.NLTelmeVel.GetZenteZaVersion(ZENTEZA_MY_APP.APP_VERSION,
                        ZalviTo.TelmeVel.NLTelmeVel.VersionFormats.Version2x2x2x2, false);
            }
        }
        public static string MyVersion {
            get {
                // The "ZenteZaClient " prefix is fixed text, independent of APP_NAME and
                // MY_APP_TITLE.
                return "ZenteZaClient " + MyVersionText;
            }
        }

        internal static string APPP {
            get {
                return "APP_SECRET_PLACEHOLDER";
            }
        }
    }
}
