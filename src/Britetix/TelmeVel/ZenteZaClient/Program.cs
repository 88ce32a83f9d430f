using System;
using System.IO;
using System.Windows.Forms;

using ZalviTo;
using ZalviTo.TelmeVel;

namespace Britetix.TelmeVel.ZenteZaClient
{
    static class Program
    {
        internal static string AppName, AppPassword, StartAfter, PatchFile, Password, AppKey, Lang;
        internal static int AppVersion, MotherPid;
        internal static ZenteZaAppLevels AppLevel;
        internal static bool UseDebug;

        [STAThread]
        static void Main(string[] args)
        {
            ReadArgs(args);
            string cfg = NLTexts.PathCombine(Application.StartupPath, NLTelmeVel.FILE_ZENTEZA_CFG);
            Application.EnableVisualStyles();
            Application.Run(new ZenteZaForm(Application.StartupPath, new ZenteZaCfgFile(File.Exists(cfg) ? cfg : null)));
        }

        /// <summary>
        /// reads the arguments as NLTelmeVel.StartZenteZaExe writes them (name and value run together)
        /// </summary>
        internal static void ReadArgs(string[] args)
        {
            // The appname argument holds the name and the password joined by '*'. The split stops
            // at the first '*', so the password may itself contain '*'. With no '*', the password
            // is empty.
            string[] app = decrypt(NLWinForms.GetArg(args, "appname")).Split(new char[] { '*' }, 2);
            AppName = app[0];
            AppPassword = app.Length > 1 ? app[1] : string.Empty;
            // A missing or non-numeric appver or mpid gives 0. An mpid of 0 means there is no
            // process to wait for.
            AppVersion = NLConvs.PInt(NLWinForms.GetArg(args, "appver"), 0);
            StartAfter = decrypt(NLWinForms.GetArg(args, "startafter"));
            MotherPid = NLConvs.PInt(NLWinForms.GetArg(args, "mpid"), 0);
            PatchFile = decrypt(NLWinForms.GetArg(args, "patch"));
            Password = decrypt(NLWinForms.GetArg(args, "pswd"));
            AppKey = decrypt(NLWinForms.GetArg(args, "appkey"));
            AppLevel = (ZenteZaAppLevels)NLConvs.PInt(NLWinForms.GetArg(args, "applev"), 0);
            Lang = ZalviTo.Languages.NLLangs.GetClearLangName(NLWinForms.GetArg(args, "lang"));
            // The form's texts are looked up as name + "_" + Lang, so any other language falls
            // back to the English texts.
            if (Lang != "cz" && Lang != "de") Lang = "en";
            UseDebug = NLWinForms.IsArg(args, "debug");
        }

        private static string decrypt(string s)
        {
            return NLCrypts.GetDecryptCA24R11_String(s, NLTelmeVel.CRYPT_STRING2);
        }
    }
}
