/*
 * Shown after a denied access. Each load logs the attempt when a session user exists and signs out
 * of forms authentication. The sign-out button also redirects to Default.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PelviNix.Layers.BLL;
using PelviNix.Layers.SiteCode;
using System.Web.Security;

namespace PelviNix
{
    public class InvalidAccess : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected HtmlGenericControl spnErrporLabel;
        protected ImageButton btnLogin;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Signout
            if (Session["Users"] != null)
                ErrorHandler.WriteError("Invalid URL Access attempt by User");
            // This runs on every load, postbacks included, whether or not a session user was
            // found.
            FormsAuthentication.SignOut();
        }

        // Sign Out handeling
        protected void lnkbtnSignout_Click(object sender, EventArgs e)
        {
            FormsAuthentication.SignOut();
            Response.Redirect("Default.aspx",true);
        }
    }
}
