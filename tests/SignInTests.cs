/*
 * Drives the running site over HTTP as ordinary test users: signing in, remembered sign-in,
 * changing the password, signing out, refused super admin pages, the user tree on each screen, and
 * the session handler. Each test creates and disposes its own TestUser. LogLines reads every file
 * in the Logs folder whose name is the kind followed by "[" and passes each line through Decrypt,
 * so any line there that Encrypt did not make throws. One test makes Db.Cluster calls with "stop"
 * and then "start", and then waits until sign-in works again.
 */
using System.Net;
using PelviNix.Layers.SiteCode;

namespace PelviNix.Tests;

/// <summary>
/// Signing in through the stand-in SQL Server, the user tree, and signing out.
/// </summary>
public class SignInTests
{
    /// <summary>
    /// The caller owns the returned Site and must dispose it; the answer is the sign-in postback,
    /// read without following its redirect.
    /// </summary>
    private static async Task<(Site Site, HttpResponseMessage Answer)> SignedInAsync(TestUser user, params (string, string)[] extra)
    {
        var site = new Site();
        return (site, await site.SignInAsync(user.Name, user.Password, extra));
    }

    /// <summary>
    /// The decrypted lines of today's log files of one kind (ErrorLog, DebugLog, InfoLog).
    /// </summary>
    public static string[] LogLines(string kind) =>
        Directory.GetFiles(Path.Combine(Site.Root, "src", "Logs"), kind + "[*").SelectMany(File.ReadAllLines).Select(Cryptography.Decrypt).ToArray();

    [Fact]
    public async Task SignIn_LandsOnSearch_WithTheUserTree_AndWritesTheLogin()
    {
        using var user = new TestUser();
        var (site, answer) = await SignedInAsync(user);
        using (site)
        {
            Assert.EndsWith("/Search.aspx", Site.Location(answer));
            var page = await site.GetStringAsync("Search.aspx");
            // The user tree shows the Support node and a node for the signed-in user.
            Assert.Contains(">Support</a>", page);
            Assert.Contains($">{user.Name}</a>", page);
            // The debug log must hold a line ending in the login tag and the user's name.
            Assert.Contains(LogLines("DebugLog"), l => l.EndsWith($"[login][{user.Name}]"));
        }
    }

    [Fact]
    public async Task SignIn_WithWrongPassword_SaysSo()
    {
        using var user = new TestUser();
        using var site = new Site();
        var answer = await site.SignInAsync(user.Name, "wrong");
        Assert.Contains("Username or passord is invalid,Please try again", await answer.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task SignIn_WithTheDatabaseStopped_ShowsTheError()
    {
        using var user = new TestUser();
        Db.Cluster("stop");
        try
        {
            using var site = new Site();
            var answer = await site.SignInAsync(user.Name, user.Password);
            Assert.Contains("[Error#3]", await answer.Content.ReadAsStringAsync());
        }
        finally
        {
            // Sits in finally so the "start" call runs even when the assertion above fails.
            Db.Cluster("start");
        }
        // SqlClient's pool refuses new connections for a few seconds after a failed one.
        for (var attempt = 0; ; attempt++)
        {
            using var again = new Site();
            if (Site.Location(await again.SignInAsync(user.Name, user.Password)) == "/Search.aspx") break;
            // Up to 31 tries, one second apart: if attempt reaches 30 and sign-in still fails, the
            // assertion stops the test.
            Assert.True(attempt < 30, "no sign-in after the database started again");
            await Task.Delay(1000);
        }
    }

    [Fact]
    public async Task RememberMe_SignsInOnTheNextVisit()
    {
        using var user = new TestUser();
        var (site, answer) = await SignedInAsync(user, ("cbAutoLogin", "on"));
        using (site)
        {
            // Ticking cbAutoLogin makes the answer set an aslogger cookie; only its name=value
            // part, before the first ';', is sent on.
            var remembered = answer.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith("aslogger="));
            // A fresh client with no session or auth cookie, so any sign-in on Default.aspx must
            // come from the remembered cookie alone.
            using var next = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = site.Client.BaseAddress };
            next.DefaultRequestHeaders.Add("Cookie", remembered.Split(';')[0]);
            Assert.EndsWith("Search.aspx", Site.Location(await next.GetAsync("Default.aspx")));
            // A local ReturnUrl is followed; an absolute URL to another host is not, and the visit
            // lands on Search.aspx instead.
            Assert.Equal("/Reports.aspx", Site.Location(await next.GetAsync("Default.aspx?ReturnUrl=%2fReports.aspx")));
            Assert.Equal("/Search.aspx", Site.Location(await next.GetAsync("Default.aspx?ReturnUrl=http%3a%2f%2fexample.com%2f")));
        }
    }

    [Fact]
    public async Task ChangePassword_NewPasswordSignsIn_OldOneDoesNot_NorDoesTheRememberedOne()
    {
        using var user = new TestUser();
        var (site, signedIn) = await SignedInAsync(user, ("cbAutoLogin", "on"));
        using (site)
        {
            var page = await site.GetStringAsync("ChangePassword.aspx");
            var answer = await site.PostBackAsync("ChangePassword.aspx", page, ("ctl00$MainContent$txtNewPWD", "New@456"),
                ("ctl00$MainContent$txtConfirmNewPWD", "New@456"), ("ctl00$MainContent$btnSave", "Save"));
            Assert.Contains("Password has been changed successfully !", await answer.Content.ReadAsStringAsync());

            // The cookie remembered before the change must no longer sign in: the page shows the
            // invalid message and resets aslogger to an empty value.
            var remembered = signedIn.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith("aslogger=")).Split(';')[0];
            using var next = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = site.Client.BaseAddress };
            next.DefaultRequestHeaders.Add("Cookie", remembered);
            var visit = await next.GetAsync("Default.aspx");
            Assert.Contains("Username or passord is invalid,Please try again", await visit.Content.ReadAsStringAsync());
            Assert.Contains(visit.Headers.GetValues("Set-Cookie"), c => c.StartsWith("aslogger=;"));
        }
        using var withNew = new Site();
        Assert.EndsWith("/Search.aspx", Site.Location(await withNew.SignInAsync(user.Name, "New@456")));
        using var withOld = new Site();
        // The old password answers 200 rather than a redirect, so the sign-in page came back
        // instead of Search.aspx.
        Assert.Equal(HttpStatusCode.OK, (await withOld.SignInAsync(user.Name, user.Password)).StatusCode);
    }

    [Fact]
    public async Task SignOut_WritesTheLogout_AndItsButtonReturnsToSignIn()
    {
        using var user = new TestUser();
        var (site, _) = await SignedInAsync(user);
        using (site)
        {
            Assert.EndsWith("/AgainLogin.aspx", Site.Location(await site.Client.GetAsync("Signout.aspx")));
            var page = await site.GetStringAsync("AgainLogin.aspx");
            Assert.Contains(LogLines("DebugLog"), l => l.EndsWith($"[Logout][{user.Name}]"));
            // The coordinates post the image button btnLogin; the answer redirects to Default.aspx
            // and empties the .MONOAUTH cookie.
            var answer = await site.PostBackAsync("AgainLogin.aspx", page, ("btnLogin.x", "1"), ("btnLogin.y", "1"));
            Assert.EndsWith("/Default.aspx", Site.Location(answer));
            Assert.Contains(answer.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".MONOAUTH=;"));
        }
    }

    [Fact]
    public async Task SuperAdminPages_SendAUserToInvalidAccess_WhichLogsTheAttempt()
    {
        using var user = new TestUser();
        var (site, _) = await SignedInAsync(user);
        using (site)
        {
            foreach (var page in new[] { "Configurations.aspx", "Logs.aspx" })
                Assert.EndsWith("/InvalidAccess.aspx", Site.Location(await site.Client.GetAsync(page)));
            // Counted after the two redirects, so the one extra line must come from opening
            // InvalidAccess.aspx itself.
            var before = LogLines("ErrorLog").Count(l => l.EndsWith("[Error][Invalid URL Access attempt by User]"));
            await site.GetStringAsync("InvalidAccess.aspx");
            Assert.Equal(before + 1, LogLines("ErrorLog").Count(l => l.EndsWith("[Error][Invalid URL Access attempt by User]")));
        }
    }

    [Fact]
    public async Task UserTree_AndItsFilter_OnEveryScreenThatHasThem()
    {
        using var user = new TestUser();
        var (site, _) = await SignedInAsync(user);
        using (site)
        {
            foreach (var screen in new[] { "Search", "Monitor", "Evaluation", "Evalcompleted", "EvalReports", "Reports" })
            {
                var page = await site.GetStringAsync(screen + ".aspx");
                Assert.True(page.Contains(">Support</a>") && page.Contains($">{user.Name}</a>"), screen);
                // EvalReports is checked for the tree only; every other screen also posts filter
                // value "1", after which Support stays and the user's own node must be gone.
                if (screen == "EvalReports") continue;
                var filtered = await (await site.PostBackAsync(screen + ".aspx", page, ("__EVENTTARGET", "ctl00$MainContent$ddlFilterUserTree"),
                    ("ctl00$MainContent$ddlFilterUserTree", "1"))).Content.ReadAsStringAsync();
                Assert.True(filtered.Contains(">Support</a>") && !filtered.Contains($">{user.Name}</a>"), screen);
            }
            var campaign = await site.GetStringAsync("Campaign.aspx");
            var posted = await site.PostBackAsync("Campaign.aspx", campaign, ("__EVENTTARGET", "ctl00$MainContent$ddlFilterUserTree"),
                ("ctl00$MainContent$ddlFilterUserTree", "1"));
            Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
        }
    }

    [Fact]
    public async Task SessionHandler_AnswersASignedInUser_AndKeepsTheSession()
    {
        using var user = new TestUser();
        var (site, _) = await SignedInAsync(user);
        using (site)
        {
            // The handler must answer the signed-in client, and the same session must still open
            // Search.aspx afterwards.
            Assert.Equal(HttpStatusCode.OK, (await site.Client.GetAsync("SessionHandler.ashx")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await site.Client.GetAsync("Search.aspx")).StatusCode);
        }
    }
}
