using System;
using System.Web;
using System.Web.UI;
using System.Collections.Specialized;
using System.Web.Configuration;

namespace ZalviTo
{
    /// <summary>
    /// Načte hodnotu AppSettings v Configu. Pokud nenajde, tak default hodnotou
    /// </summary>
    public class NLWebConfiguration
    {
        public static bool ReadSettings(NameValueCollection settings, string key, bool defaultValue)
        {
            return (bool)ReadSettings(settings, key, (object)defaultValue);
        }       
        public static int ReadSettings(NameValueCollection settings, string key, int defaultValue)
        {
            return (int)ReadSettings(settings, key, (object)defaultValue);
        }
        public static byte ReadSettings(NameValueCollection settings, string key, byte defaultValue)
        {
            return (byte)ReadSettings(settings, key, (object)defaultValue);
        }
        public static long ReadSettings(NameValueCollection settings, string key, long defaultValue)
        {
            return (long)ReadSettings(settings, key, (object)defaultValue);
        }
        public static string ReadSettings(NameValueCollection settings, string key, string defaultValue)
        {
            return (string)ReadSettings(settings, key, (object)defaultValue);
        }
        public static decimal ReadSettings(NameValueCollection settings, string key, decimal defaultValue)
        {
            return (decimal)ReadSettings(settings, key, (object)defaultValue);
        }
        public static float ReadSettings(NameValueCollection settings, string key, float defaultValue)
        {
            return (float)ReadSettings(settings, key, (object)defaultValue);
        }
        /// <summary>
        /// Converts to the runtime type of defaultValue, so the typed overloads' casts always hold.
        /// A missing key or a failed conversion yields the default.
        /// </summary>
        public static object ReadSettings(NameValueCollection settings, string key, object defaultValue)
        {
            try
            {
                object result = settings[key];

                if (result != null)
                    result = Convert.ChangeType(result, defaultValue.GetType());

                return (result != null) ? result : defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// defaultValue is converted to id's type first. When id differs from it, id is returned
        /// without reading settings, and any failure also returns id.
        /// </summary>
        public static object ReadSettings(object id, NameValueCollection settings, string key, object defaultValue)
        {
            try
            {
                defaultValue = Convert.ChangeType(defaultValue, id.GetType());
                if (id.GetHashCode() != defaultValue.GetHashCode())
                    return id;

                return ReadSettings(settings, key, defaultValue);
            }
            catch
            {
                return id;
            }
        }
        






    }
}
