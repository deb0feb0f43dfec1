/*
 * Lets a super administrator list, read and delete the files in the site's Logs folder. Page_Load
 * checks the session user and binds the list on the first request; GetAllLogFiles fills a
 * one-column table of names without extension for grvLogFiles. Reading a row decrypts each stored
 * line and HTML-encodes it into dvLog. Deleting works either on one name from a command argument
 * or on every checked row. Every name that comes back from the grid is turned into a path by
 * GetLogFilePath, which returns null for anything outside the Logs folder.
 */
namespace PelviNix
{
    #region Namespaces

    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using PelviNix.Layers.SiteCode;
    using System.IO;

    #endregion

    #region User Defined Classes

    /// <summary>
    /// Summary description for Logs
    /// </summary>
    public partial class Logs : System.Web.UI.Page
    {
        #region User Specific Methods

        /// <summary>
        /// To Get the User Details
        /// </summary>
        /// <returns>User Details</returns>
        private static clsUsers GetUserProperties()
        {
            var clsUsers = new clsUsers();

            if (HttpContext.Current.Session["Users"] != null)
            {
                clsUsers = HttpContext.Current.Session["Users"] as clsUsers;
                if (clsUsers == null)
                {
                    HttpContext.Current.Response.Redirect("Default.aspx", true);
                }
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return clsUsers;
        }

        #endregion

        #region User Defined Methods


        /// <summary>
        /// To list all the Log Files
        /// </summary>
        private void GetAllLogFiles()
        {
            // The list is rebuilt from disk on each call, so after a delete the grid shows exactly
            // the files still present.
            DataTable tbl = MakeLogFilesCollections();

            var DirPath = Server.MapPath(@"Logs/");

            // Every file in the folder is listed whatever its extension, but reading and deleting
            // reach only the .txt file of the same name.
            string[] ArrLogsFiles = Directory.GetFiles(DirPath);

            foreach (var locFileName in ArrLogsFiles)
            {
                DataRow _row = tbl.NewRow();
                FileInfo locFile = new FileInfo(locFileName);
                // Only the name without extension is kept; GetLogFilePath adds .txt back.
                _row["FileNames"] = Path.GetFileNameWithoutExtension(locFile.FullName);

                tbl.Rows.Add(_row);
            }
            grvLogFiles.DataSource = tbl;
            grvLogFiles.DataBind();
        }

        /// <summary>
        /// Returns the full path of a log file inside the Logs folder, or null if the name points elsewhere
        /// </summary>
        /// <param name="fileName">Log file name without extension</param>
        /// <returns>Full path of the log file</returns>
        private string GetLogFilePath(string fileName)
        {
            // GetFullPath normalizes the folder, and a trailing separator is added so that the
            // prefix test below cannot accept a sibling folder such as LogsOld.
            var dirPath = Path.GetFullPath(Server.MapPath(@"Logs/"));
            if (!dirPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                dirPath += Path.DirectorySeparatorChar;
            // For example, "errors" becomes Logs\errors.txt and passes, while "..\web" resolves
            // above Logs, fails the test and yields null. A rooted name also fails, because
            // Path.Combine then returns that name unchanged.
            var filePath = Path.GetFullPath(Path.Combine(dirPath, fileName + ".txt"));
            // The prefix test ignores case.
            if (!filePath.StartsWith(dirPath, StringComparison.OrdinalIgnoreCase)) return null;
            return filePath;
        }

        /// <summary>
        /// Returns Collections of LogFiles
        /// </summary>
        /// <returns>New Collections</returns>
        public static DataTable MakeLogFilesCollections()
        {
            // Builds a fresh table with the single string column FileNames that GetAllLogFiles
            // fills.
            DataTable tbl = new DataTable();

            DataColumn COL1 = new DataColumn();
            COL1.DataType = System.Type.GetType("System.String");
            COL1.ColumnName = "FileNames";
            tbl.Columns.Add(COL1);

            return tbl;
        }
        #endregion

        #region Predefine events

        ///<summary>
        ///To Do all the page_Load Events 
        ///</summary>
        ///<param name="sender">Object type having source which raise page load Events</param>
        ///<param name="e">Arguments associated with the Events</param>

        protected void Page_Load(object sender, EventArgs e)
        {
            clsUsers clsUsers = GetUserProperties();
            // Checked on postbacks too, so grid commands run only for a super administrator.
            // lblError is cleared so that each message lasts for one request.
            if (clsUsers.isSuperAdmin != "true") Response.Redirect("InvalidAccess.aspx", true);
            lblError.Text = string.Empty;
            if (IsPostBack) return;
            GetAllLogFiles();

        }

        /// <summary>
        /// To check or uncheck all the log file rows
        /// </summary>
        /// <param name="sender">the Control Raised the Event</param>
        /// <param name="e">Events arguments</param>
        protected void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow _row in grvLogFiles.Rows)
            {
                try
                {
                    // If a row has no CheckBox1, FindControl gives null and the assignment throws.
                    // The catch works per row, so the other rows are still set, and the last
                    // message wins.
                    var chkbox = (CheckBox)_row.Cells[0].FindControl("CheckBox1");
                    chkbox.Checked = ((CheckBox)sender).Checked;
                }
                catch (Exception ex)
                {
                    lblError.Text = ex.Message;
                }
            }
        }
        /// <summary>
        /// To show the content of the selected log file
        /// </summary>
        /// <param name="sender">Object Control type, which raised the Events</param>
        /// <param name="e">Events Arguments</param>
        protected void grvLogFiles_RowEditing(object sender, GridViewEditEventArgs e)
        {
            try
            {
                // NewEditIndex is used only to find the row. EditIndex is never set, so the grid
                // does not switch to edit mode.
                var lnkbtnFileLocation = grvLogFiles.Rows[e.NewEditIndex].FindControl("lnkDownLoadFile") as LinkButton;
                string locFileContent = string.Empty;
                if (lnkbtnFileLocation != null)
                {
                    var logFilePath = GetLogFilePath(lnkbtnFileLocation.Text);
                    if (logFilePath != null)
                    {
                        // Each line is decrypted on its own, so a file holds one encrypted entry
                        // per line. HtmlEncode keeps log text from being rendered as markup, and
                        // <br> keeps the line breaks.
                        using (StreamReader locStreamReader = new StreamReader(logFilePath))
                        {
                            // The do-while reads before it tests Peek, so an empty file still
                            // passes one null line to Decrypt.
                            do
                            {
                                locFileContent = locFileContent + HttpUtility.HtmlEncode(Cryptography.Decrypt(locStreamReader.ReadLine())) + "<br>";
                            } while (locStreamReader.Peek() != -1);
                        }
                    }
                }
                // When the link is missing or the name is rejected, the panel is cleared.
                dvLog.InnerHtml = locFileContent;
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }

        /// <summary>
        /// To do the Physical Deletion of the log files
        /// </summary>
        /// <param name="sender">the event source</param>
        /// <param name="e">a System.EventArgs that contains the event data</param>
        protected void grvLogFiles_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "LogDelete")
            {
                // Convert.ToString turns a null argument into an empty string.
                var locFileName = System.Convert.ToString(e.CommandArgument);
                try
                {
                    var logFilePath = GetLogFilePath(locFileName);
                    // A rejected name returns with no message.
                    if (logFilePath == null) return;
                    var fileinfo = new FileInfo(logFilePath);
                    // A file that does not exist gives no message and leaves the grid as it was.
                    if (fileinfo.Exists)
                    {
                        fileinfo.Delete();
                        lblError.Text = "Deleted SuccessFully !!!";
                        GetAllLogFiles();
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.WriteError(ex.Message);
                    lblError.Text = "Server Communicatio Failiue,Please try again";
                    return;
                }
            }
            // Deletes every checked row. Failures are caught per file, so one failing file does
            // not stop the others, and the label keeps whichever message was set last.
            if (e.CommandName == "LogDeleteAll")
            {
                LinkButton lnkbtnFileLocation;
                CheckBox chkbox;
                string strFileName;
                FileInfo fileinfo;
                foreach (GridViewRow grv in grvLogFiles.Rows)
                {
                    chkbox = (CheckBox)grv.Cells[0].FindControl("CheckBox1");
                    lnkbtnFileLocation = (LinkButton)grv.Cells[0].FindControl("lnkDownLoadFile");
                    if (chkbox.Checked)
                    {
                        strFileName = lnkbtnFileLocation.Text;
                        try
                        {
                            var logFilePath = GetLogFilePath(strFileName);
                            if (logFilePath == null) continue;
                            fileinfo = new FileInfo(logFilePath);
                            if (fileinfo.Exists)
                            {
                                fileinfo.Delete();
                                lblError.Text = "Deleted SuccessFully !!!";
                            }
                            else
                                continue;
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.WriteError(ex.Message);
                            lblError.Text = "Server Communicatio Failiue,Please try again";
                        }
                    }
                }
                // The grid is refreshed once after the loop, so all files deleted by this command
                // disappear together.
                GetAllLogFiles();
            }
        }
        #endregion
    }
    #endregion
}
