namespace PelviNix
{
    public partial class AgainLogin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnErrporLabel;

        protected global::System.Web.UI.WebControls.ImageButton btnLogin;
    }
}
