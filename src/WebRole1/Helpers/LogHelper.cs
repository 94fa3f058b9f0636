using System;
using log4net;

namespace WebRole1.Helpers
{
    public static class LogHelper
    {
        /// <summary>
        /// Logs a caught exception with its message as an error.
        /// </summary>
        public static void LoggEntry(this ILog logger, Exception exception, string message)
        {
            logger.Error(message, exception);
        }
    }
}
