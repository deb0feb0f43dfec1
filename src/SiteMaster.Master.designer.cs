namespace PelviNix
{
    public partial class SiteMaster
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.ScriptManager smanager;

        protected global::System.Web.UI.WebControls.Button btnConfigurations;

        protected global::System.Web.UI.WebControls.Button btnActivityLog;

        protected global::System.Web.UI.WebControls.Button btnSearch;

        protected global::System.Web.UI.WebControls.Button btnMonitor;

        protected global::System.Web.UI.WebControls.Button btnEvaluation;

        protected global::System.Web.UI.WebControls.Button btnEvalReports;

        protected global::System.Web.UI.WebControls.Button btnReports;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanChangePWD;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor A2;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor A1;

        protected global::System.Web.UI.WebControls.CheckBox cb4AutoLogin;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;

        protected global::System.Web.UI.WebControls.HiddenField txtUserType;

        protected global::System.Web.UI.WebControls.HiddenField txtSaveCall;
    }
}
