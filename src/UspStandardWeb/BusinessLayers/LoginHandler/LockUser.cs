using System;
using System.Collections.Generic;

namespace UspStandardWeb.BusinessLayers.LoginHandler
{
    public class LockUser
    {
        /// <summary>
        /// When each locked user (lower-case id) was locked; CheckLock unlocks after 15 minutes.
        /// </summary>
        public static List<KeyValuePair<string, DateTime>> CheckTime = new List<KeyValuePair<string, DateTime>>();

        public string User_Id { get; set; }
    }

    public class LockUserApi
    {
        /// <summary>
        /// Locks the user from now on and returns the lock time.
        /// </summary>
        public string lockuser(LockUser lockUser)
        {
            DateTime now = DateTime.Now;
            lock (LockUser.CheckTime)
            {
                LockUser.CheckTime.Add(new KeyValuePair<string, DateTime>(lockUser.User_Id.ToLower(), now));
            }
            return Convert.ToString(now);
        }
    }
}
