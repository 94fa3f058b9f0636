/*
 * Holds a process-wide KeepMeSignIn flag and finds the machine's first IPv4 address.
 */
using log4net;
using System;
using System.Linq;
using System.Net;
namespace UspStandardWeb.BusinessLayers.Utility
{
    public class SafetySuiteHelper
    {
        /// <summary>
        /// Static, so one value is shared by every request in the application.
        /// </summary>
        public static bool KeepMeSignIn;
        public static string GetLocalIpAddress()
        {
            try
            {
                var ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                     .FirstOrDefault(item => item.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                if (ipAddress != null)
                    return ipAddress.ToString();
            }
            catch (Exception)
            {
            }
            // Reached when no IPv4 address exists or when the DNS lookup throws, and both cases
            // give an empty string.
            return string.Empty;
        }
    }
}
