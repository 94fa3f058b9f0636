using System;
using System.Collections.Generic;
using System.Web;

namespace UspStandardWeb.BusinessLayers.Utility
{
    public static class LanguageHelper
    {

        /// <summary>
        /// Copied on each use from the current session's "CurrentResource"
        /// dictionary. Keys match regardless of case.
        /// </summary>
        static Dictionary<string, string> resources { get { return new Dictionary<string, string>((Dictionary<string, string>)HttpContext.Current.Session["CurrentResource"], StringComparer.OrdinalIgnoreCase); } }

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
