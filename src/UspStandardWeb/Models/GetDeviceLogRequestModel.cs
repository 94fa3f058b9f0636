/*
 * Payloads for fetching and exporting device logs. A fetch names devices individually or sets
 * GetDeviceLogForAll with a filter string. An export carries a log type, an ExportDeviceLogType, a
 * folder and per-device filters with a log date.
 */
using System.Collections.Generic;

namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a DeviceInfo class
    /// </summary>
    public class DeviceInfo
    {
        public string SerialNumber { get; set; }

        public int ProductType { get; set; }
    }

    /// <summary>
    /// Represents a DeviceLogRequestHeader class
    /// </summary>
    public class DeviceLogRequestHeader
    {
        public string Token { get; set; }

        public bool GetDeviceLogForAll { get; set; }

        /// <summary>
        /// Null when omitted, since no default list is created.
        /// </summary>
        public List<DeviceLogRequest> DeviceLogRequests { get; set; }

        public string Filter { get; set; }
    }

    public class DeviceLogRequest
    {
        public string SerialNumber { get; set; }

        /// <summary>
        /// An int here, whereas the other device request types in these models use long for
        /// ProductId.
        /// </summary>
        public int ProductId { get; set; }

        public string ProductName { get; set; }

        public int ProductType { get; set; }

        public string ModelName { get; set; }
    }
    /// <summary>
    /// Represents a DeviceLogExportRequest class
    /// </summary>
    public class DeviceLogExportRequest
    {
        public string Token { get; set; }

        public string LogType { get; set; }

        public ExportDeviceLogType ExportType { get; set; }

        public string FolderLocation { get; set; }

        /// <summary>
        /// Filter is a list of per-device entries, while AppliedFilter is a separate single string.
        /// </summary>
        public List<DeviceLogExportFilter> Filter { get; set; }

        public string AppliedFilter { get; set; }
    }

    /// <summary>
    /// Represents a DeviceLogExportFilter class
    /// </summary>
    public class DeviceLogExportFilter
    {
        public string DeviceSerialNumber { get; set; }

        public long LogDate { get; set; }

        public ExportDeviceLogFor ExportDeviceLogFor { get; set; }
    }

}
