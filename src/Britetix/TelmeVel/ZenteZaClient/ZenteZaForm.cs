using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using ZalviTo;
using ZalviTo.TelmeVel;

namespace Britetix.TelmeVel.ZenteZaClient
{
    /// <summary>
    /// main window: titles, images and colours from zenteza.cfg; applies the patch and restarts the application
    /// </summary>
    internal class ZenteZaForm : Form
    {
        /// <summary> set only by tests: every question is answered "yes" without a dialog </summary>
        internal static bool AnswerYes;
        /// <summary>
        /// This limit covers both the polling for the mother process and the wait after Kill, so
        /// the worst case is about twice this value.
        /// </summary>
        internal static int WaitMotherMs = 10000;

        internal string LastException = string.Empty;

        private readonly string appFolder;
        private readonly Label labStatus;
        private readonly ProgressBar progress;
        private int newVersion;

        internal ZenteZaForm(string appFolder, ZenteZaCfgFile cfg)
        {
            this.appFolder = appFolder;
            newVersion = Program.AppVersion;

            Text = ZENTEZA_MY_APP.MyVersion;
            ClientSize = new Size(560, 230);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackgroundImage = NLDraw.ImageFromBytes(cfg.ImageBackground);

            Controls.Add(new PictureBox { Location = new Point(10, 10), Size = new Size(64, 64), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Transparent, Image = NLDraw.ImageFromBytes(cfg.ImageLogo) });
            Controls.Add(new PictureBox { Location = new Point(422, 10), Size = new Size(128, 170), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Transparent, Image = NLDraw.ImageFromBytes(cfg.ImagePicture) });
            Color fore = Color.FromArgb(cfg.ColorFore), back = Color.FromArgb(cfg.ColorBack);
            addLabel(cfg.Title, 10, 26, fore, back).Font = new Font(Font.FontFamily, 12, FontStyle.Bold);
            addLabel(cfg.Title2, 40, 20, fore, back);
            addLabel(cfg.TitleWorking, 64, 20, fore, back);
            labStatus = addLabel(string.Empty, 100, 80, fore, back);
            progress = new ProgressBar { Location = new Point(10, 196), Size = new Size(540, 20) };
            Controls.Add(progress);
        }

        private Label addLabel(string text, int y, int height, Color fore, Color back)
        {
            Label l = new Label { Text = text, Location = new Point(84, y), Size = new Size(330, height), BackColor = back };
            // A colour with alpha 0, such as an ARGB value of 0, keeps the default label colour
            // rather than giving invisible text.
            if (fore.A > 0) l.ForeColor = fore;
            Controls.Add(l);
            return l;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The update runs on the UI thread once the window is visible; setStatus and the wait
            // loops call DoEvents so it keeps painting. Close then ends Application.Run.
            RunUpdate();
            Close();
        }

        /// <summary>
        /// the update: with no /patch, finds and downloads the new version, then applies the patch and restarts the application
        /// </summary>
        internal void RunUpdate()
        {
            setStatus(text("downloading"));
            // The running application is ended before any patch is applied to its folder.
            EndMotherProcess(WaitMotherMs);

            string patch = Program.PatchFile;
            if (string.IsNullOrEmpty(patch)) patch = FindNewVersion();

            bool start = true;
            if (!string.IsNullOrEmpty(patch))
            {
                ZenteZaPatchResults res = ApplyPatch(patch);
                // Only a patch this client downloaded is deleted; a file given by /patch is left
                // in place.
                if (patch != Program.PatchFile) File.Delete(patch);
                if (res != ZenteZaPatchResults.OK) NLWinForms.MessageError(string.Format("{0}\r\n{1}", res, LastException), Text);
                // When no patch is found, start stays true and the unchanged application is
                // started again.
                start = res == ZenteZaPatchResults.OK && ask("ending", Program.StartAfter);
            }
            if (start) StartApp();
            // The cfg file is removed whatever the outcome, including a failed patch.
            RemoveCfg();
        }

        /// <summary>
        /// finds the new version (NLTelmeVel.GetNews) and downloads its Url into appFolder; returns the downloaded patch or null.
        /// Server: the environment variable ZENTEZA_SERVER_URL, else NLTelmeVel.GetTelmeVelURL.
        /// </summary>
        internal string FindNewVersion()
        {
            NLTelmeVel tv = new NLTelmeVel(Program.AppName, Program.AppPassword, Program.AppVersion, Program.AppKey, ZenteZaAppEditionType.Free, Program.AppLevel);
            string server = Environment.GetEnvironmentVariable("ZENTEZA_SERVER_URL");
            if (!string.IsNullOrEmpty(server)) tv.SetZenteZaServerUrl(server, false);
            setStatus(text("zenteza_search_new_ver", NLTelmeVel.GetZenteZaVersion(Program.AppVersion), Program.AppName));
            // No news or no download URL means there is nothing to apply, and null skips patching.
            if (string.IsNullOrEmpty(tv.GetNews(Program.AppVersion, true, Program.Lang)) || string.IsNullOrEmpty(tv.LastNews_Url)) return null;

            setStatus(text("zenteza_download_new_ver", NLTelmeVel.GetZenteZaVersion(tv.LastNews_UpdateVersion), tv.LastNews_Datum.ToShortDateString()));
            string name = Path.GetFileName(new Uri(tv.LastNews_Url).AbsolutePath);
            NLWebDownloadAsync download = new NLWebDownloadAsync();
            bool end = false, ok = false;
            download.OnTransferComplete += (s, e) => { ok = true; end = true; };
            download.OnError += (s, e) => { LastException = s as string; end = true; };
            // A non-empty result means the download did not start, so no events will end the loop
            // below.
            if (download.StartAsyncDownload(tv.LastNews_Url, appFolder, name).Length > 0) return null;
            while (!end)
            {
                // The percentage is clamped because ProgressBar.Value throws outside
                // Minimum..Maximum, which default to 0..100.
                progress.Value = Math.Max(0, Math.Min(100, (int)download.DownloadPercentComplete));
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return ok ? NLTexts.PathCombine(appFolder, name) : null;
        }

        /// <summary>
        /// waits for the application /mpid to end; if it still runs, asks (killing_apps_*) and ends it
        /// </summary>
        internal void EndMotherProcess(int waitMs)
        {
            if (Program.MotherPid <= 0) return;
            Process p;
            // GetProcessById throws ArgumentException when no process has that id, that is, it has
            // already ended.
            try { p = Process.GetProcessById(Program.MotherPid); }
            catch (ArgumentException) { return; }
            // polled: under Mono WaitForExit(ms) returns at once for a process that is not our child
            for (int ms = 0; ms < waitMs && !p.HasExited; ms += 100)
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }
            // If it still runs after waitMs, the user is asked first. After Kill, it waits up to
            // waitMs again.
            if (!p.HasExited && ask("killing_apps"))
            {
                p.Kill();
                p.WaitForExit(waitMs);
            }
        }

        /// <summary>
        /// tests and applies the patch to the application's folder, shows the result
        /// </summary>
        internal ZenteZaPatchResults ApplyPatch(string patch)
        {
            ZenteZaApplyPatchingEngine engine = new ZenteZaApplyPatchingEngine { UsePatchLogging = Program.UseDebug };
            engine.OnProgressChanged += (prg, e) => { progress.Value = (int)prg; progress.Refresh(); };

            ZenteZaPatchData pdata;
            ZenteZaPatchResults res = engine.TestApplyPatching(patch, appFolder, Program.Password, out pdata);
            if (res == ZenteZaPatchResults.OK)
            {
                // The patch is applied only after the test run passes. newVersion then comes from
                // the patch data and appears in the status texts.
                res = engine.ApplyPatching(null, patch, appFolder, appFolder, Program.Password, Program.Password, false);
                newVersion = pdata.AppVersion;
            }
            LastException = engine.LastException;
            if (res == ZenteZaPatchResults.OK) setStatus(text("info_patch", version(newVersion)));
            return res;
        }

        /// <summary>
        /// starts /startafter from the application's folder
        /// </summary>
        internal bool StartApp()
        {
            setStatus(text("starting", version(newVersion)));
            // The status is shown even when nothing is started. With no /startafter this returns
            // false.
            if (string.IsNullOrEmpty(Program.StartAfter)) return false;
            try
            {
                return NLWinForms.StartProcess(Path.Combine(appFolder, Program.StartAfter), string.Empty, appFolder);
            }
            catch (Exception ex)
            {
                NLWinForms.MessageError(ex.Message, Text);
                return false;
            }
        }

        internal void RemoveCfg()
        {
            File.Delete(NLTexts.PathCombine(appFolder, NLTelmeVel.FILE_ZENTEZA_CFG));
        }

        private bool ask(string name, params object[] pars)
        {
            return NLWinForms.MessageAnoNeFormat(text(name), Text, AnswerYes, pars);
        }

        private void setStatus(string status)
        {
            labStatus.Text = status;
            Application.DoEvents();
        }

        internal static string text(string name, params object[] pars)
        {
            // For example, text("starting") with Lang "en" reads the resource "starting_en".
            string s = Texty.ResourceManager.GetString(name + "_" + Program.Lang);
            return pars.Length > 0 ? string.Format(s, pars) : s;
        }

        private static object[] version(int v)
        {
            return NLTelmeVel.GetZenteZaVersion(v, NLTelmeVel.VersionFormats.Version2x2x2x2, true).Split('.').Select(p => (object)NLConvs.PInt(p, 0)).ToArray();
        }
    }
}
