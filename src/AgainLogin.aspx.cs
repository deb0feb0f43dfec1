namespace PelviNix
{
    #region NameSpaces

    using System;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.Security;
    using System.Web.Configuration;
    using PelviNix.Layers.SiteCode;
    #endregion

    #region Class Again Log in

    public partial class AgainLogin : System.Web.UI.Page
    {
        #region Predefined Events

        /// <summary>
        /// To Do all the page_Load Events 
        /// </summary>
        /// <param name="sender">Object type having source which raise page load Events</param>
        /// <param name="e">Arguments associated with the Events</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The logout is recorded only when a user object is still in the session. The session
            // itself is not cleared here.
            if (Session["Users"] != null)
            {
                clsUsers _clsUsers = (clsUsers)Session["Users"];
                ErrorHandler.LogoutStatus(_clsUsers.UserName);
            }
        }

        ///<summary>
        ///To Do SignOut
        ///</summary>
        ///<param name="sender">Object type, which invoked this event</param>
        ///<param name="e">Events Arguments </param>
        protected void lnkbtnSignout_Click(object sender, EventArgs e)
        {
            // Sign out before redirecting. Redirect with true ends the response, so nothing placed
            // after it would run.
            FormsAuthentication.SignOut();
            Response.Redirect("Default.aspx", true);
        }
        #endregion

    }
    #endregion
}
