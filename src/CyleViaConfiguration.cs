/*
 * Reads typed values from the application's appSettings through AppSettingsReader and returns a
 * caller-given or fixed default whenever the lookup or the conversion throws. Each one-argument
 * getter delegates to its two-argument form. Every failure is recorded in the shared static
 * LastException and is not passed on to the caller.
 */
namespace ZalviTo;

using System;
using System.Configuration;

/// <summary>
/// 2009-12-29 - Class - Config configuration from .exe.config file and its keys
///  - but only for .exe, not for web...
/// </summary>
public class CyleViaConfiguration {

    /// <summary>
    /// 2014-04-25 - Prvnotni verze .exe.config reader-a
    /// </summary>
    static public string GetKey(string key) {
        return GetKey(key, string.Empty);
    }

    /// <summary>
    /// This field is shared by all getters and all callers. It holds the most recent exception from
    /// any read, and a later successful read does not clear it, so a non-null value does not mean
    /// the last call failed.
    /// </summary>
    public static Exception LastException = null;

    static public string GetKey(string key, string defaultVal) {
        string ret = defaultVal;

        try {
            AppSettingsReader settingsReader = new AppSettingsReader();
            // AppSettingsReader throws when the key is missing or the value cannot be converted,
            // and the default then stays in ret.
            ret = (string)settingsReader.GetValue(key, typeof(string));
        } catch (Exception e) {
            LastException = e;
        }

        return ret;
    }

    static public int GetKeyInt(string key) {
        return GetKeyInt(key, int.MinValue);
    }

    static public int GetKeyInt(string key, int defaultVal) {
        int ret = defaultVal;

        try {
            AppSettingsReader settingsReader = new AppSettingsReader();
            ret = (int)settingsReader.GetValue(key, typeof(int));
        } catch (Exception e) {
            LastException = e;
        }

        return ret;
    }

    static public bool GetKeyBool(string key) {
        return GetKeyBool(key, false);
    }

    static public bool GetKeyBool(string key, bool defaultVal) {
        bool ret = defaultVal;

        try {
            AppSettingsReader settingsReader = new AppSettingsReader();
            ret = (bool)settingsReader.GetValue(key, typeof(Boolean));
        } catch (Exception e) {
            LastException = e;
        }

        return ret;
    }
} // class
