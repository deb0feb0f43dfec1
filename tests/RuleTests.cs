/*
 * Calls the site's helper and model classes directly, without the running site, and pins the
 * results that pages and reports rely on.
 */
using Demos.jQueryAJAX.Core;
using PelviNix.Layers.BLL;
using PelviNix.Layers.SiteCode;
using PelviNix.Layers.Util;
using PelviNix.Util;

namespace PelviNix.Tests;

/// <summary>
/// The rules of the site's own classes that the jobs rest on, called directly.
/// </summary>
public class RuleTests
{
    [Fact]
    public void Cryptography_RoundTripsText_AndRefusesTextItDidNotMake()
    {
        const string text = "[13/12/2026 10:00:00][login][상담원 é]";
        Assert.Equal(text, Cryptography.Decrypt(Cryptography.Encrypt(text)));
        // Encryption is deterministic, so other tests can compare a stored setting with Encrypt of
        // a known value.
        Assert.Equal(Cryptography.Encrypt(text), Cryptography.Encrypt(text));
        // Non-base64 input makes Decrypt throw a plain Exception with the message "string is not
        // valid".
        Assert.Equal("string is not valid", Assert.Throws<Exception>(() => Cryptography.Decrypt("not base64!")).Message);
        Assert.Equal("", Cryptography.Encrypt(null));
    }

    [Fact]
    public void DateTimeHelper_ListsTheDaysAndTheMissingMonthsThatReportsFillIn()
    {
        // A 15:00 start still yields its own day, at midnight; 2026 is no leap year, so the days
        // run 27, 28, 1, 2.
        var days = DateTimeHelper.GetDaysBetweenTwoDates(new DateTime(2026, 2, 27, 15, 0, 0), new DateTime(2026, 3, 2)).ToList();
        Assert.Equal(new[] { 27, 28, 1, 2 }, days.Select(d => d.Day));
        Assert.All(days, d => Assert.Equal(TimeSpan.Zero, d.TimeOfDay));

        // Months are taken as their first days; December and February have a date in the list, so
        // November and January are the missing ones.
        var missing = DateTimeHelper.GetMissingMonths(new DateTime(2025, 11, 20), new DateTime(2026, 2, 3), new[] { new DateTime(2025, 12, 31), new DateTime(2026, 2, 1) });
        Assert.Equal(new[] { new DateTime(2025, 11, 1), new DateTime(2026, 1, 1) }, missing);

        // The day of month is ignored: (2026 − 2025) × 12 + 2 − 11 = 3.
        Assert.Equal(3, DateTimeHelper.MonthsBetween(new DateTime(2025, 11, 20), new DateTime(2026, 2, 3)));
        Assert.Equal(24, DateTimeHelper.MonthsBetween(new DateTime(2024, 1, 5), new DateTime(2026, 1, 5)));
        // Only the first entry keeps its day; the rest are first days of the month, up to the end
        // date's month.
        Assert.Equal(new[] { new DateTime(2025, 12, 10), new DateTime(2026, 1, 1), new DateTime(2026, 2, 1) },
            DateTimeHelper.GetMonthsBetweenTwoDates(new DateTime(2025, 12, 10), new DateTime(2026, 2, 5)));
    }

    [Fact]
    public void EvalInfo_TotalsTheFirstEvaluationOfItsOwnList_WhateverAnotherRequestBuilds()
    {
        // TotalScore and EvalId are static; the expected 5.5 is 2.5 + 3 from evaluation 7, with
        // the row of 9 not added and the other thread's reset and row leaving this thread's total
        // alone.
        static void Row(long evaluation, double score) => new EvalInfo("agent", "group", "1", "desk", "scorer", evaluation, DateTime.Today, false, score, 5, 1, "q");
        EvalInfo.TotalScore = 0;
        EvalInfo.EvalId = 0;
        Row(7, 2.5);
        Row(7, 3);
        var other = new Thread(() => { EvalInfo.TotalScore = 0; EvalInfo.EvalId = 0; Row(8, 1); });
        other.Start();
        other.Join();
        Row(9, 4);
        Assert.Equal(5.5, EvalInfo.TotalScore);
    }

    [Fact]
    public void QueryHelper_JoinsTheTreeSelection_OrKeepsEveryCall()
    {
        // A non-empty selection comes back unchanged; an empty or null one falls back to the
        // clause that matches every call, whatever the first two arguments.
        Assert.Equal(" AND (CI.UserNum IN (5))", QueryHelper.BuildOptionString("1", "2", " AND (CI.UserNum IN (5))"));
        Assert.Equal("AND(CI.CallID IS NOT NULL)", QueryHelper.BuildOptionString("1", "2", ""));
        Assert.Equal("AND(CI.CallID IS NOT NULL)", QueryHelper.BuildOptionString(null, null, null));
    }

    [Fact]
    public void ReportSearch_GivesTheAxisValuesAndCaptionsThatTheReportKeysUse()
    {
        Assert.Equal(new short[] { 1, 2, 3, 4, 5 }, ReportSearch.GetXAxisData().Select(x => (short)x));
        Assert.Equal("Month Week Day", ReportSearch.GetEnumDescription(XAxisData.MonthWeekDay));
        Assert.Equal("Report By Channel", ReportSearch.GetEnumDescription(GroupData.ByChannel));
        Assert.Equal("Excel", ReportSearch.GetEnumDescription(ReportType.Excel));
    }

    [Fact]
    public void ProductGrid_CountsTheRecords_AndDropsBlankLinesFromTexts()
    {
        var product = new Product { idx = "1", CallIDIDX = "C1", CallTagIDX = "vip\n\n  \nlate\n", BookmarksIDX = "", CallCommentIDX = "", ANI_NAMEIDX = "", ANI_PHIDX = "", ANI_DETAILSIDX = "" };
        var grid = new ProductJqGridView(3, 2, new List<Product> { product });
        // Records is the count given here, 41, not the list's one product; total and page are the
        // constructor's 3 and 2.
        grid.SetTotalRecCount(41);
        var json = grid.ToJson();
        Assert.StartsWith("{total: '3', page: '2', records: '41',", json);
        // Blank and whitespace-only lines are dropped, so "vip\n\n  \nlate\n" becomes vip and late
        // joined by one escaped newline.
        Assert.Contains("'vip\\nlate'", json);
    }
}
