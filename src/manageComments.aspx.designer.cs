namespace PelviNix
{
    public partial class ManageComments
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txtComments;

        protected global::System.Web.UI.WebControls.HiddenField txtCallID;
    }
}
