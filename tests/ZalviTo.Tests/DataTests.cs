using System;
using System.IO;
using System.Text;
using Xunit;
using ZalviTo;
using ZalviTo.VPA;

namespace ZalviTo.Tests
{
    public class DataTests : IDisposable
    {
        // NLVPAPacking lower-cases the paths it stores, so the folder is lower-case.
        readonly string root = Path.Combine(Path.GetTempPath(), "zalvito_data_" + Guid.NewGuid().ToString("N"));

        public DataTests() { Directory.CreateDirectory(root); }

        public void Dispose() { Directory.Delete(root, true); }

        static byte[] Text(int size) => Encoding.ASCII.GetBytes(new StringBuilder().Insert(0, "VPA zipped line of text\n", size / 24 + 1).ToString(0, size));

        [Fact]
        public void VpaZippedEntriesBytesAndMemoryFilesComeBackAndSaveToDisk()
        {
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            File.WriteAllBytes(Path.Combine(root, "sub", "big.txt"), Text(300000));
            string pak = Path.Combine(root, "data.vpa");
            var packing = new NLVPAPacking(root, pak, "secret");
            Assert.True(packing.AddFile(Path.Combine(root, "sub", "big.txt"), true));
            Assert.True(packing.AddBytes("blob", Text(5000), true));
            Assert.True(packing.AddBytes("raw", new byte[] { 1, 2, 3 }));
            Assert.True(packing.AddFileFromMemory(new VPAFileInfo("mem.bin", null), new MemoryStream(Text(1000)), true));
            packing.FinishPacking();
            Assert.True(new FileInfo(pak).Length < 20000);

            var loader = new NLVPALoader(pak, "secret");
            Assert.Equal(Text(300000), loader.LoadFileBytes("sub/big.txt"));
            Assert.Equal(Text(5000), loader.LoadFileBytes("blob"));
            Assert.Equal(new byte[] { 1, 2, 3 }, loader.LoadFile("raw").ToArray());
            Assert.Equal(Text(1000), loader.LoadFileBytes("mem.bin"));
            Assert.Equal(new[] { "sub/big.txt", "blob", "raw", "mem.bin" }, loader.GetPakFiles());
            Assert.Equal(300000, loader.GetPakDetailFile("sub/big.txt").FileSize);
            string dest = Path.Combine(root, "out", "big.txt");
            Assert.Equal(dest, loader.LoadFileAndSaveToDisk("sub/big.txt", dest, false));
            Assert.Equal(Text(300000), File.ReadAllBytes(dest));
        }
    
        [Fact]
        public void VpaPasswordsAreCheckedAndAnyPasswordFindsTheHeader()
        {
            string pak = Path.Combine(root, "p.vpa");
            Func<string, NLVPAPacking> pack = pw => { var p = new NLVPAPacking(root, pak, pw); p.AddBytes("a", new byte[] { 7 }); p.FinishPacking(); return p; };
            pack("right");
            Assert.Throws<Exception>(() => new NLVPALoader(pak, "wrong"));
            Assert.Equal(new byte[] { 7 }, new NLVPALoader(pak, "right").LoadFileBytes("a"));
            pack(null);
            Assert.Equal(new byte[] { 7 }, new NLVPALoader(pak, "any").LoadFileBytes("a"));

            // The stored (obfuscated) password ends just before the "VPA_DATABLOCK" marker; find one that ends in 'V'.
            int tries = 0;
            for (; tries < 1000; tries++)
            {
                pack("pw" + tries);
                string tail = Encoding.ASCII.GetString(File.ReadAllBytes(pak));
                if (tail[tail.LastIndexOf("VPA_DATABLOCK") - 1] == 'V') break;
            }
            Assert.True(tries < 1000);
            var loader = new NLVPALoader(pak, "pw" + tries);
            Assert.Equal(new byte[] { 7 }, loader.LoadFileBytes("a"));
            Assert.False(loader.ExistFile("b"));
            Assert.Throws<Exception>(() => loader.LoadFileBytes("b"));
            File.WriteAllText(pak, "not an archive");
            Assert.Throws<Exception>(() => new NLVPALoader(pak, null));
        }
    
        [Fact]
        public void GzipPackingPairsUnpack()
        {
            byte[] data = Text(200000);
            byte[] packed = NLZip.Packing(new MemoryStream(data));
            Assert.True(packed.Length < data.Length / 10);
            Assert.Equal(data, NLZip.UnPacking(new MemoryStream(packed)));
            Assert.Equal(data, NLZip.UnPackingBytes(NLZip.PackingBytes(data)));
            Assert.Equal(data, NLZip.DecompressNativeGZ(NLZip.CompressNativeGZ(data)));
            // The 10-digit size trailer is what tells UnPackingBytes the length; a bare gzip stream has none.
            Assert.Equal("0000200000", Encoding.ASCII.GetString(packed, packed.Length - 10, 10));
            Assert.Null(NLZip.UnPackingBytes(NLZip.CompressNativeGZ(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 })));
        }
    
        const string Czech = "Příliš žluťoučký kůň úpěl ďábelské ódy 0123456789 !?<>&;";

        [Fact]
        public void TripleDesRoundTripsWithTheCallersKey()
        {
            string key = Convert.ToBase64String(System.Security.Cryptography.TripleDES.Create().Key);
            string other = Convert.ToBase64String(System.Security.Cryptography.TripleDES.Create().Key);
            string longText = new StringBuilder().Insert(0, Czech, 200).ToString();
            var crypts = new NLCrypts(key);
            string secret = crypts.Crypt(Czech);
            Assert.DoesNotContain("ž", secret);
            Assert.Equal(Czech, crypts.Decrypt(secret));
            Assert.Equal(Czech, new NLCrypts().Decrypt(new NLCrypts().Crypt(Czech, key), key));
            Assert.Equal(longText, crypts.Decrypt(crypts.Crypt(longText)));
            Assert.Equal("日本 ☃", crypts.DecryptEnc(crypts.CryptEnc("日本 ☃", "utf-8"), "utf-8"));
            Assert.NotEqual(Czech, crypts.Decrypt(secret, other));
        }

        [Fact]
        public void OwnCodesRoundTrip()
        {
            string ca = NLCrypts.GetCryptCA24R11_String(Czech, "pass");
            Assert.NotEqual(Czech, ca);
            Assert.Equal(Czech, NLCrypts.GetDecryptCA24R11_String(ca, "pass"));
            Assert.NotEqual(Czech, NLCrypts.GetDecryptCA24R11_String(ca, "Pass"));
            Assert.Equal(Czech, NLCrypts.GetConnectionString("base", "mine", NLCrypts.GetConnectionStringCrypted("base", "mine", Czech)));
            byte[] bytes = { 0, 1, 127, 128, 255 };
            byte[] cab = NLCrypts.GetCryptCA24R11(bytes, "pass");
            Assert.NotEqual(bytes, cab);
            Assert.Equal(bytes, NLCrypts.GetDecryptCA24R11(cab, "pass"));

            string ov = NLCrypts.CryptOvString(Czech);
            Assert.NotEqual(Czech, ov);
            Assert.Equal(Czech, NLCrypts.DecryptOvString(ov));
            NLCrypts.USE_RANDOMING_CODE = true;
            Assert.Equal(Czech, NLCrypts.DecryptOvString(NLCrypts.CryptOvString(Czech)));
            Assert.False(NLCrypts.USE_RANDOMING_CODE);

            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", NLCrypts.CreateMD5Hash("abc"));
            Assert.Equal("BA", NLCrypts.IntToAZ09(36));
            Assert.Equal(36, NLCrypts.AZ09ToInt("ba"));
            foreach (int n in new[] { 0, 35, 1295, 1296, 46655, 46656, 123456789, int.MaxValue })
                Assert.Equal(n, NLCrypts.AZ09ToInt(NLCrypts.IntToAZ09(n)));
            Assert.Equal(NLCrypts.IntToAZ09(1255), NLCrypts.StringToAZ09(new byte[] { 1, 255 }));
        }
    }
}
