/*
 * Lets a signed-in user set a new password. When the page's validators pass, the click handler
 * takes the login name from the clsUsers object in session "Users" and passes it with the new text
 * to ClsDao.ChangePassword. The bool that call returns picks the success or retry message in
 * lblError.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelviNix.Layers.SiteCode;

namespace PelviNix
{
    public partial class ChangePassword : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        { }
        /// <summary>
        /// Returns the session "Users" entry as clsUsers. If the entry is missing or of another
        /// type, it redirects to Default.aspx with endResponse true, which ends the request by
        /// throwing ThreadAbortException, so the return is not reached on those paths.
        /// </summary>
        private static clsUsers GetUserProperties()
        {
            var properties = new clsUsers();
            if (HttpContext.Current.Session["Users"] != null)
            {
                properties = HttpContext.Current.Session["Users"] as clsUsers;
                if (properties == null)
                {
                    HttpContext.Current.Response.Redirect("Default.aspx", true);
                }
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return properties;
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Page.IsValid reflects the page's validator controls, so nothing is saved while
                // any of them fails.
                if (!Page.IsValid)
                    return;
                var newPwd = txtNewPWD.Text;
                var oUserProperties = GetUserProperties();
                string loginName = oUserProperties.LoginName;
                var result = ClsDao.ChangePassword(loginName, newPwd);
                lblError.Text = result ? "Password has been changed successfully !" : "Problem while changing password, Please try again !";
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the user sees a generic retry text.
                ErrorHandler.WriteError(ex.Message);
                lblError.Text = "Error occcured while changing password, Please try again !";
            }
          
        }

    }
}
