/*
 * Page methods for a browser client cover sign-in monitoring, call lists, bookmarks, call edits
 * and QA evaluation forms. Each static [WebMethod] takes request values, passes them to ClsDao,
 * ProductRepository or ClsConfig, and returns a plain string: a comma list, bookmark XML,
 * JavaScriptSerializer JSON, or grid object text built by ToJson and EvalToJson. Many methods
 * first read the session user through GetUserProperties, which redirects to Default.aspx when that
 * user is absent. Grid endpoints come in pairs. The first-page method names a work table from user
 * name, user number and today's date and gets its row count; the NextPage method rebuilds the same
 * name and takes the count from CampaignList, Evaluation or ProductRepository instead of
 * recounting, so it must follow a first-page call by the same user on the same day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelviNix;
using PelviNix.Layers.SiteCode;
using System.Data;
using Demos.jQueryAJAX.Core;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Text;

namespace PelviNix
{
    public partial class PageFunctions : System.Web.UI.Page
    {
        /// <summary>
        /// Fetches the signed-in user from the "Users" session entry. Endpoints that need the user
        /// number, name or type call this first. When the entry is missing or holds some other
        /// type, the client is redirected to Default.aspx with the response ended. The null checks
        /// in the evaluation methods cover the path where null comes back from the catch branch.
        /// </summary>
        private static clsUsers GetUserProperties()
        {
            try
            {
                // The empty instance is only a starting value: it is replaced by the session
                // value, and the missing-entry case is followed by a redirect that ends the
                // response.
                clsUsers objUsers = new clsUsers();
                if (HttpContext.Current.Session["Users"] != null)
                {
                    // The 'as' cast yields null instead of throwing when the session holds an
                    // object of another type; the check below turns that into the same redirect as
                    // a missing entry.
                    objUsers = HttpContext.Current.Session["Users"] as clsUsers;
                    if (objUsers == null)
                    {
                        HttpContext.Current.Response.Redirect("Default.aspx", true);
                    }
                }
                else
                {
                    HttpContext.Current.Response.Redirect("Default.aspx", true);                    
                }
                return objUsers;
            }
            catch (Exception)
            {
                // Any failure while reading the session also sends the client back to Default.aspx
                // rather than returning an error string.
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return null;
        }

        // Signin Page       
        [WebMethod]
        public static string GetMonitoringSignin()
        {
            // Returns every signed-in row visible for the current user as one flat comma-separated
            // string. Each row gives ten fields and rows are joined by commas as well, so the
            // client splits the whole string and steps through it in groups of ten.
            try
            {
                clsUsers objUsers = GetUserProperties();
                DataSet ds = ClsDao.GetMonitoringSignin(objUsers.UserNum);                
                StringBuilder str = new StringBuilder();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // A comma goes before every row except the first, so the string has no leading
                    // or trailing comma. For example, two rows give 20 values separated by 19
                    // commas, and no rows give an empty string.
                    if (str.Length > 0) str.Append(",");
                    str.Append(Convert.ToString(dr["nLogedUserNum"]));
                    str.Append(",");
                    str.Append(Convert.ToString(dr["strLogedUserName"]));
                    str.Append(",");
                    str.Append(Convert.ToString(dr["nLogedGroupNum"]));
                    str.Append(",");
                    str.Append(Convert.ToString(dr["nLogedExt"]));
                    str.Append(",");
                    str.Append(Convert.ToString(dr["strLogedUserIP"]));
                    str.Append(",");
                    // The password field stays empty: stored passwords are not sent to the browser.
                    str.Append(",");
                    // The empty sixth slot keeps the four flag columns at positions 7 to 10 of
                    // each group of ten; removing either comma around it would shift them for the
                    // client.
                    str.Append(Convert.ToString(dr["bLogedUserROD"]));
                    str.Append(",");
                    str.Append(Convert.ToString(dr["bLogedUserPOD"]));
                    str.Append(",");
                    str.Append(Convert.ToString(dr["lbogedUserSOD"]));
                    str.Append(",");
                    str.Append(Convert.ToString(dr["lbogedUserEOD"]));
                }              
                return str.ToString();
            }
            catch (Exception)
            {
                // On any failure, including a missing session user, the client is redirected to
                // Default.aspx instead of receiving an error message.
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return null;
        }
        [WebMethod]
        public static string GetMonitoringChannels(string OptionSTR)
        {          
            // Unlike the session-based endpoints, this one neither reads the session nor catches
            // exceptions, so a DAO failure reaches the caller as a page-method error. The first
            // table becomes a JSON array of row objects through GetJson.
            DataSet ds = ClsDao.GetMonitoringChannels(OptionSTR);            
            return GetJson(ds.Tables[0]);
        }
        [WebMethod]
        public static string DeverDeleteCall(string CallIDIDX, string iRow, string iCol, string Flag)
        {
            try
            {
               
                // Only the call id and Flag reach ClsDao. Its boolean result picks one of two
                // fixed messages, and an exception yields the same text as a false result, so the
                // client cannot tell the two apart.
                bool res = ClsDao.DeverDeleteCall(CallIDIDX, Flag);           
                return res ? "Call Status Updated Suucessfully" : "error occured during Updation,Please try again";
            }
            catch (Exception)
            {               
                return "error occured during Updation,Please try again"; 
            }
        }
        
        [WebMethod]
        public static string DelCallList(string CallIDs)
        {
            string result;
            try
            {
                // The comma-or-other list of ids goes to ClsDao as one string, and the DAO's
                // return value is sent back as its ToString text; any exception is replaced by the
                // fixed message below.
                result = ClsDao.DelCallList(CallIDs).ToString();
            }
            catch (Exception)
            {
                result = "error occured during adding call to QA Evaluation,Please try again"; 
            }
            return result;
        }
        //CallList JSON APIs to get CallList data
        [WebMethod]
        public static string GetProducts(string StartDate, string EndDate, string TimeStart, string TimeEnd, string DurationStart, string DurationEnd, string FieldsText, string ddlFields,string Critical,string BookMark,string StarMark,string LOD, string RatingLevel, string CallDirection, string CallAnswered,string OptionSTR,
        int page, int rows, string sidx, string sord)
        {
            try
            {
                // First-page call list query: this builds the user's work table through
                // ProductRepository.GetProducts with all filter, sort and page arguments, then
                // reads one page back with FillProducts.
                clsUsers objUsers = GetUserProperties();
                // The table name joins a fixed prefix, the user name, the user number and today's
                // date as yyyyMMdd. For example, user agent with number 12 gives tbl_AStmp_agent12
                // followed by eight date digits. GetProductsNextPage, GetSurveyList and
                // GetEvalList use the same formula, so all of them address one name per user and
                // day.
                string tableName = "tbl_AStmp_" + objUsers.UserName + objUsers.UserNum + DateTime.Now.ToString("yyyyMMdd");
                // ProcPages is the product of the two configured values after Convert.ToInt32, for
                // example 10 and 50 give 500. A non-numeric setting throws here and ends in the
                // redirect below.
                int ProcPages = Convert.ToInt32(ClsConfig.GetPages()) * Convert.ToInt32(ClsConfig.GetPagesCount());
                int totalRows = ProductRepository.GetProducts(tableName, StartDate, EndDate, TimeStart, TimeEnd, DurationStart, DurationEnd, ProcPages, FieldsText, ddlFields, Critical, StarMark, BookMark, LOD, RatingLevel, CallDirection, CallAnswered, OptionSTR, objUsers.UserNum, sidx, sord, page, rows);
                
                // Reads the requested page from the table just filled, sorted by the grid's sidx
                // column and sord direction.
                IList<Product> productModels = ProductRepository.FillProducts(tableName, sidx, sord, page, rows);           
                // This is the ceiling of count divided by rows, with a floor of 1. For 95 records
                // at 20 per page, 95 % 20 is 15, so 4 + 1 = 5 pages; 40 records give exactly 2; 15
                // records stay at 1. A rows value of 0 with any records makes the modulo throw,
                // which the catch turns into a redirect.
                int totalpages = 1;
                int pageSize = rows;
                int count = totalRows;
                if (count > pageSize)
                {
                    if (count % pageSize == 0)
                        totalpages = count / pageSize;
                    else
                        totalpages = (count / pageSize) + 1;
                }
                // With no records the response gets the status text "No Record Found" and is
                // ended, rather than returning grid JSON.
                if (count <= 0)
                {
                    /*NO DATA FOUND*/                    
                    HttpContext.Current.Response.Status = "No Record Found";
                    HttpContext.Current.Response.End();
                    return "No Record Found.";
                }               
                // The view object carries total pages, the current page and the page rows; the
                // total record count is set separately before serialising.
                ProductJqGridView result = new ProductJqGridView(totalpages, page, productModels);                

                result.SetTotalRecCount(count);
                return result.ToJson();
            }
            catch (Exception)
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return null;
        }

        [WebMethod]
        public static string GetProductsNextPage(string StartDate, string EndDate,string TimeStart,string TimeEnd, string DurationStart, string DurationEnd, string FieldsText, string ddlFields, string Critical, string BookMark, string StarMark, string LOD, string OptionSTR,
        int page, int rows, string sidx, string sord)
        {
            try
            {                
                // Later pages skip the rebuild and read from the table that GetProducts filled,
                // found again through the same name formula.
                clsUsers objUsers = GetUserProperties();
                string tableName = "tbl_AStmp_" + objUsers.UserName + objUsers.UserNum + DateTime.Now.ToString("yyyyMMdd");
                IList<Product> productModels = ProductRepository.FillProducts(tableName, sidx, sord, page, rows);
                
                int totalpages = 1;
                int pageSize = rows;
                // The record count comes from ProductRepository.GetTotalRowCount instead of a new
                // query. The page arithmetic matches GetProducts, but there is no empty check
                // here, so zero records simply give 1 page.
                int count = ProductRepository.GetTotalRowCount();
                if (count > pageSize)
                {
                    if (count % pageSize == 0)
                        totalpages = count / pageSize;
                    else
                        totalpages = (count / pageSize) + 1;
                }
                ProductJqGridView result = new ProductJqGridView(totalpages, page, productModels);
                result.SetTotalRecCount(count);
                return result.ToJson();
            }
            catch (Exception)
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return null;

        }

        // Save call related log messages to the info log when enabled
        [WebMethod]
        public static string SaveCallLog(string stringData)
        {
            string result = "";
            try
            {               
                // A line is logged only when the configured log level reads "info" in any letter
                // case. Otherwise nothing is written and the empty string is returned, so
                // "Success" means a line was actually written.
                if (ClsConfig.IsDebugLogEnabled().ToLower() == "info")
                {
                    clsUsers objUsers = GetUserProperties();
                    // The session user name is appended so each log line names its sender; for
                    // example, "played call" from user agent becomes "played call [User: agent]".
                    string strLogMSG = stringData + " [User: " + objUsers.UserName + "]";
                    ErrorHandler.WriteInfoLog(strLogMSG);
                    result = "Success";
                }               
            }
            catch (Exception)
            {                
                result = "error occured during Updation,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string SaveBooksMarks(string GridPlayIdx, string lPlayPos, string bstrBookMark, string lSaveType)
        {
            try
            {
                // Stores a bookmark at the given play position for the grid's call index. The
                // boolean from ClsDao selects the reply, and an exception gives the same failure
                // text as false.
                bool res = ClsDao.SaveBooks(GridPlayIdx, lPlayPos, bstrBookMark);
                return res ? "BookMark Saved suucessfully" : "error occured during Updation,Please try again";
            }
            catch (Exception)
            {              
                return "error occured during Updation,Please try again"; 
            }
        }
        [WebMethod]
        public static string GetBooksMarkBYCallID(string GridPlayIdx)
        {
            string results = string.Empty;
            try
            {
                // Returns the call's bookmarks as an XML document. When there is no table or no
                // rows, it returns an empty string, which differs from the fixed error text used
                // for exceptions.
                DataSet bookmark_dt = ClsDao.GetBooks(GridPlayIdx);
                if (bookmark_dt.Tables.Count > 0 && bookmark_dt.Tables[0].Rows.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    // FetchCount in the header is the actual row count; StartIndex, ReadCount and
                    // TotalCount are fixed values written the same way for every call.
                    sb.Append("<?xml version=\"1.0\"?><VsWeb><BOOKMARKINFO ID=\"live\"><Records StartIndex=\"0\" ReadCount=\"10000\" TotalCount=\"-1\" FetchCount=\"" + bookmark_dt.Tables[0].Rows.Count + "\">");
                    int i = 0;
                    foreach (DataRow dr in bookmark_dt.Tables[0].Rows)
                    {
                        // Record Count numbers rows from 1, so three bookmarks give Count 1, 2 and
                        // 3.
                        i++;
                        sb.Append("<Record Count=\"" + i + "\">");
                        sb.Append("<Value ID=\"ID\">" + dr["ID"] + "</Value>");
                        sb.Append("<Value ID=\"CallID\">" + dr["CallID"] + "</Value>");
                        sb.Append("<Value ID=\"BookMarkPos\">" + dr["BookMarkPos"] + "</Value>");
                        // Only the free-text bookmark is escaped with SecurityElement.Escape, so
                        // characters such as < and & cannot break the XML. Clients look values up
                        // by these ID attributes, so the spelling BookMakrText must stay as it is.
                        sb.Append("<Value ID=\"BookMakrText\">" + System.Security.SecurityElement.Escape(Convert.ToString(dr["BookMarkText"])) + "</Value>");
                        sb.Append("</Record>");
                    }
                    sb.Append("</Records></BOOKMARKINFO></VsWeb>");
                    results = sb.ToString();
                }
            }
            catch (Exception)
            {
                results = "error occured  while getting bookmarks,Please try again";
            }
            return results;
        }
        [WebMethod]
        public static string GetBooksMarks(string GridPlayIdx, string lPlayPos, string bstrBookMark, string lSaveType)
        {
            string results = string.Empty;
            try
            {
                // Produces exactly the same XML as GetBooksMarkBYCallID for the call index, so any
                // change to the format must be made in both methods.
                DataSet bookmark_dt = ClsDao.GetBooks(GridPlayIdx);
                if (bookmark_dt.Tables.Count > 0 && bookmark_dt.Tables[0].Rows.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<?xml version=\"1.0\"?><VsWeb><BOOKMARKINFO ID=\"live\"><Records StartIndex=\"0\" ReadCount=\"10000\" TotalCount=\"-1\" FetchCount=\"" + bookmark_dt.Tables[0].Rows.Count + "\">");
                    int i = 0;
                    foreach (DataRow dr in bookmark_dt.Tables[0].Rows)
                    {
                        i++;
                        sb.Append("<Record Count=\"" + i + "\">");
                        sb.Append("<Value ID=\"ID\">" + dr["ID"] + "</Value>");
                        sb.Append("<Value ID=\"CallID\">" + dr["CallID"] + "</Value>");
                        sb.Append("<Value ID=\"BookMarkPos\">" + dr["BookMarkPos"] + "</Value>");
                        sb.Append("<Value ID=\"BookMakrText\">" + System.Security.SecurityElement.Escape(Convert.ToString(dr["BookMarkText"])) + "</Value>");
                        sb.Append("</Record>");
                    }
                    sb.Append("</Records></BOOKMARKINFO></VsWeb>");
                    results = sb.ToString();
                }
            }
            catch (Exception)
            {
                results = "error occured  while getting bookmarks,Please try again"; 
            }
            return results;
        }

        [WebMethod]
        public static string UpdateBookMarks(string lPlayPos, string bstrBookMark)
        {
            try
            {
                // No call index is passed here, only the play position and the new text; the
                // boolean result maps to the two fixed replies.
                bool res = ClsDao.UpdateBooks(lPlayPos, bstrBookMark);
                return res ? "BookMark Updated Suucessfully" : "error occured during Updation,Please try again";
            }
            catch (Exception)
            {              
                return "error occured during Updation,Please try again"; 
            }
        }

        // Call List Grid Inline editing APIs for Status and comments update
        [WebMethod]
        public static string UpdateCallStatus(string CallIDIDX,string iRow,string iCol,string Flag)
        {
            try
            {
                // Inline grid edit of a call's status. Only the call id and Flag go to ClsDao, and
                // it has the same reply texts as DeverDeleteCall, so the reply alone does not show
                // which action ran.
                bool res = ClsDao.UpdateCallStatus(CallIDIDX, Flag);
                return res ? "Call Status Updated Suucessfully" : "error occured during Updation,Please try again";
            }
            catch (Exception)
            {
                return "error occured during Updation,Please try again";               
            }
        }

        [WebMethod]
        public static string ManageComments(string Comments,string CallID)
        {
            try
            {
                // The argument order changes on the way to ClsDao: CallID goes first, then the
                // comment text.
                bool res = ClsDao.ManageComments(CallID, Comments);
                return res ? "Comments Updated Sucessfully" : "error occured during Updation,Please try again";
            }
            catch (Exception)
            {                
                return "error occured during Updation,Please try again";                 
            }
        }
        
        [WebMethod]
        public static string AddTag(string Comments,string CallID)
        {
            try
            {
                // The tag text arrives in the Comments parameter and is passed after the call id,
                // in the same order as ManageComments.
                bool res = ClsDao.AddTag(CallID, Comments);
                return res ? "Tag added Sucessfully" : "error occured during Updation,Please try again";
            }
            catch (Exception)
            {
                return "error occured during Updation,Please try again";
            }
        }

        [WebMethod]
        public static string UpdateCallRating(string CallIDIDX, string CallRating)
        {
            try
            {
                // The rating string goes to ClsDao unchanged; the boolean result picks the reply
                // and an exception gives the failure text.
                bool res = ClsDao.UpdateCallRating(CallIDIDX,CallRating);
                return res ? "Call Status Updated Suucessfully" : "error occured during Updation,Please try again";
            }
            catch (Exception)
            {                
                return "error occured during Updation,Please try again";  
            }
        }

        // Evaluation APIs
        [WebMethod]
        public static string SaveEvaluationForm(string txtCompaign, string StartDate, string EndDate, string chkActiveAfterDate, string isShared, string surveyID)
        {
            string result="";
            try
            {
                clsUsers objUsers = GetUserProperties();
                // If GetUserProperties returns null instead of redirecting, the client gets "User
                // session expired." rather than an exception.
                if (objUsers == null)
                {
                    result = "User session expired.";
                }
                else
                {
                    // UserNum, chkActiveAfterDate and isShared go through Convert.ToInt32.
                    // Non-numeric text throws and yields the error message below; "1" becomes 1,
                    // and a null string becomes 0. The DAO result is returned as its ToString
                    // text.
                    result = ClsDao.SaveEvaluationForm(Convert.ToInt32(objUsers.UserNum), txtCompaign, StartDate, EndDate, Convert.ToInt32(chkActiveAfterDate), Convert.ToInt32(isShared), surveyID).ToString();
                }
            }
            catch (Exception)
            {             
                result = "error occured during QA Evaluation insertion,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string SaveEvaluationQuestion(string Question, string QuestionType, string DisplayOrder, string bCommentsField, string[] OptionText, string[] optionsRating, string surveyID, string UpdateQID)
        {            
            // The initial "Error" is always overwritten before the return, by one of the two
            // branches or by the catch.
            string result = "Error";
            try
            {                
                clsUsers objUsers = GetUserProperties();
                if (objUsers == null)
                {
                    result = "User session expired.";
                }
                else {
                    // The option text and rating arrays are passed through unchanged, together
                    // with UpdateQID and the survey id. The DAO's return value becomes the reply
                    // text.
                    result = ClsDao.SaveEvaluationQuestion(Convert.ToInt32(objUsers.UserNum), Question, QuestionType, DisplayOrder, bCommentsField, OptionText, optionsRating, surveyID, UpdateQID).ToString();
                }
            }
            catch (Exception)
            {
                result = "error occured during QA Evaluation insertion,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string SaveEvaluationAnswers(string[] answers, string[] questions, string[] evalIds, string[] delAnsEvalIds)
        {
            string result = "Error";
            try
            {                
                clsUsers objUsers = GetUserProperties();
                if (objUsers == null)
                {
                    result = "User session expired.";
                }
                else
                {
                    // All four arrays and the session user number go to ClsDao in one call, and
                    // its return value is reported as text.
                    result = ClsDao.SaveEvaluationAnswers(answers, questions, evalIds, delAnsEvalIds, objUsers.UserNum).ToString();
                }
            }
            catch (Exception)
            {                
                result = "error occured during QA Evaluation answers insertion,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string DeleteEvaluationQuestion(string QuestionID, string surveyID)
        {
            string result = "";
            try
            {                
                clsUsers objUsers = GetUserProperties();
                if (objUsers == null)
                {
                    result = "User session expired.";
                }
                else {
                    // The session check only guards the call; the question and survey ids go to
                    // ClsDao without the user number.
                    result = ClsDao.DeleteEvaluationQuestion(QuestionID, surveyID).ToString();
                }
            }
            catch (Exception)
            {
                result = "error occured during deletion,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string GetSurveyList(int page, int rows, string sidx, string sord)
        {
            try
            {
                // First-page survey list: this gets the row count for the user's work table,
                // stores it in CampaignList for GetSurveyListNextPage, and reads one page.
                clsUsers objUsers = GetUserProperties();
                string tableName = "tbl_AStmp_" + objUsers.UserName + objUsers.UserNum + DateTime.Now.ToString("yyyyMMdd");

                // The DAO receives only the table name and returns the row count that drives
                // paging.
                int totalRows = ClsDao.ListSurveyList(tableName);
                // Storing the count lets GetSurveyListNextPage page through results without
                // counting again.
                CampaignList.SetTotalRowCount(totalRows);

                // Page 1 reads through SurveyList_GetData and any later page through
                // SurveyList_GetDataPaging, both with the grid's sort and page size.
                DataSet ds = (page == 1) ? ClsDao.SurveyList_GetData(tableName, sidx, sord, page, rows) : ClsDao.SurveyList_GetDataPaging(tableName, sidx, sord, page, rows);

                int pageSize = rows;
                int count = totalRows;
                int totalpages = 1;

                // Same ceiling division as the call list: 41 surveys at 10 per page give 4 + 1 = 5
                // pages, and anything up to 10 stays at 1.
                if (count > pageSize)
                {
                    if (count % pageSize == 0)
                        totalpages = count / pageSize;
                    else
                        totalpages = (count / pageSize) + 1;
                }

                if (count <= 0)
                {                    
                    /*NO DATA FOUND*/
                    HttpContext.Current.Response.Status = "No Record Found";
                    HttpContext.Current.Response.End();
                    return "No Record Found.";                    
                }
                // ToJson formats the page with the page count, the current page and the full
                // record count for the grid footer.
                return ToJson(ds, totalpages, page, totalRows);
            }
            catch (Exception)
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);            
            }
            return null;
        }

        [WebMethod]
        public static string GetSurveyListNextPage(int page, int rows, string sidx, string sord)
        {
            try
            {
                clsUsers objUsers = GetUserProperties();
                string tableName = "tbl_AStmp_" + objUsers.UserName + objUsers.UserNum + DateTime.Now.ToString("yyyyMMdd");

                // The same page-1 and later-page split as GetSurveyList is applied to the table
                // that the first-page call filled.
                DataSet ds = (page == 1) ? ClsDao.SurveyList_GetData(tableName, sidx, sord, page, rows) : ClsDao.SurveyList_GetDataPaging(tableName, sidx, sord, page, rows);

                int totalpages = 1;
                int pageSize = rows;
                // This count is the one the last GetSurveyList call stored in CampaignList.
                int count = CampaignList.GetTotalRowCount();
                // Here the empty check is an else branch, so it runs only when count does not
                // exceed rows. Zero never exceeds a positive page size, so an empty list still
                // reaches it.
                if (count > pageSize)
                {
                    if (count % pageSize == 0)
                        totalpages = count / pageSize;
                    else
                        totalpages = (count / pageSize) + 1;
                }
                else if (count <= 0)
                {                    
                    /*NO DATA FOUND*/
                    HttpContext.Current.Response.Status = "No Record Found";
                    HttpContext.Current.Response.End();
                    return "No Record Found.";
                }
                return ToJson(ds, totalpages, page, count);
            }
            catch (Exception)
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return null;
        }

        [WebMethod]
        public static string PublishQAEvaluationForm(string surveyID)
        {
            string result = "";
            try
            {                
                clsUsers objUsers = GetUserProperties();
                if (objUsers == null)
                {
                    result = "User session expired.";
                }
                else
                {
                    // Only the survey id goes to ClsDao; the session check guards the call, and
                    // the DAO result is returned as text.
                    result = ClsDao.PublishQAEvaluationForm(surveyID).ToString();
                }
            }
            catch (Exception)
            {
                result = "error occured during deletion,Please try again";  
            }
            return result;
        }

        [WebMethod]
        public static string DeleteQAEvaluationForm(string surveyID)
        {
            string result = "";
            try
            {             
                clsUsers objUsers = GetUserProperties();
                if (objUsers == null)
                {
                    result = "User session expired.";
                }
                else
                {
                    // The delete is keyed by survey id alone, and the DAO's return value becomes
                    // the reply text.
                    result = ClsDao.DeleteQAEvaluationForm(surveyID).ToString();
                }
            }
            catch (Exception)
            {
                result = "error occured during deletion,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string GetSurveyInfo(string surveyID)
        {
            // No session read or exception handling: the first table of the DAO result is returned
            // as JSON through GetJson.
            DataSet ds = ClsDao.GetSurveyInfo(surveyID);           
            return GetJson(ds.Tables[0]);
        }

        // This method will use for EVALUATION SCREEN, SURVEY FORM, to get SURVEY FORM QUESTIONS PLACE SURVEY QUESTION ID IN THE ARGUMENT GET CORESPONDENT RESULT ORDER BY DISPLAY ORDER
        [WebMethod]
        public static string GetSurveyQuestionsInfo(string surveyID)
        {
            DataSet ds = ClsDao.GetSurveyQuestionsInfo(surveyID);
            return GetJson(ds.Tables[0]);
        }

        // This method will use for SURVEY FORM, to get SURVEY FORM QUESTION based pn QUESTION ID ARGUMENT.
        [WebMethod]
        public static string GetOptionQuestionsInfo(string questionID)
        {
            DataSet ds = ClsDao.GetOptionQuestionsInfo(questionID);
            return GetJson(ds.Tables[0]);
        }

        [WebMethod]
        public static string GetOptionQuestionsAnswerInfo(string questionID, string evalID)
        {
            // Returns the rows for this question and evaluation pair as a JSON array through
            // GetJson.
            DataSet ds = ClsDao.GetOptionQuestionsAnswerInfo(questionID, evalID);
            return GetJson(ds.Tables[0]);
        }

        [WebMethod]
        public static string GetSurveyListDropDownList()
        {
            clsUsers objUsers = GetUserProperties();
            // A UserType of "1" passes 0 to ClsDao, and any other type passes the user's own
            // number. For example, a type "0" user with number 12 passes 12.
            DataSet ds = ClsDao.GetSurveyListDropDownList(objUsers.UserType == "1" ? 0 : Convert.ToInt32(objUsers.UserNum));
            return GetJson(ds.Tables[0]);
        }

        [WebMethod]
        public static string AddCallToEvaluations(string CallID, string surveyID, string IsShared)
        {
            string result;

            try
            {
                clsUsers objUsers = GetUserProperties();

                // The signed-in user's number is passed with the call, survey and share values. If
                // GetUserProperties returned null, the dereference throws and the fixed error
                // message is returned.
                result = ClsDao.AddCallToEvaluations(CallID, surveyID, IsShared, objUsers.UserNum).ToString();
            }
            catch (Exception)
            {                
                result = "error occured during adding call to QA Evaluation,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string CompleteEvaluations(string[] EvalCallIDs)
        {
            string result;

            try
            {
                clsUsers objUsers = GetUserProperties();

                // The selected evaluation ids and the user number go to ClsDao together, and its
                // result is reported as text.
                result = ClsDao.CompleteEvaluations(EvalCallIDs, objUsers.UserNum).ToString();
            }
            catch (Exception)
            {
                result = "error occured during adding call to QA Evaluation,Please try again";
            }
            return result;
        }

        [WebMethod]
        public static string ShareEvaluations(string[] EvalCallIDs, int shareflag)
        {
            string result;

            try
            {
                clsUsers objUsers = GetUserProperties();

                // shareflag is passed through as given. The share icons built in EvalToJson pass 1
                // for share and 0 for unshare as the second argument of their click handler.
                result = ClsDao.ShareEvaluations(EvalCallIDs, shareflag, objUsers.UserNum).ToString();
            }
            catch (Exception)
            {
                result = "error occured during adding call to QA Evaluation,Please try again";
            }
            return result;
        }

        [WebMethod]
        public static string DeleteEvaluations(string[] EvalCallIDs)
        {
            string result;

            try
            {
                // No session read here: the ids go straight to ClsDao, and any failure yields the
                // fixed message below.
                result = ClsDao.DeleteEvaluations(EvalCallIDs).ToString();
            }
            catch (Exception)
            {                
                result = "error occured during adding call to QA Evaluation,Please try again"; 
            }
            return result;
        }

        [WebMethod]
        public static string GetEvalList(string startDate, string endDate, int SurveyFormId, string EvaluationType, int AgentId, int EvalStatus, int MinScore, int MaxScore, string optionStr, 
            int page, int rows, string sidx, string sord)
        {
            try
            {
                // First-page evaluation list: this gets the row count for the user's work table
                // from the filters, stores it in Evaluation, reads one page, and formats it
                // through EvalToJson.
                clsUsers objUsers = GetUserProperties();
                string tableName = "tbl_AStmp_" + objUsers.UserName + objUsers.UserNum + DateTime.Now.ToString("yyyyMMdd");

                // AgentRestrict stays "0" unless UserType is "0", in which case it becomes the
                // user's own number. For example, a type "0" user with number 12 sends "12", while
                // any other type sends "0".
                string AgentRestrict = "0";
                if (objUsers.UserType == "0")
                {
                    AgentRestrict = objUsers.UserNum;
                }
                int ProcPages = Convert.ToInt32(ClsConfig.GetPages()) * Convert.ToInt32(ClsConfig.GetPagesCount());
                // CreateEvalList receives the table name, ProcPages and every filter, and returns
                // the row count used for paging.
                int totalRows = ClsDao.CreateEvalList(tableName, startDate, endDate, ProcPages, SurveyFormId, EvaluationType, AgentId, EvalStatus, MinScore, MaxScore, AgentRestrict, optionStr); 
                                
                // The count is kept in Evaluation so that GetEvalListNextPage reads it instead of
                // querying again.
                Evaluation.SetTotalRowCount(totalRows);

                DataSet ds = (page == 1) ? ClsDao.GetEvalList(tableName, sidx, sord, page, rows) : ClsDao.GetEvalListPaging(tableName, sidx, sord, page, rows);               
                int pageSize = rows;
                int count = totalRows; 

                // totalpages starts at 0 here and stays 0 when the records fit on one page; for
                // example, 15 records at 20 per page are raised to 1 by the check below.
                int totalpages = 0;
                if (count > pageSize)
                {
                    if (count % pageSize == 0)
                        totalpages = count / pageSize;
                    else
                        totalpages = (count / pageSize) + 1;
                }
                if (count <= 0)
                {                    
                    /*NO DATA FOUND*/
                    HttpContext.Current.Response.Status = "No Record Found";
                    HttpContext.Current.Response.End();
                    return "No Record Found.";
                }
                if(totalpages <= 0)
                {
                    totalpages = 1;
                }
                // EvalStatus also shapes each row in EvalToJson: status 0 adds action icons and
                // status 1 adds a percentage cell.
                return EvalToJson(ds, totalpages, page, totalRows, EvalStatus);
            }
            catch (Exception)
            {              
                HttpContext.Current.Response.Redirect("Default.aspx", true);            
            }
            return null;
        }

        [WebMethod]
        public static string GetEvalListNextPage(string startDate, string endDate, int SurveyFormId, int EvaluationType, int AgentId, int EvalStatus, int MinScore, int MaxScore, string optionStr,
            int page, int rows, string sidx, string sord)
        {
            try
            {
                clsUsers objUsers = GetUserProperties();
                string tableName = "tbl_AStmp_" + objUsers.UserName + objUsers.UserNum + DateTime.Now.ToString("yyyyMMdd");

                // Reads the requested page from the table GetEvalList filled, with the same page-1
                // and later-page split.
                DataSet ds = (page == 1) ? ClsDao.GetEvalList(tableName, sidx, sord, page, rows) : ClsDao.GetEvalListPaging(tableName, sidx, sord, page, rows);
                int totalpages = 1;
                int pageSize = rows;
                // This count is the one GetEvalList stored in Evaluation.
                int count = Evaluation.GetTotalRowCount();
                if (count > pageSize)
                {
                    if (count % pageSize == 0)
                        totalpages = count / pageSize;
                    else
                        totalpages = (count / pageSize) + 1;
                }
                else if (count <= 0)
                {                   
                    /*NO DATA FOUND*/
                    HttpContext.Current.Response.Status = "No Record Found";
                    HttpContext.Current.Response.End();
                    return "No Record Found.";
                }
                if (totalpages <= 0)
                {
                    totalpages = 1;
                }
                // EvalStatus should match the first-page call, because it changes the icons and
                // the number of cells per row in EvalToJson.
                return EvalToJson(ds, totalpages, page, count, EvalStatus);
            }
            catch (Exception)
            {                
                HttpContext.Current.Response.Redirect("Default.aspx", true);            
            }
            return null;
        }

        /// <summary>
        /// A grid cell as a quoted script string: its text is HTML-encoded, as the grid shows cells as HTML.
        /// </summary>
        public static string SurrondWithQuote(string data)
        {
            // HtmlEncode runs first and JavaScriptStringEncode second. For example, it's <b>
            // becomes it&#39;s &lt;b&gt; after HTML encoding, and script encoding then escapes any
            // remaining special characters, so no value can close the single-quoted literal.
            return "'" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(data)) + "'";
        }

        /// <summary>
        /// Digits need no encoding, so the number is only wrapped in single quotes; 5 gives '5'.
        /// </summary>
        public static string SurrondWithQuote(int data)
        {
            return "'" + data + "'";
        }

        /// <summary>
        /// Turns each row into a dictionary from column name to cell value and serialises the list.
        /// For example, columns ID and Name give [{"ID":1,"Name":"x"}], and an empty table gives
        /// []. DateTime cells come out in JavaScriptSerializer's \/Date(milliseconds)\/ form.
        /// </summary>
        public static string GetJson(DataTable dt)
        {
            var serializer = new JavaScriptSerializer();
            // The column query is lazy and is re-enumerated for each row. Column names are unique
            // in a DataTable, so ToDictionary does not hit a duplicate key.
            var columns = dt.Columns.Cast<DataColumn>().Select(col => col.ColumnName);
            var rows = dt.Rows.Cast<DataRow>().Select(dr => columns.ToDictionary(col => col, col => dr[col])).ToList();
            return serializer.Serialize(rows);
        }

        /// <summary>
        /// Builds the survey grid text: total, page and records first, then one entry per row with
        /// a 1-based id and eight cells in fixed column order. Keys are bare and values
        /// single-quoted, so the output is a script object literal, not text a strict JSON parser
        /// accepts.
        /// </summary>
        public static string ToJson(DataSet ds, int tolalpages, int page, int totalCount)
        {
            StringBuilder sb = new StringBuilder("{");
            sb.Append("total: " + SurrondWithQuote(tolalpages) + ", ");
            sb.Append("page: " + SurrondWithQuote(page) + ", ");
            sb.Append("records: " + SurrondWithQuote(totalCount) + ", ");
            sb.Append("  rows : [ ");
            int i = 0;           
            foreach (DataRow dr1 in ds.Tables[0].Rows)
            {
                sb.Append("{");
                // Row ids restart at 1 on every page, so they number rows within the page, not
                // across all records.
                sb.Append("id:" + SurrondWithQuote(i + 1) + ", ");
                sb.Append("cell:[ ");
                sb.Append(SurrondWithQuote(dr1["IDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["TitleIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["QUESTIONIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["ScoreIDX"].ToString()) + ", ");
                // Dates are parsed from their string form and written with the current culture's
                // short date pattern "d", which drops the time of day.
                DateTime Sdate = Convert.ToDateTime(dr1["StartOnIDX"].ToString());
                sb.Append(SurrondWithQuote(Sdate.Date.ToString("d")) + ", ");
                DateTime Edate = Convert.ToDateTime(dr1["ExpireOnIDX"].ToString());
                sb.Append(SurrondWithQuote(Edate.Date.ToString("d")) + ", ");
                // PublishIDX is cast straight to bool, so it must hold a boolean value; it
                // produces a label cell followed by a 1 or 0 flag cell.
                if ((bool)dr1["PublishIDX"])
                {
                    sb.Append(SurrondWithQuote("Published") + ", ");
                    sb.Append(SurrondWithQuote("1"));
                }
                else
                {
                    sb.Append(SurrondWithQuote("Not Published") + ", ");
                    sb.Append(SurrondWithQuote("0"));
                }
                sb.Append(" ]");

                // Every row's closing brace gets a comma except the last. For example, three rows
                // give '},' twice and '}' once, so there is no trailing comma before the closing
                // bracket.
                if (i == ds.Tables[0].Rows.Count - 1)
                    sb.Append(" }");
                else
                    sb.Append(" },");
                i++;
            }
            sb.Append(" ]");
            sb.Append(" }");
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same object layout as ToJson for the evaluation grid, but the cells depend on
        /// EvalCurrentStatus. A row has 28 cells, or 29 when the status is 1 and the percentage
        /// cell is added, so the client's column list must match the status it requested.
        /// </summary>
        public static string EvalToJson(DataSet ds, int tolalpages, int page, int totalCount, int EvalCurrentStatus)
        {
            StringBuilder sb = new StringBuilder("{");
            sb.Append("total: " + SurrondWithQuote(tolalpages) + ", ");
            sb.Append("page: " + SurrondWithQuote(page) + ", ");
            sb.Append("records: " + SurrondWithQuote(totalCount) + ", ");
            sb.Append("  rows : [ ");
            int i = 0;
            foreach (DataRow dr1 in ds.Tables[0].Rows)
            {
                sb.Append("{");
                sb.Append("id:" + SurrondWithQuote(i + 1) + ", ");
                sb.Append("cell:[ ");
                sb.Append(SurrondWithQuote(dr1["idx"].ToString()) + ", ");
                string nAction = "";
                // Only pending rows (status 0) get an action icon. It is the edit icon, replaced
                // by the complete icon once the answered and total question counts match as text;
                // for example, 5/5 shows complete and 3/5 shows edit. Other statuses leave the
                // action empty.
                if (EvalCurrentStatus == 0) //STATUS PENDING CONDITION=0
                {
                    nAction = "<img src=\"Images/editEval.gif\" onclick=\"EvaluateDoubleClickedCalls(" + dr1["idx"].ToString() + ");\" title=\"Click to open evaluation form\"/>";
                    if (dr1["QANSWERCOUNTIDX"].ToString() == dr1["QCOUNTIDX"].ToString())
                    {
                        nAction = "<img src=\"Images/yes.png\" onclick=\"CompleteEvaluation(" + dr1["idx"].ToString() + ");\" title=\"Click to Complete Evaluation\"/>";
                    }
                }
                // The icon defaults to the unshare action with argument 0; rows whose IsSharedIDX
                // text parses false get the share action with argument 1. Convert.ToBoolean needs
                // true or false text in any letter case, so other values throw.
                string nShareAction = "<img src=\"Images/share.gif\" style=\"height:16px;\" onclick=\"ShareEvaluatoin(" + dr1["idx"].ToString() + ", 0);\" title=\"Click to Unshare Evaluation\"/>";
                if (!Convert.ToBoolean(dr1["IsSharedIDX"].ToString()))
                {
                    nShareAction = "<img src=\"Images/unshare.gif\" style=\"height:16px;\" onclick=\"ShareEvaluatoin(" + dr1["idx"].ToString() + ", 1);\" title=\"Click to share Evaluate\"/>";
                }
                // This cell is script-encoded but not HTML-encoded, unlike SurrondWithQuote,
                // because the icons must reach the grid as markup; the two icons are joined by a
                // non-breaking space.
                sb.Append("'" + HttpUtility.JavaScriptStringEncode(nAction + "&nbsp;" + nShareAction) + "', ");
                sb.Append(SurrondWithQuote(dr1["CallIDIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["UserNameIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["GroupNameIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["ExtIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["ExtNameIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["CallTimeIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["CallDurationIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["AudioFileNameIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["VideoFileNameIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["StartDayIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["StartTimeIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["RecorderIPIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["PlayServerPortIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["RecorderNameIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["EVALUATIONIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["EVALUATORIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["EVALUATORNAMEIDX"].ToString()) + ", ");
                DateTime Sdate = Convert.ToDateTime(dr1["EStartDayIDX"].ToString());
                sb.Append(SurrondWithQuote(Sdate.Date.ToString("d")) + ", ");
                DateTime Edate = Convert.ToDateTime(dr1["EEndDayIDX"].ToString());
                sb.Append(SurrondWithQuote(Edate.Date.ToString("d")) + ", ");
                sb.Append(SurrondWithQuote(dr1["IsSharedIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["SURVEYIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["SURVEYNAMEIDX"].ToString()) + ", ");
                // Shown as answered over total questions; for example, 3 and 5 give '3/5'. The
                // next cell shows obtained over total score in the same way.
                sb.Append(SurrondWithQuote(dr1["QANSWERCOUNTIDX"].ToString() + "/" + dr1["QCOUNTIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["OSCORECOUNTIDX"].ToString() + "/" + dr1["TSCORECOUNTIDX"].ToString()) + ", ");
                // Completed rows add the obtained score as a percentage of the total with two
                // decimals in the current culture; for example, 18 of 24 gives 75.00. A total of 0
                // gives a double result such as NaN or Infinity rather than an exception.
                if (EvalCurrentStatus == 1)
                {
                    double a = Convert.ToDouble(dr1["OSCORECOUNTIDX"].ToString());
                    double b = Convert.ToDouble(dr1["TSCORECOUNTIDX"].ToString());
                    double Percentage = (a / b) * 100;
                    sb.Append(SurrondWithQuote(Percentage.ToString("F")) + ", ");
                }
                // The raw answered count and the obtained score close each row as two separate
                // cells after the display columns.
                sb.Append(SurrondWithQuote(dr1["QANSWERCOUNTIDX"].ToString()) + ", ");
                sb.Append(SurrondWithQuote(dr1["OSCORECOUNTIDX"].ToString())); // SCORE COUNT           
               
                sb.Append(" ]");

                if (i == ds.Tables[0].Rows.Count - 1)
                    sb.Append(" }");
                else
                    sb.Append(" },");
                i++;
            }
            sb.Append(" ]");
            sb.Append(" }");
            return sb.ToString();
        }
    }
}
