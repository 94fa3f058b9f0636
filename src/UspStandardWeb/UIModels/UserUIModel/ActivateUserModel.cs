using System;
using System.Runtime.Serialization;

namespace UspStandardWeb.UIModels.UserUIModel
{
    /// <summary>
    /// Request body for activating or deactivating a user: activateStatus true activates.
    /// </summary>
    [DataContract]
    public class ActivateUserModel
    {
        [DataMember]
        public string userName { get; set; }
        [DataMember]
        public Boolean activateStatus { get; set; }
    }
}
