/*
 * Drives the web app through a Browser on the shared "web" fixture and checks which pages a
 * session can reach. A signed-in administrator gets the gated pages, with role 1 shown. A browser
 * that never signed in lands on the sign-in page. A user signed in with a temporary password
 * reaches only the first sign-in pages, and reaches change password only once. SignedIn opens the
 * root first so the browser holds a page token before it posts the login.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace UspStandardWeb.Tests
{
    [Collection("web")]
    public class PagesTests
    {
        private readonly WebAppFixture app;

        public PagesTests(WebAppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Opening "/" first fills browser.Token, and the login JSON carries that token. The JSON
        /// is sent base64-encoded in the single getlogindatajson field. The returned browser goes
        /// on as that user for its later Open calls.
        /// </summary>
        private static Browser SignedIn(WebAppFixture app, string userId, string password)
        {
            var browser = new Browser(app.Web);
            browser.Open("/");
            var login = new JObject { { "UserId", userId }, { "Password", password }, { "token", browser.Token } };
            string data = Convert.ToBase64String(Encoding.UTF8.GetBytes(login.ToString()));
            browser.Post("/Login/DoLogin", new Dictionary<string, string> { { "getlogindatajson", data } });
            return browser;
        }

        [Fact]
        public void ASignedInUserGetsTheGatedPageWithTheRole()
        {
            Browser browser = SignedIn(app, "administrator", "Admin#2026");

            WebResponse page = browser.Open("/device/DeviceDetail");

            Assert.Contains("<title>Device detail</title>", page.Body);
            // The role id appears inside a span on the page, so the assertion checks the exact
            // markup and not just the number.
            Assert.Contains("Role <span id=\"role-id\">1</span>", page.Body);
            Assert.Contains("<title>Users</title>", browser.Open("/WorkForce/UserDetail").Body);
            Assert.Contains("<title>User profile</title>", browser.Open("/UserProfile/UserProfile").Body);
        }

        [Fact]
        public void SignedOutAGatedPageLandsOnLoginWithTheSessionEndedNotice()
        {
            var browser = new Browser(app.Web);

            WebResponse page = browser.Open("/SystemSettings/Index");

            Assert.Contains("<title>Sign in</title>", page.Body);
            // Only a gated page opened while signed out carries the session-ended marker next to
            // the sign-in title.
            Assert.Contains("id=\"session-ended\"", page.Body);
            Assert.Contains("<title>Sign in</title>", browser.Open("/UserProfile/UserProfile").Body);
            // /NewUser/Index answers without the session-ended marker, unlike the two gated pages
            // opened before it.
            Assert.DoesNotContain("id=\"session-ended\"", browser.Open("/NewUser/Index").Body);
        }

        [Fact]
        public void ATemporaryPasswordOpensTheFirstSignInPagesOnlyAndChangePasswordOnce()
        {
            Browser browser = SignedIn(app, "newhire", "Temp#2026");

            Assert.Contains("<title>Third-party agreement</title>", browser.Open("/NewUser/ThirdPartyAgreement").Body);
            Assert.Contains("<title>Security question</title>", browser.Open("/ForgotPassword/SecurityQuestion").Body);
            // The first open of change password shows the page. The second open lands on sign in,
            // and so does /device/Index afterwards. After that one visit the temporary session no
            // longer opens gated pages.
            Assert.Contains("<title>Change password</title>", browser.Open("/ChangePassword/Index").Body);
            Assert.Contains("<title>Sign in</title>", browser.Open("/ChangePassword/Index").Body);
            Assert.Contains("<title>Sign in</title>", browser.Open("/device/Index").Body);
        }
    }
}
