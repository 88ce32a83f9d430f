/*
 * Describes an application patch: release and application metadata, a random patch ID, a key/value
 * Cfg string and a list of files to add or update. ZenteZaPatchData writes its scalar fields and
 * then embeds the byte block of its ZenteZaPatchList. That list writes a count followed by each
 * ZenteZaPatchItem, and reading walks the same loader in the same order. Items are built from
 * paths on disk, keeping a path relative to a base folder. Each item carries a UsingThis flag that
 * decides whether it counts toward the patch size.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

using ZalviTo;
using ZalviTo.WebCommunication;
using ZalviTo.DalsanoSerializer;

namespace ZalviTo.TelmeVel
{
    ///<summary>
    /// Data balicku pro patchovani aplikace
    ///</summary>
    [Serializable]
    public class ZenteZaPatchData : IObjectSaving
    {
        public string PatchCreatedBy { get;private set; }
        public DateTime PatchCreatedTime { get;private set; }
        public string ReleaseInfo = String.Empty;
        public string ReleaseVersion = String.Empty;

        public int AppVersion;
        public string AppName = String.Empty;
        public string Manufacturer = String.Empty;

        public string PatchID;
        public string Cfg;
        public ZenteZaPatchList PatchedFiles;

        ///<summary>
        /// Pole informací o verzi, která je ke stažení
        ///</summary>
        public string[] Data;

        public ZenteZaPatchData(int items, string myReleaseVersion)
        {
            // Values below 8 become 16: items 5 gives a 16-slot Data, while items 10 gives 10
            // slots. Data itself is not written by WriteObjectBytes, so its contents do not
            // survive a save and load.
            if (items < 8) items = 16;
            Data = new string[items];
            PatchedFiles = new ZenteZaPatchList();

            ReleaseVersion = myReleaseVersion;

            // PatchID is 16 random decimal digits followed by the current tick count, for example
            // 16 digits then 5321987. Its length therefore varies with the tick value.
            Random rnd = new Random(Environment.TickCount);

            StringBuilder sb = new StringBuilder();
            for (int l = 0; l < 16; l++) sb.Append(rnd.Next(10));
            sb.Append(Environment.TickCount);

            this.PatchID = sb.ToString();
            // The creator text records the release version, the creation time, the machine name
            // and the OS version string.
            PatchCreatedBy = string.Format("ZenteZaPatchingEngine[Zalvito v{4}] (c) Britetix 2010-2016, {0} ({1}, {2}, on {3})", ReleaseVersion, DateTime.Now.ToString(), Environment.MachineName, Environment.OSVersion.VersionString, "6.0.1");
            PatchCreatedTime = DateTime.Now;
        }

        /// <summary>
        /// Used when reading. It leaves PatchedFiles and Data null; ReadObjectBytes creates
        /// PatchedFiles but never Data.
        /// </summary>
        internal ZenteZaPatchData()
        {}

        ///<summary>
        /// Vraci informace o objektu
        ///</summary>
        public override string ToString()
        {
            // Passing false means the size counts only items whose UsingThis is set.
            return string.Format("{0} verze={1}, Files={2}, Size={3}", AppName, AppVersion, PatchedFiles != null ? PatchedFiles.Count : 0, GetTotalPackedSize(false));
        }

        ///<summary>
        /// Vrati velikost vsech souboru v patchi v bajtech, pokud count_all je true tak pocita i soubory, ktere nepouziva
        ///</summary>
        public long GetTotalPackedSize(bool count_all)
        {
            // A null list gives 0, and null entries are skipped. UsingThis is not saved, so after
            // ReadObjectBytes every item has it false. Items of 100 and 50 bytes then give 150
            // with count_all true but 0 with false, until the flags are set again.
            long size = 0;
            if (PatchedFiles == null) return size;
            for (int i = 0; i < PatchedFiles.Count; i++)
            {
                if (PatchedFiles[i] != null)
                    if (count_all || PatchedFiles[i].UsingThis)
                        size += PatchedFiles[i].FileSize;
            }
            return size;
        }

        ///<summary>
        /// Vraci velikost v MB, kterou patch pozaduje
        ///</summary>
        public int GetPatchRequestedMB()
        {
            // Reads the key needmb from the Cfg string, giving 0 when the key is missing.
            NLStringCfg ccm = new NLStringCfg(this.Cfg);
            return ccm.GetCfgInt("needmb", 0);
        }

        ///<summary>
        /// Nastavi velikost v MB, kterou patch pozaduje
        ///</summary>
        public bool SetPatchRequestedMB(int mb)
        {
            // Negative values are clamped to 0. Cfg is rebuilt from the parsed config, and the
            // method returns true in every case.
            if (mb < 0) mb = 0;
            NLStringCfg ccm = new NLStringCfg(this.Cfg);
            ccm.SetCfg("needmb", mb);
            Cfg = ccm.ToString();
            return true;
        }

        //// INTERFACE IObjectSaving ///////

        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            // Any saver passed in is discarded. The field order here must match ReadObjectBytes.
            os = new VIOSSaver(null, null);
            os.Save(ReleaseInfo);
            os.Save(ReleaseVersion);
            os.Save(AppVersion);
            os.Save(AppName);
            os.Save(Manufacturer);

            os.Save(PatchID);
            os.Save(Cfg);
            os.Save(PatchCreatedBy);

            // Saving has side effects that stay on the object: an unset creation time becomes the
            // current time, and a null file list becomes an empty one.
            if (PatchCreatedTime == DateTime.MinValue) PatchCreatedTime = DateTime.Now;
            os.Save(PatchCreatedTime);
            if (PatchedFiles == null) PatchedFiles = new ZenteZaPatchList();
            // The list's own finished byte block is embedded raw, and ReadObjectBytes reads it
            // back in place from the same loader.
            os.SaveRawBytes(PatchedFiles.WriteObjectBytes());
            return os.Finish(true);
        }

        public object ReadObjectBytes(VIOSLoader ol)
        {
            ReleaseInfo = ol.Load_STRING();
            ReleaseVersion = ol.Load_STRING();
            AppVersion = ol.Load_INT();
            AppName = ol.Load_STRING();
            Manufacturer = ol.Load_STRING();

            PatchID = ol.Load_STRING();
            Cfg = ol.Load_STRING();
            PatchCreatedBy = ol.Load_STRING();
            // If the time cannot be read, it becomes DateTime.MinValue and reading continues with
            // the file list.
            try { PatchCreatedTime = ol.Load_DATETIME(); }
            catch { PatchCreatedTime = DateTime.MinValue; }

            // A new list replaces any existing one.
            PatchedFiles = new ZenteZaPatchList();
            PatchedFiles.ReadObjectBytes(ol);
            return this;
        }
    }

    ///<summary>
    /// Seznam souboru pro patchovani
    ///</summary>
    [Serializable]
    public class ZenteZaPatchList : List<ZenteZaPatchItem>, IObjectSaving
    {
        //// INTERFACE IObjectSaving ///////

        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            os = new VIOSSaver(null, null);
            // The layout is a count header followed by each item's byte block. A null item throws
            // when WriteObjectBytes is called on it.
            os.SaveArrayHeader(this.Count);
            foreach(ZenteZaPatchItem pi in this)
            {
                byte[] bpi = pi.WriteObjectBytes();
                os.SaveRawBytes(bpi);
            }
            return os.Finish(true);
        }

        public object ReadObjectBytes(VIOSLoader ol)
        {
            // Clearing first makes reading replace the contents. Exactly the header count of items
            // is then read in sequence from the same loader.
            Clear();
            int k = ol.LoadArrayHeader();
            for(int i = 0; i < k; i++)
            {
                ZenteZaPatchItem vp = new ZenteZaPatchItem();
                Add((ZenteZaPatchItem)vp.ReadObjectBytes(ol));
            }
            return this;
        }
    }

    ///<summary>
    /// Class předpisu,které soubory se mají přidat/upravit
    ///</summary>
    [Serializable]
    public class ZenteZaPatchItem : IObjectSaving
    {
        ///<summary>
        /// True - Jedná se o soubor v archivu *.vpa
        ///</summary>
        public bool IsVPAfile;

        ///<summary>
        /// Jméno souboru včetně relativní cesty
        ///</summary>
        public string FileName;

        ///<summary>
        /// Jméno souboru LowerCase
        ///</summary>
        public string FileNameLow;

        ///<summary>
        /// Velikost souboru v bytech
        ///</summary>
        public long FileSize;

        ///<summary>
        /// Jméno VPA souboru, pokud se jedná o soubor v archivu
        ///</summary>
        public string VPAName;

        ///<summary>
        /// Datum posledního zápisu v souboru
        ///</summary>
        public DateTime FileUpdated;

        ///<summary>
        /// True - Je potřeba patchovat tuto položku
        ///</summary>
        [NonSerialized]
        public bool UsingThis = false;

        public ZenteZaPatchItem(string fullFile, string folderFile, string vpaName)
        {
            // folderFile is removed by length only, without checking that fullFile starts with it.
            // For example, C:\App\bin\a.dll with folderFile C:\App gives \bin\a.dll, and the next
            // line trims that to bin\a.dll.
            string fn_after = fullFile;
            if (!string.IsNullOrEmpty(folderFile)) fn_after = fn_after.Remove(0, folderFile.Length);
            if (fn_after.StartsWith("\\") || fn_after.StartsWith("/")) fn_after = fn_after.Remove(0, 1);  // Spadne to na absolutni cestu
            // A null or empty vpaName marks a plain file; any other value marks an archive entry.
            if (vpaName == null) vpaName = string.Empty;
            this.VPAName = vpaName;
            this.IsVPAfile = vpaName != string.Empty;
            this.FileName = fn_after;
            this.FileNameLow = fn_after.ToLower();

            // Only plain files are looked up on disk, and FileInfo.Length throws if the file is
            // missing. Archive entries keep FileSize 0 and a default FileUpdated.
            if (!IsVPAfile)
            {
                FileInfo info = new FileInfo(fullFile);
                FileSize = info.Length;
                FileUpdated = info.LastWriteTime;
            }

            // New items count as in use. Items loaded from bytes do not, since this flag is not
            // saved.
            UsingThis = true;
        }

        /// <summary>
        /// Used by ZenteZaPatchList when reading; all fields keep their defaults until
        /// ReadObjectBytes runs.
        /// </summary>
        internal ZenteZaPatchItem()
        {}

        public override string ToString()
        {
            if (!IsVPAfile)
                return FileName;
            else
                return string.Format("{0} ({1})", this.FileName, VPAName);
        }

        //// INTERFACE IObjectSaving ///////

        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            os = new VIOSSaver(null, null);
            // The field order must match ReadObjectBytes; UsingThis is left out.
            os.Save(IsVPAfile);
            os.Save(FileName);
            os.Save(FileNameLow);
            os.Save(FileSize);
            os.Save(VPAName);
            os.Save(FileUpdated);
            return os.Finish(true);
        }

        public object ReadObjectBytes(VIOSLoader ol)
        {
            IsVPAfile = ol.Load_BOOL();
            FileName = ol.Load_STRING();
            FileNameLow = ol.Load_STRING();
            FileSize = ol.Load_LONG();
            VPAName = ol.Load_STRING();
            FileUpdated = ol.Load_DATETIME();
            return this;
        }
    }
}
