using com.honeywell.usp.message.operations.database;
using System.Collections.Generic;

namespace UspStandardWeb.Models
{
    /// <summary>
    /// Class representing the request header for set device parameter request
    /// </summary>
    public class SetDeviceParameterRequestHeader
    {
        public string Token { get; set; }

        /// <summary>
        /// With IsSetForAll, Filter selects the devices as a group. Otherwise Devices lists them by
        /// product type and serial number.
        /// </summary>
        public bool IsSetForAll { get; set; }

        public List<Device> Devices { get; set; }

        /// <summary>
        /// Location and DeviceStatus are objects, so one omitted from the JSON binds as null rather
        /// than as an empty value.
        /// </summary>
        public Location Location { get; set; }

        public DeviceStatus DeviceStatus { get; set; }

        public string Filter { get; set; }

    }

    /// <summary>
    /// Class representing the device details
    /// </summary>
    public class Device
    {
        public int ProductType { get; set; }

        public string DeviceSerialNo { get; set; }
    }

    /// <summary>
    /// Class representing the updated location
    /// </summary>
    public class Location
    {
        public string LocationName { get; set; }

        public int LocationId { get; set; }
    }

    /// <summary>
    /// Class representing the updated device status
    /// </summary>
    public class DeviceStatus
    {
        public string StatusName { get; set; }

        public int StatusId { get; set; }
    }
}
