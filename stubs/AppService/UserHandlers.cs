// Stand-in for the app service (see Program.cs): sign-in and user messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.operations.database;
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
                ErrorCode = Store.FindUser(request.UserName) != null ? Store.UserExists : Store.UnknownUser,
                IsExisted = Store.FindUser(request.UserName) != null,
                SystemLocale = Store.SystemLocale,
                ResourceKeyValues = JsonConvert.SerializeObject(Store.Resources),
                AccessToken = Store.IsSignedIn(token) ? token : null
            });

            On<Login, LoginResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                if (user == null)
                {
                    return new LoginResponse { ErrorCode = Store.UnknownUser };
                }
                if (user.User.UserStatus != Store.Active)
                {
                    return new LoginResponse { ErrorCode = user.User.UserStatus == Store.Locked ? Store.AccountLocked : Store.AccountInactive };
                }
                if (user.Password != request.Password)
                {
                    if (++user.FailedLogins >= Store.LockAfterFailedLogins)
                    {
                        user.User.UserStatus = Store.Locked;
                    }
                    return new LoginResponse { ErrorCode = Store.WrongPassword };
                }
                user.FailedLogins = 0;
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

            RegisterUserAccountHandlers();
        }
    

        /// <summary>
        /// The user and account messages: the signed-in caller's access token is required for every
        /// change of another user's record and for the lists; the messages of the sign-in pages
        /// (questions, answers, roles) answer without one.
        /// </summary>
        private void RegisterUserAccountHandlers()
        {
            On<GetUserList, GetUserListResponse>((request, token) =>
            {
                if (Store.SessionUser(token) == null)
                {
                    return new GetUserListResponse { ErrorCode = Store.InvalidSession };
                }
                IEnumerable<StoredUser> users = Store.Users;
                if (request.UserStatus.Count > 0)
                {
                    users = users.Where(u => request.UserStatus.Contains(u.User.UserStatus));
                }
                if (request.DeviceAssigned.HasValue)
                {
                    users = users.Where(u => u.DeviceAssigned == request.DeviceAssigned.Value);
                }
                if (request.UserRoleId.Count > 0)
                {
                    users = users.Where(u => u.User.Role.Any(r => request.UserRoleId.Contains(r.RoleId)));
                }
                if (request.FirstName.Count > 0)
                {
                    users = users.Where(u => request.FirstName.Any(n => Matches(u.User.UserProfile.FirstName + " " + u.User.UserProfile.LastName, n)));
                }
                if (request.UserName.Count > 0)
                {
                    users = users.Where(u => request.UserName.Any(n => Matches(u.User.UserName, n)));
                }
                UserListOrderBy orderBy = request.UserListOrderBy ?? new UserListOrderBy();
                Func<StoredUser, string> key;
                switch (orderBy.UserListOrderByOption)
                {
                    case UserListOrderByOption.FirstName: key = u => u.User.UserProfile.FirstName; break;
                    case UserListOrderByOption.LastName: key = u => u.User.UserProfile.LastName; break;
                    case UserListOrderByOption.Email: key = u => u.User.Email; break;
                    case UserListOrderByOption.Status: key = u => u.User.UserStatus.ToString(); break;
                    default: key = u => u.User.UserName; break;
                }
                List<StoredUser> found = (orderBy.IsAsc ? users.OrderBy(key, StringComparer.OrdinalIgnoreCase) : users.OrderByDescending(key, StringComparer.OrdinalIgnoreCase)).ToList();
                BasicQueryCondition condition = request.BasicQueryCondition ?? new BasicQueryCondition();
                IEnumerable<StoredUser> page = found.Skip(condition.StartIndex);
                if (condition.RequiredCount > 0)
                {
                    page = page.Take(condition.RequiredCount);
                }
                return new GetUserListResponse { TotalCount = condition.IsRequireTotalCount ? found.Count : 0, Users = page.Select(u => u.User).ToList() };
            });

            On<AddUser, AddUserResponse>((request, token) =>
                new AddUserResponse { ErrorCode = Store.SessionUser(token) == null ? Store.InvalidSession : Store.AddNewUser(request.User) });

            On<UpdateUser, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.User == null ? null : request.User.UserName, out user);
                if (error == 0 && (error = Store.CheckUser(request.User)) == 0)
                {
                    user.User.Email = request.User.Email;
                    user.User.Supervisor = request.User.Supervisor;
                    user.User.Role = request.User.Role;
                    UpdateProfile(user, request.User);
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<UpdateBasicUserProfile, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.User == null ? null : request.User.UserName, out user);
                if (error == 0 && string.IsNullOrWhiteSpace(request.User.Email))
                {
                    error = Store.InvalidInput;
                }
                if (error == 0)
                {
                    user.User.Email = request.User.Email;
                    UpdateProfile(user, request.User);
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<AddUserToRoles, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                if (error == 0 && request.RoleIds.Any(id => Store.Roles.All(r => r.RoleId != id)))
                {
                    error = Store.InvalidInput;
                }
                if (error == 0)
                {
                    foreach (Role role in Store.Roles.Where(r => request.RoleIds.Contains(r.RoleId) && user.User.Role.All(own => own.RoleId != r.RoleId)))
                    {
                        user.User.Role.Add(new Role { RoleId = role.RoleId, RoleName = role.RoleName });
                    }
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<RemoveUserFromRoles, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                if (error == 0)
                {
                    user.User.Role.RemoveAll(r => request.RoleIds.Contains(r.RoleId));
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<DeleteUser, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                if (error == 0)
                {
                    Store.Users.Remove(user);
                    foreach (string session in Store.Sessions.Where(s => s.Value == user.User.UserName).Select(s => s.Key).ToList())
                    {
                        Store.Sessions.Remove(session);
                    }
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<UnlockUser, UnlockUserResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                if (error == 0 && user.User.UserStatus == Store.Locked)
                {
                    user.User.UserStatus = Store.Active;
                    user.FailedLogins = 0;
                }
                return new UnlockUserResponse { ErrorCode = error };
            });

            On<ActivateUser, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                if (error == 0)
                {
                    user.User.UserStatus = request.Activate ? Store.Active : Store.Inactive;
                    user.FailedLogins = 0;
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<UpdateActivationCode, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                if (error == 0)
                {
                    user.ActivationCode = false;
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<GetAllRoles, GetAllRolesResponse>((request, token) => new GetAllRolesResponse { Roles = Store.Roles });

            On<GetRolesForUser, GetAllRolesResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                return user == null ? new GetAllRolesResponse { ErrorCode = Store.UnknownUser } : new GetAllRolesResponse { ErrorCode = Store.UserExists, Roles = user.User.Role };
            });

            On<GetAllUserName, GetAllUserNameResponse>((request, token) =>
            {
                StoredUser user = Store.SessionUser(token);
                return user == null ? new GetAllUserNameResponse { ErrorCode = Store.InvalidSession } : new GetAllUserNameResponse
                {
                    UserName = user.User.UserName,
                    FirstName = user.User.UserProfile.FirstName,
                    LastName = user.User.UserProfile.LastName
                };
            });

            On<ExtendSession, CommonResponse>((request, token) =>
                new CommonResponse { ErrorCode = Store.SessionUser(token) == null ? Store.InvalidSession : 0 });

            On<ChangePassword, CommonResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                int error = user == null ? Store.UnknownUser : user.Password != request.OldPassword ? Store.WrongPassword : NewPasswordError(request.NewPassword, request.NewPasswordConfirm);
                if (error == 0)
                {
                    user.Password = request.NewPassword;
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<ResetPassword, CommonResponse>((request, token) =>
            {
                // Allowed to a signed-in user, or with the token that right answers gave for this user.
                string answeredFor;
                bool answered = token != null && Store.ResetTokens.TryGetValue(token, out answeredFor)
                    && string.Equals(answeredFor, request.UserName, StringComparison.OrdinalIgnoreCase);
                StoredUser user = Store.FindUser(request.UserName);
                int error = !answered && Store.SessionUser(token) == null ? Store.InvalidSession
                    : user == null ? Store.UnknownUser : NewPasswordError(request.NewPassword, request.NewPasswordConfirm);
                if (error == 0)
                {
                    user.Password = request.NewPassword;
                    user.FailedLogins = 0;
                    if (user.User.UserStatus == Store.Locked)
                    {
                        user.User.UserStatus = Store.Active;
                    }
                    if (answered)
                    {
                        Store.ResetTokens.Remove(token);
                    }
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<SendPasswordResetMail, CommonResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                int error = user == null ? Store.UnknownUser : !string.Equals(user.User.Email, request.Email, StringComparison.OrdinalIgnoreCase) ? Store.InvalidInput : 0;
                if (error == 0)
                {
                    user.Password = Store.NewPassword();
                    user.ActivationCode = true;
                    Store.Outbox.Add(new SentMail { To = user.User.Email, UserName = user.User.UserName, Password = user.Password });
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<GetSecurityQuestions, GetSecurityQuestionsResponse>((request, token) =>
            {
                var questions = new SecurityQuestions();
                questions.SecurityQuestion.AddRange(Store.SecurityQuestions);
                return new GetSecurityQuestionsResponse { SecurityQuestions = questions };
            });

            On<SetUserSecurityQuestions, CommonResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                List<SecurityQuestion> answers = request.SecurityQuestions == null ? new List<SecurityQuestion>() : request.SecurityQuestions.SecurityQuestion;
                if (error == 0 && (answers.Count == 0 || answers.Any(a => string.IsNullOrWhiteSpace(a.Answer)) || answers.Select(a => a.Id).Distinct().Count() != answers.Count))
                {
                    error = Store.InvalidInput;
                }
                if (error == 0)
                {
                    user.SecurityAnswers = answers.Select(a => new SecurityQuestion { Id = a.Id, Question = a.Question, Answer = a.Answer.Trim() }).ToList();
                }
                return new CommonResponse { ErrorCode = error };
            });

            On<GetUserSecurityQuestions, GetUserSecurityQuestionsResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                if (user == null)
                {
                    return new GetUserSecurityQuestionsResponse { ErrorCode = Store.UnknownUser };
                }
                var questions = new SecurityQuestions();
                questions.SecurityQuestion.AddRange(user.SecurityAnswers.Select(a => new SecurityQuestion { Id = a.Id, Question = a.Question }));
                return new GetUserSecurityQuestionsResponse { SecurityQuestions = questions };
            });

            On<CheckUserSecurityQuestions, CheckUserSecurityQuestionsResponse>((request, token) =>
            {
                StoredUser user = Store.FindUser(request.UserName);
                if (user == null || user.SecurityAnswers.Count == 0)
                {
                    return new CheckUserSecurityQuestionsResponse { ErrorCode = user == null ? Store.UnknownUser : Store.NotFound };
                }
                List<SecurityQuestion> given = request.SecurityQuestions == null ? new List<SecurityQuestion>() : request.SecurityQuestions.SecurityQuestion;
                bool right = user.SecurityAnswers.All(stored => given.Any(g => g.Id == stored.Id
                    && string.Equals((g.Answer ?? "").Trim(), stored.Answer, StringComparison.OrdinalIgnoreCase)));
                if (!right)
                {
                    return new CheckUserSecurityQuestionsResponse { ErrorCode = Store.WrongAnswers };
                }
                string resetToken = Guid.NewGuid().ToString();
                Store.ResetTokens[resetToken] = user.User.UserName;
                return new CheckUserSecurityQuestionsResponse { AccessToken = resetToken };
            });

            On<GetUserFolderPreferences, GetUserFolderPreferencesResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                return new GetUserFolderPreferencesResponse { ErrorCode = error, FolderPaths = error == 0 ? user.FolderPaths ?? new FolderPreferences() : null };
            });

            On<SetUserFolderPreferences, SetUserFolderPreferencesResponse>((request, token) =>
            {
                StoredUser user;
                int error = Account(token, request.UserName, out user);
                if (error == 0 && request.FolderPaths != null)
                {
                    user.FolderPaths = request.FolderPaths;
                }
                return new SetUserFolderPreferencesResponse { ErrorCode = error };
            });

            On<ImportUsersFromCsv, CommonResponse>((request, token) =>
            {
                if (Store.SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                if (Store.ImportStatus == Store.ImportInProgress)
                {
                    return new CommonResponse { ErrorCode = Store.ImportInProgress };
                }
                var rows = new List<string[]>();
                int error = Store.ReadUserImport(request.FilePath, rows);
                if (error != 0)
                {
                    return new CommonResponse { ErrorCode = error };
                }
                // The rows are added after this answer, as the service does, and ImportUserStatus
                // reports how far it got.
                Store.ImportStatus = Store.ImportInProgress;
                Task.Run(() =>
                {
                    lock (sync)
                    {
                        int refused = rows.Count(row => Store.ImportUser(row) != 0);
                        Store.ImportStatus = refused == 0 ? 0 : Store.ImportFailed;
                    }
                });
                return new CommonResponse { ErrorCode = Store.ImportInProgress };
            });

            On<ImportUserStatus, CommonResponse>((request, token) => new CommonResponse { ErrorCode = Store.ImportStatus });
        }

        /// <summary>The named user when the caller is signed in, or the error code to answer.</summary>
        private int Account(string token, string userName, out StoredUser user)
        {
            user = Store.FindUser(userName);
            return Store.SessionUser(token) == null ? Store.InvalidSession : user == null ? Store.UnknownUser : 0;
        }

        private static int NewPasswordError(string password, string confirm)
        {
            return string.IsNullOrWhiteSpace(password) ? Store.InvalidInput : password != confirm ? Store.PasswordMismatch : 0;
        }

        private static bool Matches(string value, string search)
        {
            return (value ?? "").IndexOf(search.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Takes the profile's fields; a profile sent without a picture keeps the stored one.</summary>
        private static void UpdateProfile(StoredUser user, User sent)
        {
            UserProfile profile = sent.UserProfile ?? new UserProfile();
            profile.Picture = profile.Picture ?? user.User.UserProfile.Picture;
            user.User.UserProfile = profile;
        }
    }
}
