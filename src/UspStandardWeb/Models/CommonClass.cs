using System;
using System.Linq;
using System.Web;
using WebRole1.UIModels.DataUIModel;

namespace UspStandardWeb.Models
{
    public class CommonClass
    {
        public string Decodebase64(string data)
        {
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data));
        }

        /// <summary>
        /// longdate is in Unix seconds. For example, 86400 gives 2 Jan 1970 00:00 UTC, which is
        /// then shifted to the server's local zone.
        /// </summary>
        public DateTime convertLongToDate(long longdate)
        {
            DateTime dtOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dtOrigin = dtOrigin.AddSeconds(longdate); //We need to add the seconds from the current datetime
            DateTime dateTime = dtOrigin.ToLocalTime(); // And we need the date to be in local format.
            return dateTime;
        }

        public string convertLongToLocalDate(long longdate, string format = "")
        {
            // Zero or negative input yields "N/A" instead of a date. An empty format gives the
            // default date string.
            if (longdate > 0)
            {
                DateTime dtOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dtOrigin = dtOrigin.AddSeconds(longdate); //We need to add the seconds from the current datetime
                DateTime dateTime = dtOrigin.ToLocalTime(); // And we need the date to be in local format.
                return dateTime.ToString(format);
            }
            return "N/A";

        }

        /// <summary>
        /// Returns milliseconds, not seconds, counted from the epoch taken in local time. One
        /// minute past the epoch gives 60000.
        /// </summary>
        public long convertDateToLong(DateTime dateTime)
        {
            long ticks = dateTime.Ticks;
            long ticks1970 = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime()).Ticks;
            long delta = (ticks - ticks1970) / TimeSpan.TicksPerMillisecond;
            return delta;
        }

        /// <summary>
        /// Hours do not wrap at 24. For example, 3725 gives 01h:02m:05s and 90000 gives
        /// 25h:00m:00s.
        /// </summary>
        public string HHMMSS(long seconds)
        {
            return string.Format("{0:00}h:{1:00}m:{2:00}s", seconds / 3600, (seconds / 60) % 60, seconds % 60);
        }
    }
}
