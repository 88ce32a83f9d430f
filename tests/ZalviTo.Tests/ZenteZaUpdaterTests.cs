using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Britetix.TelmeVel.ZenteZaClient;
using Xunit;
using ZalviTo.TelmeVel;

namespace ZalviTo.Tests
{
    public class ZenteZaUpdaterTests : IDisposable
    {
        // VPA code lower-cases paths: the temp folder and the guid are lower-case.
        private readonly string app = Path.Combine(Path.GetTempPath(), "zenteza_" + Guid.NewGuid().ToString("N"));

        public ZenteZaUpdaterTests()
        {
            Directory.CreateDirectory(app);
            ZenteZaForm.AnswerYes = true;
        }

        public void Dispose()
        {
            // The folder is deleted with everything the test put in it.
            Directory.Delete(app, true);
        }

        [Fact]
        public void ArgumentsWrittenByStartZenteZaExeComeBackParsed()
        {
            var tv = new NLTelmeVel("TestApp", "apppw", 1020304, "key123", ZenteZaAppEditionType.Free, ZenteZaAppLevels.Level2_Registered);
            Process me = Process.GetCurrentProcess();
            // no ZenteZa.exe in the folder, so the start fails after the arguments are written
            Assert.NotEqual("", tv.StartZenteZaExe(app, "/tmp/new.vpa", "vpapw", null, me, 7, NLTelmeVel.FILE_ZENTEZA_EXE, true, null, "de", false));

            // The arguments are split on spaces, so no value passed above may contain one.
            Program.ReadArgs(tv.DEBUG_LastCallArguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(new object[] { "TestApp", "apppw", 1020304, me.MainModule.ModuleName, me.Id, "/tmp/new.vpa", "vpapw", "key123", ZenteZaAppLevels.Level2_Registered, "de", true },
                new object[] { Program.AppName, Program.AppPassword, Program.AppVersion, Program.StartAfter, Program.MotherPid, Program.PatchFile, Program.Password, Program.AppKey, Program.AppLevel, Program.Lang, Program.UseDebug });
            // "de" selects the German texts.
            Assert.Equal("Die neue Version wurde gepatcht.\nX starten ?", ZenteZaForm.text("ending", "X"));
            Program.ReadArgs(new[] { "/langpl" });
            // A language with no texts gets the English ones.
            Assert.StartsWith("New ver. was installed.", ZenteZaForm.text("ending"));
            // TestNewVersionForm passes NLLangs' default language name, kept in brackets
            Program.ReadArgs(new[] { "/lang[cz]" });
            Assert.Equal("cz", Program.Lang);
        }

        [Fact]
        public void PatchReplacesFilesInsideAndOutsideTheVpa()
        {
            File.WriteAllText(Path.Combine(app, "app.txt"), "old app");
            string work = makeFolder("work", "inner.txt", "old inner");
            var data = new NLVPAPacking(work, Path.Combine(app, "data.vpa"), "pw");
            data.AddFile(Path.Combine(work, "inner.txt"));
            data.FinishPacking();
            string patch = makePatch(true);

            // ApplyPatch reads the password from static Program state, so it is set first.
            Program.Password = "pw";
            var form = new ZenteZaForm(app, new ZenteZaCfgFile());
            Assert.Equal(ZenteZaPatchResults.OK, form.ApplyPatch(patch));
            Assert.Equal("new app", File.ReadAllText(Path.Combine(app, "app.txt")));
            // A null target replaced the loose file, and "data.vpa" replaced the entry inside that
            // package.
            Assert.Equal("new inner", new NLVPALoader(Path.Combine(app, "data.vpa"), "pw").LoadFileAsText("inner.txt"));
        }

        [Fact]
        public void BadPatchesAreRefused()
        {
            var form = new ZenteZaForm(app, new ZenteZaCfgFile());
            Program.Password = "bad";
            // A wrong password and a patch without pinfo.patch get different results.
            Assert.Equal(ZenteZaPatchResults.BadPatchOrPassword, form.ApplyPatch(makePatch(true)));
            Program.Password = "pw";
            Assert.Equal(ZenteZaPatchResults.BadPatchData, form.ApplyPatch(makePatch(false)));
        }

        [Fact]
        public void RestartEndsTheMotherStartsTheAppAndRemovesTheCfg()
        {
            string cfg = Path.Combine(app, NLTelmeVel.FILE_ZENTEZA_CFG);
            new ZenteZaCfgFile { Title = "Test" }.Save(cfg);
            File.WriteAllText(Path.Combine(app, "app.sh"), "#!/bin/sh\necho started > started.txt\n");
            // The script has to be executable to be started as StartAfter.
            Process.Start("chmod", "+x " + Path.Combine(app, "app.sh")).WaitForExit();
            Process mother = Process.Start("sleep", "30");

            Program.MotherPid = mother.Id;
            Program.StartAfter = "app.sh";
            // An empty PatchFile means RunUpdate applies nothing and only ends the mother and
            // starts the app.
            Program.PatchFile = string.Empty;
            // The wait is kept short, so ending sleep within the 2000 ms below shows that
            // RunUpdate ended the mother.
            ZenteZaForm.WaitMotherMs = 300;
            new ZenteZaForm(app, new ZenteZaCfgFile(cfg)).RunUpdate();

            Assert.True(mother.WaitForExit(2000));
            // The app starts asynchronously: this polls up to 50 × 100 ms = 5 s for its output
            // file.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(app, "started.txt")); i++) Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(app, "started.txt")));
            Assert.False(File.Exists(cfg));

            // a Mono program started after the update finds its own folder: the restarted updater removes the zenteza.cfg there
            foreach (string f in new[] { "ZenteZa.exe", "ZalviTo.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(app, f));
            new ZenteZaCfgFile { Title = "Test" }.Save(cfg);
            Program.StartAfter = "ZenteZa.exe";
            Assert.True(new ZenteZaForm(app, new ZenteZaCfgFile(cfg)).StartApp());
            // The restarted updater runs on its own: this allows up to 100 × 100 ms = 10 s for it
            // to remove the cfg.
            for (int i = 0; i < 100 && File.Exists(cfg); i++) Thread.Sleep(100);
            Assert.False(File.Exists(cfg));
        }

        private string makeFolder(string name, string file, string text)
        {
            string folder = Path.Combine(app, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), text);
            return folder;
        }

        // a patch as its users make one: the new files and a pinfo.patch entry listing them
        private string makePatch(bool withInfo)
        {
            string work = makeFolder("patchwork", "app.txt", "new app");
            File.WriteAllText(Path.Combine(work, "inner.txt"), "new inner");
            string patch = Path.Combine(app, withInfo ? "new.vpa" : "noinfo.vpa");
            var pack = new NLVPAPacking(work, patch, "pw");
            pack.AddFile(Path.Combine(work, "app.txt"));
            pack.AddFile(Path.Combine(work, "inner.txt"));
            var pdata = new ZenteZaPatchData(0, "1.2") { AppVersion = 1020304 };
            // A null target is a file beside the app, and "data.vpa" is a file inside that
            // package.
            pdata.PatchedFiles.Add(new ZenteZaPatchItem(Path.Combine(work, "app.txt"), work, null));
            pdata.PatchedFiles.Add(new ZenteZaPatchItem(Path.Combine(work, "inner.txt"), work, "data.vpa"));
            // Without pinfo.patch the patch is refused as BadPatchData.
            if (withInfo) pack.AddBytes("pinfo.patch", pdata.WriteObjectBytes());
            pack.FinishPacking();
            return patch;
        }
    }
}
