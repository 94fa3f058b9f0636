/*
 * Data contract for a user list request, read by GetUserListApi, holding paging fields, text
 * filter lists and an ordering choice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.models.common;


namespace WebRole1.UIModels.UserUIModel
{
    [DataContract]
    public class UserDetailModel
    {

        [DataMember]
        public int StartIndex { get; set; }
        [DataMember]
        public bool IsRequireTotalCount { get; set; }
        [DataMember]
        public int RequiredCount { get; set; }
        /// <summary>
        /// status, deviceAssigned and userRole hold display labels such as "Active Users", "Yes" or
        /// "Administrator", which GetUserListApi turns into codes.
        /// </summary>
        [DataMember]
        public List<string> status { get; set; }
        [DataMember]
        public List<string> deviceAssigned { get; set; }
        [DataMember]
        public List<string> userRole { get; set; }
        [DataMember]
        public List<string> name { get; set; }
        [DataMember]
        public List<string> username { get; set; }

        [DataMember]
        public UserListOrderByOption orderByOption { get; set; }
        /// <summary>
        /// GetUserListApi copies orderByFormat into UserListOrderBy.IsAsc.
        /// </summary>
        [DataMember]
        public Boolean orderByFormat { get; set; }
    }
}
