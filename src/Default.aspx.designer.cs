namespace PelviNix
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnErrporLabel;

        protected global::System.Web.UI.WebControls.TextBox txtUsername;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator REQUIREDFIELDVALIDATOR3;

        protected global::System.Web.UI.WebControls.CheckBox cbAutoLogin;

        protected global::System.Web.UI.WebControls.CheckBox cbLoginasSuperAdmin;

        protected global::System.Web.UI.WebControls.ImageButton btnLogin;
    }
}
