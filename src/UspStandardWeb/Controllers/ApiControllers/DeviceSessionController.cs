/*
 * Tracks a per-device operation flag in the user's session, keyed by the posted data with a fixed
 * prefix. setsession marks the key as "Processing", setCompletesession clears it, and checksession
 * reports the current value. Failures are logged and answered with null.
 */
using com.honeywell.usp.common.applicationlogger;
using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Web.Mvc;
using log4net;


namespace UspStandardWeb.Controllers.ApiControllers
{
    
    public class DeviceSessionController : Controller
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string DeviceKeyPrefix = "DeviceOperation:";
        public string processing = "Processing";

        private static string DeviceKey(string data)
        {
            // A null data value maps to the same key as an empty string.
            return DeviceKeyPrefix + (data ?? "");
        }
        [HttpPost]
        public String setsession(string data)
        {
            try
            {
                // The stored value is whatever the public processing field holds at the time of
                // the call.
                Session[DeviceKey(data)] = processing;

                return data;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"setsession Exception: {ex.Message}");
            }
            return null;
        }

        [HttpPost]
        public String setCompletesession(string data)
        {
            try
            {
                Session[DeviceKey(data)] = null;

                return "";
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"setCompletesession Exception: {ex.Message}");
            }
            return null;
        }

        [HttpPost]
        public String checksession(string data)
        {
            try
            {
            // A null result covers both a key that was never set and one that setCompletesession
            // has cleared.
            if (Session[DeviceKey(data)] != null)
            {
                return Convert.ToString(Session[DeviceKey(data)]);
            }
            else
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"checksession Exception: {ex.Message}");
            }
            return null;
        }
    }
}
