/*
 * Runs call-reporting stored procedures on SQL Server and turns each returned row into a typed
 * report object. Every query method follows the same path: it gets a connection from DALUtil,
 * builds a stored-procedure command whose parameters come from the request's QueryParameter or
 * from plain arguments, fills a DataTable or DataSet, maps the rows with a LINQ projection, and
 * closes the connection in a finally block. The class keeps no state between calls, so each call
 * opens and closes its own connection. Several aggregate methods share one procedure and parameter
 * set and differ only in which columns they read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using PelviNix.Layers.BLL;
using PelviNix.Layers.Common;

namespace PelviNix.Layers.DAL
{
    /// <summary>
    /// Holds no fields, so instances can be created per call and the methods can run in any order;
    /// the only shared thing is whatever DALUtil.GetConnection hands back.
    /// </summary>
    public class CallInfoDAL
    {
        /// <summary>
        /// Returns the aggregated rows (key, year, month, day, count, total, average) from the
        /// general search procedure, one CallInfo per result row, in the order the procedure
        /// returns them; an empty result set gives an empty list, not null.
        /// </summary>
        public List<CallInfo> GetSearchResults(ReportRequest reportRequest)
        {
            // The connection is created here but only opened inside the try below, so the finally
            // that closes it covers both the fill and the row mapping.
            SqlConnection connection = DALUtil.GetConnection();
            SqlCommand command = new SqlCommand
                                          (DbConstants.SearchResultExcelGetall, connection);
             command.CommandType = CommandType.StoredProcedure;
             // AddWithValue infers each SQL parameter type from the runtime type of the property
             // value, so changing a QueryParameter property's type changes what the procedure
             // receives; names must match the procedure's parameter names exactly.
             command.Parameters.AddWithValue("@selectKey", reportRequest.QueryParameter.SelectKey);
             command.Parameters.AddWithValue("@selectYear", reportRequest.QueryParameter.SelectYear);
             command.Parameters.AddWithValue("@selectMonth", reportRequest.QueryParameter.SelectMonth);
             command.Parameters.AddWithValue("@selectDay", reportRequest.QueryParameter.SelectDay);
             command.Parameters.AddWithValue("@FromDate", reportRequest.QueryParameter.FromDate);
             command.Parameters.AddWithValue("@ToDate", reportRequest.QueryParameter.ToDate);
             command.Parameters.AddWithValue("@TimeRange", reportRequest.QueryParameter.TimeRange);
             command.Parameters.AddWithValue("@Duration", reportRequest.QueryParameter.Duration);             
             command.Parameters.AddWithValue("@groupKey", reportRequest.QueryParameter.GroupKey);
             command.Parameters.AddWithValue("@groupYear", reportRequest.QueryParameter.GroupYear);
             command.Parameters.AddWithValue("@groupMonth", reportRequest.QueryParameter.GroupMonth);
             command.Parameters.AddWithValue("@groupDay",reportRequest.QueryParameter.GroupDay);
             command.Parameters.AddWithValue("@OptionSTR", reportRequest.QueryParameter.OptionString);
             command.Parameters.AddWithValue("@CallStatusFlag", reportRequest.QueryParameter.CallStatusFlag);
             command.Parameters.AddWithValue("@LODFlag", reportRequest.QueryParameter.LODFlag);
             command.Parameters.AddWithValue("@RatingLevel", reportRequest.QueryParameter.RatingLevel);
             command.Parameters.AddWithValue("@CallDirection", reportRequest.QueryParameter.CallDirection);
             command.Parameters.AddWithValue("@CallAnswered", reportRequest.QueryParameter.CallAnswered);
             command.Parameters.AddWithValue("@BookMarkFlag", reportRequest.QueryParameter.BookMarkFlag);
            // The adapter reuses the command and therefore the same connection; Fill on an already
            // open connection leaves it open, which is why the explicit Close in finally is
            // needed.
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            List<CallInfo> infos;
            try
            {
                connection.Open();
                adapter.Fill(table);
                // Columns are read by name, so the procedure must return Key, Year, Month, Day,
                // Count, Total and Avg; Convert.ToInt32 and ToInt64 throw on a DBNull value, while
                // Key becomes an empty string when it is DBNull.
                infos = (from row in table.Rows.Cast<DataRow>()
                        select new CallInfo(
                        row["Key"].ToString(),
                        Convert.ToInt32(row["Year"]), Convert.ToInt32(row["Month"]),
                        Convert.ToInt32(row["Day"]), Convert.ToInt64(row["Count"]), 
                        Convert.ToInt64(row["Total"]), Convert.ToInt64(row["Avg"])
                        )).ToList();
            }
            finally
            {
                // Runs whether Fill or the mapping threw, so a bad row value still releases the
                // connection before the exception propagates.
                connection.Close();
            }
            // Trims the list's spare capacity; List.TrimExcess only reallocates when the count is
            // below about 90 percent of the capacity.
            infos.TrimExcess();
            return infos;
        }

        
        /// <summary>
        /// Returns one CallInfoDetail per call row from the call-details procedure, including a
        /// DayOfWeek derived from the Day column; unlike the aggregate queries it sends no year,
        /// month or group parameters.
        /// </summary>
        public List<CallInfoDetail> GetDetailSearchResults(ReportRequest reportRequest)
        {
            SqlConnection connection = DALUtil.GetConnection();
            SqlCommand command = new SqlCommand(DbConstants.SearchResultCalldetailsGetall, connection);
            command.CommandType = CommandType.StoredProcedure;
            // Only the select key and day are passed from the selection fields; the date, time,
            // duration and filter fields are the same ones the aggregate queries use.
            command.Parameters.AddWithValue("@selectKey", reportRequest.QueryParameter.SelectKey);
            command.Parameters.AddWithValue("@selectDay", reportRequest.QueryParameter.SelectDay);
            command.Parameters.AddWithValue("@FromDate", reportRequest.QueryParameter.FromDate);
            command.Parameters.AddWithValue("@ToDate", reportRequest.QueryParameter.ToDate);
            command.Parameters.AddWithValue("@TimeRange", reportRequest.QueryParameter.TimeRange);
            command.Parameters.AddWithValue("@Duration", reportRequest.QueryParameter.Duration);
            command.Parameters.AddWithValue("@OptionSTR", reportRequest.QueryParameter.OptionString);
            command.Parameters.AddWithValue("@CallStatusFlag", reportRequest.QueryParameter.CallStatusFlag);
            command.Parameters.AddWithValue("@LODFlag", reportRequest.QueryParameter.LODFlag);
            command.Parameters.AddWithValue("@RatingLevel", reportRequest.QueryParameter.RatingLevel);
            command.Parameters.AddWithValue("@CallDirection", reportRequest.QueryParameter.CallDirection);
            command.Parameters.AddWithValue("@CallAnswered", reportRequest.QueryParameter.CallAnswered);
            command.Parameters.AddWithValue("@BookMarkFlag", reportRequest.QueryParameter.BookMarkFlag);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            List<CallInfoDetail> infos;
            try
            {
                connection.Open();
                adapter.Fill(table);
                // Day is treated as 1-based and shifted down by one before Enum.Parse on the
                // numeric string, e.g. Day 1 becomes "0" and parses to Sunday, Day 7 becomes "6"
                // and gives Saturday; Enum.Parse accepts any numeric string, so Day 8 would yield
                // the unnamed value 7 rather than throwing.
                infos = (from row in table.Rows.Cast<DataRow>()
                            select new CallInfoDetail(
                            row["Key"].ToString(),
                            row["CallID"].ToString(),
                            row["UserName"].ToString(),
                            row["GroupName"].ToString(),
                            row["ChannelName"].ToString(),
                            row["Ext"].ToString(),
                            row["StartTime"].ToString(),
                            Convert.ToInt64(row["Duration"]),
                            (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (Convert.ToInt32(row["Day"]) - 1).ToString(CultureInfo.InvariantCulture))
                            )).ToList();
            }
            finally
            {
                connection.Close();
            }
            infos.TrimExcess();
            return infos;
        }

        /// <summary>
        /// Returns the custom report rows with every column read as a string, Duration and times
        /// included, so formatting is left to whatever the procedure produced; only the date, time
        /// range, duration and option string filters are sent.
        /// </summary>
        public List<CustomReportDetail> GetCustomReportDetailSearchResults(ReportRequest reportRequest)
        {
            SqlConnection connection = DALUtil.GetConnection();
            SqlCommand command = new SqlCommand(DbConstants.SearchResultCustomcalldetailsGetall, connection);
            command.CommandType = CommandType.StoredProcedure;
            // None of the selection, group or flag parameters are passed here, so the custom
            // procedure's result is not narrowed by key or call flags from this method.
            command.Parameters.AddWithValue("@FromDate", reportRequest.QueryParameter.FromDate);
            command.Parameters.AddWithValue("@ToDate", reportRequest.QueryParameter.ToDate);
            command.Parameters.AddWithValue("@TimeRange", reportRequest.QueryParameter.TimeRange);
            command.Parameters.AddWithValue("@Duration", reportRequest.QueryParameter.Duration);
            command.Parameters.AddWithValue("@OptionSTR", reportRequest.QueryParameter.OptionString);

            SqlDataAdapter adapter = new SqlDataAdapter(command);

            DataTable table = new DataTable();
            List<CustomReportDetail> infos;
            try
            {
                connection.Open();
                adapter.Fill(table);
                // Each column goes through ToString, so DBNull values become empty strings rather
                // than throwing; all twenty columns named here must exist in the result or the
                // indexer throws.
                infos = (from row in table.Rows.Cast<DataRow>()
                         select new CustomReportDetail(
                         row["GroupName"].ToString(),
                         row["UserName"].ToString(),
                         row["Duration"].ToString(),
                         row["Ext"].ToString(),
                         row["FileName"].ToString(),
                         row["StartTime"].ToString(),
                         row["Time"].ToString(),
                         row["CALL_COMMENT"].ToString(),
                         row["ExtName"].ToString(),
                         row["Called"].ToString(),
                         row["CallTag"].ToString(),
                         row["ROD_CustName"].ToString(),
                         row["ROD_CustNum"].ToString(),
                         row["ROD_CustInfo2"].ToString(),
                         row["ROD_CustInfo3"].ToString(),
                         row["ROD_CustInfo4"].ToString(),
                         row["ANI_NAME"].ToString(),
                         row["ANI_PH"].ToString(),
                         row["ANI_DETAILS"].ToString(),
                         row["Bookmarks"].ToString()
                         )).ToList();
            }
            finally
            {
                connection.Close();
            }
            infos.TrimExcess();
            return infos;
        }

        /// <summary>
        /// Combines the aggregate query and, on request, the per-call details in a single round
        /// trip, returning both in one ReportResponse.
        /// </summary>
        public ReportResponse GetCallSearchResults(ReportRequest reportRequest)
        {
            SqlConnection connection = DALUtil.GetConnection();
            SqlCommand command = new SqlCommand(DbConstants.SearchResultExcelGetall, connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@selectKey", reportRequest.QueryParameter.SelectKey);
            command.Parameters.AddWithValue("@selectYear", reportRequest.QueryParameter.SelectYear);
            command.Parameters.AddWithValue("@selectMonth", reportRequest.QueryParameter.SelectMonth);
            command.Parameters.AddWithValue("@selectDay", reportRequest.QueryParameter.SelectDay);
            command.Parameters.AddWithValue("@FromDate", reportRequest.QueryParameter.FromDate);
            command.Parameters.AddWithValue("@ToDate", reportRequest.QueryParameter.ToDate);
            command.Parameters.AddWithValue("@TimeRange", reportRequest.QueryParameter.TimeRange);
            command.Parameters.AddWithValue("@Duration", reportRequest.QueryParameter.Duration);
            command.Parameters.AddWithValue("@groupKey", reportRequest.QueryParameter.GroupKey);
            command.Parameters.AddWithValue("@groupYear", reportRequest.QueryParameter.GroupYear);
            command.Parameters.AddWithValue("@groupMonth", reportRequest.QueryParameter.GroupMonth);
            command.Parameters.AddWithValue("@groupDay", reportRequest.QueryParameter.GroupDay);
            command.Parameters.AddWithValue("@OptionSTR", reportRequest.QueryParameter.OptionString);
            // Tells the procedure whether to return a second result set of call details; the
            // mapping below relies on this flag and on the procedure agreeing with it.
            command.Parameters.AddWithValue("@getCallDetails", reportRequest.GetDetailReportData);
            command.Parameters.AddWithValue("@CallStatusFlag", reportRequest.QueryParameter.CallStatusFlag);
            command.Parameters.AddWithValue("@LODFlag", reportRequest.QueryParameter.LODFlag);
            command.Parameters.AddWithValue("@RatingLevel", reportRequest.QueryParameter.RatingLevel);
            command.Parameters.AddWithValue("@CallDirection", reportRequest.QueryParameter.CallDirection);
            command.Parameters.AddWithValue("@CallAnswered", reportRequest.QueryParameter.CallAnswered);
            command.Parameters.AddWithValue("@BookMarkFlag", reportRequest.QueryParameter.BookMarkFlag);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            // A DataSet is used instead of a DataTable because Fill adds one table per result set,
            // Tables[0] for the aggregate rows and Tables[1] for the detail rows.
            DataSet ds = new DataSet();
            List<CallInfo> infos;
            List<CallInfoDetail> infoDetails = null;
            try
            {
                connection.Open();
                adapter.Fill(ds);
                // Same column mapping as GetSearchResults, applied to the first result set.
                infos = (from row in ds.Tables[0].Rows.Cast<DataRow>()
                         select new CallInfo(
                         row["Key"].ToString(),
                         Convert.ToInt32(row["Year"]), Convert.ToInt32(row["Month"]),
                         Convert.ToInt32(row["Day"]), Convert.ToInt64(row["Count"]),
                         Convert.ToInt64(row["Total"]), Convert.ToInt64(row["Avg"])
                         )).ToList();
                // When the flag is set the second result set must exist; if the procedure returned
                // only one, Tables[1] throws before any detail rows are read, and the connection
                // is still closed by the finally.
                if(reportRequest.GetDetailReportData)
                {
                // This detail mapping uses the eight-argument CallInfoDetail constructor and does
                // not read the Day column, unlike GetDetailSearchResults.
                infoDetails = (from row in ds.Tables[1].Rows.Cast<DataRow>()
                            select new CallInfoDetail(
                            row["Key"].ToString(),
                            row["CallID"].ToString(),
                            row["UserName"].ToString(),
                            row["GroupName"].ToString(),
                            row["ChannelName"].ToString(),
                            row["Ext"].ToString(),
                            row["StartTime"].ToString(),
                            Convert.ToInt64(row["Duration"])
                            )).ToList();
                }
            }
            finally
            {
                connection.Close();
            }
            infos.TrimExcess();
            // infoDetails stays null when details were not requested, so it is trimmed only when
            // it was built.
            if(infoDetails!= null)
            {
                infoDetails.TrimExcess();
            }
            // Callers get a null CallInfoDetails when GetDetailReportData was false and must check
            // for it before use.
            return new ReportResponse {  CallInfos = infos, CallInfoDetails = infoDetails };
        }

        /// <summary>
        /// Runs the same general search procedure as GetSearchResults but maps the Day column to a
        /// DayOfWeek, keeping year and month, so the group settings in the request must make the
        /// procedure return a weekday number in Day.
        /// </summary>
        public List<CallInfo> GetSearchResultsMonthDayOfWeek(ReportRequest reportRequest)
        {
            SqlConnection connection = DALUtil.GetConnection();
            SqlCommand command = new SqlCommand
                                          (DbConstants.SearchResultExcelGetall, connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@selectKey", reportRequest.QueryParameter.SelectKey);
            command.Parameters.AddWithValue("@selectYear", reportRequest.QueryParameter.SelectYear);
            command.Parameters.AddWithValue("@selectMonth", reportRequest.QueryParameter.SelectMonth);
            command.Parameters.AddWithValue("@selectDay", reportRequest.QueryParameter.SelectDay);
            command.Parameters.AddWithValue("@FromDate", reportRequest.QueryParameter.FromDate);
            command.Parameters.AddWithValue("@ToDate", reportRequest.QueryParameter.ToDate);
            command.Parameters.AddWithValue("@TimeRange", reportRequest.QueryParameter.TimeRange);
            command.Parameters.AddWithValue("@Duration", reportRequest.QueryParameter.Duration);
            command.Parameters.AddWithValue("@groupKey", reportRequest.QueryParameter.GroupKey);
            command.Parameters.AddWithValue("@groupYear", reportRequest.QueryParameter.GroupYear);
            command.Parameters.AddWithValue("@groupMonth", reportRequest.QueryParameter.GroupMonth);
            command.Parameters.AddWithValue("@groupDay", reportRequest.QueryParameter.GroupDay);
            command.Parameters.AddWithValue("@OptionSTR", reportRequest.QueryParameter.OptionString);
            command.Parameters.AddWithValue("@CallStatusFlag", reportRequest.QueryParameter.CallStatusFlag);
            command.Parameters.AddWithValue("@LODFlag", reportRequest.QueryParameter.LODFlag);
            command.Parameters.AddWithValue("@RatingLevel", reportRequest.QueryParameter.RatingLevel);
            command.Parameters.AddWithValue("@CallDirection", reportRequest.QueryParameter.CallDirection);
            command.Parameters.AddWithValue("@CallAnswered", reportRequest.QueryParameter.CallAnswered);
            command.Parameters.AddWithValue("@BookMarkFlag", reportRequest.QueryParameter.BookMarkFlag);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            List<CallInfo> infos;
            try
            {
                connection.Open();
                adapter.Fill(table);
                // The weekday conversion is the same as in GetDetailSearchResults: a 1-based Day
                // of 3 becomes "2" and parses to Tuesday.
                infos = (from row in table.Rows.Cast<DataRow>()
                         select new CallInfo(
                         row["Key"].ToString(),
                         Convert.ToInt32(row["Year"]), Convert.ToInt32(row["Month"]),
                         (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (Convert.ToInt32(row["Day"]) - 1).ToString(CultureInfo.InvariantCulture)),
                         Convert.ToInt64(row["Count"]),
                         Convert.ToInt64(row["Total"]), Convert.ToInt64(row["Avg"])
                         )).ToList();
            }
            finally
            {
                connection.Close();
            }
            infos.TrimExcess();
            return infos;
        }

        /// <summary>
        /// Like GetSearchResultsMonthDayOfWeek but builds CallInfo with an object initializer that
        /// sets only Key, DayOfWeek, Count, Total and Avg, so Year and Month keep their default
        /// values and need not be present in the result.
        /// </summary>
        public List<CallInfo> GetSearchResultsDayOfWeek(ReportRequest reportRequest)
        {
            SqlConnection connection = DALUtil.GetConnection();
            SqlCommand command = new SqlCommand
                                          (DbConstants.SearchResultExcelGetall, connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@selectKey", reportRequest.QueryParameter.SelectKey);
            command.Parameters.AddWithValue("@selectYear", reportRequest.QueryParameter.SelectYear);
            command.Parameters.AddWithValue("@selectMonth", reportRequest.QueryParameter.SelectMonth);
            command.Parameters.AddWithValue("@selectDay", reportRequest.QueryParameter.SelectDay);
            command.Parameters.AddWithValue("@FromDate", reportRequest.QueryParameter.FromDate);
            command.Parameters.AddWithValue("@ToDate", reportRequest.QueryParameter.ToDate);
            command.Parameters.AddWithValue("@TimeRange", reportRequest.QueryParameter.TimeRange);
            command.Parameters.AddWithValue("@Duration", reportRequest.QueryParameter.Duration);
            command.Parameters.AddWithValue("@groupKey", reportRequest.QueryParameter.GroupKey);
            command.Parameters.AddWithValue("@groupYear", reportRequest.QueryParameter.GroupYear);
            command.Parameters.AddWithValue("@groupMonth", reportRequest.QueryParameter.GroupMonth);
            command.Parameters.AddWithValue("@groupDay", reportRequest.QueryParameter.GroupDay);
            command.Parameters.AddWithValue("@OptionSTR", reportRequest.QueryParameter.OptionString);
            command.Parameters.AddWithValue("@CallStatusFlag", reportRequest.QueryParameter.CallStatusFlag);
            command.Parameters.AddWithValue("@LODFlag", reportRequest.QueryParameter.LODFlag);
            command.Parameters.AddWithValue("@RatingLevel", reportRequest.QueryParameter.RatingLevel);
            command.Parameters.AddWithValue("@CallDirection", reportRequest.QueryParameter.CallDirection);
            command.Parameters.AddWithValue("@CallAnswered", reportRequest.QueryParameter.CallAnswered);
            command.Parameters.AddWithValue("@BookMarkFlag", reportRequest.QueryParameter.BookMarkFlag);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            List<CallInfo> infos;
            try
            {
                connection.Open();
                adapter.Fill(table);
                // Only the columns assigned below are read, so extra columns in the result set are
                // ignored.
                infos = (from row in table.Rows.Cast<DataRow>()
                         select new CallInfo 
                         {
                             // Day shifts from 1-based to the 0-based DayOfWeek value before
                             // parsing, e.g. Day 2 gives "1", which is Monday.
                             Key = row["Key"].ToString(), DayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (Convert.ToInt32(row["Day"]) - 1).ToString(CultureInfo.InvariantCulture)),
                            Count =  Convert.ToInt64(row["Count"]), Total = Convert.ToInt64(row["Total"]), 
                            Avg = Convert.ToInt64(row["Avg"]) }).ToList();
            }
            finally
            {
                connection.Close();
            }
            infos.TrimExcess();
            return infos;
        }

        /// <summary>
        /// Returns aggregate rows broken down to the hour, using the hourly procedure with the same
        /// parameter set as the other aggregate queries.
        /// </summary>
        public List<CallInfo> GetSearchResultsHour(ReportRequest reportRequest)
        {
            SqlConnection connection = DALUtil.GetConnection();
            // A separate procedure from the one the daily and weekday queries use; its result must
            // add a CallHour column next to Key, Year, Month and Day.
            SqlCommand command = new SqlCommand
                                          (DbConstants.SearchResultHourGetall, connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@selectKey", reportRequest.QueryParameter.SelectKey);
            command.Parameters.AddWithValue("@selectYear", reportRequest.QueryParameter.SelectYear);
            command.Parameters.AddWithValue("@selectMonth", reportRequest.QueryParameter.SelectMonth);
            command.Parameters.AddWithValue("@selectDay", reportRequest.QueryParameter.SelectDay);
            command.Parameters.AddWithValue("@FromDate", reportRequest.QueryParameter.FromDate);
            command.Parameters.AddWithValue("@ToDate", reportRequest.QueryParameter.ToDate);
            command.Parameters.AddWithValue("@TimeRange", reportRequest.QueryParameter.TimeRange);
            command.Parameters.AddWithValue("@Duration", reportRequest.QueryParameter.Duration);
            command.Parameters.AddWithValue("@groupKey", reportRequest.QueryParameter.GroupKey);
            command.Parameters.AddWithValue("@groupYear", reportRequest.QueryParameter.GroupYear);
            command.Parameters.AddWithValue("@groupMonth", reportRequest.QueryParameter.GroupMonth);
            command.Parameters.AddWithValue("@groupDay", reportRequest.QueryParameter.GroupDay);
            command.Parameters.AddWithValue("@OptionSTR", reportRequest.QueryParameter.OptionString);
            command.Parameters.AddWithValue("@CallStatusFlag", reportRequest.QueryParameter.CallStatusFlag);
            command.Parameters.AddWithValue("@LODFlag", reportRequest.QueryParameter.LODFlag);
            command.Parameters.AddWithValue("@RatingLevel", reportRequest.QueryParameter.RatingLevel);
            command.Parameters.AddWithValue("@CallDirection", reportRequest.QueryParameter.CallDirection);
            command.Parameters.AddWithValue("@CallAnswered", reportRequest.QueryParameter.CallAnswered);
            command.Parameters.AddWithValue("@BookMarkFlag", reportRequest.QueryParameter.BookMarkFlag);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            List<CallInfo> infos;
            try
            {
                connection.Open();
                adapter.Fill(table);
                // CallHour is passed to the CallInfo constructor overload that takes an hour
                // between the day and the count; a DBNull hour throws in Convert.ToInt32.
                infos = (from row in table.Rows.Cast<DataRow>()
                         select new CallInfo(
                         row["Key"].ToString(),
                         Convert.ToInt32(row["Year"]), Convert.ToInt32(row["Month"]),
                         Convert.ToInt32(row["Day"]), Convert.ToInt32(row["CallHour"]),Convert.ToInt64(row["Count"]),
                         Convert.ToInt64(row["Total"]), Convert.ToInt64(row["Avg"])
                         )).ToList();
            }
            finally
            {
                connection.Close();
            }
            infos.TrimExcess();
            return infos;
        }

        /// <summary>
        /// Runs the collection procedure for the given date strings and returns true when it
        /// completes; any failure surfaces as an exception, so the method returns true or throws
        /// and never returns false.
        /// </summary>
        public bool CollectDataFromLinkedDatabases(string startDate, string endDate)
        {
            try
            {
                // The connection and command are built inside the outer try, so failures creating
                // them are also caught and rewrapped below.
                SqlConnection connection = DALUtil.GetConnection();
                SqlCommand command = new SqlCommand(DbConstants.CollectDataFromLinkedDatabases, connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@s_Date", startDate);
                command.Parameters.AddWithValue("@e_Date", endDate);
                // Opening happens before the inner try, so a failed Open skips the inner finally
                // and goes straight to the outer catch.
                connection.Open();
                try
                {
                    // No result set is read; the procedure is run only for what it does on the
                    // server.
                    command.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
                // Reached only after ExecuteNonQuery succeeded and the connection was closed.
                return true;
            }
            catch (Exception e)
            {

                // The caught exception is wrapped in a plain Exception with the same message and
                // kept as InnerException, so callers see Exception as the outer type and must
                // inspect the inner one for the SqlException details.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Returns one EvalInfo per row of the evaluation report procedure, filtered by the given
        /// dates, survey form, evaluation type, score range, evaluator and option string; an empty
        /// result gives an empty list.
        /// </summary>
        public List<EvalInfo> GetEvalReport(string startDate, string endDate, int SurveyFormId, string EvaluationType, int MinScore, int MaxScore, string userNum, string optionStr)
        {
            SqlConnection connection = DALUtil.GetConnection();
            SqlCommand command = new SqlCommand(DbConstants.SearchResultGetEvalReports, connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@BUF_Name", "TestBuffer");
            command.Parameters.AddWithValue("@s_Date", startDate);
            command.Parameters.AddWithValue("@e_Date", endDate);
            command.Parameters.AddWithValue("@EvaluationType", EvaluationType);
            command.Parameters.AddWithValue("@SurveyFormId", SurveyFormId);
            command.Parameters.AddWithValue("@MinScore", MinScore);
            command.Parameters.AddWithValue("@MaxScore", MaxScore);
            // The userNum argument is what the procedure receives as its Evaluator parameter.
            command.Parameters.AddWithValue("@Evaluator", userNum);
            command.Parameters.AddWithValue("@optionSTR", optionStr);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            List<EvalInfo> infos;
            try
            {
                connection.Open();
                adapter.Fill(table);
                // Every numeric, date and boolean column is converted from its string form, so a
                // DBNull value becomes an empty string and makes Convert throw a FormatException;
                // the date and number text is parsed with the current culture, and the boolean
                // parse accepts "True" or "False" as a bit column prints them.
                infos = (from row in table.Rows.Cast<DataRow>()
                         select new EvalInfo
                                    (
                                    row["UserNameIDX"].ToString(),
                                    row["GroupNameIDX"].ToString(),
                                    row["ExtIDX"].ToString(),
                                    row["ExtNameIDX"].ToString(),
                                    row["EVALUATORNAMEIDX"].ToString(),
                                    Convert.ToInt32(row["EVALUATIONIDX"].ToString()),
                                    Convert.ToDateTime(row["EEndDayIDX"].ToString()),
                                    Convert.ToBoolean(row["IsSharedIDX"].ToString()),
                                    Convert.ToDouble(row["QScoreIDX"].ToString()),
                                    Convert.ToDouble(row["QOScoreIDX"].ToString()),
                                    Convert.ToInt64(row["QIDIDX"].ToString()),
                                    row["QuestionIDX"].ToString()
                                    )).ToList();
            }
            finally
            {
                // Closes the connection even when one of the string conversions above throws.
                connection.Close();
            }
            // Trims the spare capacity before the list is handed back, as the other query methods
            // do.
            infos.TrimExcess();
            return infos;
        }
    }
}
