/*
 * Turns a ReportRequest into SQL fragments, runs a CallInfoDAL query, and for some report kinds
 * pads the rows so days, months or weekdays without calls still appear. PerformSearch and
 * PerformSearchCR choose a private helper by XAxisData. Each helper writes select and group
 * expressions, time and duration ranges and OptionString onto reportRequest.QueryParameter and
 * then calls the DAL, so the request object is the shared, mutated state. PerformSearch next hands
 * the rows to a PreformGrouping method that can append filler rows to the same list. The CR
 * helpers add a LIKE filter on one of twenty columns whose numbers match GetTableFieldsStatic
 * keys.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using PelviNix.Layers.Common;
using PelviNix.Layers.DAL;
using PelviNix.Layers.Util;
using PelviNix.Util;
using PelviNix.Layers.BLL;
using System.IO;
using System.Data;
using System.Data.SqlClient;

using Microsoft.Reporting.WebForms;

#endregion

namespace PelviNix.Layers.Controller
{
	/// <summary>
	/// Holds no fields. Every member except the four null-returning instance methods near the end
	/// is static. Nothing persists between calls except what is written into the ReportRequest that
	/// callers pass in and may reuse.
	/// </summary>
	public class ReportManager
	{
        /// <summary>
        /// Rebuilds OptionString from the three option parts through QueryHelper.BuildOptionString,
        /// replacing whatever it held. Each search helper calls this before appending the AniAli
        /// clause or a custom LIKE filter. Anything appended first would be wiped out here, and
        /// calling it a second time on one request drops those appended filters.
        /// </summary>
        public static void setQueryOptions(ReportRequest reportRequest)
        {
            reportRequest.QueryParameter.OptionString = QueryHelper.BuildOptionString(reportRequest.QueryParameter.OptionGroupString,
                                                                                      reportRequest.QueryParameter.OptionGroupExtString,
                                                                          reportRequest.QueryParameter.OptionExtString);
        }
        /// <summary>
        /// Entry point for Excel, bar-chart and pie-chart reports. It picks a search helper by
        /// XAxisData; the helper mutates reportRequest.QueryParameter and returns the DAL rows. It
        /// then runs the matching PreformGrouping method on that list in place. Only Excel turns on
        /// padding with empty rows, and only for Day, MonthWeekDay, Month and WeekDay; the chart
        /// branches pass false. Hour is handled only for Excel.
        /// </summary>
        public static ReportResponse PerformSearch(ReportRequest reportRequest)
        {
            // Starts null and is replaced by each helper's return value; the helpers never read
            // what is passed in. If XAxisData has no case in the chosen branch, it stays null.
            List<CallInfo> totalCalls = null;
            // The report kind decides which axes are accepted and whether padding, sorting and
            // detail rows apply.
            switch (reportRequest.ReportType)
            {
                // Excel keeps the rows in the order the DAL returned them, with any filler rows
                // appended at the end, because this branch does no sorting.
                case ReportType.Excel:
                    // Excel supports five axes. An axis outside these five leaves totalCalls null
                    // and skips all grouping.
                    switch (reportRequest.XAxisData)
                    {
                        case XAxisData.Day:
                            // Day rows are padded so each day from FromDate to ToDate without a
                            // row gets one, carrying the first row's Key.
                            totalCalls = performSearchDayWise(reportRequest, totalCalls);
                            PreformGroupingDayWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate);
                            break;
                        case XAxisData.MonthWeekDay:
                            // Month-by-weekday rows are padded twice: first the missing weekdays
                            // inside months that have data, then seven rows for each month in the
                            // range that has none.
                            totalCalls = performSearchMonthWeekDayWise(reportRequest, totalCalls);
                            PreformGroupingMonthWeekDayWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate);
                            break;
                        case XAxisData.Month:
                            // Month rows are padded with one empty row for every month in the
                            // range that is absent from the results.
                            totalCalls = performSearchMonthWise(reportRequest, totalCalls);
                            PreformGroupingMonthWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate);
                            break;
                        case XAxisData.WeekDay:
                            // Weekday rows are padded so all seven weekdays appear. The real rows
                            // keep whatever DayOfWeekString the DAL gave them; only fillers get
                            // the enum name.
                            totalCalls = performSearchWeekWise(reportRequest, totalCalls);
                            PreformGroupingWeekDaysWise(totalCalls);
                            break;
                        case XAxisData.Hour:
                            // Hour uses the day-wise helper with getByHour true, which switches
                            // the DAL call to GetSearchResultsHour. The grouping call passes
                            // false, so it adds no rows. It still parses FromDate and ToDate, so a
                            // malformed date throws FormatException here as well.
                            totalCalls = performSearchDayWise(reportRequest, totalCalls,true);
                            PreformGroupingDayWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate,false);
                            break;

                    }

                    // CallInfos is null here when XAxisData had no matching case. No detail data
                    // is fetched for Excel.
                    return new ReportResponse { CallInfos = totalCalls};
                // Bar charts accept Day, Month and WeekDay. Every grouping call passes false, so
                // no filler rows are added and the chart shows only the periods that had calls.
                case ReportType.BarChart:
                    switch (reportRequest.XAxisData)
                    {
                        case XAxisData.Day:
                            // Chart Day rows go through the day-wise helper as Excel's do. With
                            // padding off, the grouping call only parses and checks the two dates.
                            totalCalls = performSearchDayWise(reportRequest, totalCalls);
                            PreformGroupingDayWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate,false);
                            break;
                        case XAxisData.Month:
                            // With padding off, PreformGroupingMonthWise does nothing at all, not
                            // even date parsing.
                            totalCalls = performSearchMonthWise(reportRequest, totalCalls);
                            PreformGroupingMonthWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate, false);
                            break;
                        case XAxisData.WeekDay:
                            totalCalls = performSearchWeekWise(reportRequest, totalCalls);
                            // Copies the enum name into DayOfWeekString, so a row with
                            // DayOfWeek.Monday gets the label Monday. The chart branches must do
                            // this for the real rows because the grouping call returns before
                            // setting anything.
                            totalCalls.ForEach(c => c.DayOfWeekString = c.DayOfWeek.ToString());
                            PreformGroupingWeekDaysWise(totalCalls, false);
                            break;
                    }

                    // Rows are sorted by CallDate. With any other XAxisData totalCalls is still
                    // null, and OrderBy throws ArgumentNullException. Detail rows come from a
                    // second DAL call, made only when GetDetailReportData is set. That call uses
                    // the request after the helper has written its query fragments, so it sees the
                    // same ranges and options.
                    return new ReportResponse
                    {
                        CallInfos = totalCalls.OrderBy(c => c.CallDate).ToList(), 
                        CallInfoDetails = reportRequest.GetDetailReportData ?  new CallInfoDAL().GetDetailSearchResults(reportRequest) : null
                    };
                // Follows the bar-chart branch exactly: the same three axes, no padding, weekday
                // labels copied from the enum, rows sorted by CallDate, and optional detail rows.
                case ReportType.PieChart:
                    switch (reportRequest.XAxisData)
                    {
                        case XAxisData.Day:
                            totalCalls = performSearchDayWise(reportRequest, totalCalls);
                            PreformGroupingDayWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate, false);
                            break;
                        case XAxisData.Month:
                            totalCalls = performSearchMonthWise(reportRequest, totalCalls);
                            PreformGroupingMonthWise(totalCalls, reportRequest.QueryParameter.FromDate, reportRequest.QueryParameter.ToDate, false);
                            break;
                        case XAxisData.WeekDay:
                            totalCalls = performSearchWeekWise(reportRequest, totalCalls);
                            totalCalls.ForEach(c => c.DayOfWeekString = c.DayOfWeek.ToString());
                            PreformGroupingWeekDaysWise(totalCalls, false);
                            break;
                    }


                    // OrderBy is a stable sort, so rows that share a CallDate, such as weekday
                    // rows, keep the order the DAL returned them in.
                    return new ReportResponse
                    {
                        CallInfos = totalCalls.OrderBy(c => c.CallDate).ToList(),
                        CallInfoDetails = reportRequest.GetDetailReportData ? new CallInfoDAL().GetDetailSearchResults(reportRequest) : null
                    };
            }

            // Any ReportType other than Excel, BarChart and PieChart yields null rather than an
            // empty response, so callers must check for null.
            return null;
        }
        
        #region"Private Methods"

        /// <summary>
        /// Doubles each apostrophe so the value can sit inside a single-quoted SQL literal: O'Neil
        /// becomes O''Neil, which SQL Server reads back as O'Neil. A null input returns null.
        /// Nothing else is altered, so % and _ in search text still act as LIKE wildcards in the
        /// custom filters.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the day-wise query fragments on reportRequest.QueryParameter and runs the query.
        /// The steps run in a fixed order: grouping keys, then date expressions defaulted only when
        /// empty, then the time range, then the duration range, then setQueryOptions. Only after
        /// setQueryOptions is the AniAli clause added, because setQueryOptions overwrites
        /// OptionString.
        /// </summary>
        private static List<CallInfo> performSearchDayWise(ReportRequest reportRequest, List<CallInfo> totalCalls, bool getByHour = false)
        {
            // SelectKey is a SQL expression that becomes each row's label, and GroupKey lists the
            // GROUP BY columns behind it. With ByChannel, extension 101 and no matching group row,
            // the label is 101 : unknown. ByGroup gives labels like Sales - 7. ByTotal labels
            // every row [TOTAL] and groups by nothing extra. Any other GroupData leaves both
            // values as they were on the request.
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                // Each non-empty GroupKey ends with a comma, and ByTotal sets it empty. Keep that
                // shape when adding a grouping, since every existing case follows it and the
                // string goes to the DAL as is.
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                // ByAgent falls back to CI.UserNum when no A.UserName is joined, so an agent with
                // no user name appears as GroupName : UserNum, for example unknown : 42. GroupKey
                // also lists A.UserID, so rows split per user ID as well.
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            // Each date expression is filled only when empty, so a value the caller set wins.
            // These writes land on the request itself. Reusing one request for a second search,
            // for example day-wise and then month-wise, keeps every non-empty expression the first
            // helper wrote.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = QueryConstants.SelectYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = QueryConstants.SelectMonth;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = QueryConstants.SelectDay;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                reportRequest.QueryParameter.GroupYear = QueryConstants.GroupYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = QueryConstants.GroupMonth;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = QueryConstants.GroupDay;

            // TimeRange is cleared first so an earlier call's range never carries over. A filter
            // is built when either bound differs from 00:00:00. Both bounds must then be non-null,
            // since Replace is called on each. Colons are removed and apostrophes doubled, so
            // 08:30:00 and 17:00:00 give QueryConstants.TimeStart followed by 083000' AND
            // '170000'.
            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            // Duration is reset to the default, then replaced by a range when either bound is not
            // 00:00:00. Each bound is parsed with Convert.ToDateTime and turned into milliseconds
            // since midnight, so 00:01:30 becomes 90000 and 00:00:00 becomes 0. The range can
            // therefore cover only durations under one day. Text that Convert.ToDateTime cannot
            // parse throws FormatException.
            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            // Must run before the AniAli clause below is appended, because it replaces
            // OptionString as a whole.
            setQueryOptions(reportRequest);

            // Adds QueryConstants.WhereClauseAniali to the options when IsAniAli is set. The CR
            // helpers never add this clause.
            if (reportRequest.QueryParameter.IsAniAli)
            {
                reportRequest.QueryParameter.OptionString += QueryConstants.WhereClauseAniali;
            }

            // Returns early with hourly rows from GetSearchResultsHour, built from the same
            // fragments as the daily query.
            if (getByHour)
            {
                totalCalls = new CallInfoDAL().GetSearchResultsHour(reportRequest);
                return totalCalls;
            }

            // Non-hour rows use GetSearchResults, the same call the month-wise helper makes, so
            // the day-versus-month difference lies wholly in the fragments set above.
            totalCalls = new CallInfoDAL().GetSearchResults(reportRequest);
            return totalCalls;
        }

        /// <summary>
        /// Same steps and order as the day-wise helper, with two differences. The day select and
        /// group expressions default to dbo.fn_getWeekDay(CI.StartTime) instead of the
        /// QueryConstants day values. The rows come from GetSearchResultsMonthDayOfWeek.
        /// </summary>
        private static List<CallInfo> performSearchMonthWeekDayWise(ReportRequest reportRequest, List<CallInfo> totalCalls)
        {
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = QueryConstants.SelectYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = QueryConstants.SelectMonth;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = "dbo.fn_getWeekDay(CI.StartTime)";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                reportRequest.QueryParameter.GroupYear = QueryConstants.GroupYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = QueryConstants.GroupMonth;

            // Year and month stay in the grouping alongside the weekday function. Each month can
            // therefore yield one row per distinct value of that function per label, rather than
            // one row per date.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = "dbo.fn_getWeekDay(CI.StartTime)";

            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            setQueryOptions(reportRequest);

            if (reportRequest.QueryParameter.IsAniAli)
            {
                reportRequest.QueryParameter.OptionString += QueryConstants.WhereClauseAniali;
            }

            // Returns the DAL rows unpadded; PerformSearch pads them afterwards through
            // PreformGroupingMonthWeekDayWise.
            totalCalls = new CallInfoDAL().GetSearchResultsMonthDayOfWeek(reportRequest);
            return totalCalls;
        }

        /// <summary>
        /// Month-wise variant, with the same step order as the day-wise helper. The day is removed
        /// from the query so each row covers a whole month, and the rows come from
        /// GetSearchResults.
        /// </summary>
        private static List<CallInfo> performSearchMonthWise(ReportRequest reportRequest, List<CallInfo> totalCalls)
        {
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = QueryConstants.SelectYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = QueryConstants.SelectMonth;

            // Selects the constant string '0' as the day value, so every row of one month carries
            // the same day value and only year and month separate rows.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = "'0'";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                    reportRequest.QueryParameter.GroupYear = QueryConstants.GroupYear;

            // Drops the final character of QueryConstants.GroupMonth. GroupDay is left empty just
            // below, so here the month expression is not followed by a day expression as it is in
            // the day-wise helper. Changing the constant's last character changes this expression
            // too.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = QueryConstants.GroupMonth.Remove(QueryConstants.GroupMonth.Length -1);

            // Grouping by day is dropped entirely, matching the constant '0' day in the select
            // list.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = string.Empty;

            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            setQueryOptions(reportRequest);

            if (reportRequest.QueryParameter.IsAniAli)
            {
                reportRequest.QueryParameter.OptionString += QueryConstants.WhereClauseAniali;
            }

            totalCalls = new CallInfoDAL().GetSearchResults(reportRequest);
            return totalCalls;
        }

        /// <summary>
        /// Weekday-only variant. Year and month are selected as the constant 0 and left out of the
        /// grouping, and the day is the weekday function. All calls in the date range therefore
        /// fold into weekday buckets per label. Rows come from GetSearchResultsDayOfWeek.
        /// </summary>
        private static List<CallInfo> performSearchWeekWise(ReportRequest reportRequest, List<CallInfo> totalCalls)
        {
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            // These defaults apply only to empty fields. A request already run through another
            // helper keeps its non-empty year and month expressions, and its rows are then split
            // by month again.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = "0";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = "0";

            // The weekday function is the only date value that varies between rows here, in both
            // the select and the group expressions.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = "dbo.fn_getWeekDay(CI.StartTime)";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                reportRequest.QueryParameter.GroupYear = "";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = "";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = "dbo.fn_getWeekDay(CI.StartTime)";

            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            setQueryOptions(reportRequest);

            if (reportRequest.QueryParameter.IsAniAli)
            {
                reportRequest.QueryParameter.OptionString += QueryConstants.WhereClauseAniali;
            }

            // Padding for these rows is done by PreformGroupingWeekDaysWise, which matches on
            // DayOfWeek rather than CallDate.
            totalCalls = new CallInfoDAL().GetSearchResultsDayOfWeek(reportRequest);
            return totalCalls;
        }

        /// <summary>
        /// Adds an empty CallInfo for each day, as listed by DateTimeHelper.GetDaysBetweenTwoDates,
        /// that no row matches on CallDate. Both dates must be yyyyMMdd strings. They are parsed
        /// before the populate flag is checked, so a malformed date throws even when padding is
        /// off. A null or empty list gets no fillers.
        /// </summary>
        private static void PreformGroupingDayWise(List<CallInfo> totalCalls, string fromDate, string toDate, bool populateEmptyDate = true)
        {
            try
            {
                var calls = totalCalls;
                // Parsing uses the exact format with a null provider, meaning the current culture.
                // Any other shape, such as separators or a missing leading zero, throws
                // FormatException.
                var dayList = DateTimeHelper.GetDaysBetweenTwoDates(DateTime.ParseExact(fromDate, "yyyyMMdd", null),DateTime.ParseExact(toDate, "yyyyMMdd", null) );
                if (populateEmptyDate && calls != null && calls.Count > 0)
                {
                    // A day counts as present when any row, whatever its Key, has a CallDate equal
                    // to that day at midnight; a row with a time part never matches, so its day is
                    // filled too. Fillers copy only calls[0].Key, so with several labels a gap is
                    // filled once, under the first label. For example, three days with rows on the
                    // first and third add one row for the second. Each day scans the whole list,
                    // so cost grows with days times rows.
                    List<CallInfo> filledMissingDays = dayList.Where(day => calls.FirstOrDefault(c => c.CallDate == day.Date) == null).Select(day => new CallInfo { Key = calls[0].Key, CallDate = day.Date }).ToList();
                    // Fillers are appended after the real rows in place, so the caller sees them
                    // through the same list it passed in.
                    calls.AddRange(filledMissingDays);
                }
            }
            catch (Exception ex)
            {
                // Rethrows whatever was caught, so a FormatException from a bad date, or an
                // exception from the date helper, reaches the caller of PerformSearch.
                throw ex;
            }
        }

        /// <summary>
        /// Appends one empty row for each month that DateTimeHelper.GetMissingMonths reports as
        /// absent between fromDate and toDate, judged against the CallDate of every row. Unlike the
        /// day-wise version, the dates are parsed only inside the populate branch. With padding off
        /// or an empty list, a malformed date is never read.
        /// </summary>
        private static void PreformGroupingMonthWise(List<CallInfo> totalCalls, string fromDate, string toDate, bool populateEmptyDate = true)
        {
            var calls = totalCalls;

            if (populateEmptyDate && calls != null && calls.Count > 0)
            {
                // A deferred query over the list. It is read through GetMissingMonths and the
                // ToList below, before any filler is added.
                var datesInCalls = calls.Select(c => c.CallDate);
                var missingMonthsInCalls = DateTimeHelper.GetMissingMonths(DateTime.ParseExact(fromDate, "yyyyMMdd", null), DateTime.ParseExact(toDate, "yyyyMMdd", null), datesInCalls);
                // Each filler carries the first row's Key and the Date of the month value. Which
                // day of the month that is depends on what GetMissingMonths returns.
                List<CallInfo> filledMissingMonths = missingMonthsInCalls.Select(mon => new CallInfo { Key = calls[0].Key, CallDate = mon.Date }).ToList();
                calls.AddRange(filledMissingMonths);
            }
        }

        /// <summary>
        /// Pads month-by-weekday rows in two passes. The first pass looks, for every distinct
        /// CallDate, at all rows in that CallDate's month and year, and adds a filler dated with
        /// that CallDate for each weekday not present. The second pass adds all seven weekdays for
        /// every month in the range with no rows. Rows are matched on their DayOfWeek property, not
        /// on the weekday of CallDate, so fillers set DayOfWeek explicitly.
        /// </summary>
        private static void PreformGroupingMonthWeekDayWise(List<CallInfo> totalCalls, string fromDate, string toDate, bool populateEmptyMonth = true)
        {
            var calls = totalCalls;
            if (populateEmptyMonth && calls != null && calls.Count > 0)
            {
                // Deferred, so when GetMissingMonths reads it below, it also sees the first pass's
                // fillers. Those reuse CallDate values already present, so they do not change
                // which months count as missing.
                var daysInCalls = calls.Select(c => c.CallDate);
                List<CallInfo> filledInMissingDayOfWeek = new List<CallInfo>();
                // Groups on the full CallDate value. The month and year comparisons inside the
                // loop are what tie each group to a calendar month.
                IEnumerable<IGrouping<DateTime, CallInfo>> groupByMonth
                    = calls.GroupBy(c => c.CallDate);

                foreach (var month in groupByMonth)
                {
                    // Each lookup searches the real rows only, since fillers collect in a separate
                    // list until the loop ends. A weekday found in any label's rows counts as
                    // present for that whole month.
                    var sundayCallInMonth = calls.FirstOrDefault(d => d.DayOfWeek == DayOfWeek.Sunday && d.CallDate.Month == month.Key.Month && d.CallDate.Year == month.Key.Year);
                    var mondayCallInMonth = calls.FirstOrDefault(d => d.DayOfWeek == DayOfWeek.Monday && d.CallDate.Month == month.Key.Month && d.CallDate.Year == month.Key.Year);
                    var tuesdayCallInMonth = calls.FirstOrDefault(d => d.DayOfWeek == DayOfWeek.Tuesday && d.CallDate.Month == month.Key.Month && d.CallDate.Year == month.Key.Year);
                    var wednesdayCallInMonth = calls.FirstOrDefault(d => d.DayOfWeek == DayOfWeek.Wednesday && d.CallDate.Month == month.Key.Month && d.CallDate.Year == month.Key.Year);
                    var thursdayCallInMonth = calls.FirstOrDefault(d => d.DayOfWeek == DayOfWeek.Thursday && d.CallDate.Month == month.Key.Month && d.CallDate.Year == month.Key.Year);
                    var fridayCallInMonth = calls.FirstOrDefault(d => d.DayOfWeek == DayOfWeek.Friday && d.CallDate.Month == month.Key.Month && d.CallDate.Year == month.Key.Year);
                    var saturdayCallInMonth = calls.FirstOrDefault(d => d.DayOfWeek == DayOfWeek.Saturday && d.CallDate.Month == month.Key.Month && d.CallDate.Year == month.Key.Year);

                    // Fillers take the group's CallDate and the first row's Key. For example, a
                    // month with calls only Monday to Friday gets two fillers, Sunday and
                    // Saturday.
                    if(sundayCallInMonth == null) filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Key.Date, DayOfWeek = DayOfWeek.Sunday});
                    if (mondayCallInMonth == null) filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Key.Date, DayOfWeek = DayOfWeek.Monday});
                    if (tuesdayCallInMonth == null) filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Key.Date, DayOfWeek = DayOfWeek.Tuesday});
                    if (wednesdayCallInMonth == null) filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Key.Date, DayOfWeek = DayOfWeek.Wednesday});
                    if (thursdayCallInMonth == null) filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Key.Date, DayOfWeek = DayOfWeek.Thursday});
                    if (fridayCallInMonth == null) filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Key.Date, DayOfWeek = DayOfWeek.Friday});
                    if (saturdayCallInMonth == null) filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Key.Date, DayOfWeek = DayOfWeek.Saturday});
                }

                // Appended before the list is recreated, so the second pass collects into a fresh
                // list and the first pass's rows are not added twice.
                calls.AddRange(filledInMissingDayOfWeek);

                filledInMissingDayOfWeek = new List<CallInfo>();

                // Both dates are parsed only here, inside the populate branch. A malformed
                // yyyyMMdd value throws only when padding runs on a non-empty list.
                var missingMonthsInCalls = DateTimeHelper.GetMissingMonths(DateTime.ParseExact(fromDate, "yyyyMMdd", null), DateTime.ParseExact(toDate, "yyyyMMdd", null), daysInCalls);
                foreach (var month in missingMonthsInCalls)
                {
                    // A month with no calls gets all seven weekdays, each dated with the month
                    // value GetMissingMonths returned. The order of these seven rows, Sunday then
                    // Saturday then Monday to Friday, has no effect on lookups. Excel output keeps
                    // that order, because PerformSearch does not sort it.
                    filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Date, DayOfWeek = DayOfWeek.Sunday });
                    filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Date, DayOfWeek = DayOfWeek.Saturday });
                    filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Date, DayOfWeek = DayOfWeek.Monday});
                    filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Date, DayOfWeek = DayOfWeek.Tuesday });
                    filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Date, DayOfWeek = DayOfWeek.Wednesday });
                    filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Date, DayOfWeek = DayOfWeek.Thursday });
                    filledInMissingDayOfWeek.Add(new CallInfo { Key = calls[0].Key, CallDate = month.Date, DayOfWeek = DayOfWeek.Friday});
                }

                // Only appends when at least one month was missing.
                if (filledInMissingDayOfWeek.Count > 0)
                {
                    calls.AddRange(filledInMissingDayOfWeek);
                }
            }
        }

        /// <summary>
        /// Ensures every weekday from DateTimeHelper.EachDayOfTheWeek appears across the list by
        /// appending a row for each weekday that no row has in DayOfWeek. With populateWeekDays
        /// false it returns at once, which is how the chart branches get no fillers. A null or
        /// empty list is left alone. Fillers carry the first row's Key, the weekday and its enum
        /// name as DayOfWeekString; CallDate is left unset.
        /// </summary>
        private static void PreformGroupingWeekDaysWise(List<CallInfo> totalCalls, bool populateWeekDays = true)
        {
            var calls = totalCalls;
            if(!populateWeekDays) return;
            if (calls != null && calls.Count > 0)
            {
                var weekdays = DateTimeHelper.EachDayOfTheWeek;

                // If EachDayOfTheWeek lists all seven days, rows for Monday and Friday alone yield
                // five fillers, in that list's order. A weekday counts as present whichever label
                // its row belongs to.
                var filledMissingWeekDays =
                    weekdays.Where(day => calls.FirstOrDefault(c => c.DayOfWeek == day) == null)
                        .Select(day => new CallInfo{ Key = calls[0].Key, DayOfWeek = day, DayOfWeekString = day.ToString()})
                        .ToList();
                
                calls.AddRange(filledMissingWeekDays);
            }
        }
        #endregion

        #region "CR"
        /// <summary>
        /// Entry point for custom reports. It calls the CR helper for the axis, which may add a
        /// LIKE filter chosen by CustomReportColumnIndex. It returns the rows as the DAL gave them,
        /// with no padding and no sorting. Custom detail rows come from a second DAL call only when
        /// IsCustomReportDetails is set; otherwise an empty list is returned rather than null.
        /// </summary>
        public static ReportResponse PerformSearchCR(ReportRequest reportRequest)
        {
            List<CallInfo> totalCalls = null;
            switch (reportRequest.XAxisData)
            {
                case XAxisData.Day:
                    totalCalls = performSearchDayWiseCR(reportRequest, totalCalls);
                    // Every handled axis returns directly from its case. The detail call runs
                    // after the helper, so it sees the custom filter already in OptionString.
                    return new ReportResponse { CallInfos = totalCalls, CustomCallInfoDetails = reportRequest.IsCustomReportDetails ? new CallInfoDAL().GetCustomReportDetailSearchResults(reportRequest) : new List<CustomReportDetail>() };
                case XAxisData.MonthWeekDay:
                    totalCalls = performSearchMonthWeekDayWiseCR(reportRequest, totalCalls);
                    return new ReportResponse { CallInfos = totalCalls, CustomCallInfoDetails = reportRequest.IsCustomReportDetails ? new CallInfoDAL().GetCustomReportDetailSearchResults(reportRequest) : new List<CustomReportDetail>() };
                case XAxisData.Month:
                    totalCalls = performSearchMonthWiseCR(reportRequest, totalCalls);
                    return new ReportResponse { CallInfos = totalCalls, CustomCallInfoDetails = reportRequest.IsCustomReportDetails ? new CallInfoDAL().GetCustomReportDetailSearchResults(reportRequest) : new List<CustomReportDetail>() };
                case XAxisData.WeekDay:
                    totalCalls = performSearchWeekWiseCR(reportRequest, totalCalls);
                    return new ReportResponse { CallInfos = totalCalls, CustomCallInfoDetails = reportRequest.IsCustomReportDetails ? new CallInfoDAL().GetCustomReportDetailSearchResults(reportRequest) : new List<CustomReportDetail>() };
                case XAxisData.Hour:
                    // Hour reuses the day-wise CR helper with getByHour true, so the hourly DAL
                    // call gets the same custom filter.
                    totalCalls = performSearchDayWiseCR(reportRequest, totalCalls, true);
                    return new ReportResponse { CallInfos = totalCalls, CustomCallInfoDetails = reportRequest.IsCustomReportDetails ? new CallInfoDAL().GetCustomReportDetailSearchResults(reportRequest) : new List<CustomReportDetail>() };
            }

            // Reached only for an axis with no case above. CallInfos is null and
            // CustomCallInfoDetails is left unset.
            return new ReportResponse { CallInfos = totalCalls };
        }

        /// <summary>
        /// Day-wise custom-report variant. The fragment-building steps match performSearchDayWise,
        /// but the AniAli clause is never added. Instead, when IsCustomReport is set, one LIKE
        /// condition is appended to OptionString after setQueryOptions has rebuilt it. getByHour
        /// picks GetSearchResultsHour over GetSearchResults, as in the standard helper.
        /// </summary>
        private static List<CallInfo> performSearchDayWiseCR(ReportRequest reportRequest, List<CallInfo> totalCalls, bool getByHour = false)
        {
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            // Date expressions default exactly as in performSearchDayWise, so day-wise custom and
            // standard reports group alike.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = QueryConstants.SelectYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = QueryConstants.SelectMonth;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = QueryConstants.SelectDay;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                reportRequest.QueryParameter.GroupYear = QueryConstants.GroupYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = QueryConstants.GroupMonth;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = QueryConstants.GroupDay;

            // Time and duration ranges are built as in the standard helpers; a null TimeStart or
            // TimeEnd throws here too.
            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            // OptionString is rebuilt here, discarding any custom filter an earlier search
            // appended to the same request. The filter below therefore does not accumulate when a
            // request is reused.
            setQueryOptions(reportRequest);
            // The search text has its apostrophes doubled and is wrapped in % on both sides, so it
            // matches anywhere in the column text. A null search text leaves LIKE '%%', which
            // matches every non-null value. Only indexes 1 to 20 add a condition; any other index
            // adds nothing here.
            if (reportRequest.IsCustomReport)
            {
                var searchCriteria = EscapeSqlLiteral(reportRequest.CustomReportSearchCriteria);
                // These indexes line up with the Key values in GetTableFieldsStatic, where 1 is
                // Group Name and 20 is Bookmarks. A change to one list must be mirrored in the
                // other and in all four CR helpers.
                switch (reportRequest.CustomReportColumnIndex)
                {
                    case 1:
                        // Searching Sal with index 1 appends AND ISNULL(G.GroupName, '-') LIKE
                        // '%Sal%'. Columns wrapped in ISNULL with '-' let rows holding null match
                        // a search for -. Columns compared directly, such as CI.FileName,
                        // CI.CALL_COMMENT, CI.CalledID and CI.Tag1, never match when null, because
                        // LIKE on NULL is not true.
                        var groupCriteria = " AND ISNULL(G.GroupName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += groupCriteria;
                        break;
                    case 2:
                        // The agent name passes through dbo.fn_HideDefUser before matching, so the
                        // search text is compared with that function's output rather than the
                        // stored A.UserName.
                        var agentCriteria = " AND dbo.fn_HideDefUser(A.UserName) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += agentCriteria;
                        break;
                    case 3:
                        // CI.Duration is divided by 1000 before formatting, in line with the
                        // millisecond duration range built above. The search text is compared with
                        // the text dbo.fn_IntToTimeFix makes from that quotient.
                        var durationCriteria = " AND dbo.fn_IntToTimeFix(CI.Duration/1000) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += durationCriteria;
                        break;
                    case 4:
                        var extCriteria = " AND ISNULL(CI.Ext, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extCriteria;
                        break;
                    case 5:
                        var filenameCriteria = " AND CI.FileName LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += filenameCriteria;
                        break;
                    case 6:
                        // Cases 6 and 7 search the first eight and the last six characters of
                        // CI.StartTime. Text that spans both parts cannot match either case.
                        var datetimeCriteria = " AND LEFT(CI.StartTime, 8) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += datetimeCriteria;
                        break;
                    case 7:
                        var callTimeCriteria = " AND RIGHT(CI.StartTime, 6) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callTimeCriteria;
                        break;
                    case 8:
                        var callCommentCriteria = " AND CI.CALL_COMMENT LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callCommentCriteria;
                        break;
                    case 9:
                        var extNameCriteria = " AND ISNULL(EI.ExtName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extNameCriteria;
                        break;
                    case 10:
                        var callerIdCriteria = " AND CI.CalledID LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callerIdCriteria;
                        break;
                    case 11:
                        var tagCriteria = " AND CI.Tag1 LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += tagCriteria;
                        break;
                    case 12:
                        var custNameCriteria = " AND ISNULL(CI.CustName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNameCriteria;
                        break;
                    case 13:
                        var custNumCriteria = " AND ISNULL(CI.ANI, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNumCriteria;
                        break;
                    case 14:
                        var custInfo2Criteria = " AND ISNULL(CI.Tag2, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo2Criteria;
                        break;
                    case 15:
                        var custInfo3Criteria = " AND ISNULL(CI.Tag3, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo3Criteria;
                        break;
                    case 16:
                        var custInfo4Criteria = " AND ISNULL(CI.Tag4, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo4Criteria;
                        break;
                    case 17:
                        var aniNameCriteria = " AND ISNULL(CI.ANI_NAME, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniNameCriteria;
                        break;
                    case 18:
                        var aniPhoneCriteria = " AND ISNULL(CI.ANI_PH, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniPhoneCriteria;
                        break;
                    case 19:
                        // Only the first 256 characters of CI.ANI_DETAILS are searched.
                        var aniDetailsCriteria = " AND LEFT(CI.ANI_DETAILS,256) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniDetailsCriteria;
                        break;
                    case 20:
                        // dbo.BOOKMARKSFUNC is evaluated for each row from CI.CallID, and a null
                        // result is compared as -.
                        var bookmarksCriteria = " AND ISNULL(dbo.BOOKMARKSFUNC(CI.CallID), '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += bookmarksCriteria;
                        break;
                }
            }

            if (getByHour)
            {
                totalCalls = new CallInfoDAL().GetSearchResultsHour(reportRequest);
                return totalCalls;
            }

            totalCalls = new CallInfoDAL().GetSearchResults(reportRequest);
            return totalCalls;
        }

        /// <summary>
        /// Month-by-weekday custom-report variant. It uses the same defaults as
        /// performSearchMonthWeekDayWise, with weekday-function day expressions, then the same
        /// twenty-way custom filter as the day-wise CR helper. Rows come from
        /// GetSearchResultsMonthDayOfWeek. No padding follows, since PerformSearchCR never calls
        /// the grouping methods.
        /// </summary>
        private static List<CallInfo> performSearchMonthWeekDayWiseCR(ReportRequest reportRequest, List<CallInfo> totalCalls)
        {
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = QueryConstants.SelectYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = QueryConstants.SelectMonth;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = "dbo.fn_getWeekDay(CI.StartTime)";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                reportRequest.QueryParameter.GroupYear = QueryConstants.GroupYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = QueryConstants.GroupMonth;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = "dbo.fn_getWeekDay(CI.StartTime)";

            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            setQueryOptions(reportRequest);
            // Same column mapping and escaping as the day-wise CR helper. Keep the four copies in
            // step when a column is added or renumbered.
            if (reportRequest.IsCustomReport)
            {
                var criteria = string.Empty;
                var searchCriteria = EscapeSqlLiteral(reportRequest.CustomReportSearchCriteria);
                switch (reportRequest.CustomReportColumnIndex)
                {
                    case 1:
                        var groupCriteria = " AND ISNULL(G.GroupName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += groupCriteria;
                        break;
                    case 2:
                        var agentCriteria = " AND dbo.fn_HideDefUser(A.UserName) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += agentCriteria;
                        break;
                    case 3:
                        var durationCriteria = " AND dbo.fn_IntToTimeFix(CI.Duration/1000) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += durationCriteria;
                        break;
                    case 4:
                        var extCriteria = " AND ISNULL(CI.Ext, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extCriteria;
                        break;
                    case 5:
                        var filenameCriteria = " AND CI.FileName LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += filenameCriteria;
                        break;
                    case 6:
                        var datetimeCriteria = " AND LEFT(CI.StartTime, 8) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += datetimeCriteria;
                        break;
                    case 7:
                        var callTimeCriteria = " AND RIGHT(CI.StartTime, 6) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callTimeCriteria;
                        break;
                    case 8:
                        var callCommentCriteria = " AND CI.CALL_COMMENT LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callCommentCriteria;
                        break;
                    case 9:
                        var extNameCriteria = " AND ISNULL(EI.ExtName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extNameCriteria;
                        break;
                    case 10:
                        var callerIdCriteria = " AND CI.CalledID LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callerIdCriteria;
                        break;
                    case 11:
                        var tagCriteria = " AND CI.Tag1 LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += tagCriteria;
                        break;
                    case 12:
                        var custNameCriteria = " AND ISNULL(CI.CustName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNameCriteria;
                        break;
                    case 13:
                        var custNumCriteria = " AND ISNULL(CI.ANI, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNumCriteria;
                        break;
                    case 14:
                        var custInfo2Criteria = " AND ISNULL(CI.Tag2, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo2Criteria;
                        break;
                    case 15:
                        var custInfo3Criteria = " AND ISNULL(CI.Tag3, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo3Criteria;
                        break;
                    case 16:
                        var custInfo4Criteria = " AND ISNULL(CI.Tag4, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo4Criteria;
                        break;
                    case 17:
                        var aniNameCriteria = " AND ISNULL(CI.ANI_NAME, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniNameCriteria;
                        break;
                    case 18:
                        var aniPhoneCriteria = " AND ISNULL(CI.ANI_PH, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniPhoneCriteria;
                        break;
                    case 19:
                        var aniDetailsCriteria = " AND LEFT(CI.ANI_DETAILS,256) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniDetailsCriteria;
                        break;
                    case 20:
                        var bookmarksCriteria = " AND ISNULL(dbo.BOOKMARKSFUNC(CI.CallID), '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += bookmarksCriteria;
                        break;
                }
            }

            // Returns unpadded rows; months or weekdays with no calls are simply absent from the
            // custom report.
            totalCalls = new CallInfoDAL().GetSearchResultsMonthDayOfWeek(reportRequest);
            return totalCalls;
        }

        /// <summary>
        /// Month-wise custom-report variant. The day is removed from select and group as in
        /// performSearchMonthWise, with the same trimmed QueryConstants.GroupMonth. It then adds
        /// the shared custom filter and takes rows from GetSearchResults.
        /// </summary>
        private static List<CallInfo> performSearchMonthWiseCR(ReportRequest reportRequest, List<CallInfo> totalCalls)
        {
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = QueryConstants.SelectYear;

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = QueryConstants.SelectMonth;

            // Quoted '0' as the selected day, matching the standard month-wise helper.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = "'0'";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                reportRequest.QueryParameter.GroupYear = QueryConstants.GroupYear;

            // Same trimming as the standard month-wise helper, so custom and standard month
            // reports group the same way.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = QueryConstants.GroupMonth.Remove(QueryConstants.GroupMonth.Length - 1);

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = string.Empty;

            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            setQueryOptions(reportRequest);
            // Custom filter identical to the other CR helpers, appended after OptionString has
            // been rebuilt.
            if (reportRequest.IsCustomReport)
            {
                var searchCriteria = EscapeSqlLiteral(reportRequest.CustomReportSearchCriteria);
                switch (reportRequest.CustomReportColumnIndex)
                {
                    case 1:
                        var groupCriteria = " AND ISNULL(G.GroupName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += groupCriteria;
                        break;
                    case 2:
                        var agentCriteria = " AND dbo.fn_HideDefUser(A.UserName) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += agentCriteria;
                        break;
                    case 3:
                        var durationCriteria = " AND dbo.fn_IntToTimeFix(CI.Duration/1000) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += durationCriteria;
                        break;
                    case 4:
                        var extCriteria = " AND ISNULL(CI.Ext, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extCriteria;
                        break;
                    case 5:
                        var filenameCriteria = " AND CI.FileName LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += filenameCriteria;
                        break;
                    case 6:
                        var datetimeCriteria = " AND LEFT(CI.StartTime, 8) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += datetimeCriteria;
                        break;
                    case 7:
                        var callTimeCriteria = " AND RIGHT(CI.StartTime, 6) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callTimeCriteria;
                        break;
                    case 8:
                        var callCommentCriteria = " AND CI.CALL_COMMENT LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callCommentCriteria;
                        break;
                    case 9:
                        var extNameCriteria = " AND ISNULL(EI.ExtName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extNameCriteria;
                        break;
                    case 10:
                        var callerIdCriteria = " AND CI.CalledID LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callerIdCriteria;
                        break;
                    case 11:
                        var tagCriteria = " AND CI.Tag1 LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += tagCriteria;
                        break;
                    case 12:
                        var custNameCriteria = " AND ISNULL(CI.CustName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNameCriteria;
                        break;
                    case 13:
                        var custNumCriteria = " AND ISNULL(CI.ANI, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNumCriteria;
                        break;
                    case 14:
                        var custInfo2Criteria = " AND ISNULL(CI.Tag2, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo2Criteria;
                        break;
                    case 15:
                        var custInfo3Criteria = " AND ISNULL(CI.Tag3, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo3Criteria;
                        break;
                    case 16:
                        var custInfo4Criteria = " AND ISNULL(CI.Tag4, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo4Criteria;
                        break;
                    case 17:
                        var aniNameCriteria = " AND ISNULL(CI.ANI_NAME, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniNameCriteria;
                        break;
                    case 18:
                        var aniPhoneCriteria = " AND ISNULL(CI.ANI_PH, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniPhoneCriteria;
                        break;
                    case 19:
                        var aniDetailsCriteria = " AND LEFT(CI.ANI_DETAILS,256) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniDetailsCriteria;
                        break;
                    case 20:
                        var bookmarksCriteria = " AND ISNULL(dbo.BOOKMARKSFUNC(CI.CallID), '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += bookmarksCriteria;
                        break;
                }
            }

            totalCalls = new CallInfoDAL().GetSearchResults(reportRequest);
            return totalCalls;
        }

        /// <summary>
        /// Weekday custom-report variant. Year and month are selected as 0 and left out of the
        /// grouping, and the weekday function supplies the day. It adds the shared custom filter
        /// and takes rows from GetSearchResultsDayOfWeek. Weekdays without calls are not filled in.
        /// </summary>
        private static List<CallInfo> performSearchWeekWiseCR(ReportRequest reportRequest, List<CallInfo> totalCalls)
        {
            if (reportRequest.GroupData == GroupData.ByChannelName)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(EI.ExtName, 'NULL')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,EI.ExtName,";
            }
            else if (reportRequest.GroupData == GroupData.ByAgent)
            {
                reportRequest.QueryParameter.SelectKey = " ISNULL(G.GroupName, 'unknown') + ' : ' + ISNULL(A.UserName, CI.UserNum)";
                reportRequest.QueryParameter.GroupKey = "CI.UserNum, CI.GroupNum, G.GroupName, A.UserName, A.UserID,";
            }
            else if (reportRequest.GroupData == GroupData.ByChannel)
            {
                reportRequest.QueryParameter.SelectKey = "CI.Ext + ' : ' + ISNULL(G.GroupName, 'unknown')";
                reportRequest.QueryParameter.GroupKey = "CI.Ext, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByGroup)
            {
                reportRequest.QueryParameter.SelectKey = "ISNULL(G.GroupName, 'unknown') + ' - ' + CONVERT(VARCHAR, CI.GroupNum)";
                reportRequest.QueryParameter.GroupKey = "CI.GroupNum, G.GroupName,";
            }
            else if (reportRequest.GroupData == GroupData.ByTotal)
            {
                reportRequest.QueryParameter.SelectKey = "'[TOTAL]'";
                reportRequest.QueryParameter.GroupKey = string.Empty;
            }

            // As in performSearchWeekWise, these defaults apply only to empty fields, so a request
            // reused from another search keeps its earlier year and month expressions.
            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectYear))
                reportRequest.QueryParameter.SelectYear = "0";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectMonth))
                reportRequest.QueryParameter.SelectMonth = "0";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.SelectDay))
                reportRequest.QueryParameter.SelectDay = "dbo.fn_getWeekDay(CI.StartTime)";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupYear))
                reportRequest.QueryParameter.GroupYear = "";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupMonth))
                reportRequest.QueryParameter.GroupMonth = "";

            if (string.IsNullOrEmpty(reportRequest.QueryParameter.GroupDay))
                reportRequest.QueryParameter.GroupDay = "dbo.fn_getWeekDay(CI.StartTime)";

            reportRequest.QueryParameter.TimeRange = string.Empty;
            if (reportRequest.QueryParameter.TimeStart != "00:00:00" || reportRequest.QueryParameter.TimeEnd != "00:00:00")
            {
                var timeStart = reportRequest.QueryParameter.TimeStart;
                timeStart = EscapeSqlLiteral(timeStart.Replace(":", ""));

                var timeEnd = reportRequest.QueryParameter.TimeEnd;
                timeEnd = EscapeSqlLiteral(timeEnd.Replace(":", ""));
                reportRequest.QueryParameter.TimeRange = QueryConstants.TimeStart + timeStart + "' AND '" + timeEnd + "'";
            }

            reportRequest.QueryParameter.Duration = QueryConstants.DurationDefault;
            if (reportRequest.QueryParameter.DurationStart != "00:00:00" || reportRequest.QueryParameter.DurationEnd != "00:00:00")
            {
                reportRequest.QueryParameter.Duration = QueryConstants.DurationBetween + Convert.ToDateTime(reportRequest.QueryParameter.DurationStart).TimeOfDay.TotalMilliseconds.ToString() + "' AND '" +
                    Convert.ToDateTime(reportRequest.QueryParameter.DurationEnd).TimeOfDay.TotalMilliseconds.ToString() + "'";
            }

            setQueryOptions(reportRequest);
            if (reportRequest.IsCustomReport)
            {
                // Escaping happens once, before the switch, so every case receives the text with
                // its apostrophes doubled.
                var searchCriteria = EscapeSqlLiteral(reportRequest.CustomReportSearchCriteria);
                switch (reportRequest.CustomReportColumnIndex)
                {
                    case 1:
                        var groupCriteria = " AND ISNULL(G.GroupName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += groupCriteria;
                        break;
                    case 2:
                        var agentCriteria = " AND dbo.fn_HideDefUser(A.UserName) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += agentCriteria;
                        break;
                    case 3:
                        var durationCriteria = " AND dbo.fn_IntToTimeFix(CI.Duration/1000) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += durationCriteria;
                        break;
                    case 4:
                        var extCriteria = " AND ISNULL(CI.Ext, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extCriteria;
                        break;
                    case 5:
                        var filenameCriteria = " AND CI.FileName LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += filenameCriteria;
                        break;
                    case 6:
                        var datetimeCriteria = " AND LEFT(CI.StartTime, 8) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += datetimeCriteria;
                        break;
                    case 7:
                        var callTimeCriteria = " AND RIGHT(CI.StartTime, 6) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callTimeCriteria;
                        break;
                    case 8:
                        var callCommentCriteria = " AND CI.CALL_COMMENT LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callCommentCriteria;
                        break;
                    case 9:
                        var extNameCriteria = " AND ISNULL(EI.ExtName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += extNameCriteria;
                        break;
                    case 10:
                        var callerIdCriteria = " AND CI.CalledID LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += callerIdCriteria;
                        break;
                    case 11:
                        var tagCriteria = " AND CI.Tag1 LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += tagCriteria;
                        break;
                    case 12:
                        var custNameCriteria = " AND ISNULL(CI.CustName, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNameCriteria;
                        break;
                    case 13:
                        var custNumCriteria = " AND ISNULL(CI.ANI, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custNumCriteria;
                        break;
                    case 14:
                        var custInfo2Criteria = " AND ISNULL(CI.Tag2, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo2Criteria;
                        break;
                    case 15:
                        var custInfo3Criteria = " AND ISNULL(CI.Tag3, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo3Criteria;
                        break;
                    case 16:
                        var custInfo4Criteria = " AND ISNULL(CI.Tag4, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += custInfo4Criteria;
                        break;
                    case 17:
                        var aniNameCriteria = " AND ISNULL(CI.ANI_NAME, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniNameCriteria;
                        break;
                    case 18:
                        var aniPhoneCriteria = " AND ISNULL(CI.ANI_PH, '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniPhoneCriteria;
                        break;
                    case 19:
                        var aniDetailsCriteria = " AND LEFT(CI.ANI_DETAILS,256) LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += aniDetailsCriteria;
                        break;
                    case 20:
                        var bookmarksCriteria = " AND ISNULL(dbo.BOOKMARKSFUNC(CI.CallID), '-') LIKE '%" + searchCriteria + "%'";
                        reportRequest.QueryParameter.OptionString += bookmarksCriteria;
                        break;
                }
            }

            // Returns the DAL rows directly to PerformSearchCR.
            totalCalls = new CallInfoDAL().GetSearchResultsDayOfWeek(reportRequest);
            return totalCalls;
        }
        #endregion
        #region"Dummy: Not user now require for to converting or build"
        /// <summary>
        /// The four instance methods in this region read nothing and always return null, so callers
        /// get no data from them.
        /// </summary>
        public List<CallInfo> GetSearchResultsExcel()
        {
            return null;
        }

        public List<EvalInfo> GetEvalReport()
        {
            return null;
        }

        public List<CallInfoDetail> GetSearchResultsDetails()
        {
            return null;
        }

        public List<CustomReportDetail> GetCustomReportSearchResultsDetails()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Reads field definitions from TableFieldDAL with the encoding name iso-8859-1 and the
        /// argument 1. It keeps only entries whose Width is greater than zero, so fields with zero
        /// or negative width never reach the caller. FindAll returns a new list.
        /// </summary>
        public static List<TableField> GetTableFields()
        {
            return new TableFieldDAL().GetTableFields("iso-8859-1", 1).FindAll(tf => tf.Width > 0);
        }
        /// <summary>
        /// Builds a fixed list pairing the string keys 1 to 20 with display captions. The keys are
        /// the numbers the CR helpers read from CustomReportColumnIndex: Key 13 (ROD CustNum)
        /// selects the CI.ANI filter and Key 10 (Caller/Callee Number) the CI.CalledID filter.
        /// Renumbering here without changing those switches would filter a different column than
        /// the caption shows.
        /// </summary>
        public static List<TableFieldStatic> GetTableFieldsStatic()
        {
            var fields = new List<TableFieldStatic>
            {
                                new TableFieldStatic{Key = "1", Caption = "Group Name"},
                                new TableFieldStatic{Key = "2", Caption = "User Name"},
                                new TableFieldStatic{Key = "3", Caption = "Duration"},
                                new TableFieldStatic{Key = "4", Caption = "Extension ID"},
                                new TableFieldStatic{Key = "5", Caption = "File Name"},
                                new TableFieldStatic{Key = "6", Caption = "Start Time"},
                                new TableFieldStatic{Key = "7", Caption = "Call Time"},
                                new TableFieldStatic{Key = "8", Caption = "Call Comment"},
                                new TableFieldStatic{Key = "9", Caption = "Extension Name"},
                                new TableFieldStatic{Key = "10", Caption = "Caller/Callee Number"},
                                new TableFieldStatic{Key = "11", Caption = "Tag"},
                                new TableFieldStatic{Key = "12", Caption = "ROD CustName"},
                                new TableFieldStatic{Key = "13", Caption = "ROD CustNum"},
                                new TableFieldStatic{Key = "14", Caption = "ROD CustInfo2"},
                                new TableFieldStatic{Key = "15", Caption = "ROD CustInfo3"},
                                new TableFieldStatic{Key = "16", Caption = "ROD CustInfo4"},
                                new TableFieldStatic{Key = "17", Caption = "ANI Name"},
                                new TableFieldStatic{Key = "18", Caption = "ANI Phone"},
                                new TableFieldStatic{Key = "19", Caption = "ANI Details"},
                                new TableFieldStatic{Key = "20", Caption = "Bookmarks"}
                            };
            // A new list is built on every call, so a caller may change it without affecting later
            // calls.
            return fields;
        }

    }
}
