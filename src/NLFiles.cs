/*
 * Reads and writes whole files as text, raw bytes, BinaryFormatter or SoapFormatter object graphs
 * and XmlSerializer strings; it also scans folder trees, and two nested classes write an
 * append-only text log and an append-only binary data file. Most methods call EXC_Clear before
 * doing any work, pass a caught exception to EXC_Save, and then return false, null or an empty
 * result instead of throwing, so callers must check the inherited error record to tell a failure
 * from empty data. GetAllFiles first has scanDir collect the relative folder paths, then lists the
 * matching files in each one. Scan progress is published through the static INFO_ fields and
 * OnSearchFolderChanged, and setting RUN_GetAllFiles to false stops both loops.
 */
#region [Using]
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;

using System.Xml;
using System.Linq;
#endregion [Using]

namespace ZalviTo
{
    /// <summary>
    /// Statická knihovna pro práci se soubory
    /// </summary>
    public class NLFiles : ZalvitoExceptions
    {
        /// <summary>
        /// Defaultní Windows kódování souborů (Windows-1250) 
        /// </summary>
        public const string DEFAULT_WINDOWS_ENCODING = "Windows-1250";

        /// <summary>
        /// Uložení textového souboru s defaultním kódováním
        /// </summary>
        /// <param name="fileName">Název souboru</param>
        /// <param name="obsah">Ukládaný obsah</param>
        /// <returns>True - pokud OK</returns>
        public static Boolean SaveFile(String fileName, String obsah, Encoding encoding = null)
        {
            EXC_Clear();
            // With a null encoding the text is written as DEFAULT_WINDOWS_ENCODING, which is the
            // same encoding LoadTextFile reads with by default, so text saved and loaded with
            // defaults round-trips.
            if (encoding == null) encoding = Encoding.GetEncoding(DEFAULT_WINDOWS_ENCODING);
            try
            {
                // FileMode.Create truncates an existing file, so obsah replaces the whole file; an
                // exception while opening or writing skips the Close calls and is handled below.
                var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                var ss = new StreamWriter(fs, encoding);
                ss.Write(obsah);
                ss.Flush();
                ss.Close();
                fs.Close();
            }
            catch (Exception e)
            {
                EXC_Save(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// LoadTextFile sets this to the reader's CurrentEncoding after each successful read; a
        /// failed read leaves the previous value, and the one static field is shared by every
        /// caller.
        /// </summary>
        public static Encoding GetTextFileEncoding = null;

        /// <summary>
        /// Načte textový soubor. Pokud je encoding NULL pak jej vyzkoušu detekovat a pokud to nelze, pak větší
        /// prioritu má encoding définovaný v <c> useDefaultEncoding </c> a nebo defaultní encoding.
        /// Pokus není definován encoding a je NULL pak se použijí rozšíření jako v NetFramework.
        /// </summary>
        /// <param name="fileName">Název souboru se kterým pracuji</param>
        /// <param name="encoding">Explicitně zadané.</param>
        /// <param name="useDefaultEncoding">Změněný default (při chybě v načtení encoding tak jej použiji)</param>
        /// <returns>Celý soubor</returns>
        public static string LoadTextFile(string fileName, Encoding encoding = null, string useDefaultEncoding = NLFiles.DEFAULT_WINDOWS_ENCODING)
        {
            // With the default arguments the encoding becomes Windows-1250; the reader falls back
            // to its own UTF-8 default only when both encoding and useDefaultEncoding are null or
            // empty, and in every case it still honours a byte order mark.
            if (encoding == null && ! string.IsNullOrEmpty(useDefaultEncoding))
                encoding = Encoding.GetEncoding(useDefaultEncoding);
            EXC_Clear();
            // Starts as an empty string, so a failed open or read returns "" rather than null, the
            // same as an empty file.
            var text = "";
            try
            {
                var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                StreamReader ss = null;
                if (encoding == null)
                {
                    ss = new StreamReader(fs);
                }
                else
                {
                    ss = new StreamReader(fs, encoding);
                }
                text = ss.ReadToEnd();
                // CurrentEncoding is read after ReadToEnd, so it reflects any byte order mark that
                // overrode the requested encoding.
                GetTextFileEncoding = ss.CurrentEncoding;
                ss.Close();
                fs.Close();
            }
            catch (Exception e)
            {
                EXC_Save(e);
            }
            return text;
        }




        /// <summary>
        /// Doplnění dat do souboru (přidání na konec)
        /// </summary>
        /// <param name="fileName">Název souboru</param>
        /// <param name="content">Obsah</param>
        /// <returns>True - OK</returns>
        public static Boolean AppendToFile(String fileName, String content)
        {
            EXC_Clear();
            // Null or empty content returns false without touching the file, the same value a
            // failure gives, but no exception is recorded.
            if (String.IsNullOrEmpty(content)) return false;
            try
            {
                // File.AppendText creates the file if it is missing and writes UTF-8.
                StreamWriter writer = File.AppendText(fileName);
                writer.Write(content);
                writer.Close();
            }
            catch (Exception e)
            {
                EXC_Save(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Načtení binárního souboru.
        /// </summary>
        /// <param name='file'>cesta k souboru</param>
        /// <returns>Načtený Object z dodaného souboru</returns>
        public static Object LoadBinaryFile(String file)
        {
            EXC_Clear();
            Object obj;
            // A missing file returns null; a file that cannot be deserialized also gives null, and
            // only the error record tells these two cases apart.
            if (!File.Exists(file)) return null;

            // The file is opened outside the try, so an open error such as a locked file or denied
            // access propagates as an exception instead of being recorded.
            FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read);
            BinaryFormatter bf = new BinaryFormatter();
            obj = null;
            try
            {
                // Only the first serialized graph is read; any graphs appended after it, as
                // FileData writes them, need LoadBinaryListFile.
                obj = bf.Deserialize(fs);
            }
            catch (Exception e)
            {
                EXC_Save(e);
            }
            fs.Close();
            return obj;
        }

        /// <summary>
        /// Načtení binárního streamu (pomocí jiné metody a souborový stream)
        /// </summary>
        /// <param name="stream">Načítañý stream</param>
        /// <param name="assembly_style">Použitá verze - default simple</param>
        /// <returns>Načtený objekt</returns>
        public static Object LoadBinaryStream(Stream stream, FormatterAssemblyStyle assembly_style = FormatterAssemblyStyle.Simple, TypeFilterLevel filter = TypeFilterLevel.Low)
        {
            EXC_Clear();
            if (stream == null) return null;
            var bf = new BinaryFormatter();
            // The caller's assembly style and filter level are applied before deserializing; the
            // defaults match those of SaveBinaryFile and SaveBinaryStream.
            bf.AssemblyFormat = assembly_style;
            bf.FilterLevel = filter;
            Object obj = null;
            try
            {
                obj = bf.Deserialize(stream);
            }
            catch (Exception e)
            {
                EXC_Save(e);
            }
            // The stream is closed whether deserialization succeeded or not, so the caller cannot
            // reuse it.
            stream.Close();
            return obj;
        }

        /// <summary>
        /// Načtení defaultního listu (načítá binární ukládaný ArrayList) :: pokus NULL (není soubor) - jinak File
        /// </summary>
        /// <param name='file'>Soubor na disku</param>
        /// <returns>Načtený List z binárního formátu</returns>
        public static ArrayList LoadBinaryListFile(String file)
        {
            EXC_Clear();
            if (!File.Exists(file)) return null;
            // Opened before the try, so an open error propagates; FileMode.Open without an access
            // argument requests read-write access.
            FileStream fs = File.Open(file, FileMode.Open);
            BinaryFormatter bf = new BinaryFormatter();
            // The list is returned even when reading stops partway, holding every object read
            // before the failure; only a missing file yields null.
            var bl = new ArrayList();
            try
            {
                // The do-while always attempts one read, so an existing empty file fails on the
                // first Deserialize and yields an empty list. A file built by three
                // FileData.AddDataFile calls gives three entries, because each call appended one
                // complete graph and the loop runs until Position reaches Length.
                do
                {
                    Object obj = bf.Deserialize(fs);
                    bl.Add(obj);
                } while (fs.Position < fs.Length);
            }
            catch (Exception e)
            {
                EXC_Save(e);
            }
            fs.Close();
            return bl;
        }

        /// <summary>
        /// Uložení binárního serializovaného souboru
        /// </summary>
        /// <param name='file'>Název souboru</param>
        /// <param name='obj'>Ukládaný objekt</param>
        /// <returns>True - pokud OK</returns>
        public static bool SaveBinaryFile(String file, Object obj, 
            FormatterAssemblyStyle assembly_style = FormatterAssemblyStyle.Simple, TypeFilterLevel filter = TypeFilterLevel.Low)
        {
            EXC_Clear();
            // Resetting the attributes to Normal clears a read-only flag, so that File.Open with
            // Create can overwrite the file.
            if (File.Exists(file)) File.SetAttributes(file, FileAttributes.Normal);

            // Create truncates the file before serializing, and the open happens outside the try,
            // so open errors propagate; a serialization failure leaves whatever bytes had already
            // been written.
            FileStream fs = File.Open(file, FileMode.Create);
            BinaryFormatter bf = new BinaryFormatter();
            bf.AssemblyFormat = assembly_style;
            bf.FilterLevel = filter;

            bool ok = true;
            try
            {
                bf.Serialize(fs, obj);
            }
            catch (Exception e)
            {
                ok = false;
                EXC_Save(e);
            }
            fs.Close();
            return ok;
        }

        /// <summary>
        /// Serializes into the caller's MemoryStream and then closes it; MemoryStream.ToArray still
        /// works after Close, so callers collect the bytes that way.
        /// </summary>
        public static bool SaveBinaryStream(MemoryStream stream, Object obj, FormatterAssemblyStyle assembly_style = FormatterAssemblyStyle.Simple, TypeFilterLevel filter = TypeFilterLevel.Low)
        {
            EXC_Clear();
            BinaryFormatter bf = new BinaryFormatter();
            bf.AssemblyFormat = assembly_style;
            bf.FilterLevel = filter;

            bool ok = true;
            try
            {
                bf.Serialize(stream, obj);
            }
            catch (Exception e)
            {
                ok = false;
                EXC_Save(e);
            }
            stream.Close();
            return ok;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file; a null data array throws inside the try, and
        /// that exception is recorded as a failure with false returned.
        /// </summary>
        public static Boolean SaveBytesFile(string fileName, Byte[] data)
        {
            EXC_Clear();
            try
            {
                var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                EXC_Save(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The array is sized to the file length and filled by a single Read; any failure returns
        /// null, while an empty file returns an empty array.
        /// </summary>
        public static Byte[] LoadBytesFile(string fileName)
        {
            EXC_Clear();
            Byte[] res = null;
            try
            {
                var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                res = new Byte[fs.Length];
                fs.Read(res, 0, res.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                EXC_Save(e);
                return null;
            }
            return res;
        }

        /// <summary>
        /// Forwards unchanged to LoadXmlFile; the false flag makes callers get a compiler warning
        /// rather than an error.
        /// </summary>
        [Obsolete("Use LoadXmlFile()", false)]
        public static Object LoadXMLFile(String file, FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            return LoadXmlFile(file, assemblyFormat, filterLevel);
        }

        /// <summary>
        /// This is the SOAP counterpart of LoadBinaryFile and reads a graph written by SaveXmlFile;
        /// a missing file returns null, and open errors propagate because the file is opened
        /// outside the try.
        /// </summary>
        public static Object LoadXmlFile(String file, FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            EXC_Clear();

            Object obj;
            if (!File.Exists(file)) return null;
            FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read);
            SoapFormatter bf = new SoapFormatter();
            bf.AssemblyFormat = assemblyFormat;
            bf.FilterLevel = filterLevel;
            obj = null;
            try
            {
                obj = bf.Deserialize(fs);
            }
            catch (Exception e)
            {
                EXC_Save(e);
            }
            fs.Close();
            return obj;
        }

        /// <summary>
        /// Forwards unchanged to SaveXmlFile; callers get a compiler warning, not an error.
        /// </summary>
        [Obsolete("Use SaveXmlFile()", false)]
        public static Boolean SaveXMLFile(String file, Object obj, FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            return SaveXmlFile(file, obj, assemblyFormat, filterLevel);
        }

        /// <summary>
        /// Serializace XML souboru.
        /// 
        /// Všechny objekty, které chci přenáset je nuté označit jako Serializable.
        /// </summary>
        /// <param name="file">cesta k souboru</param>
        /// <param name="obj">Object, který se bude serializovat ve tvaru Xml</param>
        ///  <param name="assemblyFormat">Defaultně se ukládá namespace, u starších verzi mne bylo nutné nastavit jednoduchou</param>
        /// <returns>True - OK</returns>
        public static Boolean SaveXmlFile(String file, Object obj, FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            EXC_Clear();
            if (File.Exists(file)) File.SetAttributes(file, FileAttributes.Normal);

            // As in SaveBinaryFile, the open happens before the try and truncates the file before
            // SoapFormatter writes to it.
            FileStream fs = File.Open(file, FileMode.Create);
            SoapFormatter bf = new SoapFormatter();
            bf.AssemblyFormat = assemblyFormat;
            bf.FilterLevel = filterLevel;

            bool ok = true;
            try
            {
                bf.Serialize(fs, obj);
            }
            catch (Exception e)
            {
                EXC_Save(e);
                ok = false;
            }
            fs.Close();
            return ok;
        }

        /// <summary>
        /// Works like SaveBinaryStream but writes SOAP XML; the stream is closed afterwards, and
        /// ToArray is the way to read the result.
        /// </summary>
        public static Boolean SaveXmlStream(MemoryStream stream, Object obj, FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            EXC_Clear();
            SoapFormatter bf = new SoapFormatter();
            bf.AssemblyFormat = assemblyFormat;
            bf.FilterLevel = filterLevel;

            bool ok = true;
            try
            {
                bf.Serialize(stream, obj);
            }
            catch (Exception e)
            {
                EXC_Save(e);
                ok = false;
            }
            stream.Close();
            return ok;
        }

        /// <summary>
        /// Uložení streamu (array of bytes)
        /// </summary>
        public static Boolean SaveXmlStream(ref Byte[] array, Object obj, FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            // A null obj returns false before EXC_Clear runs, so the error record still holds
            // whatever an earlier call left there.
            if (obj == null) return false;
            EXC_Clear();
            SoapFormatter bf = new SoapFormatter();
            bf.AssemblyFormat = assemblyFormat;
            bf.FilterLevel = filterLevel;

            bool ok = true;
            MemoryStream stream = new MemoryStream();
            try
            {
                bf.Serialize(stream, obj);
            }
            catch (Exception e)
            {
                EXC_Save(e);
                ok = false;
            }
            // array is assigned even when serialization failed, holding whatever the formatter
            // wrote up to that point, so check the return value before using it.
            array = stream.ToArray();
            stream.Close();
            stream.Dispose();
            return ok;
        }

        /// <summary>
        /// Načtení XML streamu - opak Serializace na Byte array
        /// </summary>
        public static object LoadXmlStream(MemoryStream stream,FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            // A null stream returns null before EXC_Clear, so the error record is left as an
            // earlier call set it.
            if (stream == null) return null;
            EXC_Clear();
            SoapFormatter bf = new SoapFormatter();
            bf.AssemblyFormat = assemblyFormat;
            bf.FilterLevel = filterLevel;
            Object obj = null;
            try
            {
                obj = bf.Deserialize(stream);
            }
            catch (Exception e)
            {
                EXC_Save(e);
            }
            stream.Close();
            return obj;
        }

        /// <summary>
        /// Načtení XML streamu ve formě streamu
        /// </summary>
        public static object LoadXmlStream(byte[] data, FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple, TypeFilterLevel filterLevel = TypeFilterLevel.Low)
        {
            if (data == null) return null;
            // Wraps the bytes without copying them; LoadXmlStream already closes the stream, and
            // the later Close and Dispose on a closed MemoryStream do nothing.
            MemoryStream stream = new MemoryStream(data);
            object obj = LoadXmlStream(stream, assemblyFormat, filterLevel);
            stream.Close();
            stream.Dispose();
            return obj;
        }

        /// <summary>
        /// Načtení XML serializovaných dat - string 
        /// </summary>
        /// <returns>Object typu type</returns>
        public static Object LoadXml(string str, Type type)
        {
            // Unlike the formatter methods there is no try here: malformed XML, or a root element
            // that does not match type, throws to the caller and nothing is recorded.
            var serializer = new XmlSerializer(type);

            TextReader reader = new StringReader(str);

            object obj = serializer.Deserialize(reader);

            reader.Close();
            return obj;
        }

        /// <summary>
        /// Uložení Object na XML string pokud type NENÍ definovaný pak se zjisti OBJ.GetType()
        /// </summary>
        /// <returns>XML</returns>
        public static String SaveXml(object obj, Type type)
        {
            // A null type falls back to the runtime type of obj, so passing null for both throws.
            if (type == null) type = obj.GetType();
            var serializer = new XmlSerializer(type);

            var stringBuilder = new StringBuilder();

            TextWriter writer = new StringWriter(stringBuilder);
            // StringWriter reports UTF-16, so the XML declaration in the returned string names
            // utf-16 whatever encoding is later used to store it.
            serializer.Serialize(writer, obj);
            writer.Close();

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the path with each folder name spelled as it is stored on disk, for example
        /// c:\WINDOWS\system32 becomes c:\Windows\System32 when the folders are stored that way;
        /// the drive part stays as typed.
        /// </summary>
        public static String GetCorrectFolderName(String folder)
        {
            return GetCorrectFolderName(new DirectoryInfo(folder));
        }

        public static String GetCorrectFolderName(DirectoryInfo dirInfo)
        {
            var parentDir = dirInfo.Parent;
            if (parentDir == null) return dirInfo.Name;

            // Recurses up to the root and then rebuilds the path downward; GetDirectories(name)
            // finds the entry case-insensitively on Windows and [0] takes its stored spelling, so
            // a folder that does not exist throws.
            return Path.Combine(GetCorrectFolderName(parentDir), parentDir.GetDirectories(dirInfo.Name)[0].Name);
        }

        /// <summary>
        /// Progress values that other threads may read during a scan: ScanFolders counts the
        /// relative folder entries including the empty root entry, and ScanFiles is the running
        /// total of files found.
        /// </summary>
        public static Int32 INFO_GetAllFiles_ScanFolders = 0;
        public static Int32 INFO_GetAllFiles_ScanFiles = 0;
        public static String INFO_GetAllFiles_ScanFolderNow = String.Empty;
        /// <summary>
        /// Replaced with a new list at the start of each scan; scanDir adds every folder whose
        /// subfolders it could not list.
        /// </summary>
        public static NLListString INFO_GetAllFiles_BadFolders = null;

        /// <summary>
        /// Raised by scanDir with the folder path as sender before that folder is listed, on the
        /// thread running the scan.
        /// </summary>
        public static event EventHandler OnSearchFolderChanged;

        /// <summary>
        /// Returns paths relative to startFolder, with an empty string first for startFolder
        /// itself; an empty startFolder returns an empty list, and ScanFiles and ScanFolderNow are
        /// not reset here.
        /// </summary>
        public static NLListString GetAllFolders(String startFolder)
        {
            INFO_GetAllFiles_ScanFolders = 0;
            INFO_GetAllFiles_BadFolders = new NLListString();
            // Set back to true at the start, so a stop requested during an earlier scan does not
            // cut this one short.
            RUN_GetAllFiles = true;
            var dirs = new NLListString();
            if (String.IsNullOrEmpty(startFolder)) return dirs;
            dirs.Add(string.Empty);
            scanDir(startFolder, startFolder, ref dirs);
            return dirs;
        }

        /// <summary>
        /// GetAllFiles - List souborů NLListString (odpovídající pattern). Navíc statické info o stavu skenovaní
        /// </summary>
        /// <param name='startFolder'>Name of the folder.</param>
        /// <param name='pattern'>Pattern.</param>
        public static NLListString GetAllFiles(String startFolder, String pattern)
        {
            INFO_GetAllFiles_ScanFolders = 0;
            INFO_GetAllFiles_ScanFiles = 0;
            INFO_GetAllFiles_ScanFolderNow = String.Empty;
            INFO_GetAllFiles_BadFolders = new NLListString();
            RUN_GetAllFiles = true;

            // A null or empty pattern becomes *.*, which matches every file.
            if (String.IsNullOrEmpty(pattern)) pattern = "*.*";
            NLListString dirs = new NLListString();
            NLListString files = new NLListString();
            // The empty entry stands for startFolder itself, so its own files are listed first.
            dirs.Add(String.Empty);

            scanDir(startFolder, startFolder, ref dirs);
            foreach (String d in dirs)
            {
                if (RUN_GetAllFiles == false) break;
                INFO_GetAllFiles_ScanFolderNow = d;
                String[] fs;
                try
                {
                    // startFolder and d are joined without adding a separator, because d keeps
                    // whatever follows the stripped prefix. For example, C:\Data with subfolder
                    // C:\Data\A gives d = \A, and C:\Data\ gives d = A; both produce C:\Data\A.
                    fs = Directory.GetFiles(startFolder + d, pattern);
                }
                catch
                {
                    // A folder whose files cannot be listed is skipped without being added to
                    // INFO_GetAllFiles_BadFolders.
                    fs = null;
                }
                if (fs != null)
                {
                    foreach (String f in fs)
                    {
                        files.Add(f);
                    }
                    INFO_GetAllFiles_ScanFiles = files.Count;
                }
            }
            return files;
        }



        /// <summary>
        /// Walks the tree depth-first: adresar is the folder being listed, and the length of
        /// startAdr is cut from each subfolder path so that dirs holds relative paths. The Contains
        /// check keeps each path from being added or descended into twice.
        /// </summary>
        private static void scanDir(String adresar, String startAdr, ref NLListString dirs)
        {
            try
            {
                // Fires for every folder visited, the start folder included.
                if (OnSearchFolderChanged != null) OnSearchFolderChanged(adresar, EventArgs.Empty);
                String[] dr = Directory.GetDirectories(adresar);
                int startl = startAdr.Length;
                foreach (String aa in dr)
                {
                    // The stop flag is checked before each subfolder; the outer recursion levels
                    // check it too, so the whole walk unwinds.
                    if (RUN_GetAllFiles == false) break;
                    // Relies on GetDirectories returning paths that begin with adresar, which in
                    // turn begins with startAdr.
                    var pa = aa.Remove(0, startl);
                    // Contains is a linear search, so each check takes time in proportion to the
                    // number of folders found so far.
                    if (!dirs.Contains(pa))
                    {
                        dirs.Add(pa);
                        INFO_GetAllFiles_ScanFolders = dirs.Count;
                        scanDir(aa, startAdr, ref dirs);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while listing this folder, such as denied access, is reported to
                // NLExcepts and noted in BadFolders; its subfolders are not visited, and the
                // parent level continues with the next sibling.
                NLExcepts.AddInternalException("scanDir#765",adresar, e);
                INFO_GetAllFiles_BadFolders.Add(adresar);
            }
        }

        /// <summary>
        /// Shared stop flag: another thread sets it to false to end GetAllFolders or GetAllFiles
        /// early, and both methods set it back to true when they start.
        /// </summary>
        public static bool RUN_GetAllFiles = true;

        /// <summary>
        /// The true flag makes every call a compile error.
        /// </summary>
        [Obsolete("use LoadAsListString()", true)]
        public static ArrayList LoadAsList(String file, out Int32 byteSize, Boolean loadWithTabs)
        {
            var list = new ArrayList();
            list.AddRange(LoadAsList(file, out byteSize, loadWithTabs));
            return list;
        }

        /// <summary>
        /// Passes a null encoding, so useDefaultEncoding decides how the file is decoded.
        /// </summary>
        [Obsolete("use LoadAsListString()", false)]
        public static String[] LoadAsArrayString(String file, out Int32 byteSize, Boolean loadWithTabs = false, string useDefaultEncoding = DEFAULT_WINDOWS_ENCODING)
        {
            return LoadAsListString(file, out byteSize, loadWithTabs, null, useDefaultEncoding).ToArray();
        }

        /// <summary>
        /// Načtení textového souboru typu NLListString, který je automaticky rozdělen na řádky podle \n (i \r\n), 
        /// znaky \r a \n se do řádků nepřidávají
        /// </summary>
        /// <param name="file">Název souboru, které chci načíst</param>
        /// <param name="loadWithTabs">Tabulátory za načítají</param>
        /// <returns>Načtená data jako NLListString</returns>
        ///<param name="encoding">Explicitně zadané.</param>
        /// <param name="useDefaultEncoding">Změněný default (při chybě v načtení encoding tak jej použiji)</param>
        public static NLListString LoadAsListString(String file, out Int32 byteSize, Boolean loadWithTabs = false, Encoding encoding= null, string useDefaultEncoding = DEFAULT_WINDOWS_ENCODING)
        {
            // byteSize receives s.Length, the number of decoded characters rather than the file
            // size in bytes; it is 0 when the text is empty or could not be loaded.
            var nl = new NLListString();
            byteSize = 0;
            String s = LoadTextFile(file, encoding, useDefaultEncoding);
            if (String.IsNullOrEmpty(s)) return nl;
            byteSize = s.Length;
            StringBuilder sb = new StringBuilder();
            // Each \n ends a line, and \r is dropped wherever it appears; tabs are dropped unless
            // loadWithTabs is set. "a\r\nb\n\nc" gives a, b, an empty line and c; "a\rb" gives ab;
            // and "a\n" gives only a, because an empty final buffer is not added.
            for (Int32 i = 0; i < s.Length; ++i)
            {
                Boolean ok = true;
                Char c = s[i];
                if (c == '\r' || c == '\n') ok = false;
                if (!loadWithTabs)
                {
                    if (c == '\t') ok = false;
                }
                if (c == '\n')
                {
                    nl.Add(sb.ToString());
                    sb = new StringBuilder();
                }
                if (ok) sb.Append(c);
            }
            if (sb.Length > 0) nl.Add(sb.ToString());
            return nl;
        }





        /// <summary>
        /// Logovací function v systému. Soubor se otevře při prvním zápisu a zápisy se přidávají na konec.
        /// 
        /// Uzavírání je voláním funkce CloseLog
        /// 
        /// </summary>
        public class FileLog
        {
            /// <summary>
            /// Controls whether failures to open or write the log are also reported to the Windows
            /// event log.
            /// </summary>
            public Boolean EnableEventLog = true;

            ///<summary>
            /// Cesta k log souboru
            /// </summary>
            public String LogPath = string.Empty;

            /// <summary>
            /// Název log souboru
            /// </summary>
            public String LogName = string.Empty;

            /// <summary>
            /// Opened lazily by the first AddLog and closed by CloseLog; after a close, the next
            /// AddLog reopens the same file in Append mode.
            /// </summary>
            private FileStream fsLog = null;

            public FileLog(String logPath, String logName)
            {
                if (String.IsNullOrEmpty(logPath)) logPath = Directory.GetCurrentDirectory();
                // The default name holds the current month, not zero-padded, and the year, so each
                // month gets its own default log file, for example NL_log_3_ followed by the year.
                if (String.IsNullOrEmpty(logName)) logName = String.Format("NL_log_{0}_{1}.txt", DateTime.Now.Month, DateTime.Now.Year);
                LogName = logName;
                LogPath = logPath;
                // LogName ends up holding the full combined path, not just the file name.
                LogName = NLTexts.PathCombine(logPath, logName);
            }

            /// <summary>
            /// Podmíněné zavření logu (text pokud null je automatická tvorba text)
            /// </summary>
            public void CloseLog(string closeText = null, params object[] args)
            {
                // The nested class uses the same static error record as the outer class's methods.
                EXC_Clear();
                // Arguments are formatted only when a text is given and args is not empty, so text
                // containing braces needs no escaping unless arguments are passed.
                if (closeText == null) closeText = String.Format("LOG UZAVREN v {0}", DateTime.Now);
                else if (args.Length!=0) closeText = String.Format(closeText, args);
              
                try
                {
                    // Goes through AddLog, which opens the file if it is not yet open, so closing
                    // a log that was never written still creates it with just the closing line.
                    AddLog(closeText);
                    // If the file was never opened, fsLog is null here; the resulting exception is
                    // caught and recorded.
                    fsLog.Close();
                    fsLog.Dispose();
                    fsLog = null;
                 }
                catch (Exception e)
                {
                    EXC_Save(e);
                }
            }

            /// <summary>
            /// Doplnění textu na konec logu. Pokud log není zatím vytvořen, pak je vytvořen nový - automaticky
            /// </summary>
            /// <param name="text">Text zprávy</param>
            public void AddLog(string text, params object[] args)
            {
                if (text == null) return;
                if (args.Length!=0) text = String.Format(text, args);
                EXC_Clear();
                // Append creates the file if it is missing and otherwise continues at its end.
                if (fsLog == null)
                {
                    try
                    {
                        fsLog = new FileStream(LogName, FileMode.Append, FileAccess.Write);
                    }
                    catch (Exception e)
                    {
                        EXC_Save(e);
                        try
                        {
                            // The open failure is recorded and, if enabled, sent to the event log,
                            // and errors from the event log itself are ignored; fsLog stays null,
                            // so the write below throws and its catch handles that failure.
                            if (EnableEventLog) EventLog.WriteEntry("ZalviTo.FileLog ERROR", e.Message);
                        }
                        catch { }
                    }
                }
                try
                {
                    // Each entry begins with CRLF, so entries go on separate lines and the file
                    // starts with a blank line; the text is written as UTF-8 bytes with no
                    // preamble.
                    string s = String.Format("\r\n{0}", text);
                    byte[] bytes = Encoding.UTF8.GetBytes(s);
                    fsLog.Write(bytes, 0, bytes.Length);
                    // Flushing after each entry puts the text in the file at once instead of
                    // waiting for CloseLog.
                    fsLog.Flush();
                }
                catch (Exception e)
                {
                    // Write failures are cleared from the record and go only to the event log;
                    // only a failure of the event log itself is recorded.
                    EXC_Clear();
                    try
                    {
                        if (EnableEventLog) EventLog.WriteEntry("ZalviTo.FileLog ERROR", e.Message);
                    }
                    catch (Exception e1)
                    {
                        EXC_Save(e1);
                    }
                }
            }
            /// <summary>
            /// When true, timed entries get an extra CRLF before them, so that together with
            /// AddLog's own CRLF each one follows a blank line.
            /// </summary>
            public Boolean AddEmptyRow = true;

            /// <summary>
            /// Doplnění textu na konec logu (včetně aktuální informace o času). 
            /// 
            /// Pokud log není zatím vytvořen, pak je vytvořen nový
            /// </summary>
            /// <param name="text">Text zprávy</param>
            public void AddLogTime(string text, params object[] args)
            {
                if (text == null) return;
                if (args.Length != 0) text = String.Format(text, args);
                string meza = string.Empty;
                if (AddEmptyRow) meza = "\r\n";
                // The arguments are separator, time and text in that order; with AddEmptyRow set,
                // the bytes written are CRLF CRLF followed by, for example, 14:05 : text, with the
                // time formatted in the current culture.
                AddLog(String.Format("{2}{0} : {1}", DateTime.Now.ToShortTimeString(), text, meza));
            }

            /// <summary>
            ///  Doplnění textu na konec logu (včetně aktuální informace o času). 
            /// 
            /// Pokud log není zatím vytvořen, pak je vytvořen nový
            /// </summary>
            /// <param name="text">Text zprávy</param>
            public void AddLogDateTime(string text, params object[] args)
            {
                if (text == null) return;
                if (args.Length != 0) text = String.Format(text, args);
                string meza = string.Empty;
                if (AddEmptyRow) meza = "\r\n";

                // Same as AddLogTime, but with the full date and time in the current culture's
                // format.
                AddLog(String.Format("{2}{0} : {1}", DateTime.Now.ToString(), text, meza));
            }
        }








        /// <summary>
        /// Datový soubor, do kterého se postupně přidávají binárně serializované objekty.
        /// 
        /// Uzavírání je voláním funkce CloseDataFile
        /// 
        /// </summary>
        public class FileData
        {
            /// <summary>
            /// Opened by the constructor and closed by CloseDataFile; AddDataFile does nothing
            /// while this is null.
            /// </summary>
            private FileStream fsData = null;

            /// <summary>
            /// Returns the file actually in use, which carries a numeric suffix when the
            /// constructor had to fall back to a new name.
            /// </summary>
            public String GetFilename { get { return fileName; } }

            private String fileName = String.Empty;

            public FileData(String fileName)
            {
                // vyhnu se přepsání již stávajících
                this.fileName = fileName;
                // The first attempt opens the given name in Append mode and keeps any existing
                // content; a new name is tried only if that open throws, and an error on the
                // second attempt leaves the constructor with an exception.
                try
                {
                    CreateDataFile(fileName, true);
                }
                catch
                {
                    this.fileName = CreateDataFile(fileName, false);
                }
            }

            private String CreateDataFile(String fileName, Boolean rewrite)
            {
                // If a stream is already open, the given name is returned without opening
                // anything.
                if (fsData == null)
                {
                    if (!rewrite)
                    {
                        // Each pass applies NLTexts.AddToFileName to the name from the previous
                        // pass with the next number, until the result does not exist on disk.
                        int pp = 0;
                        while (File.Exists(fileName))
                        {
                            pp++;
                            fileName = NLTexts.AddToFileName(fileName, String.Format("_{0}", pp));
                        }
                    }
                    // Append creates the file if it is missing and otherwise writes after the
                    // existing data.
                    fsData = new FileStream(fileName, FileMode.Append, FileAccess.Write);
                }
                return fileName;
            }

            /// <summary>
            /// Doplnění dat do datového streamu
            /// </summary>
            /// <param name="obj">Serializovaný object</param>
            public void AddDataFile(Object obj)
            {
                if (fsData == null) return;
                MemoryStream ms = new MemoryStream();
                BinaryFormatter bf = new BinaryFormatter();
                bf.AssemblyFormat = FormatterAssemblyStyle.Simple;
                // Serializing into memory first means an exception, which is not caught here,
                // reaches the caller before any bytes are written, so the file only ever receives
                // whole graphs that LoadBinaryListFile can read back in order.
                bf.Serialize(ms, obj);
                byte[] bp = ms.ToArray();
                fsData.Write(bp, 0, bp.Length);
                fsData.Flush();
            }

            /// <summary>
            /// Podmíněné zavření datového streamu
            /// </summary>
            public void CloseDataFile()
            {
                try
                {
                    // A second call finds fsData null and throws, and the empty catch swallows
                    // that; after closing, AddDataFile ignores further objects.
                    fsData.Close();
                    fsData = null;
                }
                catch { }
            }
        }
    }

    
}
