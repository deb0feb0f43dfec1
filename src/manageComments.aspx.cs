/*
 * Comment page code-behind: on the first load with a query string, the first query value is used
 * as a call ID, kept in a hidden field and used to load its comment text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PelviNix.Layers.SiteCode;

namespace PelviNix
{
    public partial class ManageComments : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Request.QueryString.Count > 0 && Request.QueryString[0]!=null)
            {
                txtCallID.Value = Request.QueryString[0];

                txtComments.Text = ClsDao.GetCommentById(Request.QueryString[0]);
            }
        }
    }

}
