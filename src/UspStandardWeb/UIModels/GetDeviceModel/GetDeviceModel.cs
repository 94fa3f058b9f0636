/*
 * Declares request shapes for device configuration and event-history queries. The four event
 * queries all carry serial number, product type, 64-bit start and stop times, a total-count flag,
 * StartIndex and RequiredCount. They differ only in their extra members, such as filter lists,
 * TimeZone and EventTime. Member names are the serialized field names, so renaming one changes the
 * payload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UspStandardWeb.UIModels.GetDeviceModel
{
    /// <summary>
    /// Identifies one device by serial number, product type, product id and model number, and also
    /// carries firmware version, product name and a numeric DeviceCategory.
    /// </summary>
    [DataContract]
    public class GetDeviceConfigurationModel
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public Int32 ProductType { get; set; }
        [DataMember]
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// The snake-case names product_id and model_number are serialized exactly as spelled,
        /// unlike ProductId in the other models.
        /// </summary>
        [DataMember]
        public Int64 product_id { get; set; }
        [DataMember]
        public string model_number { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public int DeviceCategory { get; set; }
    }

    /// <summary>
    /// GetDeviceConfigurationHistoryApi takes it and reads none of it.
    /// </summary>
    public class GetDeviceConfigurationHistoryModel
    {
    }

    /// <summary>
    /// Adds TimeZone and EventTime to the shared query members but has no filter lists.
    /// </summary>
    public class GetSessionLogsModel
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public Int32 ProductType { get; set; }
        [DataMember]
        public Int64 StartTime { get; set; }
        [DataMember]
        public Int64 StopTime { get; set; }
        [DataMember]
        public bool IsRequireTotalCount { get; set; }
        [DataMember]
        public int StartIndex { get; set; }
        [DataMember]
        public int RequiredCount { get; set; }
        [DataMember]
        public int TimeZone { get; set; }
        [DataMember]
        public int EventTime { get; set; }
    }

    /// <summary>
    /// Three filter lists narrow the query, and a list missing from the payload stays null rather
    /// than empty, so readers must check for null.
    /// </summary>
    public class GetSessionsOfEventsModel
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public Int32 ProductType { get; set; }
        [DataMember]
        public Int64 StartTime { get; set; }
        [DataMember]
        public Int64 StopTime { get; set; }
        [DataMember]
        public bool IsRequireTotalCount { get; set; }
        [DataMember]
        public int StartIndex { get; set; }
        [DataMember]
        public int RequiredCount { get; set; }
        /// <summary>
        /// Event types and alarm statuses are int codes, while workers are strings.
        /// </summary>
        [DataMember]
        public List<int> DeviceHistoryEventType { get; set; }
        [DataMember]
        public List<int> AlarmStatus { get; set; }
        [DataMember]
        public List<string> Worker { get; set; }
        [DataMember]
        public int TimeZone { get; set; }
    }

    /// <summary>
    /// Has exactly the same members as GetSessionsOfEventsModel, so both accept one payload shape.
    /// </summary>
    public class GetSummaryOfEventsModel
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public Int32 ProductType { get; set; }
        [DataMember]
        public Int64 StartTime { get; set; }
        [DataMember]
        public Int64 StopTime { get; set; }
        [DataMember]
        public bool IsRequireTotalCount { get; set; }
        [DataMember]
        public int StartIndex { get; set; }
        [DataMember]
        public int RequiredCount { get; set; }
        [DataMember]
        public List<int> DeviceHistoryEventType { get; set; }
        [DataMember]
        public List<int> AlarmStatus { get; set; }
        [DataMember]
        public List<string> Worker { get; set; }
        [DataMember]
        public int TimeZone { get; set; }
    }

    /// <summary>
    /// Carries only the shared query members, with no filter lists and no TimeZone.
    /// </summary>
    public class GetValidFiltersOfEventModel
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public Int32 ProductType { get; set; }
        [DataMember]
        public Int64 StartTime { get; set; }
        [DataMember]
        public Int64 StopTime { get; set; }
        [DataMember]
        public bool IsRequireTotalCount { get; set; }
        [DataMember]
        public int StartIndex { get; set; }
        [DataMember]
        public int RequiredCount { get; set; }
    }
}
