using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using ZalviTo.DalsanoSerializer;

namespace ZalviTo.VPA
{
    [Serializable]
    public class VPAPackItem : IObjectSaving
    {
        // ///////////////////////////////////////////////////////////////
        // VARIABLES
        // ///////////////////////////////////////////////////////////////

        public long fileSize;
        public long fileStart;
        internal bool use_zip_compression;
        /// <summary>
        /// FILE NAME ONLY (with CRYPTED VALID CHARS)
        /// </summary>
        internal string fileName;
        /// <summary>
        /// SUBDIRECTORIES IF CONTAINED + FILE NAME  (with CRYPTED VALID CHARS)
        /// </summary>
        internal string fileNamefull;

        internal VPAFileInfo fileInfo;

        public VPAFileInfo GetFileInfo
        {
            get { return fileInfo; }
        }

        /// <summary>
        /// SETS FILEINFO.DATUMPRIDANI = DATUM !
        /// </summary>
        public void SetFileAdded(DateTime datum)
        {
            fileInfo.FileAdded = datum;
        }

        /// <summary>
        /// this is what the user sees !
        /// </summary>
        public string FileNameFull
        {
            get { return _realNameFull; }
        }

        // ///////////////////////////////////////////////////////////////
        // FUNCTIONS
        // ///////////////////////////////////////////////////////////////

        internal string _realNameFull = string.Empty;

        /// <summary>
        /// FNAME only does not contain a directory names !
        /// </summary>
        /// <param name="origFile">Original FileName with CONTAINED Directory</param>
        public VPAPackItem(string fileNamefull, string origFile, bool scanFileInfo = true)
        {
            // Names are stored encrypted. _realNameFull stays empty until
            // VPAPackHeader.DecryptedData fills it.
            this.fileNamefull = VPAPackHeader.MyCrypting(fileNamefull);

            // only filename:
            fileName = VPAPackHeader.MyCrypting(NLTexts.GetOnlyFile(fileNamefull));

            // fileInfo stays null unless scanFileInfo is true. WriteObjectBytes and ToString
            // dereference it, so it must be set before they run.
            if (scanFileInfo)
            {
                fileInfo = new VPAFileInfo(fileNamefull, origFile);
            }
        }
        internal VPAPackItem()
        {
        }

        public override string ToString()
        {
            int mistake = -1;
            mistake = (int)fileInfo.FileSize;
            return string.Format("{0} ZIP={1}, SIZE={2}", fileName, use_zip_compression, mistake);
        }

        /// <summary>
        /// SAVE OBJECT, RETURN BYTES.
        /// OBJECT IS FILLED ONLY IF NEEDED !
        /// </summary>
        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            os = new VIOSSaver(null, null);

            // The field order must match ReadObjectBytes exactly, since the loader reads values
            // back in this sequence.
            os.Save(this.fileSize);
            os.Save(this.fileStart);
            os.Save(this.use_zip_compression);
            os.Save(this.fileName);
            os.Save(this.fileNamefull);
            os.Save(this._realNameFull);
            // fileInfo's bytes are appended raw, so ReadObjectBytes reads them from the same
            // loader right after _realNameFull.
            os.SaveRawBytes(this.fileInfo.WriteObjectBytes(null));

            return os.Finish(true);
        }
        public object ReadObjectBytes(VIOSLoader ol)
        {
            // Reads the fields in the exact order WriteObjectBytes saved them, with fileInfo last.
            this.fileSize = ol.Load_LONG();
            this.fileStart = ol.Load_LONG();
            this.use_zip_compression = ol.Load_BOOL();
            this.fileName = ol.Load_STRING();
            this.fileNamefull = ol.Load_STRING();
            this._realNameFull = ol.Load_STRING();
            this.fileInfo = new VPAFileInfo();
            this.fileInfo.ReadObjectBytes(ol);

            return this;
        }

        internal bool SearchFileName(string fileName, bool useOriginalFileNames)
        {
            string s1 = this._realNameFull;
            // With useOriginalFileNames the stored name is lowercased, so fileName must already be
            // lowercase. Otherwise the match is case-sensitive.
            if (useOriginalFileNames)
                s1 = s1.ToLower();
            return (s1 == fileName);
        }

    }

    [Serializable]
    public class VPAPackItems : List<VPAPackItem>, IObjectSaving
    {
        /// <summary>
        /// SAVE OBJECT, RETURN BYTES.
        /// OBJECT IS FILLED ONLY IF NEEDED !
        /// </summary>
        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            os = new VIOSSaver(null, null);
            // The count is written first, and ReadObjectBytes uses it to know how many items
            // follow.
            os.SaveArrayHeader(this.Count);

            foreach (VPAPackItem poz in this)
            {
                os.SaveRawBytes(poz.WriteObjectBytes());
            }

            return os.Finish(true);
        }
        public object ReadObjectBytes(VIOSLoader ol)
        {
            // Existing items are dropped, so reading replaces the list rather than appending to
            // it.
            Clear();

            int i = ol.LoadArrayHeader();
            for (int q = 0; q < i; q++)
            {
                VPAPackItem poz = new VPAPackItem();
                poz.ReadObjectBytes(ol);
                Add(poz);
            }

            return this;
        }

    }

    /// <summary>
    /// Header of a pack: the item list plus the crypted flag and the encrypted password.
    /// </summary>
    [Serializable]
    class VPAPackHeader : IObjectSaving
    {
        /// <summary>
        /// MyCrypting and MyDecrypting both use this vector, for item names and for the password
        /// alike.
        /// </summary>
        internal static string MyVector = "<VPA_VECTOR>";
        internal static string MyKey = "<VPA_KEY>";

        public List<VPAPackItem> headerList;
        bool crypted;
        string password;

        public VPAPackHeader(List<VPAPackItem> list, string passw)
        {
            this.headerList = list;
            // A null or empty password means the pack is not crypted. The password is still passed
            // through MyCrypting.
            crypted = (passw != null) && (passw.Length > 0);
            password = MyCrypting(passw);
        }
        internal VPAPackHeader()
        {
        }

        public override string ToString()
        {
            return string.Format("CRYPTED=[{0}], PASSWORD_LEN=[{1}], ITEMS={2}", crypted, password != null ? password.Length : 0,
                headerList != null ? headerList.Count : 0);
        }

        internal void DecryptedData()
        {
            // Fills each item's readable name from its encrypted fileNamefull. FileNameFull is
            // empty until this runs.
            foreach (VPAPackItem item in headerList)
            {
                item._realNameFull = MyDecrypting(item.fileNamefull);
            }
        }
        internal bool TestPassword(string passw, bool throwExc)
        {
            // Uncrypted packs accept any password. Otherwise the stored password is decrypted and
            // compared exactly, case included.
            if (!this.crypted) return true;
            var x = (MyDecrypting(password) == passw);
            if (!x && throwExc) throw new Exception("ZalviTo.VPA.VPAPackHeader#415(): Chybne heslo !");
            return x;
        }

        internal static string MyCrypting(string normalStr)
        {
            return ZalviTo.NLCrypts.GetCryptCA24R11_String(normalStr, MyVector);
        }
        internal static string MyDecrypting(string cryptedStr)
        {
            return ZalviTo.NLCrypts.GetDecryptCA24R11_String(cryptedStr, MyVector);
        }

        /// <summary>
        /// SAVE OBJECT, RETURN BYTES.
        /// OBJECT IS FILLED ONLY IF NEEDED !
        /// </summary>
        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            os = new VIOSSaver(null, null);

            // headerList is copied into VPAPackItems to reuse its count-prefixed format.
            // ReadObjectBytes reads the items back before crypted and password.
            var items = new VPAPackItems();
            items.AddRange(headerList);

            os.SaveRawBytes(items.WriteObjectBytes());
            os.Save(this.crypted);
            os.Save(this.password);

            return os.Finish(true);
        }
        public object ReadObjectBytes(VIOSLoader ol)
        {
            var items = new VPAPackItems();
            items.ReadObjectBytes(ol);
            headerList = new List<VPAPackItem>();
            headerList.AddRange(items);

            this.crypted = ol.Load_BOOL();
            this.password = ol.Load_STRING();

            return this;
        }
    }

    /// <summary>
    /// OBJEKT ULOZEN NA KONCI VPA SOUBORU
    /// </summary>
    [Serializable]
    public class VPAInfo : IObjectSaving
    {
        public string MyVersion = "VPA 6.0 (C) Britetix 2008-2014";
        public string UserInfo = string.Empty;
        public DateTime Datum;
        public string DataInfo = string.Empty;

        public long DataLength;
        public long HeadLength;
        public bool Zipped;
        public FileAttributes Attrs;
        public ArrayList OtherData;

        public VPAInfo()
        {}

        public override string ToString()
        {
            return string.Format("[{0}] DATALEN={1}, HEADLEN={2}, ZIPPED={3}", MyVersion, DataLength, HeadLength, Zipped);
        }

        /// <summary>
        /// SAVE OBJECT, RETURN BYTES.
        /// OBJECT IS FILLED ONLY IF NEEDED !
        /// </summary>
        public byte[] WriteObjectBytes(VIOSSaver os = null)
        {
            os = new VIOSSaver(null, null);

            // The order must match ReadObjectBytes field for field.
            os.Save(this.MyVersion);
            os.Save(this.UserInfo);
            os.Save(this.Datum);
            os.Save(this.DataInfo);

            os.Save(this.DataLength);
            os.Save(this.HeadLength);
            os.Save(this.Zipped);
            // nastaveni jako INT !
            os.Save((int)this.Attrs);
            os.Save(this.OtherData);

            return os.Finish(true);
        }
        public object ReadObjectBytes(VIOSLoader ol)
        {
            this.MyVersion = ol.Load_STRING();
            this.UserInfo = ol.Load_STRING();
            this.Datum = ol.Load_DATETIME();
            this.DataInfo = ol.Load_STRING();
            this.DataLength = ol.Load_LONG();
            this.HeadLength = ol.Load_LONG();
            this.Zipped = ol.Load_BOOL();
            // nacitan jako INT !
            this.Attrs = (FileAttributes)ol.Load_INT();
            this.OtherData = ol.Load_ARRAYLIST();

            return this;
        }
    }
}
