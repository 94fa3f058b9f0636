// Stand-in for the maker's logging library (com.*.usp.common.applicationlogger), which no registry
// serves: the LogEntry/LogError/SetSystemSettings forms the web code calls, written through log4net.
using System;
using System.Linq;
using log4net;
using com.honeywell.usp.message.models.systemsettings;

namespace com.honeywell.usp.common.applicationlogger
{
    public enum LogLevel
    {
        All, Verbose, Debug, DEBUG, INFORMATION, SUCCESS, WARN, Error, ERROR, ErrorLog, Exception, EXCEPTION,
        Critical, CRITICAL, Fatal, FATAL, HighestLevelError, ERROR_INT
    }

    public class ApplicationLogger
    {
        private static readonly ILog log = LogManager.GetLogger("ApplicationLogger");

        public static ApplicationLogger Instance { get; } = new ApplicationLogger();

        /// <summary>The application name and system details stamped on every entry.</summary>
        public string ApplicationName { get; private set; } = "";
        public SystemDetails SystemDetails { get; private set; }

        public void SetSystemSettings(string user, string password, bool remote, string server, string applicationName, SystemDetails systemDetails)
        {
            ApplicationName = applicationName;
            SystemDetails = systemDetails;
            log.Info("System settings set for " + applicationName + " on " + (systemDetails == null ? "" : systemDetails.ComputerName));
        }

        public void LogEntry(LogLevel level, string message)
        {
            LogEntry(level, null, message);
        }

        public void LogEntry(LogLevel level, Exception exception, string message)
        {
            string text = "[" + ApplicationName + "] " + message;
            switch (level)
            {
                case LogLevel.All:
                case LogLevel.Verbose:
                case LogLevel.Debug:
                case LogLevel.DEBUG:
                    log.Debug(text, exception);
                    break;
                case LogLevel.INFORMATION:
                case LogLevel.SUCCESS:
                    log.Info(text, exception);
                    break;
                case LogLevel.WARN:
                    log.Warn(text, exception);
                    break;
                case LogLevel.Critical:
                case LogLevel.CRITICAL:
                case LogLevel.Fatal:
                case LogLevel.FATAL:
                case LogLevel.HighestLevelError:
                    log.Fatal(text, exception);
                    break;
                default:
                    log.Error(text, exception);
                    break;
            }
        }

        public void LogEntry(LogLevel level, Exception exception, int errorCode, string userName, string method,
            string file, int line, string message, string details = "", params object[] args)
        {
            string text = message;
            if (args != null && args.Length > 0)
            {
                text += " (" + string.Join(", ", args.Select(a => Convert.ToString(a))) + ")";
            }
            LogEntry(level, exception, method + ": " + text + (string.IsNullOrEmpty(details) ? "" : " " + details));
        }

        public void LogError(string message)
        {
            LogEntry(LogLevel.ERROR, null, message);
        }
    }
}
