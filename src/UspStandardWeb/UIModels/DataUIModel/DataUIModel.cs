/*
 * Declares data-contract types for device lists and a page lookup. Each DataMember property is
 * serialized under its own property name, so renaming a property changes the field name clients
 * send and receive.
 */
using System;
using System.Runtime.Serialization;

namespace UspStandardWeb.UIModels.DataUIModel
{
    /// <summary>
    /// Carries one device's serial number, product id and name, model name and numeric product
    /// type, along with an Archived flag.
    /// </summary>
    [DataContract]
    public class ArchiveDevice
    {
        [DataMember]
        public Boolean Archived { get; set; }
        [DataMember]
        public string SerialNo { get; set; }
        [DataMember]
        public Int64 ProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ModelName { get; set; }
        [DataMember]
        public Int32 ProductType { get; set; }
    }

    /// <summary>
    /// Carries one device together with a user name and an assign flag.
    /// </summary>
    [DataContract]
    public class AssignedDeviceModel
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public Int64 ProductId { get; set; }
        [DataMember]
        public string ModelNumber { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string UserName { get; set; }
        /// <summary>
        /// The lowercase name assign is the serialized field name, so payloads must spell it
        /// exactly that way.
        /// </summary>
        [DataMember]
        public Boolean assign { get; set; }
        [DataMember]
        public Int32 ProductType { get; set; }
    }

    /// <summary>
    /// Holds only a user name and a page name.
    /// </summary>
    [DataContract]
    public class GetColumns
    {
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string PageName { get; set; }

    }
}
