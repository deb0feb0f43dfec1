/*
 * Drives the QA evaluation pages of the site through its page methods and checks their answers,
 * from saving a form and its questions to moving an evaluation of a call through pending,
 * completed, shared and deleted. Each test signs in a fresh TestUser and builds its own forms and
 * calls, so the ids it checks come from the calls it made itself. The private helpers build the
 * payloads the page methods take, and pick ids out of the answers, which arrive as JSON arrays or
 * as list text with rows written as cell:[ ... ].
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PelviNix.Tests;

/// <summary>
/// QA evaluation forms and the evaluation of calls, through the page methods of Functions.aspx and
/// the evaluation screens.
/// </summary>
public class EvaluationTests
{
    /// <summary>
    /// Sends surveyID "0" so the site creates a new shared form valid through 2026, then parses the
    /// answer as the new form's id; a non-numeric answer makes int.Parse throw.
    /// </summary>
    private static async Task<int> NewFormAsync(Site site, string title) =>
        int.Parse(await site.CallAsync("SaveEvaluationForm", new { txtCompaign = title, StartDate = "2026-01-01", EndDate = "2026-12-31", chkActiveAfterDate = "0", isShared = "1", surveyID = "0" }));

    /// <summary>
    /// With update left at 0 this adds a question of type 1 whose options pair up with ratings by
    /// position; a non-zero update names an existing question to rewrite, and the answer is parsed
    /// as the question's id in both cases.
    /// </summary>
    private static async Task<int> NewQuestionAsync(Site site, int form, string question, string[] options, string[] ratings, int order = 1, int update = 0) =>
        int.Parse(await site.CallAsync("SaveEvaluationQuestion", new
        {
            Question = question, QuestionType = "1", DisplayOrder = order.ToString(), bCommentsField = "false", OptionText = options, optionsRating = ratings,
            surveyID = form.ToString(), UpdateQID = update.ToString()
        }));

    /// <summary>
    /// A date as the site writes it with the "d" format of its invariant culture.
    /// </summary>
    private static string Day(string date) => DateTime.Parse(date).ToString("d", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Expects the answer to be a JSON array at its root; EnumerateArray throws on any other kind
    /// of value.
    /// </summary>
    private static JsonElement[] Json(string text) => JsonDocument.Parse(text).RootElement.EnumerateArray().ToArray();

    /// <summary>
    /// Builds the filter fields of an evaluation list request; status picks pending (0) or
    /// completed (1), and the zero and empty defaults leave the form, agent, start date and score
    /// filters open, as the test that passes form 0 relies on.
    /// </summary>
    private static Dictionary<string, object> EvalList(int status, int form = 0, int agent = 0, string startDate = "", int minScore = 0, int maxScore = 0, int page = 1, int rows = 20) => new()
    {
        ["startDate"] = startDate, ["endDate"] = "", ["SurveyFormId"] = form, ["EvaluationType"] = "0", ["AgentId"] = agent, ["EvalStatus"] = status,
        ["MinScore"] = minScore, ["MaxScore"] = maxScore, ["optionStr"] = "", ["page"] = page, ["rows"] = rows, ["sidx"] = "idx", ["sord"] = "asc"
    };

    /// <summary>
    /// The evaluation ids of an evaluation list answer, in its order.
    /// </summary>
    private static string[] Evaluations(string json) => Regex.Matches(json, @"cell:\[ '(\d+)'").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public async Task EvaluationScreens_Open_WithThePageSizeAndTheTree()
    {
        using var user = new TestUser();
        using var site = await Site.SignedInAsync(user);
        // Only Campaign skips the row count check, and only the screens whose names start with
        // "Eval" must list the signed-in user as a link in their tree.
        foreach (var screen in new[] { "CampaignList", "Campaign", "Evaluation", "Evalcompleted" })
        {
            var page = await site.GetStringAsync(screen + ".aspx");
            if (screen != "Campaign") Assert.Matches($"txtRowCount\" value=\"{Site.Setting("PageCount")}\"", page);
            if (screen.StartsWith("Eval")) Assert.Contains($">{user.Name}</a>", page);
        }
    }

    [Fact]
    public async Task QaForm_QuestionsAreSavedUpdatedAndDeleted()
    {
        using var user = new TestUser();
        using var site = await Site.SignedInAsync(user);
        var form = await NewFormAsync(site, "Courtesy");
        // The display orders are given out of creation order, so that the later question list has
        // to come back sorted by order and not by id.
        var greeting = await NewQuestionAsync(site, form, "Greeting?", new[] { "Good", "Poor" }, new[] { "5", "1" }, order: 2);
        var closing = await NewQuestionAsync(site, form, "Closing?", new[] { "Yes", "No" }, new[] { "3", "0" }, order: 1);
        var dropped = await NewQuestionAsync(site, form, "Hold time?", new[] { "Short" }, new[] { "2" }, order: 3);
        // Rewriting with update set to greeting must hand back the same id, which shows the
        // question was changed in place and not added again.
        Assert.Equal(greeting, await NewQuestionAsync(site, form, "Warm greeting?", new[] { "Warm", "Cold", "None" }, new[] { "4", "1", "0" }, order: 2, update: greeting));
        Assert.Equal("1", await site.CallAsync("DeleteEvaluationQuestion", new { QuestionID = dropped.ToString(), surveyID = form.ToString() }));

        var info = Json(await site.CallAsync("GetSurveyInfo", new { surveyID = form.ToString() })).Single();
        Assert.Equal("Courtesy", info.GetProperty("Title").GetString());
        Assert.Equal("2026-12-31", info.GetProperty("EndDate").GetString());
        var questions = Json(await site.CallAsync("GetSurveyQuestionsInfo", new { surveyID = form.ToString() }));
        // Closing has order 1 and the rewritten greeting order 2; the question dropped above must
        // not show up at all.
        Assert.Equal(new[] { "Closing?", "Warm greeting?" }, questions.Select(q => q.GetProperty("Question").GetString()));
        var options = Json(await site.CallAsync("GetOptionQuestionsInfo", new { questionID = greeting.ToString() }));
        // The three new options replace the two saved first, so the list holds exactly Warm, Cold
        // and None with their new ratings.
        Assert.Equal(new[] { "Warm:4", "Cold:1", "None:0" }, options.Select(o => $"{o.GetProperty("OptionText").GetString()}:{o.GetProperty("OptionRating").GetInt32()}"));
    }

    [Fact]
    public async Task QaForm_SavedWithoutDates_IsRefused_AndTheListKeepsWorking()
    {
        using var user = new TestUser();
        using var site = await Site.SignedInAsync(user);
        var form = await NewFormAsync(site, "Dated <Tom's>");
        // Empty dates are refused both for a new form (id "0") and for an update of the existing
        // one, and in each case the answer is the site's fixed error text.
        foreach (var id in new[] { "0", form.ToString() })
            Assert.Equal("error occured during QA Evaluation insertion,Please try again",
                await site.CallAsync("SaveEvaluationForm", new { txtCompaign = "Undated", StartDate = "", EndDate = "", chkActiveAfterDate = "0", isShared = "1", surveyID = id }));
        var list = await site.CallAsync("GetSurveyList", new { page = 1, rows = 50, sidx = "idx", sord = "desc" });
        // The title with angle brackets and a quote comes back HTML-encoded in the list, and the
        // refused "Undated" form was neither stored nor renamed.
        Assert.Contains($"cell:[ '{form}', 'Dated &lt;Tom&#39;s&gt;',", list);
        Assert.DoesNotContain("Undated", list);
    }

    [Fact]
    public async Task SurveyList_PagesTheForms_PublishesDeletesAndListsThoseTheUserMayUse()
    {
        using var user = new TestUser();
        using var agent = new TestUser(userType: 0);
        using var site = await Site.SignedInAsync(user);
        var forms = new List<int>();
        // Forms are created in order, so with idx sorted descending forms[2] comes first.
        for (var i = 1; i <= 3; i++) forms.Add(await NewFormAsync(site, "Form " + i));
        await NewQuestionAsync(site, forms[2], "Greeting?", new[] { "Good", "Poor" }, new[] { "5", "2" });
        // Only forms[2] gets a question before it is published, which sets it apart from the other
        // two rows below.
        Assert.Equal("1", await site.CallAsync("PublishQAEvaluationForm", new { surveyID = forms[2].ToString() }));

        // With two rows per page, page one holds forms[2] and forms[1]. The published form shows 1
        // and 5, matching its one question whose best rating is 5. The dates go through Day, so
        // they match the site's invariant short date format.
        var first = await site.CallAsync("GetSurveyList", new { page = 1, rows = 2, sidx = "idx", sord = "desc" });
        Assert.Contains($"cell:[ '{forms[2]}', 'Form 3', '1', '5', '{Day("2026-01-01")}', '{Day("2026-12-31")}', 'Published', '1' ]", first);
        Assert.Contains($"cell:[ '{forms[1]}', 'Form 2', '0', '0',", first);
        // Page two with the same size and order holds the oldest form, unpublished and with no
        // questions.
        var next = await site.CallAsync("GetSurveyListNextPage", new { page = 2, rows = 2, sidx = "idx", sord = "desc" });
        Assert.Contains($"cell:[ '{forms[0]}', 'Form 1', '0', '0', '{Day("2026-01-01")}', '{Day("2026-12-31")}', 'Not Published', '0' ]", next);

        Assert.Equal("1", await site.CallAsync("DeleteQAEvaluationForm", new { surveyID = forms[0].ToString() }));
        Assert.DoesNotContain($"'{forms[0]}', 'Form 1'", await site.CallAsync("GetSurveyList", new { page = 1, rows = 50, sidx = "idx", sord = "desc" }));

        // Every form here was saved as shared, so the user's drop-down includes forms[1] even
        // though it lists all forms the user may use.
        var all = Json(await site.CallAsync("GetSurveyListDropDownList", new { })).Select(f => f.GetProperty("SurveyID").GetInt32()).ToList();
        Assert.Contains(forms[1], all);
        using var agentSite = await Site.SignedInAsync(agent);
        var own = await NewFormAsync(agentSite, "Agent form");
        // The agent (user type 0) gets exactly its own form in the drop-down, and none of the
        // shared forms the other user made.
        Assert.Equal(new[] { own }, Json(await agentSite.CallAsync("GetSurveyListDropDownList", new { })).Select(f => f.GetProperty("SurveyID").GetInt32()));
    }

    [Fact]
    public async Task Evaluation_GoesFromPendingToCompleted_AndIsSharedAndDeleted()
    {
        using var user = new TestUser(ownGroup: true);
        // The call id returned here is the one the evaluation is built on; the test does not
        // depend on its date or length.
        var call = user.AddCall("v", "20260301093000", 30000);
        using var site = await Site.SignedInAsync(user);
        var form = await NewFormAsync(site, "Evaluated");
        var q1 = await NewQuestionAsync(site, form, "Greeting?", new[] { "Good", "Poor" }, new[] { "5", "1" });
        var q2 = await NewQuestionAsync(site, form, "Closing?", new[] { "Yes", "No" }, new[] { "5", "0" }, order: 2);
        // Index 0 is Good (rating 5) of the greeting question, and index 1 below is No (rating 0)
        // of the closing question, in the order they were saved.
        var goodGreeting = Json(await site.CallAsync("GetOptionQuestionsInfo", new { questionID = q1.ToString() }))[0].GetProperty("OptionID").GetInt32();
        var noClosing = Json(await site.CallAsync("GetOptionQuestionsInfo", new { questionID = q2.ToString() }))[1].GetProperty("OptionID").GetInt32();

        var eval = await site.CallAsync("AddCallToEvaluations", new { CallID = call, surveyID = form.ToString(), IsShared = "0" });
        var pending = await site.CallAsync("GetEvalList", EvalList(0, form));
        Assert.Equal(new[] { eval }, Evaluations(pending));
        // A new evaluation has 0 of 2 questions answered and 0 of a possible 10 points, which is
        // the two best ratings of 5 added up.
        Assert.Contains("'0/2', '0/10', '0', '0' ]", pending);
        Assert.Contains("editEval.gif", pending);

        // The first save answers "0" to both questions; the call returns "2", one for each answer
        // saved.
        var answer = new { answers = new[] { "0", "0" }, questions = new[] { q1.ToString(), q2.ToString() }, evalIds = new[] { eval, eval }, delAnsEvalIds = new string[0] };
        Assert.Equal("2", await site.CallAsync("SaveEvaluationAnswers", answer));
        // delAnsEvalIds names this evaluation so its earlier answers are cleared before the new
        // ones go in; the Single() read below would throw if both sets were stored.
        answer = answer with { answers = new[] { goodGreeting.ToString(), noClosing.ToString() }, delAnsEvalIds = new[] { eval } };
        Assert.Equal("2", await site.CallAsync("SaveEvaluationAnswers", answer));
        var stored = Json(await site.CallAsync("GetOptionQuestionsAnswerInfo", new { questionID = q1.ToString(), evalID = eval })).Single();
        Assert.Equal(goodGreeting.ToString(), stored.GetProperty("Answer").GetString());
        // Once every question is answered, the pending list offers the link to complete the
        // evaluation.
        Assert.Contains($"CompleteEvaluation({eval})", await site.CallAsync("GetEvalList", EvalList(0, form)));

        Assert.Equal("1", await site.CallAsync("CompleteEvaluations", new { EvalCallIDs = new[] { eval } }));
        // After completion the pending list of this form is empty, and the page method then
        // answers with a redirect instead of a list.
        Assert.Equal(System.Net.HttpStatusCode.Found, (await site.PostMethodAsync("GetEvalList", EvalList(0, form))).StatusCode);
        // Good greeting scores 5 and No closing scores 0, so the completed row reads 2 of 2
        // answered, 5 of 10 points and 50.00 percent.
        Assert.Contains("'2/2', '5/10', '50.00', '2', '5' ]", await site.CallAsync("GetEvalList", EvalList(1, form)));

        // shareflag 1 shares and 0 unshares, and each state is checked through the link text the
        // completed list then shows.
        Assert.Equal("1", await site.CallAsync("ShareEvaluations", new { EvalCallIDs = new[] { eval }, shareflag = 1 }));
        Assert.Contains("Click to Unshare Evaluation", await site.CallAsync("GetEvalList", EvalList(1, form)));
        Assert.Equal("1", await site.CallAsync("ShareEvaluations", new { EvalCallIDs = new[] { eval }, shareflag = 0 }));
        Assert.Contains("Click to share Evaluate", await site.CallAsync("GetEvalList", EvalList(1, form)));

        Assert.Equal("1", await site.CallAsync("DeleteEvaluations", new { EvalCallIDs = new[] { eval } }));
        // With the evaluation deleted the completed list is empty too, and answers with the same
        // redirect.
        Assert.Equal(System.Net.HttpStatusCode.Found, (await site.PostMethodAsync("GetEvalList", EvalList(1, form))).StatusCode);
    }

    [Fact]
    public async Task EvalList_FiltersNarrowIt_AndItPages()
    {
        using var user = new TestUser(ownGroup: true);
        using var agent = new TestUser();
        var own = user.AddCall("f1", "20260301093000", 30000);
        // The second call belongs to the agent, so the agent filter below can tell the two
        // evaluations apart.
        var agents = user.AddCall("f2", "20260302093000", 30000, userNum: agent.UserNum);
        using var site = await Site.SignedInAsync(user);
        var form = await NewFormAsync(site, "Filtered");
        var other = await NewFormAsync(site, "Other");
        var q = await NewQuestionAsync(site, form, "Greeting?", new[] { "Good", "Poor" }, new[] { "5", "1" });
        var good = Json(await site.CallAsync("GetOptionQuestionsInfo", new { questionID = q.ToString() }))[0].GetProperty("OptionID").GetInt32();
        var e1 = await site.CallAsync("AddCallToEvaluations", new { CallID = own, surveyID = form.ToString(), IsShared = "0" });
        var e2 = await site.CallAsync("AddCallToEvaluations", new { CallID = agents, surveyID = form.ToString(), IsShared = "0" });
        var e3 = await site.CallAsync("AddCallToEvaluations", new { CallID = own, surveyID = other.ToString(), IsShared = "0" });
        await site.CallAsync("SaveEvaluationAnswers", new { answers = new[] { good.ToString() }, questions = new[] { q.ToString() }, evalIds = new[] { e1 }, delAnsEvalIds = new string[0] });
        // Moves the evaluation on the other form back to 2025, so a start date of 2026-01-01
        // leaves it out.
        Db.Scalar("UPDATE Evaluations SET StartDay = '2025-06-01' WHERE EvalID = $1", int.Parse(e3));

        // Both evaluations of the form are pending; e1 has an answer but is not completed.
        Assert.Equal(new[] { e1, e2 }, Evaluations(await site.CallAsync("GetEvalList", EvalList(0, form))));
        Assert.Equal(new[] { e2 }, Evaluations(await site.CallAsync("GetEvalList", EvalList(0, form, agent: agent.UserNum))));
        // e1 scored 5 with a Good answer while e2 has no answers, so a score range of 4 to 5 keeps
        // only e1.
        Assert.Equal(new[] { e1 }, Evaluations(await site.CallAsync("GetEvalList", EvalList(0, form, minScore: 4, maxScore: 5))));
        // Form 0 lists evaluations of every form, so only the date filter keeps e3 out here.
        Assert.DoesNotContain(e3, Evaluations(await site.CallAsync("GetEvalList", EvalList(0, startDate: "2026-01-01"))));

        // One row per page shows e1, while the total still counts both matching evaluations.
        var first = await site.CallAsync("GetEvalList", EvalList(0, form, rows: 1));
        Assert.Equal(new[] { e1 }, Evaluations(first));
        Assert.Contains("total: '2'", first);
        // Signed in as the agent, the same filtered list counts only the agent's one evaluation.
        using (var otherSite = await Site.SignedInAsync(agent))
            Assert.Contains("total: '1'", await otherSite.CallAsync("GetEvalList", EvalList(0, form, agent: agent.UserNum, rows: 1)));
        var next = EvalList(0, form, page: 2, rows: 1);
        // The next-page call gets EvaluationType as the number 0 instead of the string "0" that
        // EvalList puts there.
        next["EvaluationType"] = 0;
        var nextPage = await site.CallAsync("GetEvalListNextPage", next);
        Assert.Equal(new[] { e2 }, Evaluations(nextPage));
        Assert.Contains("total: '2'", nextPage);
    }
}
