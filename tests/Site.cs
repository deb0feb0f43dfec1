using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PelviNix.Layers.SiteCode;

namespace PelviNix.Tests;

/// <summary>
/// A browser-like client of the running site: it keeps cookies, does not follow redirects, and
/// posts a Web Forms page back with the page's hidden fields.
/// </summary>
public sealed class Site : IDisposable
{
    public const string SuperAdmin = "admin";
    public const string SuperAdminPassword = "Admin@123";

    private readonly HttpClientHandler _handler = new() { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };

    public Site()
    {
        Client = new HttpClient(_handler) { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    }

    public HttpClient Client { get; }

    public static string Root { get; } = FindRoot();

    public async Task<string> GetStringAsync(string path)
    {
        var response = await Client.GetAsync(path);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Posts the page back with its hidden fields and the given fields.
    /// </summary>
    public Task<HttpResponseMessage> PostBackAsync(string path, string page, params (string Name, string Value)[] fields)
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*>"))
        {
            var name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
            form[WebUtility.HtmlDecode(name)] = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }
        foreach (var field in fields) form[field.Name] = field.Value;
        return Client.PostAsync(path, new FormUrlEncodedContent(form));
    }

    /// <summary>
    /// Signs in through Default.aspx and returns the answer of the sign-in postback.
    /// </summary>
    public async Task<HttpResponseMessage> SignInAsync(string user, string password, params (string Name, string Value)[] extra)
    {
        var page = await GetStringAsync("Default.aspx");
        var fields = new List<(string, string)> { ("txtUsername", user), ("txtPassword", password), ("btnLogin.x", "1"), ("btnLogin.y", "1") };
        fields.AddRange(extra);
        return await PostBackAsync("Default.aspx", page, fields.ToArray());
    }

    /// <summary>
    /// Calls a page method of Functions.aspx as the site's pages do, and returns the answer.
    /// </summary>
    public Task<HttpResponseMessage> PostMethodAsync(string method, object arguments) =>
        Client.PostAsync("Functions.aspx/" + method, new StringContent(System.Text.Json.JsonSerializer.Serialize(arguments), System.Text.Encoding.UTF8, "application/json"));

    /// <summary>
    /// Calls a page method and returns what it returned (the "d" of its JSON answer).
    /// </summary>
    public async Task<string> CallAsync(string method, object arguments)
    {
        var answer = await PostMethodAsync(method, arguments);
        answer.EnsureSuccessStatusCode();
        using var json = System.Text.Json.JsonDocument.Parse(await answer.Content.ReadAsStringAsync());
        return json.RootElement.GetProperty("d").ToString();
    }

    /// <summary>
    /// A client signed in as the given user.
    /// </summary>
    public static async Task<Site> SignedInAsync(TestUser user)
    {
        var site = new Site();
        await site.SignInAsync(user.Name, user.Password);
        return site;
    }

    public Task<HttpResponseMessage> SignInAsSuperAdminAsync(string password = SuperAdminPassword) =>
        SignInAsync(SuperAdmin, password, ("cbLoginasSuperAdmin", "on"));

    /// <summary>
    /// The value of an appSettings key of the site's Web.config, as stored.
    /// </summary>
    public static string Setting(string key) =>
        XDocument.Load(Path.Combine(Root, "src", "Web.config")).Descendants("add")
            .Single(a => (string)a.Attribute("key") == key).Attribute("value")!.Value;

    public static string DecryptedSetting(string key) => Cryptography.Decrypt(Setting(key));

    /// <summary>
    /// Waits until the site has restarted after a change of its Web.config and keeps a session again.
    /// </summary>
    public static async Task SettledAsync()
    {
        await Task.Delay(2000);
        for (var attempt = 0; attempt < 30; attempt++)
        {
            using var site = new Site();
            await site.SignInAsSuperAdminAsync();
            if ((await site.Client.GetAsync("Configurations.aspx")).StatusCode == HttpStatusCode.OK)
            {
                await Task.Delay(1000);
                if ((await site.Client.GetAsync("Configurations.aspx")).StatusCode == HttpStatusCode.OK) return;
            }
            await Task.Delay(1000);
        }
    }

    public static string Location(HttpResponseMessage response) => response.Headers.Location?.OriginalString;

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "Web.config"))) dir = dir.Parent;
        return dir.FullName;
    }

    public void Dispose() => Client.Dispose();
}
