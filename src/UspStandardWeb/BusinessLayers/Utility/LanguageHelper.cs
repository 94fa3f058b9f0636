/*
 * Looks up localized strings by key in a dictionary kept in the web session, and falls back to the
 * key itself whenever no value can be found.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace UspStandardWeb.BusinessLayers.Utility
{
    public static class LanguageHelper
    {

        /// <summary>
        /// The current session's "CurrentResource" dictionary, with keys that match regardless of
        /// case. The case-insensitive copy is made once and kept in the session in its place.
        /// </summary>
        static Dictionary<string, string> resources
        {
            get
            {
                var current = (Dictionary<string, string>)HttpContext.Current.Session["CurrentResource"];
                // If the session holds no CurrentResource entry, the cast yields null and this
                // line throws NullReferenceException. Both lookup methods catch it and return the
                // key.
                if (current.Comparer != StringComparer.OrdinalIgnoreCase)
                {
                    current = new Dictionary<string, string>(current, StringComparer.OrdinalIgnoreCase);
                    HttpContext.Current.Session["CurrentResource"] = current;
                }
                return current;
            }
        }

        public static string GetValue(this string key)
        {
            try
            {
                // Spaces are removed before the lookup, so "Save File" and "savefile" both find an
                // entry named SaveFile. A missing key throws KeyNotFoundException, and the catch
                // returns the caller's original, unstripped text.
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
