/*
 * Data contract that bundles inventory query inputs. These are paging fields, ordering by a string
 * with IsAsc, list filters, From/To pairs of long bounds, and refresh and subnet-scan flags with
 * their string lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WebRole1.UIModels.DataUIModel
{
  [DataContract]
  public class InventoryDetail
  {
    /// <summary>
    /// StartIndex, IsRequireTotalCount and RequiredCount match the paging fields that
    /// GetUserListApi copies into a BasicQueryCondition.
    /// </summary>
    [DataMember]
    public int StartIndex { get; set; }

    [DataMember]
    public bool IsRequireTotalCount { get; set; }

    [DataMember]
    public int RequiredCount { get; set; }

    /// <summary>
    /// OrderBy is a plain string here, whereas UserDetailModel orders by a UserListOrderByOption
    /// value.
    /// </summary>
    [DataMember]
    public string OrderBy { get; set; }

    [DataMember]
    public bool IsAsc { get; set; }

    [DataMember]
    public int ConnectedStatus { get; set; }
    [DataMember]
    public bool IsArchive { get; set; }
    [DataMember]

    public bool NewlyAdded { get; set; }

    [DataMember]
    public List<string> SerialNo { get; set; }
    [DataMember]
    public List<string> AssignedTo { get; set; }
  
    /// <summary>
    /// Each From/To pair is a pair of long bounds, and this class does not check that From is not
    /// after To.
    /// </summary>
    [DataMember]
    public long LastFrom { get; set; }
    [DataMember]
    public long LastTo { get; set; }
    [DataMember]
    public long FirstFrom { get; set; }
    [DataMember]
    public long FirstTo { get; set; }
    [DataMember]
    public List<int> DeviceCategory { get; set; }
    [DataMember]
    public List<string> ProductName { get; set; }
    [DataMember]
    public int ProductType { get; set; }

    [DataMember]
    public bool ManuallRefresh { get; set; }

    [DataMember]
    public bool SystemSettingRefresh { get; set; }

    [DataMember]
    public bool ViewDetectedDocksStatus { get; set; }

    [DataMember]
    public bool SystemSettingIPSubnetScan { get; set; }

    [DataMember]
    public List<string> SystemSettingIPSubnetAddressList { get; set; }

    [DataMember]
    public List<string> SystemSettingIPAddressPortsList { get; set; }

    [DataMember]
    public List<string> SystemSettingDeleteIPSubnetAddressList { get; set; }

    [DataMember]
    public List<string> Location { get; set; }

    [DataMember]
    public List<string> DeviceStatus { get; set; }

    [DataMember]
    public long LastDownloadTo { get; set; }

    [DataMember]
    public long LastDownloadFrom { get; set; }
    [DataMember]
    public long LastBumpTo { get; set; }
    [DataMember]
    public long LastBumpFrom { get; set; }
    [DataMember]
    public long LastCalibrationTo { get; set; }
    [DataMember]
    public long LastCalibrationFrom { get; set; }

  }
}
