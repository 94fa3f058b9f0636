/*
 * Drives the user and account actions through Browsers on the shared fixture. Call is the common
 * path: it posts one field of JSON, base64-encoded when asked. It then copies any guid the answer
 * returns into browser.Guid, so the next call sends the token the server now expects. Guest opens
 * the sign-in page and asks for the locale, as the page does, and SignedIn adds the login and
 * checks the home page. Tests that write use user names of their own starting with u_, so their
 * results don't depend on run order. The last test runs code directly in the web app's domain
 * against a session it builds itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.BusinessLayers.UserHandler;
using WebApplication.Utilities;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>Users and accounts, as the pages use them. Each test that writes uses users of its own.</summary>
    [Collection("web")]
    public class UserTests
    {
        /// <summary>
        /// The exact header an import sheet needs. Changing its last column is what produces 501 in
        /// the import test.
        /// </summary>
        private static readonly string[] ImportHeader = { "UserName", "FirstName", "MiddleName", "LastName", "Email", "Phone", "Role", "Supervisor" };
        private readonly WebAppFixture app;

        public UserTests(WebAppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// The login carries the current page token under lowercase token and is sent
        /// base64-encoded. Call then keeps any guid the answer hands back, so the signed-in browser
        /// can make its next call.
        /// </summary>
        private static JToken SignIn(Browser browser, string userId, string password)
        {
            var login = new JObject { { "UserId", userId }, { "Password", password }, { "token", browser.Token } };
            return Call(browser, "/Login/DoLogin", "getlogindatajson", login, true);
        }

        /// <summary>Posts one field as the page does (JSON, or base64 of it) and takes up the guid the answer hands on.</summary>
        private static JToken Call(Browser browser, string path, string field, JObject data, bool base64 = false, string csrf = null)
        {
            // Formatting.None gives compact JSON, which is then base64-encoded only when base64 is
            // set.
            string text = data.ToString(Formatting.None);
            if (base64)
            {
                text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            }
            // csrf passes through to Browser.Post; tests set it to a forged value to see an action
            // give no JSON.
            JToken answer = browser.Post(path, new Dictionary<string, string> { { field, text } }, csrf: csrf).Json;
            // The guid is taken only when the answer is a JSON object whose Token is itself an
            // object. Otherwise Guid keeps its current value, so answers without a token never
            // clear it.
            string guid = (string)((answer as JObject)?["Token"] as JObject)?["guid"];
            if (guid != null)
            {
                browser.Guid = guid;
            }
            return answer;
        }

        /// <summary>A browser on the sign-in page, which asks for the locale first.</summary>
        private Browser Guest()
        {
            var browser = new Browser(app.Web);
            browser.Open("/");
            // The sign-in page asks for the locale before anything else, and the fixture answers
            // en-US.
            Assert.Equal("en-US", (string)Call(browser, "/User/GetApplicationLocale", "x", new JObject())["SystemLocale"]);
            return browser;
        }

        private Browser SignedIn(string userId, string password)
        {
            Browser browser = Guest();
            // Code 0 from the login together with the home page opening shows the session took.
            Assert.Equal(0, (int)SignIn(browser, userId, password)["ErrorCode"]);
            Assert.Contains("<title>Home</title>", browser.Open("/Index/Index").Body);
            return browser;
        }

        /// <summary>
        /// Role is a comma-separated list of role ids such as "2,3", and the page token goes under
        /// lowercase token. Tests change single fields of this object to build refused or update
        /// requests.
        /// </summary>
        private static JObject NewUser(Browser browser, string userId, string role = "3")
        {
            return new JObject
            {
                { "UserId", userId }, { "Email", userId + "@example.com" }, { "FirstName", "Test" }, { "LastName", userId },
                { "Phone", "555" }, { "address1", "1 Main St" }, { "city", "Austin" }, { "Role", role }, { "token", browser.Token }
            };
        }

        private static JToken Add(Browser admin, string userId, string role = "3")
        {
            return Call(admin, "/User/AddUser", "data", NewUser(admin, userId, role), true);
        }

        /// <summary>
        /// Every filter defaults to empty, with start 0, count 0 and ascending order. The paging
        /// test treats the answer with count 0 as the whole list. The query is sent as plain JSON,
        /// not base64.
        /// </summary>
        private static JToken List(Browser admin, string status = "", string role = "", string name = "", string username = "", int start = 0, int count = 0, int orderBy = 0, bool asc = true)
        {
            var query = new JObject
            {
                { "start", start }, { "RequiredCount", count }, { "status", status }, { "deviceAssigned", "" }, { "userRole", role },
                { "name", name }, { "username", username }, { "orderByOption", orderBy }, { "orderByFormat", asc }, { "token", admin.Token }
            };
            return Call(admin, "/User/GetUserList", "getuserlistjson", query);
        }

        private static string[] Names(JToken list)
        {
            return list["Users"].Select(u => (string)u["UserName"]).ToArray();
        }

        private static JToken Reset(Browser browser, string path, string userId, string password)
        {
            // The confirmation repeats the new password, so only the reset itself is under test.
            var reset = new JObject { { "UserId", userId }, { "NewPassword", password }, { "NewPasswordConfirm", password }, { "Token", browser.Token } };
            return Call(browser, path, "data", reset, true);
        }

        /// <summary>
        /// Answers questions 1 and 3. key names the token field, because the signed-in actions take
        /// lowercase token and the guest check takes Token.
        /// </summary>
        private static JObject Answers(Browser browser, string key, string userId, string first, string third)
        {
            var answers = new JArray
            {
                new JObject { { "question", "What was the name of your first pet?" }, { "answer", first }, { "questionsId", 1 } },
                new JObject { { "question", "In which city were you born?" }, { "answer", third }, { "questionsId", 3 } }
            };
            return new JObject { { "userid", userId }, { "questionAnswer", answers }, { key, browser.Token } };
        }

        [Fact]
        public void AddUserShowsInTheListAndReadsBack()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");

            // Role "2,3" gives two roles, and they are read back by name below.
            Assert.Equal(0, (int)Add(admin, "u_add", "2,3")["ErrorCode"]);

            // The filter U_AD finds u_add, so the username filter matches part of a name and
            // ignores case.
            Assert.Equal(new[] { "u_add" }, Names(List(admin, username: "U_AD")));
            JToken user = Call(admin, "/User/GetUser", "data", new JObject { { "UserId", "u_add" }, { "token", admin.Token } })["User"];
            Assert.Equal("u_add@example.com", (string)user["Email"]);
            Assert.Equal("1 Main St", (string)user["UserProfile"]["Address"]);
            Assert.Equal(new[] { "Advanced User", "Standard User" }, user["Role"].Select(r => (string)r["RoleName"]));
            // The outer read returns the same profile as GetUser.
            Assert.Equal("Test", (string)Call(admin, "/User/OuterGetUser", "data", new JObject { { "UserId", "u_add" }, { "token", admin.Token } })["User"]["UserProfile"]["FirstName"]);
            // IsUserExisted answers 100 for a user that exists.
            Assert.Equal(100, (int)Call(admin, "/User/IsUserExisted", "data", new JObject { { "UserId", "u_add" }, { "Token", admin.Token } })["ErrorCode"]);
        }

        [Fact]
        public void AddUserRefusesADuplicateNameAnEmptyRequiredFieldAnUnknownRoleAndAForgedToken()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Assert.Equal(0, (int)Add(admin, "u_dup")["ErrorCode"]);

            // U_DUP clashes with u_dup, so duplicate names are detected regardless of case.
            Assert.Equal(103, (int)Add(admin, "U_DUP")["ErrorCode"]);
            JObject noEmail = NewUser(admin, "u_noemail");
            noEmail["Email"] = "";
            Assert.Equal(106, (int)Call(admin, "/User/AddUser", "data", noEmail, true)["ErrorCode"]);
            Assert.Equal(106, (int)Add(admin, "u_badrole", "9")["ErrorCode"]);
            // An empty role answers 999999, while an unknown role id answers 106 like a missing
            // email.
            Assert.Equal(999999, (int)Add(admin, "u_norole", "")["ErrorCode"]);
            // A forged csrf value gets no JSON answer at all.
            Assert.Null(Call(admin, "/User/AddUser", "data", NewUser(admin, "u_forged"), true, csrf: "forged"));
            // None of the four refused names shows up in the list.
            Assert.Empty(Names(List(admin, username: "u_noemail,u_badrole,u_norole,u_forged")));
        }

        [Fact]
        public void UserListHonoursItsFiltersOrderAndPaging()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");

            JToken locked = List(admin, status: "Locked Users");
            Assert.Contains("mlopez", Names(locked));
            // Every user in the locked filter comes back with UserStatus 1.
            Assert.All(locked["Users"], u => Assert.Equal(1, (int)u["UserStatus"]));
            Assert.All(List(admin, role: "Administrator")["Users"], u => Assert.Contains(1, u["Role"].Select(r => (int)r["RoleId"])));
            // The name filter takes a first and last name as one lowercase string and finds the
            // one matching account.
            Assert.Equal(new[] { "mlopez" }, Names(List(admin, name: "maria lopez")));

            string[] all = Names(List(admin));
            // The default order is by user name, ignoring case.
            Assert.Equal(all.OrderBy(n => n, StringComparer.OrdinalIgnoreCase), all);
            // start 1 with count 2 returns the second and third names, while TotalCount still
            // counts every user.
            JToken page = List(admin, start: 1, count: 2);
            Assert.Equal(all.Length, (int)page["TotalCount"]);
            Assert.Equal(all.Skip(1).Take(2), Names(page));
            // asc false gives the default order reversed.
            Assert.Equal(all.Reverse(), Names(List(admin, asc: false)));
            // orderBy 1 sorts by first name, ignoring case.
            string[] byFirstName = List(admin, orderBy: 1)["Users"].Select(u => (string)u["UserProfile"]["FirstName"]).ToArray();
            Assert.Equal(byFirstName.OrderBy(n => n, StringComparer.OrdinalIgnoreCase), byFirstName);
        }

        [Fact]
        public void UpdateUserChangesProfileAndRolesAndBasicProfileLeavesTheRoles()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_upd");
            JObject update = NewUser(admin, "u_upd", "1,2");
            update["FirstName"] = "Updated";
            // The update asks for roles 1 and 2 with defaultrole 3, and the role read-back shows
            // ids 1 and 2.
            update["defaultrole"] = "3";

            Assert.Equal(0, (int)Call(admin, "/User/UpdateUser", "data", update, true)["ErrorCode"]);
            JToken roles = Call(admin, "/User/GetRoleByUserId", "data", new JObject { { "UserId", "u_upd" }, { "token", admin.Token } });
            Assert.Equal(new[] { 1, 2 }, roles["Roles"].Select(r => (int)r["RoleId"]));

            JObject basic = NewUser(admin, "u_upd", "3");
            basic["Email"] = "new@example.com";
            // The basic update sends role 3, yet the roles stay 1 and 2 afterwards, so it changes
            // profile fields only. FirstName reads Test again because this request carries Test.
            Assert.Equal(0, (int)Call(admin, "/User/UpdateBasicUserProfile", "data", basic, true)["ErrorCode"]);
            JToken user = Call(admin, "/User/GetUser", "data", new JObject { { "UserId", "u_upd" }, { "token", admin.Token } })["User"];
            Assert.Equal("new@example.com", (string)user["Email"]);
            Assert.Equal("Test", (string)user["UserProfile"]["FirstName"]);
            Assert.Equal(new[] { 1, 2 }, user["Role"].Select(r => (int)r["RoleId"]));
        }

        [Fact]
        public void TheAntiForgeryFilterRefusesWhatTheInlineChecksRefuse()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_forge");
            JObject update = NewUser(admin, "u_forge");
            update["FirstName"] = "Forged";

            // A forged csrf value gets no JSON.
            Assert.Null(Call(admin, "/User/UpdateUser", "data", update, true, csrf: "forged"));
            // A token holding the real session token but a stale guid also gets no JSON from the
            // basic update.
            update["token"] = new JObject { { "Token", admin.SessionToken }, { "guid", "stale" } }.ToString();
            Assert.Null(Call(admin, "/User/UpdateBasicUserProfile", "data", update, true));
            // The same stale request without the AJAX marker answers 999999 instead of nothing.
            Assert.Equal(999999, (int)admin.Post("/User/UpdateUser", new Dictionary<string, string> { { "data", Convert.ToBase64String(Encoding.UTF8.GetBytes(update.ToString())) } }, ajax: false).Json["ErrorCode"]);
            // A body that is not base64 answers 999999.
            Assert.Equal(999999, (int)admin.Post("/User/ChangePassword", new Dictionary<string, string> { { "changeUserPasswordJson", "not base64" } }).Json["ErrorCode"]);
            // None of the refused updates changed the first name from Test.
            Assert.Equal("Test", (string)Call(admin, "/User/GetUser", "data", new JObject { { "UserId", "u_forge" }, { "token", admin.Token } })["User"]["UserProfile"]["FirstName"]);
        }

        [Fact]
        public void ASignedInPageThatAsksForTheLocaleKeepsItsSession()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");

            // Asking for the locale while signed in leaves the session usable, as the list call
            // after it shows.
            Assert.Equal("en-US", (string)Call(admin, "/User/GetApplicationLocale", "x", new JObject())["SystemLocale"]);
            Assert.Contains("administrator", Names(List(admin)));
        }

        [Fact]
        public void RolesAreListedForAllAndForOneUser()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            string[] roles = { "Administrator", "Advanced User", "Standard User", "Internal" };

            // The signed-in and guest role lists are identical and in this order. The guest
            // variant takes Token with a capital T.
            Assert.Equal(roles, Call(admin, "/User/GetAllRolesApi", "getAllRolesJson", new JObject { { "token", admin.Token } })["Roles"].Select(r => (string)r["RoleName"]));
            Browser guest = Guest();
            Assert.Equal(roles, Call(guest, "/User/OuterGetAllRolesApi", "getAllRolesJson", new JObject { { "Token", guest.Token } })["Roles"].Select(r => (string)r["RoleName"]));
            JToken own = Call(guest, "/User/OuterGetRoleByUserId", "data", new JObject { { "UserId", "jsmith" }, { "Token", guest.Token } });
            // A fixture user's roles come back as ids 2 and 3, and a user id that does not exist
            // answers 101.
            Assert.Equal(new[] { 2, 3 }, own["Roles"].Select(r => (int)r["RoleId"]));
            Assert.Equal(101, (int)Call(guest, "/User/OuterGetRoleByUserId", "data", new JObject { { "UserId", "nobody" }, { "Token", guest.Token } })["ErrorCode"]);
        }

        [Fact]
        public void AResetPasswordSignsInAndTheNewUserStepsActivateTheAccount()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_new");
            // The admin reset gives the new user a temporary password.
            Assert.Equal(0, (int)Reset(admin, "/User/ResetPasswordUser", "u_new", "First#2026")["ErrorCode"]);

            Browser user = Guest();
            JToken first = SignIn(user, "u_new", "First#2026");
            // Signing in with the temporary password sets ActivationCode to true. The home page
            // still sends this user to sign in until the new-user steps are done.
            Assert.True((bool)first["ActivationCode"]);
            Assert.Contains("<title>Sign in</title>", user.Open("/Index/Index").Body);
            // OuterChangePassword takes the temporary password as tempPswd, along with the new
            // password and its confirmation.
            var change = new JObject { { "UserId", "u_new" }, { "tempPswd", "First#2026" }, { "NewPassword", "Own#2026" }, { "NewPasswordConfirm", "Own#2026" }, { "token", user.Token } };
            Assert.Equal(0, (int)Call(user, "/User/OuterChangePassword", "changeUserPasswordJson", change, true)["ErrorCode"]);
            JToken questions = Call(user, "/User/OuterGetSecurityQuestionsApi", "getSecurityQuestionsJson", new JObject { { "Token", user.Token } });
            // The fixture holds five security questions.
            Assert.Equal(5, questions["SecurityQuestions"]["SecurityQuestion"].Count());
            Assert.Equal(0, (int)Call(user, "/User/OuterSaveUserSecurityQuestionsApi", "securityQuestionAnswerJson", Answers(user, "token", "u_new", "Rex", "Austin"), true)["ErrorCode"]);
            // UpdateActivationCode takes the user name under UserName and is sent as plain JSON,
            // not base64. It is the step that activates the account.
            Assert.Equal(0, (int)Call(user, "/User/UpdateActivationCode", "userInfoRequest", new JObject { { "UserName", "u_new" }, { "token", user.Token } })["ErrorCode"]);

            Browser again = Guest();
            // After activation, ActivationCode is false and the home page opens.
            Assert.False((bool)SignIn(again, "u_new", "Own#2026")["ActivationCode"]);
            Assert.Contains("<title>Home</title>", again.Open("/Index/Index").Body);
            // GetUserFirstName takes no fields and answers for the signed-in session.
            Assert.Equal("Test", (string)again.Post("/User/GetUserFirstName", new Dictionary<string, string>()).Json["FirstName"]);
        }

        [Fact]
        public void ChangePasswordChecksTheOldPasswordAndTheConfirmation()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_chpw");
            Reset(admin, "/User/ResetPasswordUser", "u_chpw", "Old#2026");
            Browser user = Guest();
            SignIn(user, "u_chpw", "Old#2026");
            // change posts the old password, the new one and its confirmation for this user from
            // the user's own browser.
            Func<string, string, string, JToken> change = (old, password, confirm) => Call(user, "/User/ChangePassword", "changeUserPasswordJson",
                new JObject { { "UserId", "u_chpw" }, { "tempPswd", old }, { "NewPassword", password }, { "NewPasswordConfirm", confirm }, { "token", user.Token } }, true);

            JToken wrong = change("Wrong#2026", "New#2026", "New#2026");
            // A wrong old password answers 102 with the message WRONG_PASSWORD.
            Assert.Equal(102, (int)wrong["ErrorCode"]);
            Assert.Equal("WRONG_PASSWORD", (string)wrong["ErrorMsg"]);
            // With the right old password, a confirmation that differs from the new password
            // answers PASSWORD_MISMATCH.
            Assert.Equal("PASSWORD_MISMATCH", (string)change("Old#2026", "New#2026", "Other#2026")["ErrorMsg"]);
            Assert.Equal(0, (int)change("Old#2026", "New#2026", "New#2026")["ErrorCode"]);

            // Each sign-in uses a fresh Guest. The old password now fails with 102, the same code
            // as a wrong password, and the new one signs in.
            Assert.Equal(102, (int)SignIn(Guest(), "u_chpw", "Old#2026")["ErrorCode"]);
            Assert.Equal(0, (int)SignIn(Guest(), "u_chpw", "New#2026")["ErrorCode"]);
        }

        [Fact]
        public void RightAnswersToTheSecurityQuestionsLetAForgottenPasswordBeReset()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_forgot");
            // The signed-in variants of the question reads and saves take lowercase token.
            Assert.Equal(5, Call(admin, "/User/GetSecurityQuestionsApi", "getSecurityQuestionsJson", new JObject { { "token", admin.Token } })["SecurityQuestions"]["SecurityQuestion"].Count());
            Assert.Equal(0, (int)Call(admin, "/User/SaveUserSecurityQuestionsApi", "securityQuestionAnswerJson", Answers(admin, "token", "u_forgot", "Rex", "Austin"), true)["ErrorCode"]);
            JToken own = Call(admin, "/User/GetUserSecirutyQuestion", "getUserSecurityQuestionJson", new JObject { { "UserId", "u_forgot" }, { "token", admin.Token } });
            // Only the two answered questions, ids 1 and 3, are stored for the user.
            Assert.Equal(new[] { 1, 3 }, own["SecurityQuestions"]["SecurityQuestion"].Select(q => (int)q["Id"]));

            Browser guest = Guest();
            Assert.Equal(100, (int)Call(guest, "/User/IsUserExisted", "data", new JObject { { "UserId", "u_forgot" }, { "Token", guest.Token } })["ErrorCode"]);
            JToken asked = Call(guest, "/User/OuterGetUserSecirutyQuestion", "getUserSecurityQuestionJson", new JObject { { "UserId", "u_forgot" }, { "Token", guest.Token } });
            // The guest read returns the user's questions with every Answer null.
            Assert.All(asked["SecurityQuestions"]["SecurityQuestion"], q => Assert.Equal(JTokenType.Null, q["Answer"].Type));
            // A reset before the answers have been checked is refused with 105.
            Assert.Equal(105, (int)Reset(guest, "/User/OuterResetPasswordUser", "u_forgot", "Mine#2026")["ErrorCode"]);
            // One wrong answer fails the whole check with 110.
            Assert.Equal(110, (int)Call(guest, "/User/CheckSecurityQuestions", "_CheckSecurityQuestionsJson", Answers(guest, "Token", "u_forgot", "Rex", "Boston"), true)["ErrorCode"]);
            // Answers are compared after trimming and ignoring case, so " rex " and "AUSTIN" pass.
            Assert.Equal(0, (int)Call(guest, "/User/CheckSecurityQuestions", "_CheckSecurityQuestionsJson", Answers(guest, "Token", "u_forgot", " rex ", "AUSTIN"), true)["ErrorCode"]);
            // A passed check allows exactly one reset. Afterwards the new password signs in, and a
            // second reset from the same browser gets 105 again.
            Assert.Equal(0, (int)Reset(guest, "/User/OuterResetPasswordUser", "u_forgot", "Mine#2026")["ErrorCode"]);

            Assert.Equal(0, (int)SignIn(Guest(), "u_forgot", "Mine#2026")["ErrorCode"]);
            Assert.Equal(105, (int)Reset(guest, "/User/OuterResetPasswordUser", "u_forgot", "Again#2026")["ErrorCode"]);
        }

        [Fact]
        public void ThreeWrongPasswordsLockTheUserUntilUnlocked()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_lock");
            Reset(admin, "/User/ResetPasswordUser", "u_lock", "Lock#2026");
            Browser user = Guest();

            // Three wrong passwords each answer 102. After them, even the right password gets 107,
            // and the user appears among the locked users.
            Assert.Equal(new[] { 102, 102, 102 }, Enumerable.Range(0, 3).Select(i => (int)SignIn(user, "u_lock", "wrong")["ErrorCode"]));
            Assert.Equal(107, (int)SignIn(user, "u_lock", "Lock#2026")["ErrorCode"]);
            Assert.Contains("u_lock", Names(List(admin, status: "Locked Users")));

            // An unlock by the admin lets the same password in again from the same browser.
            Assert.Equal(0, (int)Call(admin, "/User/UnlockUser", "data", new JObject { { "UserId", "u_lock" }, { "token", admin.Token } })["ErrorCode"]);
            Assert.Equal(0, (int)SignIn(user, "u_lock", "Lock#2026")["ErrorCode"]);
        }

        [Fact]
        public void ADeactivatedUserCannotSignInAndNobodyDeactivatesOrDeletesThemselves()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_deact");
            Reset(admin, "/User/ResetPasswordUser", "u_deact", "Deact#2026");
            // activate posts DeactivateStatus as sent: false deactivates the user and true
            // reactivates them.
            Func<string, bool, JToken> activate = (userId, active) => Call(admin, "/User/DeactivateUser", "deactivateData",
                new JObject { { "UserId", userId }, { "DeactivateStatus", active }, { "token", admin.Token } });

            Assert.Equal(0, (int)activate("u_deact", false)["ErrorCode"]);
            // A deactivated user's sign-in answers 108, and the user shows in the inactive filter.
            Assert.Equal(108, (int)SignIn(Guest(), "u_deact", "Deact#2026")["ErrorCode"]);
            Assert.Contains("u_deact", Names(List(admin, status: "Inactive Users")));
            Assert.Equal(0, (int)activate("u_deact", true)["ErrorCode"]);
            Assert.Equal(0, (int)SignIn(Guest(), "u_deact", "Deact#2026")["ErrorCode"]);

            // "Administrator" with a capital A still matches the signed-in admin's own account and
            // answers 144. A self-delete gets 144 too.
            Assert.Equal(144, (int)activate("Administrator", false)["ErrorCode"]);
            Assert.Equal(144, (int)Call(admin, "/User/DeleteUser", "data", new JObject { { "UserId", "administrator" }, { "token", admin.Token } })["ErrorCode"]);
        }

        [Fact]
        public void DeleteUserRemovesTheUserAndEndsItsSessions()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_del");
            Reset(admin, "/User/ResetPasswordUser", "u_del", "Del#2026");
            // Counts the store's sessions before the user signs in; the sign-in adds exactly one.
            int sessions = app.AppService.Store.Sessions.Count;
            Browser user = Guest();
            SignIn(user, "u_del", "Del#2026");
            Assert.Equal(sessions + 1, app.AppService.Store.Sessions.Count);

            Assert.Equal(0, (int)Call(admin, "/User/DeleteUser", "data", new JObject { { "UserId", "u_del" }, { "token", admin.Token } })["ErrorCode"]);

            Assert.Empty(Names(List(admin, username: "u_del")));
            // Deleting the user removes its session, bringing the count back to what it was
            // before.
            Assert.Equal(sessions, app.AppService.Store.Sessions.Count);
            // After the delete, signing in and deleting again both answer 101.
            Assert.Equal(101, (int)SignIn(Guest(), "u_del", "Del#2026")["ErrorCode"]);
            Assert.Equal(101, (int)Call(admin, "/User/DeleteUser", "data", new JObject { { "UserId", "u_del" }, { "token", admin.Token } })["ErrorCode"]);
        }

        [Fact]
        public void FolderPathsAreKeptPerUserBehindTheTokenCheck()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_folders");
            // get posts Token and UserId as plain form fields, not JSON, and returns the parsed
            // answer.
            Func<string, string, JToken> get = (token, userId) =>
                admin.Post("/User/GetUserFolderPaths", new Dictionary<string, string> { { "Token", token }, { "UserId", userId } }).Json;

            // Before anything is saved, the path reads as JSON null.
            Assert.Equal(JTokenType.Null, get(admin.Token, "u_folders")["FolderPaths"]["BulkUserImport"].Type);
            // The paths go as FolderPaths.BulkUserImport and FolderPaths.ExportReport form fields
            // next to Token and UserId.
            var save = new Dictionary<string, string> { { "Token", admin.Token }, { "UserId", "u_folders" }, { "FolderPaths.BulkUserImport", "/data/imports" }, { "FolderPaths.ExportReport", "/data/reports" } };
            Assert.Equal(0, (int)admin.Post("/User/SaveUserFolderPaths", save).Json["ErrorCode"]);

            JToken paths = get(admin.Token, "u_folders")["FolderPaths"];
            Assert.Equal("/data/imports", (string)paths["BulkUserImport"]);
            Assert.Equal("/data/reports", (string)paths["ExportReport"]);
            // Paths saved for one user do not show for another.
            Assert.Equal(JTokenType.Null, get(admin.Token, "administrator")["FolderPaths"]["BulkUserImport"].Type);
            // An empty user id answers 106, a stale guid answers 111, and an empty token gets no
            // JSON.
            Assert.Equal(106, (int)get(admin.Token, "")["ErrorCode"]);
            Assert.Equal(111, (int)get(new JObject { { "Token", admin.SessionToken }, { "guid", "stale" } }.ToString(), "u_folders")["ErrorCode"]);
            Assert.Null(get("", "u_folders"));
        }

        /// <summary>Writes a spreadsheet: one sheet, inline strings.</summary>
        private static string Spreadsheet(string sheet, params string[][] rows)
        {
            // A fresh guid in the name keeps sheets apart. The caller passes this path to the
            // import and never deletes the file.
            string path = Path.Combine(Path.GetTempPath(), "users-" + System.Guid.NewGuid().ToString("N") + ".xlsx");
            // Every cell is an inline string escaped for XML, so the package needs no
            // shared-strings part. Cells carry no references and are read in order.
            string data = string.Concat(rows.Select(row => "<row>" + string.Concat(row.Select(cell => "<c t=\"inlineStr\"><is><t>" + System.Security.SecurityElement.Escape(cell) + "</t></is></c>")) + "</row>"));
            // The package holds the content types, the root relationship to the workbook, the
            // workbook naming the one sheet, the workbook's relationship to sheet1, and the sheet
            // data. The sheet name is the only value the tests vary here.
            var parts = new Dictionary<string, string>
            {
                { "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                { "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                { "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"" + sheet + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>" },
                { "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                { "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + data + "</sheetData></worksheet>" }
            };
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var part in parts)
                {
                    // Each part becomes its own zip entry. Disposing the writer closes the entry
                    // before the next one is created, and disposing the archive finishes the file.
                    using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                    {
                        writer.Write(part.Value);
                    }
                }
            }
            return path;
        }

        private static JToken Import(Browser admin, string path)
        {
            // A GET with the AJAX marker and the path escaped into the query string.
            return admin.Open("/User/ImportUsers?filePath=" + Uri.EscapeDataString(path), ajax: true).Json;
        }

        private static int ImportStatusWhenDone(Browser admin)
        {
            // Polls up to 100 times, 50 ms apart, while the status reads 100. Any other value is
            // the finished import result. If it still reads 100 after about five seconds, 100 is
            // returned.
            for (int i = 0; i < 100; i++)
            {
                int status = (int)admin.Open("/User/ImportUserStatus").Json["UserImportProgressStatus"];
                if (status != 100)
                {
                    return status;
                }
                Thread.Sleep(50);
            }
            return 100;
        }

        [Fact]
        public void TheImportTemplateDownloadsForTheLocaleAndHoldsTheHeaderOnly()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");

            WebResponse template = admin.Open("/User/DownloadUserImportTemplate");

            // The download's file name carries the locale en-US.
            Assert.Equal("attachment; filename=UserImportTemplate_en-US.xlsx", template.Headers["Content-Disposition"]);
            // An xlsx is a zip archive, so the body starts with PK.
            Assert.StartsWith("PK", template.Body);
            // Content-Length matches the size of the template file under DataDump in the web root.
            Assert.Equal(new FileInfo(Path.Combine(app.WebRoot, "DataDump", "UserImportTemplate_en-US.xlsx")).Length.ToString(), template.Headers["Content-Length"]);
            // Importing the template itself, which holds only the header, answers 502.
            Assert.Equal(502, (int)Import(admin, Path.Combine(app.WebRoot, "DataDump", "UserImportTemplate_en-US.xlsx"))["ErrorCode"]);
        }

        [Fact]
        public void ImportUsersAddsTheSheetsUsersAndReportsWhenSomeAreRefused()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            // The sheet is named userimport and uses the exact header. The second row lists two
            // roles in one cell, separated by a comma.
            string path = Spreadsheet("userimport", ImportHeader,
                new[] { "u_imp1", "Pat", "", "Garcia", "u_imp1@example.com", "555-1", "Standard User", "jsmith" },
                new[] { "u_imp2", "Rita", "J", "Novak", "u_imp2@example.com", "", "Advanced User, Standard User", "" });

            JToken started = Import(admin, path);
            // Starting the import answers 100, and a finished status of 0 follows when every row
            // was added.
            Assert.Equal(100, (int)started["ErrorCode"]);
            Assert.Equal(0, ImportStatusWhenDone(admin));
            JToken listed = List(admin, username: "u_imp");
            Assert.Equal(new[] { "u_imp1", "u_imp2" }, Names(listed));
            // u_imp2 is listed second and holds role ids 2 and 3 from the two names in its cell.
            Assert.Equal(new[] { 2, 3 }, listed["Users"][1]["Role"].Select(r => (int)r["RoleId"]));

            // Importing the same rows again also starts with 100 but finishes with status 1
            // instead of 0.
            Assert.Equal(100, (int)Import(admin, path)["ErrorCode"]);
            Assert.Equal(1, ImportStatusWhenDone(admin));
        }

        [Fact]
        public void ImportUsersGivesTheServiceCodesForNoFileNoSheetOtherColumnsAndNoRows()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");

            // A file that does not exist answers 91, a sheet not named userimport 504, a different
            // last column 501, and a header with no rows 502. No user from these sheets is added.
            Assert.Equal(91, (int)Import(admin, Path.Combine(Path.GetTempPath(), "no-such-file.xlsx"))["ErrorCode"]);
            Assert.Equal(504, (int)Import(admin, Spreadsheet("Sheet1", ImportHeader, new[] { "u_imp3", "A", "", "B", "a@b", "", "Standard User", "" }))["ErrorCode"]);
            string[] otherHeader = ImportHeader.Take(7).Concat(new[] { "Boss" }).ToArray();
            Assert.Equal(501, (int)Import(admin, Spreadsheet("userimport", otherHeader, new[] { "u_imp3", "A", "", "B", "a@b", "", "Standard User", "" }))["ErrorCode"]);
            Assert.Equal(502, (int)Import(admin, Spreadsheet("userimport", ImportHeader))["ErrorCode"]);
            Assert.Empty(Names(List(admin, username: "u_imp3")));
        }

        [Fact]
        public void LockUsersStartsTheWebLockThatCheckLockTimes()
        {
            Browser guest = Guest();
            // check builds the lock JSON with the guest's page token; tests vary the user id and
            // its case.
            Func<string, JObject> check = userId => new JObject { { "UserId", userId }, { "token", guest.Token } };

            // LockUsers answers with the lock time as text.
            string locked = guest.Post("/Login/LockUsers", new Dictionary<string, string> { { "lockuserjson", check("WebLock1").ToString() } }).Body;
            // Without a token, the answer is an empty body.
            Assert.Equal("", Guest().Post("/Login/LockUsers", new Dictionary<string, string> { { "lockuserjson", "{\"UserId\":\"WebLock2\"}" } }).Body);
            Assert.True(DateTime.Now - DateTime.Parse(locked) < TimeSpan.FromMinutes(1));

            // CheckLock answers a number of minutes followed by "Token:" and a new guid. A user
            // locked just now reads under 15, and WebLock1 is found as weblock1, so ids ignore
            // case.
            string minutes = guest.Post("/Login/CheckLock", new Dictionary<string, string> { { "checklockjson", check("weblock1").ToString() } }).Body;
            Assert.True(double.Parse(minutes.Substring(0, minutes.IndexOf("Token:"))) < 15);
            // Adding 6 skips the "Token:" prefix; the guid after it must be used on the next
            // check.
            guest.Guid = minutes.Substring(minutes.IndexOf("Token:") + 6);
            string never = guest.Post("/Login/CheckLock", new Dictionary<string, string> { { "checklockjson", check("weblock2").ToString() } }).Body;
            // A user that was never locked reads over 15.
            Assert.True(double.Parse(never.Substring(0, never.IndexOf("Token:"))) > 15);
            // Without the AJAX marker, CheckLock answers an empty body.
            Assert.Equal("", guest.Post("/Login/CheckLock", new Dictionary<string, string> { { "checklockjson", check("weblock1").ToString() } }, ajax: false).Body);
        }

        [Fact]
        public void SendMailMailsANewPasswordAndTimeCheckTellsWhen()
        {
            Browser admin = SignedIn("administrator", "Admin#2026");
            Add(admin, "u_mail");
            Browser guest = Guest();

            // The email given in upper case still matches the stored one, and the mail goes to the
            // stored address.
            JToken sent = guest.Post("/Login/SendMail", new Dictionary<string, string> { { "sendmailjson", "{\"UserId\":\"u_mail\",\"Email\":\"U_MAIL@example.com\"}" } }).Json;
            Assert.Equal(0, (int)sent["ErrorCode"]);
            // The fixture keeps sent mail in its outbox. The newest mail's password signs in as a
            // temporary one, with ActivationCode true.
            var mail = app.AppService.Store.Outbox.Last();
            Assert.Equal("u_mail@example.com", mail.To);
            Assert.True((bool)SignIn(Guest(), "u_mail", mail.Password)["ActivationCode"]);
            // timeCheck answers a time, then "Token:", then a new guid.
            Func<string> timeCheck = () => guest.Post("/Login/timeCheck", new Dictionary<string, string> { { "timeCheckjson", new JObject { { "UserId", "u_mail" }, { "token", guest.Token } }.ToString() } }).Body;
            string when = timeCheck();
            Assert.True(DateTime.Now - DateTime.Parse(when.Substring(0, when.IndexOf("Token:"))) < TimeSpan.FromMinutes(1));
            guest.Guid = when.Substring(when.IndexOf("Token:") + 6);
            // A second check, sent with the guid taken from the first, reports the same time.
            Assert.StartsWith(when.Substring(0, when.IndexOf("Token:")), timeCheck());

            // A different email answers 106, and an unknown user answers 101.
            Assert.Equal(106, (int)guest.Post("/Login/SendMail", new Dictionary<string, string> { { "sendmailjson", "{\"UserId\":\"u_mail\",\"Email\":\"other@example.com\"}" } }).Json["ErrorCode"]);
            Assert.Equal(101, (int)guest.Post("/Login/SendMail", new Dictionary<string, string> { { "sendmailjson", "{\"UserId\":\"nobody\",\"Email\":\"x@example.com\"}" } }).Json["ErrorCode"]);
        }

        [Fact]
        public void DeviceSessionMarksADeviceWhileItsOperationRuns()
        {
            Browser browser = Guest();
            // post sends serial SN-100 in data and returns the raw body.
            Func<string, string> post = path => browser.Post(path, new Dictionary<string, string> { { "data", "SN-100" } }).Body;

            // checksession is empty until setsession marks the device. It then answers Processing
            // for that serial only, until setCompletesession clears it.
            Assert.Equal("", post("/DeviceSession/checksession"));
            Assert.Equal("SN-100", post("/DeviceSession/setsession"));
            Assert.Equal("Processing", post("/DeviceSession/checksession"));
            Assert.Equal("", browser.Post("/DeviceSession/checksession", new Dictionary<string, string> { { "data", "SN-200" } }).Body);
            Assert.Equal("", post("/DeviceSession/setCompletesession"));
            Assert.Equal("", post("/DeviceSession/checksession"));
        }

        /// <summary>Runs in the web app's domain: signs in, then extends, ends and again extends that session.</summary>
        private static string ExtendLogOutExtend()
        {
            // Sends the login message straight to the app service for an access token, without
            // going through a page.
            LoginResponse login = ApiPost.SendMessage<Login, LoginResponse>(new Login { UserName = "administrator", Password = "Admin#2026" });
            // Builds an HttpContext with a new in-process session, so the APIs that read
            // HttpContext.Current.Session find one.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("direct", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The APIs read the access token from this session key.
            HttpContext.Current.Session["AccessToken"] = login.AccessToken;
            try
            {
                // Extend, log out, extend: the second extend runs against a token that has already
                // been logged out.
                return new ExtendSessionApi().ExtendSessionUser()["ErrorCode"] + " " + new LogOutUserApi().LogOutUser()["ErrorCode"] + " " + new ExtendSessionApi().ExtendSessionUser()["ErrorCode"];
            }
            finally
            {
                // Clearing HttpContext.Current in finally keeps this context from reaching later
                // code on the same thread, even if a call throws.
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void ExtendSessionAndLogOutUserAnswerForTheSessionsAccessToken()
        {
            // app.Web.Run runs the method in the web app's domain and returns its string: 0 for
            // the extend, 0 for the log-out, then 105.
            Assert.Equal("0 0 105", app.Web.Run(ExtendLogOutExtend));
        }
    }
}
