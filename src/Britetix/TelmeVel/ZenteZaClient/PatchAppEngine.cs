using System;
using System.Collections.Generic;
using System.IO;

using ZalviTo;
using static ZalviTo.NLFiles;
using ZalviTo.TelmeVel;
using ZalviTo.DalsanoSerializer;
using ZalviTo.VPA;

namespace Britetix.TelmeVel.ZenteZaClient
{

    /// <summary>
    /// Applies a patch package to an application folder. Entries marked as VPA files are merged
    /// into a rebuilt pack, and the others are written as standalone files.
    /// </summary>
    public class ZenteZaApplyPatchingEngine
    {
        public event EventHandler OnProgressChanged;
        public int NeedDiskSpaceMB = 5;
        public NLListString IgnoreFailedFiles;
        public string LastException = string.Empty;
        public bool IgnoreUpdateErrors;
        public bool UsePatchLogging;
        public bool HardFilesOverwriting;
        public bool UsePatchZipping = true;

        private const string patchInfoID = "pinfo.patch";
        private int MAX_PROGRESS_STEPS = 6;
        private NLVPALoader openPatch;
        private string folderTEMP = string.Empty;
        private string folderVPA = string.Empty;
        private string folderBACKUP = string.Empty;
        private string folderAPP = string.Empty;

        public ZenteZaApplyPatchingEngine()
        {
            IgnoreFailedFiles = new NLListString();
        }

        /// <summary>
        /// metoda otestuje existenci a platnost patche
        /// </summary>
        public ZenteZaPatchResults TestApplyPatching(string patchFile, string appFolder, string password, out ZenteZaPatchData pData)
        {
            pData = null;

            if (!Directory.Exists(appFolder))
            {
                return ZenteZaPatchResults.ErrorFolder;
            }


            DriveInfo drX = new DriveInfo(appFolder);
            long diskFREE = drX.AvailableFreeSpace;
            // The cast to long comes before multiplying so large MB values cannot overflow int; 5
            // MB is 5242880 bytes.
            long diskNEED = (long)NeedDiskSpaceMB * 1024 * 1024;

            // This early check runs before the patch is opened. A second check against the packed
            // size follows once the patch data is read.
            if (diskFREE <= diskNEED)
            {
                return ZenteZaPatchResults.NotEnoughtDiskSpace;
            }



            try
            {
                openPatch = new NLVPALoader(patchFile, password);
            }
            catch (Exception ex)
            {
                LastException = ex.Message;
                return ZenteZaPatchResults.BadPatchOrPassword;
            }

            if (!openPatch.ExistFile(patchInfoID)) return ZenteZaPatchResults.BadPatchData;
            MemoryStream ms = openPatch.LoadFile(patchInfoID, false);
            try
            {
                // The patch info is first deserialized as a whole object. If that throws, the same
                // bytes are read again field by field below.
                pData = (ZenteZaPatchData)NLVPALoader.LoadBinaryStream(ms);
            }
            catch
            {
                pData = null;
            }
            if (pData == null)
            {
                pData = new ZenteZaPatchData(0, string.Empty);
                pData.ReadObjectBytes(new VIOSLoader(ms.ToArray()));
            }
            ms.Close(); ms.Dispose();

            if (pData == null)
            {
                return ZenteZaPatchResults.BadPatchData;
            }

            if (pData.GetTotalPackedSize(false) > diskFREE)
            {
                return ZenteZaPatchResults.NotEnoughtDiskSpace;
            }

            return ZenteZaPatchResults.OK;
        }

        /// <summary>
        /// metoda provede patching a vrati kod vysledku
        /// </summary>
        public ZenteZaPatchResults ApplyPatching(FileLog flog, string patchFile, string appFolder, string appFolderOrig,
                        string password, string vpaPassword, bool useBackup)
        {
            // createdLOG marks ownership: only a log created here is closed at the end. When
            // logging is off, a log passed in is ignored.
            bool createdLOG = false;
            if (flog == null && UsePatchLogging)
            {
                flog = new FileLog(appFolder, "vpatch.log");
                createdLOG = true;
            }

            if (!UsePatchLogging)
            {
                flog = null;
            }

            if (flog != null) flog.AddLogDateTime("ApplyPatching LOG started.");

            LastException = string.Empty;

            folderAPP = appFolder;

            openPatch = null;

            ZenteZaPatchData pdata = null;

            ZenteZaPatchResults prs = TestApplyPatching(patchFile, appFolder, password, out pdata);
            if (prs != ZenteZaPatchResults.OK)
            {
                return prs;
            }

            bool vpaChanged = false;
            string vpaName = string.Empty;
            foreach (ZenteZaPatchItem pi in pdata.PatchedFiles)
            {
                if (pi.IsVPAfile)
                {
                    vpaName = pi.VPAName;
                    vpaChanged = true;
                    break;
                }
            }


            string vpaBackup = string.Format("orig_{0}", vpaName);
            string vpaOriginal = NLTexts.PathCombine(appFolder, vpaName);
            string vpaOriginalBackuped = NLTexts.PathCombine(appFolder, vpaBackup);

            // Both the pack name and its "orig_" backup name come from patch data, so both must
            // resolve under appFolder before any file is moved.
            if (vpaChanged && (!isInsideFolder(appFolder, vpaOriginal) || !isInsideFolder(appFolder, vpaOriginalBackuped)))
            {
                if (flog != null) flog.AddLog("VPA file is outside of the application folder={0}", vpaName);
                return ZenteZaPatchResults.BadPatchData;
            }


            // If the pack is missing from appFolder, it is copied from appFolderOrig so the rename
            // below has a source.
            if (!File.Exists(vpaOriginal))
            {
                string vpaInOrigFolder = NLTexts.PathCombine(appFolderOrig, vpaName);
                if (File.Exists(vpaInOrigFolder))
                {
                    File.Copy(vpaInOrigFolder, vpaOriginal);
                }
            }

            try
            {
                NLListString patchedFiles = new NLListString();
                if (vpaChanged)
                {
                    if (flog != null) flog.AddLog("VPA_orig={0}, VPA_backup={1}", vpaName, vpaBackup);

                    // The original pack is renamed to the backup name so the new pack can be
                    // written at the original path. The catch block relies on this backup still
                    // existing to restore it, and it is deleted only after FinishPacking returns.
                    File.Move(vpaOriginal, vpaOriginalBackuped);

                    NLVPALoader vpaPack = new NLVPALoader(vpaOriginalBackuped, vpaPassword);
                    openPatch.Enable_Exceptions = false;

                    VPAFileInfo[] pf = vpaPack.GetPakDetailFiles();

                    // Raised from 6 so that setProgress maps the 0..20 steps computed below back
                    // onto 0..100.
                    MAX_PROGRESS_STEPS = 20;

                    if (flog != null)
                    {
                        flog.AddLog("==================== Orig_files={0}", pf.Length);
                        foreach (VPAFileInfo vi in pf)
                        {
                            flog.AddLog("Orig_file={0} [{1} B]", vi.FileName, vi.FileSize);
                        }
                    }

                    string vpaNew = NLTexts.PathCombine(appFolder, vpaName);
                    NLVPAPacking npack = new NLVPAPacking(folderVPA, vpaNew, vpaPassword, false);
                    if (flog != null)
                    {
                        flog.AddLog("==================== Create new VPA={0}", vpaNew);

                    }

                    MemoryStream ms = null;
                    string fileInPAK = null;
                    int prg = 0, prgLast = 0, prg2;

                    foreach (VPAFileInfo pakFile in pf)
                    {
                        fileInPAK = pakFile.FileName;

                        // A patch entry with content replaces the packed original. A null or empty
                        // stream means the original bytes are copied from the backup pack instead.
                        ms = openPatch.LoadFile(fileInPAK, false);
                        if (ms != null && ms.Length > 0)
                        {
                            if (flog != null) flog.AddLog("patched file={0} [{1} B] ({2})", fileInPAK, pakFile.FileSize, pakFile.FileFolder);
                            if (npack.AddFileFromMemory(pakFile, ms, UsePatchZipping))
                            {
                                if (flog != null) flog.AddLog("... file added.");
                                // Names recorded here are skipped by the loop that follows, which
                                // adds only patch files the original pack did not contain.
                                patchedFiles.Add(fileInPAK);
                            }

                            ms.Close(); ms.Dispose();
                        }
                        else
                        {
                            if (flog != null) flog.AddLog("orig file={0} [{1} B]", fileInPAK, pakFile.FileSize);
                            if (npack.AddFileFromPAK(vpaPack, fileInPAK, UsePatchZipping))
                            {
                                if (flog != null) flog.AddLog("... file added.");
                            }
                        }

                        prg++;
                        // Progress is raised only when the step changes, not once per file.
                        prg2 = NLNums.GetPercent(prg, pf.Length) / 5;
                        if (prg2 != prgLast)
                        {
                            setProgress(prg2);
                            prgLast = prg2;
                        }
                    }

                    if (flog != null)
                    {
                        flog.AddLog("Adds new files from patch ...");
                    }

                    foreach (ZenteZaPatchItem pi in pdata.PatchedFiles)
                    {
                        if (pi.IsVPAfile)
                        {
                            fileInPAK = pi.FileName;
                            if (!patchedFiles.Contains(fileInPAK))
                            {
                                if (flog != null) flog.AddLog("new file from patch={0} [{1} B]", fileInPAK, pi.FileSize);
                                if (npack.AddFileFromPAK(openPatch, fileInPAK, UsePatchZipping))
                                {
                                    if (flog != null) flog.AddLog("... file added.");
                                }
                            }
                        }
                    }



                    npack.FinishPacking();

                    if (flog != null)
                    {
                        flog.AddLog("Patching finished.");
                    }

                    File.Delete(vpaOriginalBackuped);

                    if (flog != null)
                    {
                        flog.AddLog("Backup file removed={0}", vpaOriginalBackuped);
                    }
                }

                // updatemee samostatne files
                foreach (ZenteZaPatchItem pi in pdata.PatchedFiles)
                {
                    if (!pi.IsVPAfile)
                    {
                        VPAFileInfo vi = openPatch.GetPakDetailFile(pi.FileName);
                        try
                        {
                            string fileOrig = NLTexts.PathCombine(appFolder, pi.FileName);
                            // Names come from the patch, so each target must stay under appFolder.
                            // A violation is handled like any other per-file failure.
                            if (!isInsideFolder(appFolder, fileOrig))
                            {
                                throw new IOException(string.Format("File path is outside of the application folder: {0}", pi.FileName));
                            }

                            bool allowOVERWRITE = true;

                            //copy files to original position
                            openPatch.LoadFileAndSaveToDisk(pi.FileName, fileOrig, allowOVERWRITE, vi, false);

                            if (flog != null)
                            {
                                flog.AddLog("Alone-File updated={0}", pi.FileName);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (flog != null)
                            {
                                flog.AddLog("Alone-File updating failed={0}, ex={1}", pi.FileName, ex.Message);
                            }
                            if (IgnoreUpdateErrors)
                            {
                                continue;
                            }
                            // A failed standalone file aborts the whole patch unless errors are
                            // ignored globally or its lowercase name is listed in
                            // IgnoreFailedFiles. The rethrow reaches the outer catch, which
                            // restores the pack backup and returns Failed.
                            if (!IgnoreFailedFiles.Contains(pi.FileNameLow))
                            {
                                throw new Exception(ex.Message, ex);
                            }
                        }
                    }
                }

                setProgress(100);
            }
            catch (Exception exp)
            {
                if (flog != null)
                {
                    flog.AddLogDateTime("ERROR: " + exp.GetExceptionString());
                }

                try
                {
                    // A backup exists only if the failure came after the rename and before its
                    // deletion. File.Move throws when the destination exists, so the partly
                    // written pack at the original path is deleted first.
                    if (File.Exists(vpaOriginalBackuped))
                    {
                        if (flog != null) flog.AddLogDateTime("restoring from backup... ");
                        File.Delete(vpaOriginal);
                        File.Move(vpaOriginalBackuped, vpaOriginal);
                    }
                }
                catch (Exception exp2)
                {
                    if (flog != null) flog.AddLogDateTime("Restoring failed=" + exp2.Message);
                }

                LastException = exp.Message;
                return ZenteZaPatchResults.Failed;
            }

            if (flog != null & createdLOG) flog.CloseLog("ending... ");

            return ZenteZaPatchResults.OK;
        }



        private static bool isInsideFolder(string folder, string path)
        {
            try
            {
                // Trailing separators are trimmed and exactly one is appended, so "C:\App" and
                // "C:\App\" both become "C:\App\", and a sibling such as "C:\AppOld\x" fails the
                // prefix test. GetFullPath resolves ".." segments first, so "C:\App\..\x" is
                // rejected. A malformed path that throws yields false.
                string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path);
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        private void createFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            DirectoryInfo drx = new DirectoryInfo(folder);
            // Assigning Hidden replaces all other attributes rather than adding the flag.
            drx.Attributes = FileAttributes.Hidden;
        }

        private void setProgress(int prg)
        {
            if (OnProgressChanged != null)
            {
                // Example: step 14 with 20 steps gives 70. Results outside 0..100 are clamped, so
                // the final setProgress(100) always reports 100 whatever the divisor. The value is
                // passed as the event sender.
                prg = (int)(((float)prg / MAX_PROGRESS_STEPS) * 100);
                if (prg < 0) prg = 0;
                if (prg > 100) prg = 100;

                OnProgressChanged(prg, null);
            }
        }

        /// <summary>
        /// Each delete is attempted separately with failures swallowed, so one missing folder does
        /// not stop the others.
        /// </summary>
        private void removeBackupFiles(bool useBackup)
        {
            if (useBackup)
            {
                try
                {
                    Directory.Delete(folderBACKUP, true);
                }
                catch
                {
                }
            }
            try
            {
                Directory.Delete(folderVPA, true);
            }
            catch
            {
            }
            try
            {
                Directory.Delete(folderTEMP, true);
            }
            catch
            {
            }
        }

        private bool restoreBackup()
        {
            bool ok = true;
            // Every file under folderBACKUP is copied back to the same relative path under
            // folderAPP, overwriting. Copying continues after a failure, and false is returned if
            // any copy failed.
            string[] fall = NLFiles.GetAllFiles(folderBACKUP, "*.*").ToArray();
            foreach (string f in fall)
            {
                string fx = NLTexts.RemoveFolderFromFile(folderBACKUP, f);
                fx = NLTexts.PathCombine(folderAPP, fx);
                try
                {
                    File.Copy(f, fx, true);
                }
                catch
                {
                    ok = false;
                }
            }
            return ok;
        }

    }


    /// <summary>
    /// Builds a command-line string from named arguments in insertion order.
    /// </summary>
    public class FileArgumentBuilder
    {
        public string DefaultSeparator = "/";
        public bool DefaultSpace = true;

        private System.Text.StringBuilder strb;
        private List<string> args;


        public FileArgumentBuilder()
        {
            strb = new System.Text.StringBuilder();

            args = new List<string>();
        }

        /// <summary>
        /// prida hodnotu argumentu pouze tehdy, pokud argVALUE neni null nebo empty
        /// </summary>
        public bool AddWithValue(string argName, object value = null)
        {
            if (string.IsNullOrEmpty(argName))
            {
                return false;
            }

            // Skips arguments whose value converts to null or empty text, whereas Add appends a
            // bare flag for a null value.
            if (string.IsNullOrEmpty(NLConvs.PString(value)))
            {
                return false;
            }

            return this.Add(argName, value);
        }

        /// <summary>
        /// pokud chces argument pridat bez hodnoty, tak argVALUE zadej jako null
        /// metoda vrati false, pokud argument jiz existuje
        /// </summary>
        public bool Add(string argName, object value = null)
        {
            if (string.IsNullOrEmpty(argName))
            {
                return false;
            }

            int ix = args.IndexOf(argName);
            if (ix >= 0)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(DefaultSeparator))
            {
                if (!argName.StartsWith(DefaultSeparator))
                {
                    // The separator is prepended only when missing, so "log" becomes "/log".
                    argName = DefaultSeparator + argName;
                }
            }

            args.Add(argName);

            strb.Append(argName);
            if (value != null)
            {
                string vx = value.ToString().Trim();
                if (!string.IsNullOrEmpty(vx))
                {
                    // The value follows the name with no space, e.g. Add("out", "x.txt") appends
                    // "/outx.txt ".
                    strb.Append(vx);
                }
            }

            // Every argument ends with a space, so ToString returns a trailing space.
            strb.Append(" ");



            return true;
        }

        public bool Remove(string argName)
        {

            if (string.IsNullOrEmpty(argName))
            {
                return false;
            }

            return false;
        }

        public override string ToString()
        {
            return strb.ToString();
        }

    }
}
