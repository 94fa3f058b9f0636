/*
 * Data contract naming a device for an event download by serial number, product id and product
 * name.
 */
using System.Runtime.Serialization;

namespace WebRole1.UIModels.GetDeviceModel
{
    [DataContract]
    public  class DownloadDeviceEventModel
    {
        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public long ProductId { get; set; }

        [DataMember]
        public string ProductName { get; set; }
    }
}
