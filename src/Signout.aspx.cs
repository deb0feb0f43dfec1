/*
 * Sends every visitor straight to AgainLogin.aspx, ending the request before anything else on the
 * page runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace PelviNix
{
    public partial class Signout : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("AgainLogin.aspx", true);          
        }
    }
}
