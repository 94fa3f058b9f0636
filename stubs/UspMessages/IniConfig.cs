// Stand-in for the maker's INI settings reader (com.*.usp.Fog.IniConfig), which no registry serves.
// It reads the plain INI file that ships with the web app under App_Data.
using System;
using System.IO;

namespace com.honeywell.usp.Fog.IniConfig
{
    public static class CommonConstants
    {
        public static string guid = "{6F1B7C2E-5A43-4D8B-9E2F-0C7A1D3B4E55}";
        public static string iniFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "UspSettings.ini");
        public static string iniFileSotera = "Sotera";
        public static string iniFileApiService = "ApiService";
    }

    public static class IniUtil
    {
        /// <summary>
        /// Reads key from [section] of the INI file at path into value; value is defaultValue when
        /// the file, section or key is missing.
        /// </summary>
        public static void GetKey(string guid, string path, string section, string key, ref string value, string defaultValue)
        {
            value = defaultValue;
            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    value = line.Substring(eq + 1).Trim();
                    return;
                }
            }
        }
    }
}
