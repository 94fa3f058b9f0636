/*
 * Data contract requesting one page of a device's test results, selected by serial number, product
 * type and a testtype value, with start index, page size and total-count flag.
 */
using System.Runtime.Serialization;
using WebRole1.UIModels.UserUIModel;

namespace WebRole1.UIModels.GetDeviceModel
{
    [DataContract]
    public class GetDeviceTestResultModel
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public testtype TestType { get; set; }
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
