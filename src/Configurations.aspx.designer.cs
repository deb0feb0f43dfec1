namespace PelviNix
{
    public partial class Configurations
    {
        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::System.Web.UI.WebControls.Label lblConfigurationError;

        protected global::System.Web.UI.WebControls.Label LABEL1;

        protected global::System.Web.UI.WebControls.DropDownList ddlDebugLog;

        protected global::System.Web.UI.WebControls.Label LABEL2;

        protected global::System.Web.UI.WebControls.DropDownList ddlpages;

        protected global::System.Web.UI.WebControls.Label LABEL3;

        protected global::System.Web.UI.WebControls.TextBox txtPageCount;

        protected global::System.Web.UI.WebControls.Label LABEL4;

        protected global::System.Web.UI.WebControls.TextBox txtServerName;

        protected global::System.Web.UI.WebControls.Label LABEL5;

        protected global::System.Web.UI.WebControls.TextBox txtDBName;

        protected global::System.Web.UI.WebControls.Label LABEL6;

        protected global::System.Web.UI.WebControls.TextBox txtDBUser;

        protected global::System.Web.UI.WebControls.Label LABEL7;

        protected global::System.Web.UI.WebControls.TextBox txtDBPassword;

        protected global::System.Web.UI.WebControls.Label LABEL8;

        protected global::System.Web.UI.WebControls.TextBox txtMasterDBUser;

        protected global::System.Web.UI.WebControls.Label LABEL9;

        protected global::System.Web.UI.WebControls.TextBox txtMasterDBPassword;

        protected global::System.Web.UI.WebControls.Button btnSubmit;
    }
}
