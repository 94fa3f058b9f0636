/*
 * Data contract for a sign-in request, holding a user id and a password as plain strings.
 */
using System.Runtime.Serialization;

namespace WebRole1.UIModels.LoginUIModel
{
    [DataContract]
    public class logindetail
    {

        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string Password { get; set; }
    }
}
