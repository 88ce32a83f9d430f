/*
 * Keeps key/value configuration in an NLListNames collection that is loaded from one file and
 * saved back to it, as XML or binary depending on the flag given at construction. SetValue changes
 * the list and sets the changed flag. SaveCfg writes the file only while that flag is set and
 * clears it afterwards, and Close just calls SaveCfg.
 */
namespace ZalviTo;

using System;
using System.Runtime.Serialization.Formatters;
using System.IO;

/// <summary>
/// 2011-09-23 - Class - Configuration actions with Hash table / or NLListNames
/// </summary>
[Serializable]
public class NLFileCfg {

    NLListNames list;
    string file;

    bool xmlSave = false;
    bool changed = false;

    // 2020-02-20
    public NLFileCfg(string folder, string fileName, bool saveAsXml) : this(Path.Combine(folder, fileName), saveAsXml) { }

    public NLFileCfg(string fileName, bool saveAsXml) {
        // A relative name is resolved against the current directory once, here, so a later change
        // of working directory does not move the file.
        if (!NLTexts.IsCompletePath(fileName) && !Path.IsPathRooted(fileName))
            fileName = NLTexts.PathCombine(Environment.CurrentDirectory, fileName);

        file = fileName;
        xmlSave = saveAsXml;

        if (File.Exists(file)) {
            if (xmlSave)
                list = (NLListNames)NLFiles.LoadXmlFile(file, FormatterAssemblyStyle.Simple, TypeFilterLevel.Low);
            else
                list = (NLListNames)NLFiles.LoadBinaryFile(file);
        } else {
            // When the file is absent, an empty list is started and marked changed, so the first
            // SaveCfg creates the file even if no value was set.
            list = new NLListNames();
            changed = true;
        }
    }

    /// <summary>
    /// Set value string and mark as changed
    /// </summary>
    public void SetValue(string key, string val) {
        if (list.ContainsId(key))
            list.SetItem(key, val);
        else
            list.Add(key, val);

        changed = true;
    }

    /// <summary>
    /// Get config value
    /// </summary>
    public string GetValue(string key, string defaultVal) {
        if (!list.ContainsId(key)) return defaultVal;
        return list[key].ToString();
    }

    public string GetValue(string key) {
        return GetValue(key, string.Empty);
    }

    /// <summary>
    /// Save cfg to file.
    /// </summary>
    public void SaveCfg() {
        // With nothing changed since the last save or load, no write happens.
        if (!changed) return;

        if (xmlSave)
            NLFiles.SaveXmlFile(file, list, FormatterAssemblyStyle.Simple, TypeFilterLevel.Low);
        else
            NLFiles.SaveBinaryFile(file, list, FormatterAssemblyStyle.Simple, TypeFilterLevel.Low);

        changed = false;
    }

    public void Close() {
        this.SaveCfg();
    }
} // end NLFileCfg
