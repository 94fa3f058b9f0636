/*
 * Reads the application service base URL and a readiness flag from the ini configuration. When the
 * read throws, fixed fallbacks are used instead. Callers append a path segment to GetUrl's result,
 * so the URL must end with a slash, as the fallback does.
 */
using System;
using System.Web;
using System.Web.Mvc;
using com.honeywell.usp.Fog.IniConfig;
namespace WebApplication.Utilities
{
    public class ApiHost
    {
        public string GetUrl()
        {
            string url = "";

            try
            {
                IniUtil.GetKey(CommonConstants.guid, CommonConstants.iniFilePath, CommonConstants.iniFileSotera, CommonConstants.iniFileApiService, ref url, "");
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                return "https://localhost:9100/SafetySuiteDC/AppService/";
            }

            // An empty value from the ini is handled like a missing key and replaced by the same
            // fallback that an exception produces.
            if (url == "" || url == null)
            {
                
                url = "https://localhost:9100/SafetySuiteDC/AppService/";
            }

            return url;
        }

        public string checkAppservice()
        {
            string appReady = "";

            try
            {
                IniUtil.GetKey(CommonConstants.guid, CommonConstants.iniFilePath, CommonConstants.iniFileSotera, "AppServiceReady", ref appReady, "");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // On failure this returns "0". A missing key returns the empty string that GetKey
                // leaves in appReady, not "0".
                return "0";
            }

            return appReady;
        }
    }
}
