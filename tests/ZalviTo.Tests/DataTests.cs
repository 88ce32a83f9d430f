using System;
using System.Collections;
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
            Assert.Equal("sub", loader.GetPakDetailFile("sub/big.txt").FileFolder);
            string dest = Path.Combine(root, "out", "big.txt");
            Assert.Equal(dest, loader.LoadFileAndSaveToDisk("sub/big.txt", dest, false));
            Assert.Equal(Text(300000), File.ReadAllBytes(dest));
            var info = loader.GetPakDetailFile("sub/big.txt");
            File.SetLastWriteTime(dest, DateTime.Now.AddDays(-3));
            Assert.Equal(string.Empty, loader.LoadFileAndSaveToDisk("sub/big.txt", dest, false));
            Assert.Equal(dest, loader.LoadFileAndSaveToDisk("sub/big.txt", dest, true, info));
            Assert.True((File.GetLastWriteTime(Path.Combine(root, "sub", "big.txt")) - File.GetLastWriteTime(dest)).Duration().TotalSeconds < 1);

            string pak2 = Path.Combine(root, "copy.vpa");
            var copy = new NLVPAPacking(root, pak2);
            Assert.True(copy.AddFileFromPAK(loader, "sub/big.txt", true));
            Assert.True(copy.AddFile(pak, false)); // a whole archive packed last
            copy.FinishPacking();
            var loader2 = new NLVPALoader(pak2, null);
            Assert.Equal(Text(300000), loader2.LoadFileBytes("sub/big.txt"));
            Assert.Equal(info.FileModified, loader2.GetPakDetailFile("sub/big.txt").FileModified);
            Assert.Equal(File.ReadAllBytes(pak), loader2.LoadFileBytes("data.vpa"));
        }

        [Fact]
        public void VpaPasswordsAreCheckedAndAnyPasswordFindsTheHeader()
        {
            string pak = Path.Combine(root, "p.vpa");
            Action<string> pack = pw => { var p = new NLVPAPacking(root, pak, pw); p.AddBytes("a", new byte[] { 7 }); p.FinishPacking(); };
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
            string longText = new StringBuilder().Insert(0, Czech, 1200).ToString(); // past the 64,000 bytes of one read
            var crypts = new NLCrypts(key);
            string secret = crypts.Crypt(Czech);
            Assert.DoesNotContain("ž", secret);
            Assert.Equal(Czech, crypts.Decrypt(secret));
            Assert.Equal(Czech, new NLCrypts().Decrypt(new NLCrypts().Crypt(Czech, key), key));
            Assert.Equal(longText, crypts.Decrypt(crypts.Crypt(longText)));
            Assert.Equal("日本 ☃", crypts.DecryptEnc(crypts.CryptEnc("日本 ☃", "utf-8"), "utf-8"));
            var utf8 = new NLCrypts(key) { MyEncoding = "utf-8" };
            Assert.Equal("日本 ☃", utf8.Decrypt(utf8.Crypt("日本 ☃", key), key));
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

        [Fact]
        public void ObjectStoreReadsRowsByColumnNameAndType()
        {
            var data = new ArrayList { new ArrayList { 1, "Ann", "2.5" }, new ArrayList { 2, "Bob" } };
            var store = new NLObjectStore(data, "SELECT TOP 10 id<int>, Name, price<decimal> FROM goods");
            Assert.Equal(new[] { "id", "name", "price" }, store.GetColumns);
            Assert.Equal("Ann", store.Get(0, "NAME"));
            Assert.Equal(2.5m, store.GetDecimal(0, "price"));
            Assert.Equal(0m, store.GetDecimal(1, 2, 9m));
            Assert.Equal("Bob", store.GetRowBy("id", 2).Get("name"));
            Assert.True(store.GetRowBy("id", 3).IsEmpty);
            store[1, "name"] = "Rob";
            Assert.Equal("Rob", store.GetRows[1][1]);
            Assert.Throws<Exception>(() => store.Get(2, 0));
            store.ThrowingExceptions = false;
            Assert.Equal("none", store.Get(2, 0, "none"));
            Assert.Throws<Exception>(() => new NLObjectStore(null, "a,,b"));
        }

        [Fact]
        public void ListsKeepTheirRules()
        {
            var names = new NLListNames();
            names.Add("a", 1);
            names.Add("a", 2);
            Assert.Equal(2, names["a"]);
            Assert.Equal("none", names.GetString("b", "none"));

            var ids = new NLListID();
            ids.AddOrSet(3, "x");
            ids.AddOrSet(3, "y");
            Assert.Equal("y", ids.GetItem(3));

            var counts = new NLListNamesCount { CountMinimum = 1 };
            counts.Add("a"); counts.Add("a", 4); counts.Add("b", 2); counts.Add("c");
            counts.Remove("b", 5);
            Assert.Equal(1, counts.GetCounts("b"));
            Assert.Equal("a=5", counts.GetSortedList(true, "{0}={1}")[0]);
            var idCounts = new NLListIDCount();
            idCounts.Add(7, 3); idCounts.Add(8); idCounts.Add(7);
            Assert.Equal(new[] { "7", "8" }, idCounts.GetSortedList(true, null));

            var ints = new NLListInt(new[] { 1, 2 });
            Assert.False(ints.AddInt(2));
            ints.AddInts(new[] { 2, 3 }, true);
            Assert.Equal("1;2;3", ints.ToFormattedString(";"));
            var strings = new NLListString(true, "a", "", null, "B");
            Assert.False(strings.AddString("b"));
            Assert.True(strings.AddString("b", true));
            Assert.Equal("a, B, b", strings.ToFormattedString(", "));
            Assert.Equal("-", strings.GetString(5, "-"));
        }

        [Fact]
        public void MemoryStreamsAppendAndSquareArraysHoldCells()
        {
            MemoryStream ms = null;
            Assert.True(NLMemory.AppendToMemoryStream(ref ms, new byte[] { 1, 2 }));
            Assert.True(NLMemory.AppendToMemoryStream(ref ms, new MemoryStream(new byte[] { 3 })));
            Assert.False(NLMemory.AppendToMemoryStream(ref ms, new byte[0]));
            Assert.Equal(new byte[] { 1, 2, 3 }, NLMemory.MemStreamToBytes(ms, true));
            Assert.Equal(new byte[] { 4, 5 }, NLMemory.MemStreamToBytes(NLMemory.MemStreamFromBytes(new byte[] { 4, 5 }), true));
            Assert.Equal(8, NLMemory.GetSizeOf(typeof(long)));

            var square = new NLArraySquare(2, 3);
            Assert.Equal(new[] { 2, 3 }, new[] { square.Rows, square.Columns });
            Assert.True(square.Set(2, 1, 42));
            Assert.False(square.Set(3, 1, 1));
            Assert.Equal(42, square.GetInt(2, 1));
            Assert.Equal("-", square.GetString(0, 0, "-"));
            Assert.False(square.AddRow(new object[] { 1 }));
            var fromList = new NLArraySquare(new ArrayList { new ArrayList { "a1", "b1" }, new ArrayList { "a2", "b2" } });
            fromList.Clear("0");
            Assert.Equal("0", fromList.Get(1, 1));
            Assert.Equal(2, fromList.ToArrayList2D().Count);
        }
    }
}
