/*
 * Data contract holding only paging values: a start index, a requested item count and whether a
 * total count is wanted.
 */
using System.Runtime.Serialization;
using System.Web;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.models.common;


namespace WebRole1.UIModels.GetDeviceModel
{
  [DataContract]
  public class DeviceDetailModel
  {

    [DataMember]
    public int StartIndex { get; set; }
    [DataMember]
    public bool IsRequireTotalCount { get; set; }
    [DataMember]
    public int RequiredCount { get; set; }
  }
}
