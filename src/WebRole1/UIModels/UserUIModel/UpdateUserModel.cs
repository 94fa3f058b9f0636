/*
 * Data contract carrying a user's editable fields: account data, role id lists, profile names and
 * contact details, a picture as raw bytes, and a supervisor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.models.common;


namespace WebRole1.UIModels.UserUIModel
{
  [DataContract]
  public class UpdateUserModel
  {

    [DataMember]
    public string UserId { get; set; }
    [DataMember]
    public string Email { get; set; }
    [DataMember]
    public string Password { get; set; }
    /// <summary>
    /// Roles travel as lists of integer ids, and DefaultRole and Role are kept as separate lists.
    /// </summary>
    [DataMember]
    public List<int> DefaultRole { get; set; }
    [DataMember]
    public List<int> Role { get; set; }
    [DataMember]
    public string FirstName { get; set; }
    [DataMember]
    public string MiddleName { get; set; }
    [DataMember]
    public string LastName { get; set; }
    [DataMember]
    public string Phone { get; set; }
    [DataMember]
    public byte[] Picture { get; set; }
    /// <summary>
    /// These lower-case address and place names are the same ones AddUserApi reads from
    /// AddUserModel, where address1 and address2 become Address and Address1.
    /// </summary>
    [DataMember]
    public string address1 { get; set; }
    [DataMember]
    public string address2 { get; set; }
    [DataMember]
    public string city { get; set; }
    [DataMember]
    public string state { get; set; }
    [DataMember]
    public string zipcode { get; set; }
    [DataMember]
    public string country { get; set; }

    [DataMember]
    public string Supervisor { get; set; }
  }
}
