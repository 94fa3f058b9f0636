/*
 * Sends a latest-test report request through ApiPost, passing an optional token along, and returns
 * the typed response unchanged. Unlike the other handlers, it logs and then rethrows exceptions,
 * so callers must handle failures.
 */
using System;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetReport
    {
        public LastestTestReportResponse GetLastestTest(LastestTestReportRequest lastestTestReportRequest, string tokenValue = null)
        {
            try
            {
                // A null tokenValue is passed through as it is.
                return ApiPost.SendMessage<LastestTestReportRequest, LastestTestReportResponse>(lastestTestReportRequest, tokenValue);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetLastestTest", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetReport.cs", 26, "GetLastestTest Exception: " + ex.Message, "", Array.Empty<object>());
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }
    }
}
