/*
 * Describes a data export: data type, start and end as longs, result path, time-zone integer, a
 * device list or an export-all flag, a filter string and a period in days.
 */
using com.honeywell.usp.message.operations.database;
using System;
using System.Collections.Generic;
using System.Web;

namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a ExportDataRequest class
    /// </summary>
    public class ExportDataRequest
    {
        public string DataType { get; set; }

        public long StartDate { get; set; }

        public long EndDate { get; set; }

        public string ResultPath { get; set; }

        public int TimeZone { get; set; }

        /// <summary>
        /// Null when omitted; no default list is created.
        /// </summary>
        public List<ExportDeviceInfo> DeviceList { get; set; }

        public bool IsToExportAllDevices { get; set; }

        public string Filter { get; set; }

        public int PeriodInDays { get; set; }
    }
}
