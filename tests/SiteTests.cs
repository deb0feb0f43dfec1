/*
 * Checks the site as the built-in super admin: the sign-in form's fields, landing on the settings
 * page, a refused password, signing out, and whether each page opens or redirects for this
 * account.
 */
using System.Net;

namespace PelviNix.Tests;

/// <summary>
/// The site opens, the super admin signs in and out, and no page fails for want of markup.
/// </summary>
public class SiteTests
{
    [Fact]
    public async Task SignInPage_ShowsItsFields()
    {
        using var site = new Site();
        var page = await site.GetStringAsync("Default.aspx");
        // Every input that the other tests post must be present by name on the sign-in page.
        foreach (var field in new[] { "txtUsername", "txtPassword", "cbAutoLogin", "cbLoginasSuperAdmin", "btnLogin" })
            Assert.Contains($"name=\"{field}\"", page);
    }

    [Fact]
    public async Task SuperAdminSignIn_LandsOnConfigurationsWithTheSettings()
    {
        using var site = new Site();
        var answer = await site.SignInAsSuperAdminAsync();
        Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
        Assert.EndsWith("/Configurations.aspx", Site.Location(answer));

        var page = await site.GetStringAsync("Configurations.aspx");
        // The settings page shows the server and database names exactly as they are stored in
        // Web.config.
        Assert.Contains($"value=\"{Site.Setting("DataSource")}\"", page);
        Assert.Contains($"value=\"{Site.Setting("DBName")}\"", page);
        // No password input may carry a value, so stored passwords are not sent back in the page.
        Assert.DoesNotMatch("type=\"password\"[^>]*[Vv]alue=", page);
        // The super admin's name appears with a capital-V Value attribute.
        Assert.Contains($"Value=\"{Site.SuperAdmin}\"", page);
    }

    [Fact]
    public async Task SuperAdminSignIn_WithWrongPassword_SaysSo()
    {
        using var site = new Site();
        var answer = await site.SignInAsSuperAdminAsync("wrong");
        // A refused super admin password answers 200, staying on the sign-in page with the
        // message.
        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Contains("Password  is invalid,Please try again", await answer.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Signout_LeadsToAgainLogin()
    {
        using var site = new Site();
        await site.SignInAsSuperAdminAsync();
        var answer = await site.Client.GetAsync("Signout.aspx");
        Assert.EndsWith("/AgainLogin.aspx", Site.Location(answer));
        Assert.Contains("name=\"btnLogin\"", await site.GetStringAsync("AgainLogin.aspx"));
    }

    [Fact]
    public async Task EveryPage_OpensOrRedirects_AndLogsListsTheLogsFolder()
    {
        // A uniquely named empty log file lets the test find its own entry in the Logs.aspx
        // listing; the finally block removes it whether or not the checks pass.
        var logName = "TestLog" + Guid.NewGuid().ToString("N");
        var logPath = Path.Combine(Site.Root, "src", "Logs", logName + ".txt");
        File.WriteAllText(logPath, "");
        try
        {
            using var site = new Site();
            await site.SignInAsSuperAdminAsync();
            Assert.Contains(logName, await site.GetStringAsync("Logs.aspx"));

            var opens = new[] { "Configurations", "ChangePassword", "Reports", "manageComments", "Functions", "AgainLogin", "InvalidAccess" };
            // For this account the user-tree screens redirect to the sign-in or InvalidAccess
            // page, matched without regard to case.
            var redirects = new[] { "Search", "Monitor", "CampaignList", "Campaign", "Evaluation", "Evalcompleted", "EvalReports" };
            foreach (var page in redirects)
            {
                var answer = await site.Client.GetAsync(page + ".aspx");
                Assert.True(answer.StatusCode == HttpStatusCode.Found, page);
                Assert.Matches("(?i)/(default|InvalidAccess)\\.aspx$", Site.Location(answer));
            }
            foreach (var page in opens)
                Assert.True((await site.Client.GetAsync(page + ".aspx")).StatusCode == HttpStatusCode.OK, page);
        }
        finally
        {
            File.Delete(logPath);
        }
    }
}
