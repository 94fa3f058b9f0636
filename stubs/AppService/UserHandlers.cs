// Stand-in for the app service (see Program.cs): sign-in and user messages.
using System;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;

namespace AppService
{
    public partial class AppServiceHost
    {
        private void RegisterUserHandlers()
        {
            On<IsUserExisted, IsUserExistedResponse>((request, token) => new IsUserExistedResponse
            {
                IsExisted = Store.FindUser(request.UserName) != null,
                SystemLocale = Store.SystemLocale,
                ResourceKeyValues = JsonConvert.SerializeObject(Store.Resources)
            });

            On<Login, LoginResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                if (user == null)
                {
                    return new LoginResponse { ErrorCode = Store.UnknownUser };
                }
                if (user.Password != request.Password)
                {
                    return new LoginResponse { ErrorCode = Store.WrongPassword };
                }
                string accessToken = Guid.NewGuid().ToString();
                Store.Sessions[accessToken] = user.User.UserName;
                return new LoginResponse
                {
                    AccessToken = accessToken,
                    UserStatus = user.User.UserStatus,
                    AvailableDays = user.AvailableDays,
                    ActivationCode = user.ActivationCode
                };
            });

            On<Logout, CommonResponse>((request, token) =>
                new CommonResponse { ErrorCode = token != null && Store.Sessions.Remove(token) ? 0 : Store.InvalidSession });

            On<GetUser, GetUserResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                return user == null ? new GetUserResponse { ErrorCode = Store.UnknownUser } : new GetUserResponse { User = user.User };
            });
        }
    }
}
