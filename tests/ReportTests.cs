/*
 * Fills the database with calls, and with a completed evaluation where needed, then posts the
 * report screens Reports.aspx and EvalReports.aspx and checks the HTML they render. View builds
 * the form fields of a call report and ViewAsync posts them back over a freshly loaded page. Rows
 * then reads the cells of the first data table, so the checks refer to columns by index.
 * UserWithCalls puts three calls inside the default 1 to 5 March 2026 window and one outside it,
 * and most tests count those calls per row. The template test writes to a shared file, so it
 * restores that file when it finishes.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace PelviNix.Tests;

/// <summary>
/// Call reports and evaluation reports, rendered by the ReportViewer stand-in, on calls and
/// evaluations that the tests put into the database.
/// </summary>
public class ReportTests
{
    /// <summary>
    /// The ASP.NET name prefix of controls in the MainContent area of the master page; every posted
    /// field name starts with it.
    /// </summary>
    private const string Field = "ctl00$MainContent$";

    /// <summary>
    /// The fields of a call report view: table report by total per day, in March 2026, of the user's
    /// group, with the given changes.
    /// </summary>
    private static (string, string)[] View(TestUser user, params (string Name, string Value)[] changes)
    {
        // The defaults send the table report type 0, axis 1 grouped ByTotal, over 1 to 5 March
        // 2026, with the time and duration limits all at 00:00:00. hdnOptionExt adds a clause that
        // limits the report to the user's group.
        var fields = new Dictionary<string, string>
        {
            ["hdnRptType"] = "0", ["IDDReportType"] = "0", ["hdnRprtID"] = "1", ["IDXAxis"] = "1", ["IDYAxis"] = "ByTotal", ["hdnYAxisID"] = "1",
            ["IDReportBasedOn"] = "1", ["IDDateStart"] = "2026-03-01", ["IDDateEnd"] = "2026-03-05", ["IDTimeStart"] = "00:00:00",
            ["IDTimeEnd"] = "00:00:00", ["IDDurationStart"] = "00:00:00", ["IDDurationEnd"] = "00:00:00", ["IDDurationLimit"] = "0",
            ["hdnOptionExt"] = $" AND (CI.GroupNum IN ({user.GroupNum}))", ["DROPDOWNLISTRating"] = "0", ["CallAnswered"] = "0", ["CallDirection"] = "0",
            ["IDDwnReportWithinLimit"] = "0", ["btnView"] = "View"
        };
        // A change with a null value removes the field, which is how callers drop btnView so that
        // another button's postback takes effect instead.
        foreach (var (name, value) in changes)
            if (value == null) fields.Remove(name); else fields[name] = value;
        // Pairs are returned with the field prefix added; field order follows the dictionary and
        // carries no meaning.
        return fields.Select(f => (Field + f.Key, f.Value)).ToArray();
    }

    /// <summary>
    /// The cells of the rows of the report's first data table, without the subreport rows.
    /// </summary>
    private static List<string[]> Rows(string page)
    {
        // Lazily takes the first reportData table up to a closing table tag that is not followed
        // by </td>, so a subreport table nested in a cell does not end the match early.
        var table = Regex.Match(page, "<table class=\"reportData\"[^>]*>(.*?)</table>(?!</td>)", RegexOptions.Singleline).Groups[1].Value;
        // Only rows that start exactly with <tr><td> are taken, so subreport rows, which carry a
        // class, fall out. A row's cells come from splitting on the cell boundary, which leaves
        // the first cell without <td> and the last without </td>.
        return Regex.Matches(table, "<tr><td>(.*?)</td></tr>").Select(m => Regex.Split(m.Groups[1].Value, "</td><td>")).ToList();
    }

    private static async Task<string> ViewAsync(Site site, TestUser user, params (string, string)[] changes)
    {
        // The page is loaded first so the postback can carry its hidden state; View supplies the
        // changed fields on top.
        var page = await site.GetStringAsync("Reports.aspx");
        var answer = await site.PostBackAsync("Reports.aspx", page, View(user, changes));
        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        return await answer.Content.ReadAsStringAsync();
    }

    private static TestUser UserWithCalls()
    {
        // Each call of this method makes a user with its own group, so counts per group hold only
        // these calls.
        var user = new TestUser(ownGroup: true);
        // ON CONFLICT lets the extension name be added even when the extension already has a row.
        Db.Scalar("INSERT INTO ExtInfo (Ext, ExtName) VALUES ($1, 'Desk') ON CONFLICT DO NOTHING", user.Ext);
        // Two calls fall on 2 March and one on 4 March inside the default window; the April call
        // lies outside it and must never be counted.
        user.AddCall("r1", "20260302090000", 60000);
        user.AddCall("r2", "20260302100000", 30000);
        user.AddCall("r3", "20260304170000", 10000);
        user.AddCall("r4", "20260410090000", 10000);
        return user;
    }

    [Fact]
    public async Task TableReport_ByDay_CountsEachDay_AndFillsTheEmptyDays()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        var page = await ViewAsync(site, user);
        Assert.Contains("PelviNix.Reports.Excel.ZENDADORDayReportTotalCall.rdlc", page);
        Assert.Contains("<th>pFromDate</th><td>03-01-2026</td>", page);
        // Column 8 starts with the row's date, so the rows are keyed by day and the other checks
        // read count, total and average from columns 4 to 6.
        var rows = Rows(page).ToDictionary(r => r[8][..10], r => (Key: r[0], Count: r[4], Total: r[5], Avg: r[6]));
        Assert.Equal(new[] { "03/01/2026", "03/02/2026", "03/03/2026", "03/04/2026", "03/05/2026" }, rows.Keys.Order());
        // Two calls of 60000 and 30000 give a total of 90000 and an average of 90000 / 2 = 45000.
        Assert.Equal(("[TOTAL]", "2", "90000", "45000"), rows["03/02/2026"]);
        Assert.Equal(("[TOTAL]", "1", "10000", "10000"), rows["03/04/2026"]);
        // Days with no call still get a row, filled with zeros.
        Assert.Equal(("[TOTAL]", "0", "0", "0"), rows["03/03/2026"]);
    }

    [Fact]
    public async Task Reports_ForEachAxisGroupingAndType_HoldTheRightKeysAndCounts()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        var group = "group" + user.UserNum;
        // Each entry posts an axis, a value that some row must contain with a non-zero count, and
        // the least number of rows the report must have.
        var axes = new (string Axis, string Key, int Rows)[] { ("2", "3", 7), ("3", "3", 1), ("4", "2", 1), ("5", "9", 2) };
        foreach (var (axis, key, count) in axes)
        {
            var rows = Rows(await ViewAsync(site, user, ("IDXAxis", axis), ("hdnRprtID", axis)));
            // A lower bound and not an exact count, so extra rows the axis produces do not fail
            // the test.
            Assert.True(rows.Count >= count, "axis " + axis);
            Assert.Contains(rows, r => r.Contains(key) && r[4] != "0");
        }
        // Only r1 was placed at 09:00 on 2 March, so the row whose columns 3 and 7 read 2 and 9
        // counts one call.
        var hourly = Rows(await ViewAsync(site, user, ("IDXAxis", "5"), ("hdnRprtID", "5")));
        Assert.Contains(hourly, r => r[3] == "2" && r[7] == "9" && r[4] == "1");

        var groupings = new (string Grouping, string Key)[]
        {
            ("ByChannelName", $"{user.Ext} : {group} : Desk"), ("ByAgent", $"{group} : {user.Name}"), ("ByChannel", $"{user.Ext} : {group}"),
            ("ByGroup", $"{group} - {user.GroupNum}")
        };
        // Each grouping names its row after the extension, group, agent or extension name, and on
        // 2 March that row counts both calls.
        foreach (var (grouping, key) in groupings)
            Assert.Contains(Rows(await ViewAsync(site, user, ("IDYAxis", grouping))), r => r[0] == key && r[3] == "2" && r[4] == "2");

        // The chart types list only the two days that have calls, 2 on 2 March then 1 on 4 March,
        // unlike the table report, which fills empty days.
        foreach (var type in new[] { "1", "2" })
        {
            var page = await ViewAsync(site, user, ("hdnRptType", type), ("IDDReportType", type));
            Assert.Contains(type == "1" ? "Reports.Column.DayTotalCallColChart" : "Reports.Pie.DayTotalCallPieChart", page);
            Assert.Equal(new[] { "2", "1" }, Rows(page).Select(r => r[4]));
        }
        // The time window starts at 09:30, which drops r1 at 09:00 on 2 March, so that day keeps
        // one call, r2, which also lies inside the 00:00:20 to 00:05:00 duration window.
        var timed = Rows(await ViewAsync(site, user, ("IDTimeStart", "09:30:00"), ("IDTimeEnd", "18:00:00"), ("IDDurationStart", "00:00:20"), ("IDDurationEnd", "00:05:00")));
        Assert.Equal("1", timed.Single(r => r[3] == "2")[4]);
    }

    [Fact]
    public async Task CallDetail_ShowsTheCallsUnderTheirReportRow()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        // Ticking call detail on chart type 1 puts a subreport row of that day's calls under each
        // report row.
        var page = await ViewAsync(site, user, ("hdnRptType", "1"), ("IDDReportType", "1"), ("IDChkViewCallDetail", "on"));
        // Each piece after a subreport row marker is cut at the end of its nested table, leaving
        // only that row's call list.
        var subreports = page.Split("<tr class=\"subreport\">").Skip(1).Select(s => s[..s.IndexOf("</table></td></tr>")]).ToArray();
        // Only 2 and 4 March have calls, so there are two subreports, split by day.
        Assert.Equal(2, subreports.Length);
        Assert.Contains(user.UserNum + "r1", subreports[0]);
        Assert.Contains(user.UserNum + "r2", subreports[0]);
        Assert.DoesNotContain(user.UserNum + "r3", subreports[0]);
        Assert.Contains(user.UserNum + "r3", subreports[1]);

        // r5 lies in March 2025, so with the month axis (3) over March 2025 to April 2026 it must
        // sit under a different row from r1.
        user.AddCall("r5", "20250305090000", 10000);
        page = await ViewAsync(site, user, ("hdnRptType", "1"), ("IDDReportType", "1"), ("IDChkViewCallDetail", "on"), ("IDXAxis", "3"), ("hdnRprtID", "3"),
            ("IDDateStart", "2025-03-01"), ("IDDateEnd", "2026-04-30"));
        var months = page.Split("<tr class=\"subreport\">").Skip(1).Select(s => s[..s.IndexOf("</table></td></tr>")]).ToArray();
        Assert.Contains(months, m => m.Contains(user.UserNum + "r5") && !m.Contains(user.UserNum + "r1"));
        Assert.Contains(months, m => m.Contains(user.UserNum + "r1") && !m.Contains(user.UserNum + "r5"));
    }

    [Fact]
    public async Task Report_WithNoMatchingCall_ShowsTheMessage()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        // None of the user's calls fall in January 2025, so the page shows the message and no data
        // table.
        var page = await ViewAsync(site, user, ("IDDateStart", "2025-01-01"), ("IDDateEnd", "2025-01-31"));
        Assert.Contains("No record found.", page);
        Assert.DoesNotContain("reportData", page);
    }

    [Fact]
    public async Task CustomReport_NarrowsBySearchText_AndBringsTheTickedDetails()
    {
        using var user = UserWithCalls();
        // Only r2 gets a comment, so the text search should keep that call alone.
        Db.Scalar("UPDATE CallInfo SET CALL_COMMENT = 'refund asked' WHERE CallID = $1", user.UserNum + "r2");
        using var site = await Site.SignedInAsync(user);
        var page = await site.GetStringAsync("Reports.aspx");
        // btnView is dropped so the custom report button acts. The field picked with ddlTableField
        // is searched for "refund", and the tick in grid row ctl09 asks for the extra detail,
        // which the page reports as pCallComment Yes.
        var fields = View(user, ("btnView", null), ("btnViewCustomReport", "View custom report"), ("txtDateStartCR", "2026-03-01"),
            ("txtDateEndCR", "2026-03-05"), ("txtTimeStartCR", "00:00:00"), ("txtTimeEndCR", "00:00:00"), ("txtDurationStartCR", "00:00:00"),
            ("txtDurationEndCR", "00:00:00"), ("ddlXAxisCR", "1"), ("ddlDataItemCR", "ByTotal"), ("ddlReportDataCR", "1"),
            ("txtSearchTableField", "refund"), ("ddlTableField", "8"), ("gvTableField$ctl09$chkSel", "on"));
        var answer = await (await site.PostBackAsync("Reports.aspx", page, fields)).Content.ReadAsStringAsync();
        Assert.Contains("Reports.Custom.CustomZENDADORDayReportTotalCall.rdlc", answer);
        // One row with a count of 1: only r2 matches the search.
        Assert.Equal(new[] { "1" }, Rows(answer).Select(r => r[4]));
        Assert.Contains("<th>pCallComment</th><td>Yes</td>", answer);
        Assert.Contains("<td>refund asked</td>", answer);
    }

    [Fact]
    public async Task Export_WritesTheRenderedReportToTheNamedFile()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        var viewed = await ViewAsync(site, user);
        // The export is posted over the page that already shows a report, with btnView dropped so
        // that the Export button acts, asking for a PDF.
        var answer = await (await site.PostBackAsync("Reports.aspx", viewed, View(user, ("btnView", null), ("btnEmail", "Export"), ("ddlEmailOptions", "pdf")))).Content.ReadAsStringAsync();
        // The path sits HTML-encoded in a hidden field and must be decoded before it can be
        // opened.
        var path = WebUtility.HtmlDecode(Regex.Match(answer, "hdSetEmailRprtPath\" value=\"([^\"]+)\"").Groups[1].Value);
        Assert.EndsWith("Day.pdf", path);
        var exported = File.ReadAllText(path);
        // The file is deleted right after it is read, before the checks, so a failing check does
        // not leave it behind.
        File.Delete(path);
        Assert.Contains("ZENDADORDayReportTotalCall.rdlc", exported);
        Assert.Contains("<td>[TOTAL]</td>", exported);
    }

    [Fact]
    public async Task Templates_AreSavedListedLoadedRefusedTwiceAndDeleted()
    {
        // Saving and deleting templates writes to this file in the source tree, so its text is
        // kept here and written back in finally whatever the test does.
        var templates = Path.Combine(Site.Root, "src", "Templates.xml");
        var original = File.ReadAllText(templates);
        try
        {
            using var user = UserWithCalls();
            using var site = await Site.SignedInAsync(user);
            var name = "template" + user.UserNum;
            var viewed = await ViewAsync(site, user, ("IDXAxis", "3"), ("hdnRprtID", "3"));
            var saved = await (await site.PostBackAsync("Reports.aspx", viewed, View(user, ("btnView", null), ("IDXAxis", "3"), ("hdnRprtID", "3"),
                ("txtTemplateName", name), ("btnSaveTemplate", "Save template")))).Content.ReadAsStringAsync();
            Assert.Contains("Template Save successfully!", saved);
            Assert.Contains($"<option value=\"{name}\">{name}</option>", saved);
            // Another user must see the template neither on the plain page nor when the page is
            // opened with this user's id as uId.
            using (var other = new TestUser())
            using (var otherSite = await Site.SignedInAsync(other))
                foreach (var page in new[] { "Reports.aspx", "Reports.aspx?uId=" + user.UserNum })
                    Assert.DoesNotContain(name, await otherSite.GetStringAsync(page));

            // Saving under a name that already exists is refused with a message.
            var again = await (await site.PostBackAsync("Reports.aspx", saved, View(user, ("btnView", null), ("txtTemplateName", name),
                ("btnSaveTemplate", "Save template")))).Content.ReadAsStringAsync();
            Assert.Contains("Template Name already Exists!", again);

            var fresh = await site.GetStringAsync("Reports.aspx");
            // __EVENTTARGET names the saved-search list, so the postback acts as picking a
            // template there. Axis 1 is posted, yet the page shows the month report, so the
            // template's settings win over the posted fields.
            var loaded = await (await site.PostBackAsync("Reports.aspx", fresh, View(user, ("btnView", null), ("IDXAxis", "1"), ("hdnRprtID", "1"),
                ("IDLastSavedSearch", name), ("__EVENTTARGET", Field + "IDLastSavedSearch")))).Content.ReadAsStringAsync();
            Assert.Contains("ZENDADORMonthReportTotalCall.rdlc", loaded);
            Assert.Contains("<option selected=\"selected\" value=\"3\">Month</option>", loaded);

            // The delete link is an image button, so it posts the click coordinates as .x and .y
            // fields instead of a plain value.
            var deleted = await (await site.PostBackAsync("Reports.aspx", loaded, View(user, ("btnView", null), ("IDLastSavedSearch", name),
                ("btnDeleteTemplateLink.x", "1"), ("btnDeleteTemplateLink.y", "1")))).Content.ReadAsStringAsync();
            Assert.DoesNotContain($"<option value=\"{name}\">", deleted);
            Assert.DoesNotContain(name, File.ReadAllText(templates));
        }
        finally
        {
            File.WriteAllText(templates, original);
        }
    }

    /// <summary>
    /// A shared form of two questions, and a completed evaluation of the user's first call that scores 4 and 1.
    /// </summary>
    private static async Task<int> EvaluatedFormAsync(Site site, TestUser user)
    {
        // The same form payload as the evaluation tests, titled "Report form" to match the name
        // EvalViewAsync posts.
        var form = int.Parse(await site.CallAsync("SaveEvaluationForm", new { txtCompaign = "Report form", StartDate = "2026-01-01", EndDate = "2026-12-31", chkActiveAfterDate = "0", isShared = "1", surveyID = "0" }));
        var questions = new List<int>();
        foreach (var (question, order) in new[] { ("Greeting?", "1"), ("Closing?", "2") })
            questions.Add(int.Parse(await site.CallAsync("SaveEvaluationQuestion", new { Question = question, QuestionType = "1", DisplayOrder = order, bCommentsField = "false", OptionText = new[] { "Good", "Poor" }, optionsRating = new[] { "4", "1" }, surveyID = form.ToString(), UpdateQID = "0" })));
        // The lowest option id of each question is taken to be its first option, Good, rated 4.
        var options = questions.Select(q => (int)Db.Scalar("SELECT min(OptionID) FROM SurveyOptions WHERE QuestionID = $1", q)).ToArray();
        var eval = await site.CallAsync("AddCallToEvaluations", new { CallID = user.UserNum + "r1", surveyID = form.ToString(), IsShared = "1" });
        // The first question gets Good (4) and the second gets the id after its lowest, taken to
        // be Poor (1), which gives the total score of 4 + 1 = 5 that the reports check.
        await site.CallAsync("SaveEvaluationAnswers", new { answers = new[] { options[0].ToString(), (options[1] + 1).ToString() }, questions = questions.Select(q => q.ToString()).ToArray(), evalIds = new[] { eval, eval }, delAnsEvalIds = new string[0] });
        await site.CallAsync("CompleteEvaluations", new { EvalCallIDs = new[] { eval } });
        return form;
    }

    /// <summary>
    /// Views an evaluation report of the form over 2026, or between the given dates, with the given extra fields.
    /// </summary>
    private static async Task<HttpResponseMessage> EvalViewAsync(Site site, TestUser user, int form, string type, string by, string start = "2026-01-01", string end = "2026-12-31", params (string, string)[] extra)
    {
        // The page is loaded before the postback for its hidden state, as in ViewAsync.
        var page = await site.GetStringAsync("EvalReports.aspx");
        var fields = new List<(string, string)>
        {
            (Field + "ReportType", type), (Field + "ReportBy", by), (Field + "txtDateStart", start), (Field + "txtDateEnd", end),
            (Field + "selectedForm", form.ToString()), (Field + "txtQAForm", "Report form"), (Field + "EvaluationType", "0"),
            (Field + "OptionString", $"AND (CI.GroupNum IN ({user.GroupNum}))"), (Field + "btnView", "View")
        };
        // Extra fields are added after the defaults and must carry the field prefix themselves.
        fields.AddRange(extra);
        return await site.PostBackAsync("EvalReports.aspx", page, fields.ToArray());
    }

    [Fact]
    public async Task EvaluationReport_ByAgentGroupAndScorer_ListsTheAnsweredQuestionsWithTheTotalScore()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        var form = await EvaluatedFormAsync(site, user);
        // Each key pairs a report type with a report-by value, and its value names the report the
        // page must render.
        var reports = new Dictionary<(string, string), string>
        {
            [("1", "1")] = "Eval.ZENDADOREvalReportByAgent", [("1", "2")] = "Eval.ZENDADOREvalReportByGroup", [("1", "3")] = "Eval.ZENDADOREvalReportByScorer",
            [("2", "1")] = "EvalColumn.EvalAgentColChart", [("3", "3")] = "EvalPie.EvalScorerStackedChart"
        };
        foreach (var ((type, by), report) in reports)
        {
            var answer = await (await EvalViewAsync(site, user, form, type, by)).Content.ReadAsStringAsync();
            Assert.Contains($"PelviNix.Reports.{report}.rdlc", answer);
            Assert.Contains("<th>paramTotalScore</th><td>[Score: 5]</td>", answer);
            Assert.Contains("<th>pFormName</th><td>Report form</td>", answer);
            // Column 11 holds the question and column 8 its score, in form order: Greeting? 4,
            // then Closing? 1.
            Assert.Equal(new[] { "Greeting?:4", "Closing?:1" }, Rows(answer).Select(r => r[11] + ":" + r[8]));
        }
        // A score range of 9 to 10 leaves out the evaluation that scored 5, so nothing is found.
        var empty = await (await EvalViewAsync(site, user, form, "1", "1", extra: new[] { (Field + "MinScore", "9"), (Field + "MaxScore", "10") })).Content.ReadAsStringAsync();
        Assert.Contains("No record found.", empty);
    }

    [Fact]
    public async Task EvaluationReport_AfterAFailedView_ShowsOnlyItsOwnScore()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        var form = await EvaluatedFormAsync(site, user);
        // An unreadable end date makes the page redirect to Default.aspx instead of rendering.
        var failed = await EvalViewAsync(site, user, form, "1", "1", end: "not a date");
        Assert.EndsWith("Default.aspx", Site.Location(failed));
        // The next view must still read 5, so nothing from the failed view is added to the score.
        var answer = await (await EvalViewAsync(site, user, form, "1", "1")).Content.ReadAsStringAsync();
        Assert.Contains("<th>paramTotalScore</th><td>[Score: 5]</td>", answer);
    }

    [Fact]
    public async Task EvaluationReport_WithADateLeftEmpty_IsNotLimitedOnThatSide()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        var form = await EvaluatedFormAsync(site, user);
        // Setting every evaluation of the form to end on 15 June lets the dates below fall on
        // either side of it.
        Db.Scalar("UPDATE Evaluations SET EndDay = '2026-06-15' WHERE SurveyID = $1", form);
        foreach (var (start, end, shown) in new[] { ("", "", true), ("2026-01-01", "", true), ("", "2026-05-31", false) })
        {
            var answer = await EvalViewAsync(site, user, form, "1", "1", start, end);
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal(shown, (await answer.Content.ReadAsStringAsync()).Contains("<th>paramTotalScore</th><td>[Score: 5]</td>"));
        }
    }

    [Fact]
    public async Task ReportPages_OpenedAfresh_ShowNoEarlierReport()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        // A report is viewed first, so a fresh GET of either page shows whether that report
        // carried over.
        await ViewAsync(site, user);
        foreach (var screen in new[] { "EvalReports.aspx", "Reports.aspx" })
            Assert.DoesNotContain("ZENDADORDayReportTotalCall.rdlc", await site.GetStringAsync(screen));
    }

    [Fact]
    public async Task TableReport_WithCallDetailTicked_ShowsItsRowsAndNoSubreport()
    {
        using var user = UserWithCalls();
        using var site = await Site.SignedInAsync(user);
        // The table report type 0 with call detail ticked still gives its five day rows, and shows
        // neither a subreport nor the subreport error text.
        var page = await ViewAsync(site, user, ("IDChkViewCallDetail", "on"));
        Assert.Equal(5, Rows(page).Count);
        Assert.DoesNotContain("subreport", page);
        Assert.DoesNotContain("Error: Subreport could not be shown.", page);
    }
}
