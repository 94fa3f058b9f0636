/*
 * Request payloads for reading and updating one device's bump or calibration details, with the
 * device identified by serial number, product id, name, type and model. The update adds a test
 * type and a list of per-sensor entries.
 */
using System.Collections.Generic;

namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a GetBumpCalDetailsRequest class
    /// </summary>
    public class GetBumpCalDetailsRequest
    {
        public string Token { get; set; }

        public string SerialNumber { get; set; }

        public long ProductId { get; set; }

        public string ProductName { get; set; }

        public int ProductType { get; set; }

        public string ModelName { get; set; }
    }

    /// <summary>
    /// Represents a UpdateBumpCalDetailsRequest class
    /// </summary>
    public class UpdateBumpCalDetailsRequest
    {
        public string Token { get; set; }

        public string SerialNumber { get; set; }

        public long ProductId { get; set; }

        public string ProductName { get; set; }

        public int ProductType { get; set; }

        public string ModelName { get; set; }

        public int TestType { get; set; }

        /// <summary>
        /// Null when the payload omits it, since no default list is created.
        /// </summary>
        public List<SensorDetail> SensorDetails { get; set; }
    }
    
    /// <summary>
    /// Represents a SensorDetail class
    /// </summary>
    public class SensorDetail
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Value and Threshold are strings, so any numeric comparison must parse them first.
        /// </summary>
        public string Value { get; set; }
        public string Threshold { get; set; }
    }
}
