using System.IO;
using Xunit;
using ZalviTo;

namespace ZalviTo.Tests
{
    public class VpaTests
    {
        [Fact]
        public void PackedFilesOfAFolderComeBackFromTheArchive()
        {
            // NLVPAPacking lower-cases the paths it stores, so the folder is lower-case.
            string root = Path.Combine(Path.GetTempPath(), "zalvito_vpa_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "a.txt"), "first file");
            File.WriteAllBytes(Path.Combine(root, "b.bin"), new byte[] { 0, 1, 2, 250, 255 });
            string pak = Path.Combine(root, "data.vpa");

            var packing = new NLVPAPacking(root, pak, "secret");
            Assert.True(packing.AddFile(Path.Combine(root, "a.txt")));
            Assert.True(packing.AddFile(Path.Combine(root, "b.bin"), true));
            packing.FinishPacking();

            var loader = new NLVPALoader(pak, "secret");
            Assert.Equal("first file", loader.LoadFileAsText("a.txt"));
            Assert.Equal(new byte[] { 0, 1, 2, 250, 255 }, loader.LoadFileBytes("b.bin"));
            Assert.Equal(2, loader.GetPakFiles().Length);
            Directory.Delete(root, true);
        }
    }
}
