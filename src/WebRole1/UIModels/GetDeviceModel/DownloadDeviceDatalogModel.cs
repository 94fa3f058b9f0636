/*
 * Data contract naming one device's datalog by serial number, product id, name and type, with
 * paging fields.
 */
using System.Runtime.Serialization;

namespace WebRole1.UIModels.GetDeviceModel
{
    [DataContract]
  public  class DownloadDeviceDatalogModel
    {
        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public long ProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public int ProductType { get; set; }
        /// <summary>
        /// Members without a DataMember Name keep their own names, so startIndex and the lower-case
        /// fields below are serialized in lower camel case.
        /// </summary>
        [DataMember]
        public int startIndex { get; set; }
        [DataMember]
        public string modelname { get; set; }
        [DataMember]
        public bool isRequiredTotalCount { get; set; }
        [DataMember]
        public int totalCount { get; set; }
    }
}
