/*
 * Wraps an NLTextCfg object that holds configuration rows in memory and links it to an optional
 * text file. InitConfiguration loads the file's lines into it, the Read and Write members forward
 * to it, and UpdateConfiguration writes its ToString output back to the file. A write happens only
 * when NLTextCfg reports changed data and a file name was set through InitConfiguration. Most
 * operations report failure by returning an error string, with an empty string meaning success,
 * instead of throwing.
 */
namespace ZalviTo;

using System;
using System.IO;
using System.Text;

/// <summary>
/// 2011-05-05  - Class - Text file configuration with remarks
/// </summary>
public class NLTextFileCfg {

    NLTextCfg nltc;
    /// <summary>
    /// This stays null unless an encoding is passed to the constructor, and that null is then
    /// handed on to the NLFiles load and save calls.
    /// </summary>
    System.Text.Encoding myEnc;

    string cfg_file_name;
    bool newFileCreated = false;

    /// <summary>
    /// Using config from file
    /// </summary>
    bool use_file_cfg = false;

    /// <summary>
    /// 2020-05-19
    /// </summary>
    public static string SYMBOL_Remark { get => __symbol_remark; set => __symbol_remark = value; }
    
    // 2021-09-11
    public bool NewFileCreated { get => this.newFileCreated; }

    /// <summary>
    /// 2019-12-12, 2019-07-04, 2018-09-20
    /// </summary>
    /// <param name="cfgEncoding">Encoding when loading or saving configuration file. If null, the one used by NLTexts.LoadTextFile will apply.</param>
    public NLTextFileCfg(Encoding cfgEncoding = null) {
        nltc = new NLTextCfg("");
        // The static remark symbol is copied once here, so changing SYMBOL_Remark later affects
        // only instances created afterwards.
        nltc.SYMBOL_Remark = NLTextFileCfg.__symbol_remark;

        if (cfgEncoding != null)
            myEnc = cfgEncoding;
    }

    public string InitConfigurationMemory(string[] rowsInMemory) {
        nltc.InitCfg(rowsInMemory);
        // InitCfg's failure is read back through nltc.LastException. This call does not set
        // use_file_cfg, so rows loaded only from memory are not written to a file.
        return nltc.LastException;
    }

    /// <summary>
    /// Initializes configuration and assigns cfg_file_name.
    /// </summary>
    /// <param name="cfgFile">The CFG file.</param>
    /// <param name="cfgFolder">The CFG folder.</param>
    public string InitConfiguration(string cfgFile, string cfgFolder = null, bool autoCreateFile = false) {
        newFileCreated = false;

        try {
            // The folder is applied only to a relative name; a complete or rooted cfgFile is used
            // as given. With no folder, a relative name is resolved against the current directory
            // by the file calls.
            if (!string.IsNullOrEmpty(cfgFolder) && !NLTexts.IsCompletePath(cfgFile) && !Path.IsPathRooted(cfgFile)) {
                cfgFile = NLTexts.PathCombine(cfgFolder, cfgFile);
            }

            NLListString lsPart = null;

            cfg_file_name = cfgFile;
            // These are set before the existence check, so a later UpdateConfiguration writes to
            // this path even when the file does not exist yet.
            use_file_cfg = true;
            if (File.Exists(cfgFile)) {
                NLFiles.LoadTextFile(cfgFile, myEnc, "Windows-1250");
                int dummy;

                lsPart = NLFiles.LoadAsListString(cfgFile, out dummy, false, myEnc, "Windows-1250");

                // A missing file skips this step and leaves whatever rows nltc already holds.
                nltc.InitCfg(lsPart.ToArray());
            }

            if (autoCreateFile && !File.Exists(cfgFile)) {
                // A remark is added first so there is content to write, because
                // UpdateConfiguration writes only when nltc reports changed data.
                this.AddRemark(string.Format("File [{0}] auto-created at {1}", NLTexts.GetOnlyFile(cfgFile), DateTime.Now), false);
                string saveError = this.UpdateConfiguration();
                if (!string.IsNullOrEmpty(saveError)) return saveError;

                // This is set only after the save returned no error string.
                this.newFileCreated = true;
            }

        } catch (System.Exception e) {
            return NLExcepts.GetExceptionString(e);
        }

        return string.Empty;
    }

    public string UpdateConfiguration(bool create_backup = false, string new_backup_name = null, string new_backup_ext = "old") {
        // Unchanged data returns before the backup step, so no backup is made when there is
        // nothing new to write.
        if (!nltc.IsDataChanged) return string.Empty;

        if (!use_file_cfg) {
            return string.Empty;
        }

        if (create_backup) {
            try {
                NLTexts.RemoveIfStart(ref new_backup_ext, ".");
                // With cfg_file_name app.cfg and the default extension, the backup path is
                // app.cfg.old. The leading dot was stripped just above, so passing ".old" gives
                // the same path.
                string bkp_full_name = $"{this.cfg_file_name}.{new_backup_ext}";

                // When new_backup_name carries an extension, that extension replaces
                // new_backup_ext in the backup path.
                if (!string.IsNullOrEmpty(new_backup_name)) {
                    string ext = NLTexts.GetExt(new_backup_name);
                    if (!string.IsNullOrEmpty(ext)) {
                        new_backup_name = NLTexts.GetFileWithoutExt(new_backup_name);
                        new_backup_ext = ext;
                        bkp_full_name = $"{this.cfg_file_name}.{new_backup_ext}";
                    }
                }

                // Overwrite is true, so an older backup with the same name is replaced. The copy
                // is taken from the file on disk before the save below changes it.
                File.Copy(cfg_file_name, bkp_full_name, true);
            } catch (System.Exception e) {
                NLExcepts.CreateAndThrow(e, "NLTextsFileCfg::UpdateConfiguration#112");
            }
        }

        try {
            // A false return becomes ZalvitoExceptions.LastExceptionMessage and a thrown exception
            // becomes its message, so the caller gets an error string either way.
            if (!NLFiles.SaveFile(cfg_file_name, this.nltc.ToString(), myEnc)) {
                return ZalvitoExceptions.LastExceptionMessage;
            }
        } catch (Exception e) {
            return e.Message;
        }

        return string.Empty;
    }

    /// <summary>
    /// Closes the CFG file (in case of using CFG file, save actual configuration).
    /// </summary>
    public string CloseCfgFile(bool autoUpdate = true) {
        // Returns an empty string without saving when autoUpdate is false or no file was
        // initialized.
        if (!(autoUpdate && use_file_cfg))
            return string.Empty;

        return this.UpdateConfiguration();
    }

    /// <summary>
    /// Gets the strings CFG.
    /// </summary>
    public NLListString GetStringsCfg() {
        return nltc.GetStringsCfg();
    }

    public override string ToString() {
        return nltc.ToString();
    }

    public string ReadCfg(string key, string defaultValue = null) {
        return nltc.ReadCfg(key, defaultValue);
    }

    /// <summary>
    /// Rozparsuje (substring) hodnotu do daneho readPart a ukonceneho podla separatora.
    /// </summary>
    public string ReadCfgParts(string key, int readPart, char separator = ',', string defaultValue = null) {
        return nltc.ReadCfgParts(key, readPart, separator, defaultValue);
    }

    public int ReadCfgPartsInt(string key, int readPart, char separator = ',', int defaultValue = 0) {
        return nltc.ReadCfgPartsInt(key, readPart, separator, defaultValue);
    }

    public int ReadCfgInt(string key, int defaultValue = 0) {
        return nltc.ReadCfgInt(key, defaultValue);
    }

    public bool ReadCfgIntAsBool(string key, bool defaultValue = false) {
        return nltc.ReadCfgIntAsBool(key, defaultValue);
    }

    public double ReadCfgDouble(string key, double defaultValue = 0) {
        return nltc.ReadCfgDouble(key, defaultValue);
    }

    public float ReadCfgFloat(string key, float defaultValue = 0) {
        return nltc.ReadCfgFloat(key, defaultValue);
    }

    public bool HaveCfgKey(string key) {
        return nltc.HaveCfgKey(key);
    }

    /// <summary>
    /// Pridanie poznamky do configu
    /// </summary>
    public bool AddRemark(string rem, bool write_to_begin = false) {
        return nltc.AddRemark(rem, write_to_begin);
    }

    public bool RemoveKey(string key) {
        return nltc.RemoveKey(key);
    }

    public bool WriteCfg(string key, string val, bool writeQuotes) {
        return nltc.WriteCfg(key, val, writeQuotes);
    }

    public bool WriteCfg(string key, int val) {
        return this.WriteCfgInt(key, val);
    }

    public bool WriteCfg(string key, float val) {
        return this.WriteCfgFloat(key, val);
    }

    public bool WriteCfg(string key, double val) {
        return this.WriteCfgDouble(key, val);
    }

    public bool WriteBool(string key, bool val) {
        return this.WriteCfgBool(key, val);
    }

    public bool WriteCfgInt(string key, int val) {
        return this.WriteCfg(key, val.ToString(), false);
    }

    public bool WriteCfgFloat(string key, float val) {
        // Float and double values use the current culture's ToString without quotes, so 1.5 may be
        // written as 1,5 under a culture that uses a decimal comma.
        return this.WriteCfg(key, val.ToString(), false);
    }

    public bool WriteCfgDouble(string key, double val) {
        return this.WriteCfg(key, val.ToString(), false);
    }

    public bool WriteCfgBool(string key, bool val) {
        // Booleans are stored as the integer 1 or 0, not as true/false text.
        int n = val ? 1 : 0;
        return this.WriteCfgInt(key, n);
    }

    /// <summary>
    /// This is the default remark prefix, shared through SYMBOL_Remark and copied into each new
    /// instance's NLTextCfg.
    /// </summary>
    private static string __symbol_remark = ";";

} // class NLTextFileCfg
