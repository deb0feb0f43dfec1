namespace PelviNix
{
    public partial class Monitor
    {
        protected global::System.Web.UI.UpdatePanel UPDATEPANEL1;

        protected global::System.Web.UI.WebControls.DropDownList ddlFilterUserTree;

        protected global::System.Web.UI.WebControls.DropDownList ddlFilterUserTree1;

        protected global::System.Web.UI.WebControls.TreeView UsersTree;
    }
}
