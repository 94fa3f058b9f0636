/*
 * Exercises the start page and the sign-in action against the one hosted web app these tests
 * share. Each test drives its own Browser, which keeps cookies and the token pair read from the
 * last page, so a page must be opened before any sign-in post. The SignIn helper packs the
 * credentials and the browser's token JSON the way the sign-in page sends them, and lets a test
 * override the CSRF header. Whether a session exists is judged by reopening /Index/Index and
 * checking which page title comes back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>
    /// Ties every test class in the web collection to one WebAppFixture, so the service and the
    /// hosted app are built once and shared; a Browser per test keeps their cookies apart.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebAppFixture>
    {
    }

    [Collection("web")]
    public class StartAndSignInTests
    {
        private readonly WebAppFixture app;

        public StartAndSignInTests(WebAppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void StartServesTheLoginPageWithTheTokenPairAfterTakingTheServiceSettings()
        {
            var browser = new Browser(app.Web);
            WebResponse page = browser.Open("/");

            Assert.Equal(200, page.Status);
            Assert.Contains("<title>Sign in</title>", page.Body);
            Assert.False(string.IsNullOrEmpty(browser.Guid));
            Assert.False(string.IsNullOrEmpty(browser.CsrfHeader));
            // The log file sits under the copied web root, and this line in it records that
            // start-up took the system settings from the service.
            string log = System.IO.File.ReadAllText(System.IO.Path.Combine(app.WebRoot, "App_Data", "Logs", "UspStandardWeb.log"));
            Assert.Contains("System settings set for UspStandardWeb on fleet-server", log);
        }
    

        /// <summary>
        /// Builds JSON with user, password and the Token JSON, encodes it as UTF-8 then base64, and
        /// posts it under getlogindatajson; a null csrf lets Browser send the header from the last
        /// page.
        /// </summary>
        private static WebResponse SignIn(Browser browser, string userId, string password, string csrf = null)
        {
            var login = new JObject { { "UserId", userId }, { "Password", password }, { "token", browser.Token } };
            string data = Convert.ToBase64String(Encoding.UTF8.GetBytes(login.ToString()));
            return browser.Post("/Login/DoLogin", new Dictionary<string, string> { { "getlogindatajson", data } }, csrf: csrf);
        }

        [Fact]
        public void SignInWithTheRightPasswordOpensTheLandingPage()
        {
            var browser = new Browser(app.Web);
            Assert.Contains("<title>Sign in</title>", browser.Open("/Index/Index").Body);

            // The token inside this post comes from the sign-in page that was opened just above.
            JToken answer = SignIn(browser, "jsmith", "Super#2026").Json;

            Assert.Equal(0, (int)answer["ErrorCode"]);
            Assert.Equal("2_3", (string)answer["UserRoleId"]);
            WebResponse landing = browser.Open("/Index/Index");
            Assert.Contains("<title>Home</title>", landing.Body);
            Assert.Contains("role <span id=\"role-id\">2_3</span>", landing.Body);
        }

        [Fact]
        public void SignInWithAWrongPasswordOrUnknownUserGivesTheServiceErrorAndNoSession()
        {
            var browser = new Browser(app.Web);
            browser.Open("/");

            // Each failure returns the service's own error code in the answer, and neither one
            // leaves a signed-in session behind.
            Assert.Equal(102, (int)SignIn(browser, "jsmith", "wrong").Json["ErrorCode"]);
            Assert.Equal(101, (int)SignIn(browser, "nobody", "x").Json["ErrorCode"]);
            Assert.Contains("<title>Sign in</title>", browser.Open("/Index/Index").Body);
        }

        [Fact]
        public void SignInWithABadTokenGetsAnEmptyAnswer()
        {
            var browser = new Browser(app.Web);
            browser.Open("/");

            // A CSRF header that doesn't match the page's one yields an empty body, which Json
            // turns into null.
            Assert.Null(SignIn(browser, "jsmith", "Super#2026", csrf: "forged").Json);
            Assert.Contains("<title>Sign in</title>", browser.Open("/Index/Index").Body);
        }
    }
}
