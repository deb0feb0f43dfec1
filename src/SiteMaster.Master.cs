/*
 * Master page for the signed-in pages. On each load it resolves the session user, copies the user
 * type and e-mail into hidden fields, and on the first request ticks the auto-login box when the
 * aslogger cookie is present. Before rendering it highlights the navigation button of the current
 * page by matching the request's file name. Any failure while loading, a missing user included,
 * sends the browser to Default.aspx.
 */
namespace PelviNix
{
    #region NameSpaces

    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using PelviNix.Layers.SiteCode;
    #endregion
     public partial class SiteMaster : MasterPage
    {
        #region User Specific Methods



        /// <summary>
        /// To Get the User Details
        /// </summary>
        /// <returns>User Details</returns>
         public static clsUsers GetUserProperties()
         {
             // The ThreadAbortException raised by either redirect is also caught below, and the
             // redirect there ends the request again.
             try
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
             catch (Exception  Err)
             {
                 HttpContext.Current.Response.Redirect("Default.aspx", true);
             }
             return null;
         }



        #endregion


        #region Predefined Events

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // The match uses the file name without extension and is case-sensitive, so Logs.aspx
            // matches but logs.aspx does not. At most one button is highlighted.
            if (System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Configurations")
            {
                // The highlight is an inline style added before rendering. Controls are created
                // fresh on each request, so it never carries over to another page.
                btnConfigurations.Style.Add("background-image", "url(Images/btnbgover.gif)");
                btnConfigurations.Style.Add("border-color", "transparent");
            }
            else if (System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Logs")
            {
                btnActivityLog.Style.Add("background-image", "url(Images/btnbgover.gif)");
                btnActivityLog.Style.Add("border-color", "transparent");
            }
            else if (System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Search")
            {
                btnSearch.Style.Add("background-image", "url(Images/btnbgover.gif)");
                btnSearch.Style.Add("border-color", "transparent");
            }
            else if (System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Monitor")
            {
                btnMonitor.Style.Add("background-image", "url(Images/btnbgover.gif)");
                btnMonitor.Style.Add("border-color", "transparent");
            }
                else if (System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Reports")
            {
                btnReports.Style.Add("background-image", "url(Images/btnbgover.gif)");
                btnReports.Style.Add("border-color", "transparent");
            }
               else if (System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Evaluation" || System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Evalcompleted" || System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "CampaignList" || System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "Campaign" )
            {
                // Evaluation, Evalcompleted, CampaignList and Campaign all highlight this one
                // button.
                btnEvaluation.Style.Add("background-image", "url(Images/btnbgover.gif)");
                btnEvaluation.Style.Add("border-color", "transparent");
            }
                  else if (System.IO.Path.GetFileNameWithoutExtension(Request.Path) == "EvalReports")
            {
                btnEvalReports.Style.Add("background-image", "url(Images/btnbgover.gif)");
                btnEvalReports.Style.Add("border-color", "transparent");
            }


        }

        ///<summary>
        ///To Do all the page_Load Events 
        ///</summary>
        ///<param name="sender">Object type having source which raise page load Events</param>
        ///<param name="e">Arguments associated with the Events</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                clsUsers clsUsers = GetUserProperties();
                // Hidden fields carry the user type and e-mail to the browser on every request,
                // postbacks included.
                txtUserType.Value = clsUsers.UserType;
                txtSaveCall.Value = clsUsers.Email;

                // The cookie is checked only once; on postbacks the checkbox keeps the user's own
                // choice.
                if (IsPostBack) return;
                if (Request.Cookies["aslogger"] != null)
                {
                    cb4AutoLogin.Checked = true;
                }



            }
            catch
            {
                // Catches everything, including a null user returned by GetUserProperties, and the
                // redirect ends the request.
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }

        }
    }


    #endregion
}
