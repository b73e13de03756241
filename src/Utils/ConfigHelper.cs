/*
 * Reads appSettings values through ConfigurationManager and converts them. It falls back to a
 * default when a key is missing or its value does not parse.
 */
using System;
using System.Configuration;

namespace jalvivik.client.Utils
{
    public static class ConfigHelper
    {
        /// <summary>
        /// Returns the fallback both when the key is absent and when reading the settings throws.
        /// </summary>
        public static string GetConfig(string key, string value)
        {
            string v = null;
            try
            {
                v = ConfigurationManager.AppSettings[key];
            }
            catch
            {
                return value;
            }
            if (v == null)
            {
                return value;
            }
            return v;
        }

        public static string GetConfig(string key)
        {
            return GetConfig(key, null);
        }

        /// <summary>
        /// Gives false for a missing, empty or unparseable value. bool.Parse accepts true or false
        /// in any letter case.
        /// </summary>
        public static bool GetConfigBool(string key)
        {
            bool state = false;
            string value = GetConfig(key);
            if (value != null && string.Empty != value)
            {
                try
                {
                    state = bool.Parse(value);
                }
                catch (FormatException){}
            }
            return state;
        }

        public static bool GetConfigBool(string key, bool defaultValue)
        {
            string str = GetConfig(key);
            if (string.IsNullOrEmpty(str))
            {
                return defaultValue;
            }
            bool result;
            if (bool.TryParse(str, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// A missing key passes null to int.Parse, which throws. That case, like out-of-range or
        /// non-numeric text, returns defaultValue.
        /// </summary>
        public static int GetConfigInt(string key, int defaultValue)
        {
            string v = GetConfig(key);
            try
            {
                return int.Parse(v);
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
