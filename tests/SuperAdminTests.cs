/*
 * Posts the super admin's settings form and works the logs page, checking what ends up in
 * Web.config and in the Logs folder. Tests that change settings run inside
 * WithWebConfigRestoredAsync, which writes the saved file text back and then waits in
 * Site.SettledAsync for the site to restart. Settings are read back from Web.config as stored, and
 * encrypted entries are compared with Encrypt output, which is deterministic.
 */
using System.Net;
using System.Text.RegularExpressions;
using PelviNix.Layers.SiteCode;

namespace PelviNix.Tests;

/// <summary>
/// The super admin's settings and logs pages. The tests leave Web.config as they found it.
/// </summary>
public class SuperAdminTests
{
    /// <summary>
    /// Name prefix of the form controls inside the MainContent placeholder.
    /// </summary>
    private const string Field = "ctl00$MainContent$";

    private static async Task<Site> SuperAdminAsync()
    {
        var site = new Site();
        await site.SignInAsSuperAdminAsync();
        return site;
    }

    /// <summary>
    /// Posts the settings form, as the given client, on the settings page that the super admin sees.
    /// </summary>
    private static async Task<HttpResponseMessage> PostSettingsAsync(Site site, string dbPassword, string pageCount, string masterPassword = Site.SuperAdminPassword)
    {
        // The hidden fields come from the page that a separate super admin client sees, while the
        // post goes out on the given client, which may be an ordinary user.
        using var admin = await SuperAdminAsync();
        var page = await admin.GetStringAsync("Configurations.aspx");
        // Server, database name and user are posted as they stand in Web.config, so only the
        // passwords and page count vary between calls.
        return await site.PostBackAsync("Configurations.aspx", page, (Field + "ddlDebugLog", "off"), (Field + "ddlpages", "5"),
            (Field + "txtPageCount", pageCount), (Field + "txtServerName", Site.Setting("DataSource")), (Field + "txtDBName", Site.Setting("DBName")),
            (Field + "txtDBUser", Site.Setting("DBUser")), (Field + "txtDBPassword", dbPassword), (Field + "txtMasterDBUser", Site.SuperAdmin),
            (Field + "txtMasterDBPassword", masterPassword), (Field + "btnSubmit", "Save"));
    }

    private static async Task<string> SaveSettingsAsync(Site site, string dbPassword, string pageCount, string masterPassword = Site.SuperAdminPassword) =>
        await (await PostSettingsAsync(site, dbPassword, pageCount, masterPassword)).Content.ReadAsStringAsync();

    private static async Task WithWebConfigRestoredAsync(Func<Task> test)
    {
        var config = Path.Combine(Site.Root, "src", "Web.config");
        var original = File.ReadAllText(config);
        try
        {
            // The test body runs inside try so that the file is written back even when an
            // assertion fails.
            await test();
        }
        finally
        {
            File.WriteAllText(config, original);
            // Writing Web.config restarts the site, so this waits until a super admin session
            // holds again before the next test.
            await Site.SettledAsync();
        }
    }

    [Fact]
    public async Task SavingWorkingSettings_WithThePasswordBoxesLeftEmpty_WritesThemToWebConfig_AndTheSiteRunsWithThem()
    {
        await WithWebConfigRestoredAsync(async () =>
        {
            var dbPassword = Site.Setting("DBPassword");
            using (var site = await SuperAdminAsync())
                Assert.Contains("Changes has been saved successfully !", await SaveSettingsAsync(site, "", "7", masterPassword: ""));
            await Site.SettledAsync();
            Assert.Equal(("7", "5", "off", dbPassword), (Site.Setting("PageCount"), Site.Setting("Pages"), Site.Setting("isDebugLogEnabled"), Site.Setting("DBPassword")));
            // Both master entries are stored encrypted and are compared here with Encrypt of the
            // known values.
            Assert.Equal(Cryptography.Encrypt(Site.SuperAdmin), Site.Setting("MasterDBUser"));
            Assert.Equal(Cryptography.Encrypt(Site.SuperAdminPassword), Site.Setting("MastyerDBPassword"));

            using var user = new TestUser();
            using var userSite = new Site();
            await userSite.SignInAsync(user.Name, user.Password);
            // PageCount 7 shows up as the row count on an ordinary user's Search page.
            Assert.Matches("txtRowCount\" value=\"7\"", await userSite.GetStringAsync("Search.aspx"));
            // With isDebugLogEnabled off, the page method answers an empty string.
            Assert.Equal("", await userSite.CallAsync("SaveCallLog", new { stringData = "not logged" }));
        });
    }

    [Fact]
    public async Task SavingARefusedDatabasePassword_SaysSo_AndKeepsTheDatabaseSettings()
    {
        await WithWebConfigRestoredAsync(async () =>
        {
            var password = Site.Setting("DBPassword");
            using var site = await SuperAdminAsync();
            // A password the database refuses brings up the message and leaves DBPassword
            // untouched.
            Assert.Contains("Database Server Configurations are invalid, please try with correct Configurations", await SaveSettingsAsync(site, "wrong", "20"));
            Assert.Equal(password, Site.Setting("DBPassword"));
        });
    }

    [Fact]
    public async Task SettingsPostedByAUser_GoToInvalidAccess_AndAreNotSaved()
    {
        await WithWebConfigRestoredAsync(async () =>
        {
            var config = File.ReadAllText(Path.Combine(Site.Root, "src", "Web.config"));
            using var user = new TestUser();
            using var site = await Site.SignedInAsync(user);
            // The real decrypted password is posted, so the settings themselves would pass; the
            // user is still redirected, and Web.config keeps the same text.
            var answer = await PostSettingsAsync(site, Site.DecryptedSetting("DBPassword"), "7");
            Assert.EndsWith("/InvalidAccess.aspx", Site.Location(answer));
            Assert.Equal(config, File.ReadAllText(Path.Combine(Site.Root, "src", "Web.config")));
        });
    }

    [Fact]
    public async Task Logs_AreListedViewedSelectedAndDeleted()
    {
        var logs = Path.Combine(Site.Root, "src", "Logs");
        var names = Enumerable.Range(1, 4).Select(i => $"TestLog{i}_{Guid.NewGuid():N}").ToArray();
        foreach (var name in names)
            File.WriteAllLines(Path.Combine(logs, name + ".txt"), new[] { Cryptography.Encrypt("first line of " + name), Cryptography.Encrypt("second line: x < y & z") });
        try
        {
            using var site = await SuperAdminAsync();
            var page = await site.GetStringAsync("Logs.aspx");
            // Returns the naming-container id of the row whose download link shows the given name,
            // or an empty string when no such row is listed.
            string Row(string html, string name) => Regex.Match(html, $"__doPostBack\\(&#39;([^&]+)\\$lnkDownLoadFile&#39;,&#39;&#39;\\)\">{name}</a>").Groups[1].Value;
            Assert.All(names, name => Assert.NotEmpty(Row(page, name)));

            var viewed = await (await site.PostBackAsync("Logs.aspx", page, ("__EVENTTARGET", Row(page, names[0]) + "$lnkDownLoadFile"))).Content.ReadAsStringAsync();
            // Viewing decrypts each line and ends it with <br>, with < and & encoded.
            Assert.Contains($"first line of {names[0]}<br>second line: x &lt; y &amp; z<br>", viewed);

            var deleted = await (await site.PostBackAsync("Logs.aspx", viewed, ("__EVENTTARGET", Row(viewed, names[0]) + "$lnkDelete"))).Content.ReadAsStringAsync();
            Assert.Contains("Deleted SuccessFully !!!", deleted);
            Assert.Empty(Row(deleted, names[0]));
            Assert.False(File.Exists(Path.Combine(logs, names[0] + ".txt")));

            var header = Regex.Match(deleted, "name=\"([^\"]+\\$chkSelectAll)\"").Groups[1].Value;
            var all = await (await site.PostBackAsync("Logs.aspx", deleted, ("__EVENTTARGET", header), (header, "on"))).Content.ReadAsStringAsync();
            // Ticking the header box ticks every row box on the page.
            Assert.Equal(Regex.Matches(all, "\\$CheckBox1\"").Count, Regex.Matches(all, "\\$CheckBox1\" checked=\"checked\"").Count);

            // Only names[1] and names[2] are ticked, with the header; after lnkDeleteAll the first
            // three files are gone and names[3] remains, so unticked rows are kept.
            var ticked = names.Skip(1).Take(2).Select(name => (Row(all, name) + "$CheckBox1", "on")).Append((header, "on")).ToList();
            ticked.Add(("__EVENTTARGET", Regex.Match(all, "__doPostBack\\(&#39;([^&]+\\$lnkDeleteAll)&#39;").Groups[1].Value));
            var emptied = await (await site.PostBackAsync("Logs.aspx", all, ticked.ToArray())).Content.ReadAsStringAsync();
            Assert.Contains("Deleted SuccessFully !!!", emptied);
            Assert.All(names.Take(3), name => Assert.False(File.Exists(Path.Combine(logs, name + ".txt"))));
            Assert.True(File.Exists(Path.Combine(logs, names[3] + ".txt")));
        }
        finally
        {
            // Removes all four files whatever happened; File.Delete does not throw for a file that
            // is already gone.
            foreach (var name in names) File.Delete(Path.Combine(logs, name + ".txt"));
        }
    }
}
