/*
 * Data contract carrying only a UserId, used here as the request for user lookup, existence checks
 * and deletion.
 */
using System.Runtime.Serialization;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.user;

namespace WebRole1.UIModels.CommonUIModel
{
  [DataContract]
  public class CommonModel
  {
    [DataMember]
    public string UserId { get; set; }
  }
}
