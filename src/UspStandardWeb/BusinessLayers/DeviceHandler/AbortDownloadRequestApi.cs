/*
 * Asks the backend, through ApiPost.SendMessage, to cancel an earlier message named by its GUID.
 * Unlike the sibling wrappers, it returns the CommonResponse as is rather than converting it to
 * JSON. Any exception is logged and turns into a null result, so callers must treat null as "no
 * answer".
 */
using System;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.devicemanagement;
using WebApplication.Utilities;
using com.honeywell.usp.message.models.common;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class AbortDownloadRequestApi
    {
        private static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// operation defaults to an empty string, so a caller that passes only the GUID sends a
        /// CancelRequest whose Operation is "".
        /// </summary>
        public CommonResponse AbortDownloadRequest(string guid, string operation = "")
        {
            try
            {
                var cancelRequest = new CancelRequest()
                {
                    Operation = operation,
                    MessageGUID = guid

                };
                var response = ApiPost.SendMessage<CancelRequest, CommonResponse>(cancelRequest);
                return response;
            }
            catch (System.Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "AbortDownloadRequest", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\AbortDownloadRequestApi.cs", 30, string.Format("AbortDownloadRequest  Exception: {0}", ex.Message), string.Empty);
            }
            return null;

        }

    }
}
