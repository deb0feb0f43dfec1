/*
 * Wraps each stored procedure of the site's database in a static method that builds SqlParameter
 * objects from its arguments and hands them to one of the runners at the bottom of the class.
 * FillDataSet returns every result set, while ExecuteScalar takes the first value and ExecuteInt
 * and ExecuteBool turn it into a number or a flag, so a procedure's results decide which runner
 * its wrapper must use. All runners go through CreateCommand, which sends null argument values as
 * NULL, and each call opens a fresh connection from ClsConfig.GetConnStr, so calls share no state.
 * String arrays reach procedures as one xml string built by ToXml, and the paged list readers
 * share one parameter set from PageParameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;

namespace PelviNix.Layers.SiteCode
{
    /// <summary>
    /// Data access for the screens and page methods. Each method opens its own connection and runs
    /// the stored procedure of the same name with every value as a parameter. A DataSet comes from
    /// the procedure's result sets; a bool, int or string from the first column of its first row.
    /// </summary>
    public class ClsDao
    {
        #region Sign in and users

        /// <summary>
        /// Callers get whatever result sets the procedure returns, possibly none; a DataSet with no
        /// tables means the procedure selected nothing, so check Tables.Count before reading
        /// Tables[0].
        /// </summary>
        public static DataSet Authenticate(string userName, string password)
        {
            return FillDataSet("Authenticate", new SqlParameter("@UserName", userName), new SqlParameter("@Password", password));
        }

        /// <summary>
        /// True only when the procedure's first returned value is a number above zero; a zero, a
        /// NULL or no result row all give false, as traced at ExecuteBool.
        /// </summary>
        public static bool ChangePassword(string loginName, string newPassword)
        {
            return ExecuteBool("ChangePassword", new SqlParameter("@LoginName", loginName), new SqlParameter("@NewPassword", newPassword));
        }

        public static DataSet GetusersTree(long userNum, int maxLevel, int status, short type)
        {
            // Parameter types come from the argument types: userNum goes as bigint, maxLevel and
            // status as int and type as smallint, unlike the string userNum of the call and
            // evaluation methods.
            return FillDataSet("GetusersTree", new SqlParameter("@UserNum", userNum), new SqlParameter("@MaxLevel", maxLevel),
                               new SqlParameter("@Status", status), new SqlParameter("@Type", type));
        }

        #endregion

        #region Calls

        /// <summary>
        /// Sends all nineteen filters, each string as text and totalCount as int; a null filter
        /// reaches the procedure as NULL through CreateCommand. The returned number is the first
        /// value of the procedure's first row, or 0 when it returns none.
        /// </summary>
        public static int FindCalls(string bufferName, string startDate, string endDate, string startTime, string endTime, string startDuration, string endDuration, int totalCount, string fieldsText, string field, string critical, string starMark, string bookmark, string lod, string ratingLevel, string callDirection, string callAnswered, string optionStr, string userNum)
        {
            return ExecuteInt("FindCalls", new SqlParameter("@BufferName", bufferName), new SqlParameter("@StartDate", startDate),
                              new SqlParameter("@EndDate", endDate), new SqlParameter("@StartTime", startTime), new SqlParameter("@EndTime", endTime),
                              new SqlParameter("@StartDuration", startDuration), new SqlParameter("@EndDuration", endDuration),
                              new SqlParameter("@TotalCount", totalCount), new SqlParameter("@FieldsText", fieldsText), new SqlParameter("@Field", field),
                              new SqlParameter("@Critical", critical), new SqlParameter("@StarMark", starMark), new SqlParameter("@BookMark", bookmark),
                              new SqlParameter("@LOD", lod), new SqlParameter("@RatingLevel", ratingLevel), new SqlParameter("@CallDirection", callDirection),
                              new SqlParameter("@CallAnswered", callAnswered), new SqlParameter("@OptionSTR", optionStr), new SqlParameter("@UserNum", userNum));
        }

        /// <summary>
        /// Both readers of this list take the same buffer name, sort column, sort order, page and
        /// row count, and differ only in the procedure they call.
        /// </summary>
        public static DataSet FindCalls_GetData(string bufferName, string sidx, string sord, int page, int rows)
        {
            return FillDataSet("FindCalls_GetData", PageParameters(bufferName, sidx, sord, page, rows));
        }

        public static DataSet FindCalls_GetDataPaging(string bufferName, string sidx, string sord, int page, int rows)
        {
            return FillDataSet("FindCalls_GetDataPaging", PageParameters(bufferName, sidx, sord, page, rows));
        }

        public static bool UpdateCallStatus(string callId, string flag)
        {
            return ExecuteBool("UpdateCallStatus", new SqlParameter("@CallID", callId), new SqlParameter("@Flag", flag));
        }

        public static bool DeverDeleteCall(string callId, string flag)
        {
            return ExecuteBool("DeverDeleteCall", new SqlParameter("@CallID", callId), new SqlParameter("@Flag", flag));
        }

        public static int DelCallList(string callIds)
        {
            return ExecuteInt("DelCallList", new SqlParameter("@CallIDs", callIds));
        }

        public static bool ManageComments(string callId, string comments)
        {
            return ExecuteBool("ManageComments", new SqlParameter("@CallID", callId), new SqlParameter("@Comments", comments));
        }

        public static bool AddTag(string callId, string tag)
        {
            return ExecuteBool("AddTag", new SqlParameter("@CallID", callId), new SqlParameter("@Tag", tag));
        }

        public static bool UpdateCallRating(string callId, string callRating)
        {
            return ExecuteBool("UpdateCallRating", new SqlParameter("@CallID", callId), new SqlParameter("@CallRating", callRating));
        }

        public static string GetCommentById(string callId)
        {
            // Convert.ToString gives an empty string both for no row and for a NULL comment, so
            // callers cannot tell the two apart.
            return Convert.ToString(ExecuteScalar("GetCommentById", new SqlParameter("@CallID", callId)));
        }

        public static bool SaveBooks(string callId, string bookMarkPos, string bookMarkText)
        {
            return ExecuteBool("SaveBooks", new SqlParameter("@CallID", callId), new SqlParameter("@BookMarkPos", bookMarkPos),
                               new SqlParameter("@BookMarkText", bookMarkText));
        }

        public static DataSet GetBooks(string callId)
        {
            return FillDataSet("GetBooks", new SqlParameter("@CallID", callId));
        }

        public static bool UpdateBooks(string bookMarkId, string bookMarkText)
        {
            return ExecuteBool("UpdateBooks", new SqlParameter("@ID", bookMarkId), new SqlParameter("@BookMarkText", bookMarkText));
        }

        public static DataSet GetMonitoringSignin(string userNum)
        {
            return FillDataSet("GetMonitoringSignin", new SqlParameter("@UserNum", userNum));
        }

        public static DataSet GetMonitoringChannels(string optionStr)
        {
            return FillDataSet("GetMonitoringChannels", new SqlParameter("@OptionSTR", optionStr));
        }

        #endregion

        #region QA evaluation forms

        public static int SaveEvaluationForm(int userNum, string title, string startDate, string endDate, int activeAfterDate, int isShared, string surveyId)
        {
            return ExecuteInt("SaveEvaluationForm", new SqlParameter("@UserNum", userNum), new SqlParameter("@Title", title),
                              new SqlParameter("@StartDate", startDate), new SqlParameter("@EndDate", endDate),
                              new SqlParameter("@ActiveAfterDate", activeAfterDate), new SqlParameter("@IsShared", isShared), new SqlParameter("@SurveyID", surveyId));
        }

        /// <summary>
        /// The option texts and ratings go as two separate xml lists, each in array order; nothing
        /// here checks that they have the same length, so any pairing by position is up to the
        /// procedure.
        /// </summary>
        public static int SaveEvaluationQuestion(int userNum, string question, string questionType, string displayOrder, string commentsField, string[] optionText, string[] optionsRating, string surveyId, string updateQid)
        {
            return ExecuteInt("SaveEvaluationQuestion", new SqlParameter("@UserNum", userNum), new SqlParameter("@Question", question),
                              new SqlParameter("@QuestionType", questionType), new SqlParameter("@DisplayOrder", displayOrder),
                              new SqlParameter("@CommentsField", commentsField), new SqlParameter("@OptionText", ToXml(optionText)),
                              new SqlParameter("@OptionsRating", ToXml(optionsRating)), new SqlParameter("@SurveyID", surveyId), new SqlParameter("@UpdateQID", updateQid));
        }

        public static int DeleteEvaluationQuestion(string questionId, string surveyId)
        {
            return ExecuteInt("DeleteEvaluationQuestion", new SqlParameter("@QuestionID", questionId), new SqlParameter("@SurveyID", surveyId));
        }

        public static int ListSurveyList(string bufferName)
        {
            return ExecuteInt("ListSurveyList", new SqlParameter("@BufferName", bufferName));
        }

        public static DataSet SurveyList_GetData(string bufferName, string sidx, string sord, int page, int rows)
        {
            return FillDataSet("SurveyList_GetData", PageParameters(bufferName, sidx, sord, page, rows));
        }

        public static DataSet SurveyList_GetDataPaging(string bufferName, string sidx, string sord, int page, int rows)
        {
            return FillDataSet("SurveyList_GetDataPaging", PageParameters(bufferName, sidx, sord, page, rows));
        }

        public static int PublishQAEvaluationForm(string surveyId)
        {
            return ExecuteInt("PublishQAEvaluationForm", new SqlParameter("@SurveyID", surveyId));
        }

        public static int DeleteQAEvaluationForm(string surveyId)
        {
            return ExecuteInt("DeleteQAEvaluationForm", new SqlParameter("@SurveyID", surveyId));
        }

        public static DataSet GetSurveyInfo(string surveyId)
        {
            return FillDataSet("GetSurveyInfo", new SqlParameter("@SurveyID", surveyId));
        }

        public static DataSet GetSurveyQuestionsInfo(string surveyId)
        {
            return FillDataSet("GetSurveyQuestionsInfo", new SqlParameter("@SurveyID", surveyId));
        }

        public static DataSet GetOptionQuestionsInfo(string questionId)
        {
            return FillDataSet("GetOptionQuestionsInfo", new SqlParameter("@QuestionID", questionId));
        }

        public static DataSet GetOptionQuestionsAnswerInfo(string questionId, string evalId)
        {
            return FillDataSet("GetOptionQuestionsAnswerInfo", new SqlParameter("@QuestionID", questionId), new SqlParameter("@EvalID", evalId));
        }

        public static DataSet GetSurveyListDropDownList(int userNum)
        {
            return FillDataSet("GetSurveyListDropDownList", new SqlParameter("@UserNum", userNum));
        }

        #endregion

        #region Evaluations

        public static int AddCallToEvaluations(string callId, string surveyId, string isShared, string userNum)
        {
            return ExecuteInt("AddCallToEvaluations", new SqlParameter("@CallID", callId), new SqlParameter("@SurveyID", surveyId),
                              new SqlParameter("@IsShared", isShared), new SqlParameter("@UserNum", userNum));
        }

        /// <summary>
        /// A null or empty evalIds array still calls the procedure, with the xml &lt;Items /&gt;,
        /// so the procedure rather than this method decides what an empty list does.
        /// </summary>
        public static int CompleteEvaluations(string[] evalIds, string userNum)
        {
            return ExecuteInt("CompleteEvaluations", new SqlParameter("@EvalIDs", ToXml(evalIds)), new SqlParameter("@UserNum", userNum));
        }

        public static int ShareEvaluations(string[] evalIds, int shareFlag, string userNum)
        {
            return ExecuteInt("ShareEvaluations", new SqlParameter("@EvalIDs", ToXml(evalIds)), new SqlParameter("@ShareFlag", shareFlag),
                              new SqlParameter("@UserNum", userNum));
        }

        public static int DeleteEvaluations(string[] evalIds)
        {
            return ExecuteInt("DeleteEvaluations", new SqlParameter("@EvalIDs", ToXml(evalIds)));
        }

        /// <summary>
        /// Unlike the string filters of FindCalls, the survey form, agent, status and score filters
        /// are ints, so none of them can reach the procedure as NULL.
        /// </summary>
        public static int CreateEvalList(string bufferName, string startDate, string endDate, int totalCount, int surveyFormId, string evaluationType, int agentId, int evalStatus, int minScore, int maxScore, string agentRestrict, string optionStr)
        {
            return ExecuteInt("CreateEvalList", new SqlParameter("@BufferName", bufferName), new SqlParameter("@StartDate", startDate),
                              new SqlParameter("@EndDate", endDate), new SqlParameter("@TotalCount", totalCount), new SqlParameter("@SurveyFormID", surveyFormId),
                              new SqlParameter("@EvaluationType", evaluationType), new SqlParameter("@AgentID", agentId), new SqlParameter("@EvalStatus", evalStatus),
                              new SqlParameter("@MinScore", minScore), new SqlParameter("@MaxScore", maxScore),
                              new SqlParameter("@AgentRestrict", agentRestrict), new SqlParameter("@OptionSTR", optionStr));
        }

        public static DataSet GetEvalList(string bufferName, string sidx, string sord, int page, int rows)
        {
            return FillDataSet("GetEvalList", PageParameters(bufferName, sidx, sord, page, rows));
        }

        public static DataSet GetEvalListPaging(string bufferName, string sidx, string sord, int page, int rows)
        {
            return FillDataSet("GetEvalListPaging", PageParameters(bufferName, sidx, sord, page, rows));
        }

        public static int SaveEvaluationAnswers(string[] answers, string[] questions, string[] evalIds, string[] delAnsEvalIds, string userNum)
        {
            // Four lists go as four xml values, each keeping its own array order; the arrays may
            // differ in length and none of them is checked here.
            return ExecuteInt("SaveEvaluationAnswers", new SqlParameter("@Answers", ToXml(answers)), new SqlParameter("@Questions", ToXml(questions)),
                              new SqlParameter("@EvalIDs", ToXml(evalIds)), new SqlParameter("@DelAnsEvalIDs", ToXml(delAnsEvalIds)),
                              new SqlParameter("@UserNum", userNum));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The parameters of the procedures that read one page of a per-user buffer table.
        /// </summary>
        private static SqlParameter[] PageParameters(string bufferName, string sidx, string sord, int page, int rows)
        {
            // Parameter names here are lower case (@sidx, @sord, @page, @rows) apart from
            // @BufferName; page and rows go as int, the others as text.
            return new[]
                {
                    new SqlParameter("@BufferName", bufferName), new SqlParameter("@sidx", sidx), new SqlParameter("@sord", sord),
                    new SqlParameter("@page", page), new SqlParameter("@rows", rows)
                };
        }

        /// <summary>
        /// A list goes to a procedure as one xml value, &lt;Items&gt;&lt;Item&gt;value&lt;/Item&gt;...&lt;/Items&gt;, in its order.
        /// </summary>
        private static string ToXml(string[] values)
        {
            // For {"a", "b"} this gives <Items><Item>a</Item><Item>b</Item></Items>, and a null or
            // empty array gives <Items />. XElement escapes markup in values, so a<b is sent as
            // a&lt;b; a null entry becomes <Item /> while an empty string becomes <Item></Item>.
            return new XElement("Items", (values ?? new string[0]).Select(v => new XElement("Item", v))).ToString(SaveOptions.DisableFormatting);
        }

        private static SqlCommand CreateCommand(SqlConnection connection, string procedure, SqlParameter[] parameters)
        {
            // The procedure name is the command text, so each wrapper's first string must match a
            // procedure name exactly; no CommandTimeout is set, so SqlCommand's default of 30
            // seconds applies to every call.
            var command = new SqlCommand(procedure, connection) { CommandType = CommandType.StoredProcedure };
            foreach (var parameter in parameters)
            {
                // A null value would leave the parameter out of the call; send it as NULL instead.
                if (parameter.Value == null) parameter.Value = DBNull.Value;
                // The caller's SqlParameter objects are changed and added as they are; a
                // SqlParameter can belong to only one command, so an array must not be reused for
                // a second call, which each wrapper avoids by building new ones.
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private static DataSet FillDataSet(string procedure, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(ClsConfig.GetConnStr()))
            {
                var adapter = new SqlDataAdapter(CreateCommand(connection, procedure, parameters));
                var ds = new DataSet();
                // The connection is opened before Fill so Fill leaves it open; the using block
                // closes it whether Fill returns or throws. Result sets become tables named Table,
                // Table1 and so on, in the order the procedure returns them.
                connection.Open();
                adapter.Fill(ds);
                return ds;
            }
        }

        private static object ExecuteScalar(string procedure, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(ClsConfig.GetConnStr()))
            {
                var command = CreateCommand(connection, procedure, parameters);
                connection.Open();
                // Returns the first column of the first row of the first result set, or null when
                // that set has no rows; any other rows, columns or sets are dropped. SqlException
                // and connection errors are not caught here and reach the caller.
                return command.ExecuteScalar();
            }
        }

        private static int ExecuteInt(string procedure, params SqlParameter[] parameters)
        {
            var result = ExecuteScalar(procedure, parameters);
            // No row and a NULL value both become 0; other values go through Convert.ToInt32, so a
            // decimal 2.5 rounds to 2 and 3.5 to 4, and a non-numeric string throws
            // FormatException.
            return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
        }

        /// <summary>
        /// True when the procedure reports at least one row changed.
        /// </summary>
        private static bool ExecuteBool(string procedure, params SqlParameter[] parameters)
        {
            // A first value of 1 gives true; 0, a negative number, a NULL or no row at all give
            // false, since ExecuteInt maps the last two to 0.
            return ExecuteInt(procedure, parameters) > 0;
        }

        #endregion
    }
}
