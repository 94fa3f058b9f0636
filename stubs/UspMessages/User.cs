// Stand-in for the maker's user messages and models (see Messages.cs).
using System.Collections.Generic;
using ProtoBuf;

namespace com.honeywell.usp.message.models.user
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class User
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Supervisor { get; set; }
        public int UserStatus { get; set; }
        public UserProfile UserProfile { get; set; }
        public List<Role> Role { get; set; } = new List<Role>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UserProfile
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public byte[] Picture { get; set; }
        public string Address { get; set; }
        public string Address1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class Role
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
    }
}

namespace com.honeywell.usp.message.operations.user
{
    using com.honeywell.usp.message.models.user;

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class Login
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class LoginResponse
    {
        public int ErrorCode { get; set; }
        public string AccessToken { get; set; }
        public int UserStatus { get; set; }
        public int AvailableDays { get; set; }
        public bool ActivationCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class Logout
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUser
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserResponse
    {
        public int ErrorCode { get; set; }
        public User User { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class IsUserExisted
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class IsUserExistedResponse
    {
        public int ErrorCode { get; set; }
        public bool IsExisted { get; set; }
        public string SystemLocale { get; set; }
        public string ResourceKeyValues { get; set; }
        public string AccessToken { get; set; }
    }
}

namespace com.honeywell.usp.message.operations.user
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SendPasswordResetMail
    {
        public string UserName { get; set; }
        public string Email { get; set; }
    }
}
