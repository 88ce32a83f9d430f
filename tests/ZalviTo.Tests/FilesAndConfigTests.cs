using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZalviTo;

namespace ZalviTo.Tests
{
    // Files and logging; config stores.
    public class FilesAndConfigTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "zalvito_files_" + Guid.NewGuid().ToString("N"));

        public FilesAndConfigTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private string F(string name) { return Path.Combine(dir, name); }

        [Fact]
        public void TextAndBinaryFilesComeBackAsWritten()
        {
            Assert.True(NLFiles.SaveFile(F("t.txt"), "Žluťoučký kůň"));
            Assert.Equal("Žluťoučký kůň", NLFiles.LoadTextFile(F("t.txt")));
            Assert.True(NLFiles.AppendToFile(F("t.txt"), "!"));
            Assert.Equal("Žluťoučký kůň!", NLFiles.LoadTextFile(F("t.txt")));
            File.WriteAllText(F("u.txt"), "Žluťoučký kůň", new UTF8Encoding(true));   // with a byte order mark
            Assert.Equal("Žluťoučký kůň", NLFiles.LoadTextFile(F("u.txt")));
            Assert.Equal(Encoding.UTF8.WebName, NLFiles.GetTextFileEncoding.WebName);

            Assert.True(NLFiles.SaveBinaryFile(F("b.bin"), new[] { "a", "b" }));
            Assert.Equal(new[] { "a", "b" }, (string[])NLFiles.LoadBinaryFile(F("b.bin")));
            Assert.True(NLFiles.SaveXmlFile(F("x.xml"), new NLListNames()));
            Assert.IsType<NLListNames>(NLFiles.LoadXmlFile(F("x.xml")));
            Assert.Equal("", NLFiles.LoadTextFile(F("missing.txt")));
        }

        [Theory]
        [InlineData("one\ntwo\n\tthree\n")]       // line ends written here
        [InlineData("one\r\ntwo\r\n\tthree")]    // line ends written on Windows
        public void LoadAsListStringSplitsLines(string text)
        {
            File.WriteAllText(F("l.txt"), text);
            int size;
            Assert.Equal(new[] { "one", "two", "three" }, NLFiles.LoadAsListString(F("l.txt"), out size).ToArray());
            Assert.Equal(text.Length, size);
        }

        [Fact]
        public void SaveXmlStreamFillsTheGivenArray()
        {
            byte[] data = null;
            Assert.True(NLFiles.SaveXmlStream(ref data, "payload"));
            Assert.Equal("payload", NLFiles.LoadXmlStream(data));
        }

        [Fact]
        public void LogIsWrittenClosedAndReopened()
        {
            var log = new NLFiles.FileLog(dir, "app.log") { EnableEventLog = false };
            log.AddLog("first {0}", 1);
            log.CloseLog("closed");
            log.AddLog("after close");
            log.CloseLog("closed again");
            Assert.Equal("\r\nfirst 1\r\nclosed\r\nafter close\r\nclosed again", File.ReadAllText(F("app.log")));

            var lost = new NLFiles.FileLog(F("missing"), "x.log");   // a folder that is not there
            lost.AddLog("nowhere");
            lost.CloseLog();
            Assert.False(Directory.Exists(F("missing")));
        }

        [Fact]
        public void DataFileHoldsTheAddedObjectsInTurn()
        {
            var data = new NLFiles.FileData(F("d.dat"));
            data.AddDataFile("one");
            data.AddDataFile(2);
            data.CloseDataFile();
            Assert.Equal(new object[] { "one", 2 }, NLFiles.LoadBinaryListFile(data.GetFilename).ToArray());
        }

        [Fact]
        public void GetAllFilesWalksSubfolders()
        {
            Directory.CreateDirectory(F("sub/deeper"));
            File.WriteAllText(F("a.txt"), "");
            File.WriteAllText(F("sub/README"), "");
            File.WriteAllText(F("sub/deeper/c.txt"), "");
            Assert.Equal(new[] { "", "/sub", "/sub/deeper" }, NLFiles.GetAllFolders(dir).OrderBy(d => d).ToArray());
            Assert.Equal(new[] { F("a.txt"), F("sub/README"), F("sub/deeper/c.txt") }.OrderBy(f => f), NLFiles.GetAllFiles(dir, null).OrderBy(f => f));
            Assert.Equal(new[] { F("a.txt"), F("sub/deeper/c.txt") }.OrderBy(f => f), NLFiles.GetAllFiles(dir, "*.txt").OrderBy(f => f));
        }

        [Fact]
        public void FileCfgKeepsValuesInARootedFolder()
        {
            foreach (bool xml in new[] { false, true })
            {
                var cfg = new NLFileCfg(dir, "c" + xml + ".cfg", xml);
                cfg.SetValue("name", "Ann");
                cfg.Close();
                Assert.True(File.Exists(F("c" + xml + ".cfg")));
                var again = new NLFileCfg(F("c" + xml + ".cfg"), xml);
                Assert.Equal("Ann", again.GetValue("name"));
                Assert.Equal("none", again.GetValue("age", "none"));
            }
        }

        [Fact]
        public void StringCfgParsesAndWritesKeys()
        {
            var cfg = new NLStringCfg("a;b[12];c[x;y]");
            Assert.True(cfg.HaveCfg("a"));
            Assert.Equal(12, cfg.GetCfgInt("b"));
            Assert.Equal("x;y", cfg.GetCfg("c"));
            cfg.SetCfg("d", "[v]");
            cfg.RemoveCfg("a");
            Assert.Equal("[v]", new NLStringCfg(cfg.ToString()).GetCfg("d"));
            Assert.Equal("12", NLStringCfg.GetCfg("A;B[12];", "b"));
            Assert.False(NLStringCfg.HaveCfg("a;b[1];", "c"));
            Assert.Equal("2", NLStringCfg.GetCfg("xb[1];b[2];", "b"));   // a key is matched whole, not as the tail of "xb"
            var flags = new NLStringCfg("y[ano];n[0];bare");
            Assert.Equal(new[] { true, false, true, false }, new[] { flags.GetCfgBool("y", false), flags.GetCfgBool("n", true), flags.GetCfgBool("bare", true), flags.GetCfgBool("none", false) });
        }

        [Fact]
        public void TextCfgReadsRegionsAndWritesKeys()
        {
            var cfg = new NLTextCfg("; remark\nPort = 80;\nName = \"a;b\"\n@\"second\"\nPort = 81;\n");
            Assert.Equal(80, cfg.ReadCfgInt("port"));
            Assert.Equal("a;b", cfg.ReadCfg("NAME"));
            Assert.True(cfg.SelectRegion("Second"));
            Assert.Equal(81, cfg.ReadCfgInt("Port"));
            Assert.Equal(new[] { "second" }, cfg.GetRegions());
            Assert.True(cfg.SelectRegion(null));

            Assert.True(cfg.WriteCfg("Host", "localhost", false));
            Assert.True(cfg.HaveCfgKey("host"));
            Assert.True(cfg.WriteCfg("HOST", "127.0.0.1", false));
            Assert.Equal("127.0.0.1", cfg.ReadCfg("Host"));
            Assert.Equal(1, cfg.GetStringsCfg().FindAll(s => s.StartsWith("Host")).Count);
            Assert.True(cfg.RemoveKey("host"));
            Assert.False(cfg.HaveCfgKey("host"));
        }

        [Fact]
        public void TextCfgWritesANewKeyIntoTheSelectedRegion()
        {
            var cfg = new NLTextCfg("@a\nx = 1;\n@b\ny = 2;");
            Assert.True(cfg.SelectRegion("a"));
            Assert.True(cfg.WriteCfgInt("z", 3));
            Assert.Equal(3, cfg.ReadCfgInt("z"));
            Assert.False(cfg.WriteCfgInt("z", 3));   // the same value again changes nothing
            Assert.True(cfg.SelectRegion("b"));
            Assert.False(cfg.HaveCfgKey("z"));
            Assert.True(cfg.WriteCfg("w", "4", false));
            Assert.Equal("4", cfg.ReadCfg("w"));
            Assert.Equal("@a\nx = 1;\nz = 3;\n@b\ny = 2;\nw = 4;\n", cfg.ToString().Replace("\r", ""));
            cfg.InitCfg(new[] { "k = 5;" });   // new text drops the selected region
            Assert.Equal(5, cfg.ReadCfgInt("k"));
            Assert.Equal("", cfg.GetSelectedRegion);
        }

        [Fact]
        public void TextFileCfgIsCreatedWrittenAndReadBack()
        {
            var cfg = new NLTextFileCfg();
            Assert.Equal("", cfg.InitConfiguration("app.cfg", dir, true));
            Assert.True(cfg.NewFileCreated);
            cfg.WriteCfgInt("Count", 3);
            cfg.WriteCfgBool("On", true);
            Assert.Equal("", cfg.CloseCfgFile());

            var again = new NLTextFileCfg();
            Assert.Equal("", again.InitConfiguration(F("app.cfg"), "/elsewhere"));   // a rooted name keeps its folder
            Assert.False(again.NewFileCreated);
            Assert.Equal(3, again.ReadCfgInt("count"));
            Assert.True(again.ReadCfgIntAsBool("on"));
            again.WriteCfg("Count", 4);
            Assert.Equal("", again.UpdateConfiguration(true));
            Assert.Equal(3, new NLTextCfg(File.ReadAllText(F("app.cfg.old"))).ReadCfgInt("count"));
            again.WriteCfg("Count", 5);
            Assert.Equal("", again.UpdateConfiguration(true, "any.bak"));
            Assert.Equal(4, new NLTextCfg(File.ReadAllText(F("app.cfg.bak"))).ReadCfgInt("count"));
            Assert.Equal(5, new NLTextCfg(File.ReadAllText(F("app.cfg"))).ReadCfgInt("count"));
        }

        [Fact]
        public void ConfigurationKeysAreReadFromTheConfigFile()
        {
            Assert.Equal("hello", CyleViaConfiguration.GetKey("zalvito_cfg_text"));
            Assert.Equal(42, CyleViaConfiguration.GetKeyInt("zalvito_cfg_int"));
            Assert.True(CyleViaConfiguration.GetKeyBool("zalvito_cfg_bool"));
            Assert.Equal(-1, CyleViaConfiguration.GetKeyInt("zalvito_cfg_text", -1));   // not a number
            Assert.Equal("def", CyleViaConfiguration.GetKey("zalvito_missing_key", "def"));
            Assert.Equal(int.MinValue, CyleViaConfiguration.GetKeyInt("zalvito_missing_key"));
            Assert.True(CyleViaConfiguration.GetKeyBool("zalvito_missing_key", true));
        }

        [Fact]
        public void RegistryValuesAreSavedAndLoaded()
        {
            var reg = new NLRegs();
            reg.CreateRegPath("ZalviToTests", "Regs");
            reg.SaveReg("count", 5);
            Assert.Equal("5", new NLRegs(@"Software\ZalviToTests\Regs").LoadReg("count"));
            Assert.Equal("dflt", reg.LoadReg("missing", "dflt"));
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\ZalviToTests");
        }
    }
}
