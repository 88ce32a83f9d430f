using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using ZalviTo.VPA;
using System.Collections.Generic;

namespace ZalviTo
{
    /// <summary>
    /// Reads files out of a VPA archive. The header trailer is located from the end of the file,
    /// and each entry is then read by its stored offset and size.
    /// </summary>
    public class NLVPALoader
    {

        /// <summary>
        /// přípona souboru balíčku
        /// </summary>
        public static string ExtPacked = string.Empty;

        /// <summary>
        /// velikost datablocku, kde se hledá header soubor
        /// </summary>
        public static int VPA_DataEndSize = 2048;


        // <:--------------------------------------------------------:>

        public bool Enable_Exceptions = true;

        /// <summary>
        /// Unpacks every entry, even one not marked as compressed. A null unpack result keeps the
        /// stored bytes.
        /// </summary>
        public bool LoadAlwaysZip;

        /// <summary>
        /// Used only on the folderData path. Any directory part of a requested name is dropped
        /// before folderData is prefixed.
        /// </summary>
        public bool AutoRepairFileNames = true;

        /// <summary>
        /// When set, an unpack exception is swallowed and the stored bytes are returned. When
        /// clear, the exception reaches the caller.
        /// </summary>
        public bool LoadZipSafely = true;

        // <:--------------------------------------------------------:>


        public string RootFolder = string.Empty;

        /// <summary>
        /// Empty until the whole constructor succeeds.
        /// </summary>
        public string LoadedArchive = string.Empty;




        string filePacked;


        /// <summary>
        /// Holds entries in archive order. A lookup takes the first entry whose SearchFileName
        /// matches.
        /// </summary>
        List<VPAPackItem> headerData;

        string folderData = "";





        // <:--------------------------------------------------------:>
        // :
        // CONSTRUCTOR
        // :
        // <:--------------------------------------------------------:>



        public NLVPALoader(string pakFile, string passWord)
        {
            // ExtPacked is applied only when set, so callers may pass the archive name without its
            // extension.
            if (!string.IsNullOrEmpty(ExtPacked)) pakFile = NLTexts.AddFileExt(pakFile, ExtPacked);
            filePacked = pakFile;
            LoadedArchive = string.Empty;
            try
            {
                VPAPackHeader packHeader = null;

                packHeader = (VPAPackHeader)loadHeader(pakFile);
                // myException_LoaderHeader always throws, so packHeader is never null past this
                // check.
                if (packHeader == null)
                {
                    myException_LoaderHeader("NLVPALoader#530: header was not loaded (null)!");
                }
                packHeader.DecryptedData();
                headerData = packHeader.headerList; // načtení header souboru pro spojení

                packHeader.TestPassword(passWord, true);

                LoadedArchive = pakFile;
            }

            catch (Exception Exc)
            {
                throw new Exception("ZalviTo.VPA.NLVPALoader#546: Bad VPA header : " + Exc.Message, Exc.InnerException);
            }

        }



        public override string ToString()
        {
            return string.Format("FILE=[{0}], ITEMS={1}", LoadedArchive, (this.headerData != null) ? this.headerData.Count.ToString() : "<null>");
        }
        /// <summary>
        /// Stored lowercased to agree with the lowercased names built in loadVXPI. A null argument
        /// throws.
        /// </summary>
        public void SetDataFolder(string folderData)
        {
            this.folderData = folderData.ToLower();
        }



        //<:-------------------------------:>

        /// <summary>
        /// načte object ze streamu
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static object LoadBinaryStream(Stream stream)
        {
            if (stream == null)
                return null;

            BinaryFormatter bf = (new BinaryFormatter());
            object o = bf.Deserialize(stream);
            // Closes the caller's stream once deserialization succeeds, so the caller must not
            // reuse it.
            stream.Close();
            return o;
        }



        public static MemoryStream SaveBinaryStream(object obj)
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = (new BinaryFormatter());
            // Simple style records assembly names without their version, so stored data still
            // deserializes after the assembly version changes.
            bf.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            bf.Serialize(ms, obj);
            // The stream is left positioned at its end, so rewind it before reading.
            return ms;
        }



        //<:-------------------------------:>
        // INTERNAL ZPRACOVÁNÍ SOUBORŮ
        //<:------------------------------:>



        /// <summary>
        /// Načte VPAEND savon, kde is uloženy informace o stránce headeru pro sset a také header file
        /// </summary>
        /// <param name="filePak">archiv pakovaný k loadování</param>
        /// <returns>header soubor pro zpracování</returns>
        private object loadHeader(string filePak)
        {
            VPAInfo _set = null;

            FileStream fs = new FileStream(filePak, FileMode.Open, FileAccess.Read);

            // Only the last VPA_DataEndSize bytes are scanned, or the whole file when shorter. For
            // a 10000-byte file and 2048, the scan starts at offset 7952, and a marker that starts
            // earlier is not found.
            long i_Max = VPA_DataEndSize; //2048;
            if (i_Max > fs.Length)
                i_Max = fs.Length;
            fs.Position = fs.Length - i_Max;

            bool b_data_block = false;

            StringBuilder sbu = new StringBuilder();
            string data_block = "VPA_DATABLOCK";
            long _pos = -1L;
            string vpaVersion = string.Empty;

            int i;
            byte b;
            for (i = 0; i < i_Max; i++)
            {
                // načtení každého byte
                b = (byte)fs.ReadByte();

                // otestování jestli byte patří do znakové sekvence DATA_BLOCK
                if (b == data_block[0]) b_data_block = true;
                if (b_data_block)
                {
                    sbu.Append((char)b);
                    // The marker contains 'V' only at its start. Restarting on a mismatching 'V'
                    // is therefore enough to catch every occurrence.
                    if (!data_block.StartsWith(sbu.ToString()))
                    {
                        // a mismatching 'V' may itself start the marker
                        b_data_block = (b == data_block[0]);
                        sbu.Remove(0, sbu.Length);
                        if (b_data_block) sbu.Append((char)b);
                    }
                    else if (data_block == sbu.ToString())
                    {
                        _pos = fs.Position; // the last marker is the archive's own (an archive packed inside holds one too)
                    }
                }
            }
            if (_pos == -1L)
                myException_LoaderHeader("header nelze nacist: mozne reseni zvetsit VPA20_DataEndSize !");
            // fs.Position was just past the marker's last byte when _pos was taken. The version
            // read and the trailer copy both start there.
            fs.Position = _pos;

            // načtení verze archivu
            sbu = new StringBuilder();
            // Collects up to 21 bytes after the marker. Any occurrence of "6.0" among them selects
            // the v6 reader.
            int iMax2 = 20;
            byte b2 = 0;
            for (long i2 = _pos + 1L; i2 < fs.Length; i2++)
            {
                b2 = (byte)fs.ReadByte();
                sbu.Append((char)b2);
                if (sbu.Length > iMax2)
                    break;
            }
            // V6
            vpaVersion = sbu.ToString();
            bool bV6 = vpaVersion.Contains("6.0");

            // data_block existuje
            MemoryStream stmProgr = new MemoryStream();
            stmProgr.Position = 0L;
            fs.Position = _pos;
            // The trailer runs from just after the marker to the end of the file and is copied
            // whole.
            for (i = 0; i < fs.Length - _pos; i++)
            {
                stmProgr.WriteByte((byte)fs.ReadByte());
            }


            long dataLength = 0;
            long headLength = 0;



            // načtení VPAPACKSET
            _set = null;

            // nejdříve zkus DALSANO6 načíst
            if (bV6)
            {
                // _set is assigned before the read and any failure throws. The older reader below
                // therefore runs only when bV6 is false.
                try
                {
                    _set = new VPAInfo();
                    _set.ReadObjectBytes(new ZalviTo.DalsanoSerializer.VIOSLoader(stmProgr.ToArray(), null, null));
                }
                catch (Exception Exc)
                {
                    myException_LoaderHeader("loadHeader#683: PAKInfo (v6) cannot be loaded: " + Exc.Message);
                }
            }
            // pokud V6 selhala nebo nenajde. zkusi normalni
            if (_set == null)
            {
                try
                {
                    _set = (VPAInfo)NLVPAPacking.setMemStream(stmProgr);
                }
                catch (Exception Exc)
                {
                    myException_LoaderHeader("loadHeader#693: PAKInfo (older) cannot be loaded: " + Exc.Message);
                }
            }
            

            // DataLength is used as the absolute file offset of the serialized header, and
            // HeadLength as its byte count.
            dataLength = _set.DataLength;
            headLength = _set.HeadLength;
            stmProgr.Close();
            stmProgr.Dispose();

            // načtení REQUEST Objectu
            stmProgr = new MemoryStream();
            stmProgr.Position = 0L;
            fs.Position = dataLength;
            for (i = 0; i < headLength; i++)
            {
                stmProgr.WriteByte((byte)fs.ReadByte());
            }

        
            object headerResult = null;

            // nejdříve zkus DALSANO6 načíst
            if (bV6)
            {
                // An exception here ends the load. The older reader runs after this only if
                // ReadObjectBytes returned null.
                try
                {
                    VPAPackHeader vph = new VPAPackHeader();
                    headerResult = vph.ReadObjectBytes(new ZalviTo.DalsanoSerializer.VIOSLoader(stmProgr.ToArray(), null, null));
                }
                catch (Exception Exc)
                {
                    myException_LoaderHeader("loadHeader#723: VPAPackHeader (v6) cannot be loaded: " + Exc.Message);
                }
            }
            // pokud V6 selhala nebo nenajde. zkusi normalni
            if (headerResult == null)
            {
                try
                {
                    headerResult = (VPAPackHeader)NLVPAPacking.setMemStream(stmProgr);
                }
                catch (Exception Exc)
                {
                    myException_LoaderHeader("loadHeader#735: VPAPackHeader (older) cannot be loaded: " + Exc.Message);
                }
            }

            stmProgr.Close();
            fs.Close();
            

            return headerResult;
        }

        /// <summary>
        /// Always throws, and callers rely on it never returning.
        /// </summary>
        void myException_LoaderHeader(string err)
        {
            throw new Exception(string.Format("ZalviTo.VPAPackLoadHeader(): {0} !", err));
        }



        

        /// <summary>
        /// canLoad false, the default, means the name matched no entry.
        /// </summary>
        private struct vpaPackFileInfo
        {
            internal long pakPosition;
            internal long pakLength;
            internal bool useZip;
            internal bool canLoad;
        }



        private vpaPackFileInfo loadVXPI(string file, bool useOriginalFileNames)
        {
            vpaPackFileInfo rt_vpi;

            rt_vpi = new vpaPackFileInfo();
            if (string.IsNullOrEmpty(file))
                return rt_vpi;

            // Names are normalized to lowercase without a leading backslash before matching.
            NLTexts.RemoveIfStart(ref file, "\\", true);
            file = file.ToLower();

            // RootFolder takes precedence: when it is set, folderData is ignored even for relative
            // names.
            if (!string.IsNullOrEmpty(RootFolder))
            {
                if (NLTexts.IsCompletePath(file))
                {
                    // Both sides are lowercased, so the root is removed regardless of case.
                    file = file.Replace(RootFolder.ToLower(), "");
                    if (file.StartsWith("\\"))
                        file = file.Remove(0, 1);
                }
            }
            else if (!string.IsNullOrEmpty(folderData))
            {
                // With folderData set and the name "x\\a.txt", only "a.txt" is kept before
                // folderData is prefixed.
                if (AutoRepairFileNames) file = NLTexts.GetOnlyFile(file);

                



                file = NLTexts.PathCombine(folderData, file);
            }

            // The first matching entry wins.
            foreach (VPAPackItem packInfo in headerData)
            if (packInfo.SearchFileName(file, useOriginalFileNames))
            {

                rt_vpi.canLoad = true;
                rt_vpi.pakPosition = packInfo.fileStart;
                rt_vpi.pakLength = packInfo.fileSize;
                
                rt_vpi.useZip = (packInfo.use_zip_compression);
                break;
            }

            return rt_vpi;
        }




        /// <summary>
        /// načte soubor pod daným jménem a upraví na daný formát
        /// </summary>
        /// <param name="file">jméno souboru</param>
        /// <returns>bytové pole souboru</returns>




        private byte[] loadFileCore(string file, bool useOriginalFileNames)
        {

            vpaPackFileInfo vpi = loadVXPI(file, useOriginalFileNames);

            // A missing name throws when Enable_Exceptions is set, and otherwise yields null.
            if (!vpi.canLoad)
            {
                if (Enable_Exceptions)
                {
                    throw new Exception(string.Format("Zalvito.VPAPackLoader.LoadFileCore(): Soubor {0} nebyl v PAKU nalezen !", file));
                }
                return null;
            }


            // The archive is reopened for each read, so no file handle is held between calls.
            FileStream streamo = new FileStream(filePacked, FileMode.Open, FileAccess.Read);
            streamo.Position = vpi.pakPosition;
            long l_len = vpi.pakLength; // hodnota délky souboru uložena v paku


            byte[] mo = new byte[l_len];
            streamo.Read(mo, 0, (int)l_len); // zkopírování paku do memory streamu


            streamo.Close();


            if (vpi.useZip || this.LoadAlwaysZip)
            {
                byte[] mr = null;
                // In safe mode an unpack error is swallowed and the stored bytes are returned.
                if (this.LoadZipSafely)
                {
                    try
                    {
                        mr = NLZip.UnPackingBytes(mo);
                        if (mr != null)
                            mo = mr;
                    }
                    catch { }
                }
                else
                {
                    mr = NLZip.UnPackingBytes(mo);
                    if (mr != null)
                        mo = mr;
                }
            }




            return mo;
        }




        /// <summary>
        /// Reports where an entry lies in the archive and whether it is compressed, without reading
        /// the entry.
        /// </summary>
        public bool LoadFileInfo(string file, out long filePos, out long fileLength, out bool fileCompress, bool useOriginalFileNames)
        {
            filePos = 0L;
            fileLength = 0L;
            fileCompress = false;



            vpaPackFileInfo vpi = loadVXPI(file, useOriginalFileNames);


            if (!vpi.canLoad)
            {
                if (Enable_Exceptions)
                {
                    throw new Exception(string.Format("Zalvito.VPAPackLoader.LoadFileInfo(): Soubor {0} nebyl v PAKU nalezen !", file));
                }
                return false;
            }

            filePos = vpi.pakPosition;
            fileLength = vpi.pakLength;
            fileCompress = vpi.useZip;

            return true;
        }


        //<:-------------------------------:>
        // PUBLIC ZPRACOVÁNÍ
        //<:------------------------------:>


        /// <summary>
        /// Loads file to stream.
        /// </summary>
        /// <param name="fileInfo">File info.</param>
        /// <returns></returns>
        public MemoryStream LoadFile(VPAFileInfo fileInfo, bool useOriginalFileNames = false)
        {
            byte[] bytes = loadFileCore(fileInfo.FileName, useOriginalFileNames);
            if (bytes == null)
                return null;
               
            return new MemoryStream(bytes);
        }
        public MemoryStream LoadFile(string file, bool useOriginalFileNames = false)
        {
            byte[] bytes = loadFileCore(file, useOriginalFileNames);
            if (bytes == null)
                return null;

            return new MemoryStream(bytes);
        }




        /// <summary>
        /// Loads file to byte.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <returns></returns>
        public byte[] LoadFileBytes(string file, bool useOriginalFileNames = false)
        {
            byte[] bytes = loadFileCore(file, useOriginalFileNames);
            if (bytes == null)
                return null;

            return bytes;
        }



        /// <summary>
        /// test if file is exists in pack.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <returns></returns>
        public bool ExistFile(string file, bool useOriginalFileNames = false)
        {
            byte[] bytes = null;

            // Exceptions are switched off for the lookup and restored afterwards, even if loading
            // throws.
            bool exx = Enable_Exceptions;

            try
            {
                Enable_Exceptions = false;
                bytes = loadFileCore(file, useOriginalFileNames);
            }
            catch { }

            Enable_Exceptions = exx;

            // The entry is fully read and unpacked for this check. An entry of zero bytes counts
            // as missing.
            if (bytes == null || bytes.Length < 1)
                return false;

            return true;
           
        }



        public string LoadFileAsText(string file, bool useOriginalFileNames = false)
        {
            byte[] bytes = loadFileCore(file, useOriginalFileNames);
            if (bytes == null)
                return string.Empty;

            // Encoding.Default is the system ANSI code page on .NET Framework. Stored text decodes
            // as intended only in that code page.
            return Encoding.Default.GetString(bytes);
        }



        public string LoadFileAndSaveToMyFolder(string file, string saveFolder, bool canRewrite, VPAFileInfo fileInfo)
        {
            // The in-archive name is kept as the relative path, so its folders are recreated under
            // saveFolder.
            string destFile = NLTexts.PathCombine(saveFolder, file);
            return LoadFileAndSaveToDisk(file, destFile, canRewrite, fileInfo);
        }
        public string LoadFileAndSaveToMyFolder(string file, string saveFolder, bool canRewrite)
        {
            string destFile = NLTexts.PathCombine(saveFolder, file);
            return LoadFileAndSaveToDisk(file, destFile, canRewrite, VPAFileInfo.Empty);
        }

        /// <summary>
        /// load dile and save to dest_file
        /// </summary>
        /// <param name="file">source file from pack</param>
        /// <param name="dest_file">file from disk</param>
        /// <param name="canRewrite"></param>
        /// <returns></returns>
        public string LoadFileAndSaveToDisk(string file, string dest_file, bool canRewrite, VPAFileInfo fileInfo, bool useOriginalFileNames = false)
        {
            // Returns an empty string for an existing file without canRewrite and for a missing
            // entry. Success returns dest_file.
            if (!canRewrite && File.Exists(dest_file))
                return string.Empty;

            byte[] bytes = loadFileCore(file, useOriginalFileNames);
            if (bytes == null)
                return string.Empty;

            string fold = NLTexts.GetOnlyPath(dest_file);
            if (!Directory.Exists(fold))
            {
                Directory.CreateDirectory(fold);
            }


            if (canRewrite && File.Exists(dest_file))
            {
                try
                {
                    // A failed delete is ignored; FileMode.Create below truncates an existing
                    // file.
                    File.Delete(dest_file);
                }
                catch { }
            }


            FileStream fsr = new FileStream(dest_file, FileMode.Create, FileAccess.Write);
            fsr.Write(bytes, 0, bytes.Length);
            fsr.Close();


            // Timestamps and attributes are copied only when real file info is passed.
            if (fileInfo != VPAFileInfo.Empty)
            {
                FileInfo fif2 = new FileInfo(dest_file);
                fif2.CreationTime = fileInfo.FileCreated;
                fif2.Attributes = fileInfo.FileAttrib;
                fif2.LastAccessTime = fileInfo.FileAccessed;
                fif2.LastWriteTime = fileInfo.FileModified;
            }



            return dest_file;
        }


        public string LoadFileAndSaveToDisk(string file, string dest_file, bool canRewrite)
        {
            return LoadFileAndSaveToDisk(file, dest_file, canRewrite, VPAFileInfo.Empty);
        }


        /// <summary>
        /// málo využívaná funkce
        /// </summary>
        ///  <param name="startWith">Pokud je null, projde všechno</param>
        ///   <param name="endWith">Pokud je null, projde všechno</param>
        /// <returns>sada stringů odkazující na name souborů v paku</returns>
        public string[] GetPakFiles(string startWith, string endWith)
        {
            bool matches = false;
            string that = string.Empty;

            NLListString lsr = new NLListString();
            foreach (VPAPackItem pi in this.headerData)
            {
                matches = true;
                that = pi.FileNameFull.ToLower();
                // Filters are compared against the lowercased name, so they match only when
                // written in lowercase. Returned names keep their stored case.
                if (!string.IsNullOrEmpty(startWith)) if (!that.StartsWith(startWith)) matches = false;
                if (!string.IsNullOrEmpty(endWith)) if (!that.EndsWith(endWith)) matches = false;
                if (matches)
                    lsr.Add(pi.FileNameFull);
            }

            return lsr.ToArray();
        }
        /// <summary>
        /// málo využívaná funkce
        /// </summary>
        /// <returns>sada stringů odkazující na name souborů v paku</returns>
        public string[] GetPakFiles()
        {
            return GetPakFiles(null, null);
        }



        public VPAFileInfo[] GetPakDetailFiles(string startWith, string endWith)
        {
            bool matches = false;
            string that = string.Empty;
            List<VPAFileInfo> list = new List<VPAFileInfo>();
            foreach (VPAPackItem pi in this.headerData) 
            {
                matches = true;
                that = pi.FileNameFull.ToLower();
                // Follows the same lowercase filter rule as GetPakFiles.
                if (!string.IsNullOrEmpty(startWith)) if (!that.StartsWith(startWith)) matches = false;
                if (!string.IsNullOrEmpty(endWith)) if (!that.EndsWith(endWith)) matches = false;
                if (matches)
                {
                    list.Add(pi.GetFileInfo);
                }
            }

            return list.ToArray();
        }

        public VPAFileInfo[] GetPakDetailFiles()
        {
            return GetPakDetailFiles(null, null);
        }

        public VPAFileInfo GetPakDetailFile(string fileName)
        {
            // The match is exact and case-insensitive on the full name. VPAFileInfo.Empty is
            // returned when there is none.
            if (string.IsNullOrEmpty(fileName)) return VPAFileInfo.Empty;
            fileName = fileName.ToLower();

            foreach (VPAPackItem pi in this.headerData) 
            {
                if (pi.FileNameFull.ToLower() == fileName) return pi.GetFileInfo;
            }

            return VPAFileInfo.Empty;
        }




    }
}
