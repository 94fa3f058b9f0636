/*
 * Holds data-contract models for user forms: adding a user with profile, contact and Role data,
 * and changing or resetting a password. Only members marked DataMember take part in
 * DataContractSerializer serialization. With no Order set, they are written in ordinal
 * alphabetical order of name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace WebRole1.UIModels.UserUIModel
{
    /// <summary>
    /// Every member is a plain auto-property with no validation. Any member may be null, and an
    /// unset Role stays null rather than an empty list.
    /// </summary>
    [DataContract]
    public class AddUserModel
    {
        [DataMember]
        public String UserId { get; set; }
        [DataMember]
        public String Password { get; set; }
        [DataMember]
        public String Email { get; set; }
        [DataMember]
        public String MobilePhone { get; set; }
        
        /// <summary>
        /// Role holds any number of integers. Nothing in this class prevents duplicates or an empty
        /// list.
        /// </summary>
        [DataMember]
        public List<int> Role { get; set; }
        [DataMember]
        public String FirstName { get; set; }
        [DataMember]
        public String MiddleName { get; set; }
        [DataMember]
        public String LastName { get; set; }
        [DataMember]
        public String Phone { get; set; }
        /// <summary>
        /// Picture is a byte array, which Json.NET writes as a base64 string.
        /// </summary>
        [DataMember]
        public byte[] Picture { get; set; }
        [DataMember]
        public String address1 { get; set; }
        [DataMember]
        public String address2 { get; set; }
        [DataMember]
        public String city { get; set; }
        [DataMember]
        public String state { get; set; }
        [DataMember]
        public String zipcode { get; set; }
        [DataMember]
        public String country { get; set; }
        [DataMember]
        public String Supervisor { get; set; }

    }
    /// <summary>
    /// NewPassword and NewPasswordConfirm are separate members, and nothing in this class checks
    /// that they match.
    /// </summary>
    [DataContract]
    public class ChangePasswordModel
    {

        [DataMember]
        public String UserId { get; set; }
        [DataMember]
        public String OldPassword { get; set; }
        [DataMember]
        public String NewPassword { get; set; }
        [DataMember]
        public String NewPasswordConfirm { get; set; }
        

    }

    /// <summary>
    /// Unlike ChangePasswordModel, this has no OldPassword member, so only the user id and the new
    /// password pair are carried.
    /// </summary>
    [DataContract]
    public class ResetPasswordModel
    {
        [DataMember]
        public String UserId { get; set; }
        [DataMember]
        public String NewPassword { get; set; }
        [DataMember]
        public String NewPasswordConfirm { get; set; }
    }

}
