/*
 * Data contract requesting one page of a device's events: serial number and product type, plus
 * start index, page size and total-count flag.
 */
using System.Runtime.Serialization;

namespace WebRole1.UIModels.GetDeviceModel
{
    [DataContract]
    public class GetDeviceEventModel
    {

        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public int ProductType { get; set; }
        [DataMember]
        public int StartIndex { get; set; }
        [DataMember]
        public bool IsRequireTotalCount { get; set; }
        [DataMember]
        public int RequiredCount { get; set; }

    }
}
