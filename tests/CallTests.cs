/*
 * Drives the call search, edit, bookmark, comment, logging and monitor page methods over HTTP,
 * against rows that each test writes straight into PostgreSQL. A test makes TestUser objects, adds
 * calls with AddCall, signs in with Site.SignedInAsync, posts arguments built by Search and reads
 * the answer with Grid. Disposing the users at the end deletes their rows. Users made with
 * ownGroup get a group of their own, so a search sees only that test's calls.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace PelviNix.Tests;

/// <summary>
/// The call page methods of Functions.aspx, the comments page and the monitor, on calls that the
/// tests put into the database.
/// </summary>
public class CallTests
{
    /// <summary>
    /// The defaults span all of 2026 over whole days and leave both duration bounds at 00:00:00,
    /// which the tests treat as no duration filter. FieldsText is matched against ANI, and rows are
    /// sorted by start time ascending.
    /// </summary>
    private static Dictionary<string, object> Search(string startDate = "2026-01-01", string endDate = "2026-12-31", string durationStart = "00:00:00",
        string durationEnd = "00:00:00", string fieldsText = "", string critical = "0", string lod = "0", string option = "", int page = 1, int rows = 20,
        string sidx = "CallTimeIDX", string sord = "asc") => new()
    {
        ["StartDate"] = startDate, ["EndDate"] = endDate, ["TimeStart"] = "00:00:00", ["TimeEnd"] = "23:59:59", ["DurationStart"] = durationStart,
        ["DurationEnd"] = durationEnd, ["FieldsText"] = fieldsText, ["ddlFields"] = "ANI", ["Critical"] = critical, ["BookMark"] = "0", ["StarMark"] = "0",
        ["LOD"] = lod, ["RatingLevel"] = "0", ["CallDirection"] = "0", ["CallAnswered"] = "0", ["OptionSTR"] = option, ["page"] = page, ["rows"] = rows,
        ["sidx"] = sidx, ["sord"] = sord
    };

    /// <summary>
    /// The call ids of a grid answer, in its order, and its record count.
    /// </summary>
    private static (string[] Calls, int Records) Grid(string json) =>
        (Regex.Matches(json, @"cell:\[ '[^']*', '\d+', '\d*', '\d*', '\d*', '([^']*)'").Select(m => m.Groups[1].Value).ToArray(),
         int.Parse(Regex.Match(json, @"records: '(\d+)'").Groups[1].Value));

    [Fact]
    public async Task GetProducts_ReturnsOnlyTheMatchingCalls()
    {
        using var user = new TestUser(ownGroup: true);
        using var other = new TestUser();
        // Durations are in milliseconds: early lasts 30 s and late 200 s, and only late carries
        // status flag 1, which the critical search picks.
        var early = user.AddCall("a", "20260301093000", 30000, ani: "5551111");
        var late = user.AddCall("b", "20260615140000", 200000, ani: "5552222", statusFlag: 1);
        var outside = user.AddCall("c", "20251231230000", 30000);
        // This call is recorded under the other user's number but in this user's group, because
        // AddCall always writes its own GroupNum, so the group search still lists it.
        var byOther = user.AddCall("d", "20260401100000", 30000, userNum: other.UserNum);
        using var site = await Site.SignedInAsync(user);

        var all = Grid(await site.CallAsync("GetProducts", Search()));
        Assert.Equal(new[] { early, byOther, late }, all.Calls);
        Assert.Equal(3, all.Records);
        Assert.Equal(new[] { late }, Grid(await site.CallAsync("GetProducts", Search(startDate: "2026-05-01"))).Calls);
        // Bounds of 60 to 300 s keep late at 200 000 ms and drop early at 30 000 ms.
        Assert.Equal(new[] { late }, Grid(await site.CallAsync("GetProducts", Search(durationStart: "00:01:00", durationEnd: "00:05:00"))).Calls);
        // With ddlFields set to ANI, 1111 matches early's 5551111 and not late's 5552222.
        Assert.Equal(new[] { early }, Grid(await site.CallAsync("GetProducts", Search(fieldsText: "1111"))).Calls);
        Assert.Equal(new[] { late }, Grid(await site.CallAsync("GetProducts", Search(critical: "1"))).Calls);
        // OptionSTR carries an SQL condition on CI columns, here keeping only the calls with the
        // other user's UserNum.
        Assert.Equal(new[] { byOther }, Grid(await site.CallAsync("GetProducts", Search(option: $" AND (CI.UserNum IN ({other.UserNum}))"))).Calls);
        Assert.DoesNotContain(outside, all.Calls);
    }

    [Fact]
    public async Task GetProducts_Paging_ReturnsTheNextRowsInTheAskedOrder()
    {
        using var user = new TestUser(ownGroup: true);
        var calls = Enumerable.Range(1, 5).Select(i => user.AddCall("p" + i, $"2026020{i}120000", 1000 * i)).ToArray();
        using var site = await Site.SignedInAsync(user);
        // At two rows a page by duration descending, page 1 holds the 5000 and 4000 ms calls,
        // calls[4] and calls[3].
        var first = Grid(await site.CallAsync("GetProducts", Search(rows: 2, sidx: "CallDurationIDX", sord: "desc")));
        Assert.Equal(new[] { calls[4], calls[3] }, first.Calls);
        Assert.Equal(5, first.Records);
        // Another session searches between the two pages, and the next page below must still
        // follow this user's search.
        using (var other = new TestUser(ownGroup: true))
        {
            other.AddCall("p", "20260201120000", 1000);
            using var otherSite = await Site.SignedInAsync(other);
            Assert.Equal(1, Grid(await otherSite.CallAsync("GetProducts", Search())).Records);
        }
        var next = await site.CallAsync("GetProductsNextPage", Search(page: 2, rows: 2, sidx: "CallDurationIDX", sord: "desc")
            .Where(a => a.Key is not ("RatingLevel" or "CallDirection" or "CallAnswered")).ToDictionary());
        // Page 2 holds the 3000 and 2000 ms calls, and five records at two a page make three
        // pages.
        Assert.Equal(new[] { calls[2], calls[1] }, Grid(next).Calls);
        Assert.Matches("total: '3'", next);
    }

    [Fact]
    public async Task GetProducts_WithNoMatch_AnswersAsTheGivenCodeDoes()
    {
        using var user = new TestUser(ownGroup: true);
        using var site = await Site.SignedInAsync(user);
        var answer = await site.PostMethodAsync("GetProducts", Search());
        // With no call in the user's group, the search answers a 302 redirect to Default.aspx, not
        // an empty grid.
        Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
        Assert.EndsWith("/Default.aspx", Site.Location(answer));
    }

    [Fact]
    public async Task CallEdits_ShowInTheNextSearch_AndAnUnknownCallGivesTheErrorText()
    {
        using var user = new TestUser(ownGroup: true);
        var call = user.AddCall("e", "20260301093000", 30000);
        using var site = await Site.SignedInAsync(user);
        // Every edit method below must answer this text for an id with no call.
        const string failed = "error occured during Updation,Please try again";
        var edits = new (string Method, Func<string, object> Arguments, string Success)[]
        {
            ("UpdateCallStatus", id => new { CallIDIDX = id, iRow = "1", iCol = "2", Flag = "1" }, "Call Status Updated Suucessfully"),
            ("DeverDeleteCall", id => new { CallIDIDX = id, iRow = "1", iCol = "3", Flag = "1" }, "Call Status Updated Suucessfully"),
            ("UpdateCallRating", id => new { CallIDIDX = id, CallRating = "4" }, "Call Status Updated Suucessfully"),
            ("ManageComments", id => new { Comments = "called back: 'a' < b & c", CallID = id }, "Comments Updated Sucessfully"),
            ("AddTag", id => new { Comments = "urgent", CallID = id }, "Tag added Sucessfully"),
        };
        foreach (var (method, arguments, success) in edits)
        {
            Assert.Equal(success, await site.CallAsync(method, arguments(call)));
            Assert.Equal(failed, await site.CallAsync(method, arguments("no-such-call")));
        }
        var grid = await site.CallAsync("GetProducts", Search());
        // After the five edits, the four cells ahead of the call id read 1, 1, 1, 0.
        Assert.Contains($"'', '1', '1', '1', '0', '{call}'", grid);
        Assert.Contains("4star.gif", grid);
        // The grid holds the tag, an empty cell and the comment HTML-escaped: ' becomes &#39;, <
        // becomes &lt; and & becomes &amp;.
        Assert.Contains("'urgent', '', 'called back: &#39;a&#39; &lt; b &amp; c'", grid);
    }

    [Fact]
    public async Task DelCallList_RemovesTheListedCalls()
    {
        using var user = new TestUser(ownGroup: true);
        var calls = Enumerable.Range(1, 3).Select(i => user.AddCall("x" + i, $"2026030{i}120000", 1000)).ToArray();
        using var site = await Site.SignedInAsync(user);
        // Ids go comma-separated, and the answer counts the removed calls, 2 here, which leaves
        // calls[1] alone.
        Assert.Equal("2", await site.CallAsync("DelCallList", new { CallIDs = calls[0] + "," + calls[2] }));
        Assert.Equal(new[] { calls[1] }, Grid(await site.CallAsync("GetProducts", Search())).Calls);
    }

    [Fact]
    public async Task Bookmarks_SavedAndUpdated_ComeBackInTheXml()
    {
        using var user = new TestUser(ownGroup: true);
        var call = user.AddCall("k", "20260301093000", 30000);
        using var site = await Site.SignedInAsync(user);
        Assert.Equal("BookMark Saved suucessfully", await site.CallAsync("SaveBooksMarks", new { GridPlayIdx = call, lPlayPos = "12", bstrBookMark = "greeting <hi> & bye", lSaveType = "0" }));
        var saved = await site.CallAsync("GetBooksMarkBYCallID", new { GridPlayIdx = call });
        // The <, > and & in the text come back unchanged after XML parsing, so the answer carries
        // them escaped.
        Assert.Equal("greeting <hi> & bye", System.Xml.Linq.XDocument.Parse(saved).Descendants("Value").Single(v => (string)v.Attribute("ID") == "BookMakrText").Value);
        // The bookmark's own id is read from the XML and passed to UpdateBookMarks as lPlayPos.
        var id = Regex.Match(saved, "<Value ID=\"ID\">(\\d+)</Value>").Groups[1].Value;
        Assert.Equal("BookMark Updated Suucessfully", await site.CallAsync("UpdateBookMarks", new { lPlayPos = id, bstrBookMark = "farewell" }));
        Assert.Contains("<Value ID=\"BookMakrText\">farewell</Value>",
            await site.CallAsync("GetBooksMarks", new { GridPlayIdx = call, lPlayPos = "", bstrBookMark = "", lSaveType = "0" }));
        Assert.Contains($"'', '1', '0', '0', '1', '{call}'", await site.CallAsync("GetProducts", Search()));
    }

    [Fact]
    public async Task ManageCommentsPage_ShowsTheComment()
    {
        using var user = new TestUser(ownGroup: true);
        var call = user.AddCall("m", "20260301093000", 30000);
        using var site = await Site.SignedInAsync(user);
        await site.CallAsync("ManageComments", new { Comments = "needs a follow-up", CallID = call });
        // The page takes the bare call id as its query string and prints the comment inside the
        // textarea.
        Assert.Contains("needs a follow-up</textarea>", await site.GetStringAsync("manageComments.aspx?" + call));
    }

    [Fact]
    public async Task SaveCallLog_WritesTheInfoLog_OnlyWhenTheLogLevelIsInfo()
    {
        using var user = new TestUser();
        // A fresh Guid keeps lines from earlier runs in the same InfoLog from matching.
        var message = "played " + Guid.NewGuid().ToString("N");
        using (var site = await Site.SignedInAsync(user))
            Assert.Equal("Success", await site.CallAsync("SaveCallLog", new { stringData = message }));
        Assert.Contains(SignInTests.LogLines("InfoLog"), l => l.EndsWith($"[Info] {message} [User: {user.Name}]"));

        var config = Path.Combine(Site.Root, "src", "Web.config");
        var original = File.ReadAllText(config);
        // Sets the log level to off by rewriting the text of Web.config, then awaits
        // Site.SettledAsync before signing in again.
        File.WriteAllText(config, original.Replace("key=\"isDebugLogEnabled\" value=\"info\"", "key=\"isDebugLogEnabled\" value=\"off\""));
        await Site.SettledAsync();
        try
        {
            var silent = "played " + Guid.NewGuid().ToString("N");
            using var site = await Site.SignedInAsync(user);
            // With logging off, the method answers an empty string and writes no line.
            Assert.Equal("", await site.CallAsync("SaveCallLog", new { stringData = silent }));
            Assert.DoesNotContain(SignInTests.LogLines("InfoLog"), l => l.Contains(silent));
        }
        finally
        {
            // Restores Web.config even when an assertion fails, so later tests run at the info
            // level.
            File.WriteAllText(config, original);
            await Site.SettledAsync();
        }
    }

    [Fact]
    public async Task Monitor_ListsTheSignedInUsersAndTheChosenChannels()
    {
        using var user = new TestUser(ownGroup: true);
        using var outsider = new TestUser();
        Db.Scalar("INSERT INTO MonitorSignin (UserNum, UserIP, SigninPWD, ROD, POD, SOD, EOD) VALUES ($1, '10.1.1.1', 'pw1', 1, 0, 5, 6), ($2, '10.1.1.2', 'pw2', 0, 0, 0, 0)", user.UserNum, outsider.UserNum);
        // The user's channel takes the user number as ChannelID and the user's group, while the
        // outsider's sits in group 1.
        Db.Scalar("INSERT INTO Channels (ChannelID, Ext, UserNum, GroupNum, ChannelName) VALUES ($1, $2, $3, $4, 'desk'), ($5, 'x', $6, 1, 'other')",
                  user.UserNum, user.Ext, user.UserNum, user.GroupNum, outsider.UserNum, outsider.UserNum);
        try
        {
            using var site = await Site.SignedInAsync(user);
            // The fields for each user are number, name, group, extension, IP, an empty field,
            // then the four flags. The signin password does not appear.
            var signedIn = $"{user.UserNum},{user.Name},{user.GroupNum},{user.Ext},10.1.1.1,,1,0,5,6";
            Assert.Equal(signedIn, await site.CallAsync("GetMonitoringSignin", new { }));
            using var outsiderSite = await Site.SignedInAsync(outsider);
            // The outsider, in group 1 above the user's own group, sees both records, sorted by
            // user number and joined with commas.
            var both = new[] { signedIn, $"{outsider.UserNum},{outsider.Name},1,{outsider.Ext},10.1.1.2,,0,0,0,0" }.OrderBy(s => int.Parse(s.Split(',')[0]));
            Assert.Equal(string.Join(",", both), await outsiderSite.CallAsync("GetMonitoringSignin", new { }));
            var channels = await site.CallAsync("GetMonitoringChannels", new { OptionSTR = $" AND (CI.GroupNum IN ({user.GroupNum}))" });
            Assert.Contains($"\"ChannelID\":{user.UserNum},", channels);
            Assert.DoesNotContain($"\"ChannelID\":{outsider.UserNum},", channels);
            Assert.Contains("UsersTree_cs", await site.GetStringAsync("Monitor.aspx"));
        }
        finally
        {
            // TestUser.Dispose deletes no Channels rows, so the test removes both channels itself,
            // even after a failure.
            Db.Scalar("DELETE FROM Channels WHERE ChannelID IN ($1, $2)", user.UserNum, outsider.UserNum);
        }
    }

    [Fact]
    public async Task UserTree_CarriesTheNodeValues_ThatOnTreeClickReads()
    {
        using var user = new TestUser(ownGroup: true);
        using var site = await Site.SignedInAsync(user);
        var page = await site.GetStringAsync("Search.aspx");
        Assert.Contains("<script src=\"Scripts/UserTree.js\"></script>", page);
        Assert.Contains("onclick=\"OnTreeClick(event)\"", page);
        // A group node titles its checkbox with the group number, an empty field and 1, and a user
        // node with the user number, extension and 0.
        Assert.Contains($"type=\"checkbox\" title=\"{user.GroupNum}::1\"", page);
        Assert.Contains($"type=\"checkbox\" title=\"{user.UserNum}:{user.Ext}:0\"", page);
    }
}
