namespace PelviNix
{
    public partial class Evaluation
    {
        protected global::System.Web.UI.UpdatePanel upd1;

        protected global::System.Web.UI.WebControls.DropDownList ddlFilterUserTree;

        protected global::System.Web.UI.WebControls.DropDownList ddlFilterUserTree1;

        protected global::System.Web.UI.WebControls.TreeView UsersTree;

        protected global::System.Web.UI.WebControls.DropDownList ShortDateSelect;

        protected global::System.Web.UI.WebControls.HiddenField txtRowCount;

        protected global::System.Web.UI.WebControls.HiddenField ttHiddenUIDX;
    }
}
