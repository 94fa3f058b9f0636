using System;
using System.Collections.Generic;
using System.Web;

namespace UspStandardWeb.BusinessLayers.Utility
{
    public static class LanguageHelper
    {

        /// <summary>
        /// Copied once, when this class is first used, from the session's "CurrentResource"
        /// dictionary. Later session changes are not seen. Keys match regardless of case.
        /// </summary>
        static Dictionary<string, string> resources = new Dictionary<string, string>((Dictionary<string, string>)HttpContext.Current.Session["CurrentResource"], StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Spaces are stripped before lookup, so "Save File" finds "SaveFile". A missing key, a
        /// null value or any error returns the key unchanged.
        /// </summary>
        public static string GetValue(this string key)
        {
            try
            {
                string keyValue = key.Replace(" ", "");
                return (resources[keyValue] ?? key);
            }
            catch (Exception)
            {
                return key;
            }
        }

        public static string GetByKey(string key)
        {
            try
            {
                string keyValue = key.Replace(" ", "");
                if (resources == null)
                    return key;
                return (resources[keyValue] ?? key);
            }
            catch (Exception)
            {
                return key;
            }
        }
    }
}
