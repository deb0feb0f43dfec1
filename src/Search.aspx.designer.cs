namespace PelviNix
{
    public partial class Search
    {
        protected global::System.Web.UI.UpdatePanel upd1;

        protected global::System.Web.UI.WebControls.DropDownList ddlFilterUserTree;

        protected global::System.Web.UI.WebControls.DropDownList ddlFilterUserTree1;

        protected global::System.Web.UI.WebControls.TreeView UsersTree;

        protected global::System.Web.UI.WebControls.DropDownList ShortDateSelect;

        protected global::System.Web.UI.WebControls.TextBox txtDateStart;

        protected global::System.Web.UI.WebControls.TextBox txtTimeStart;

        protected global::System.Web.UI.WebControls.TextBox txtDateEnd;

        protected global::System.Web.UI.WebControls.TextBox txtTimeEnd;

        protected global::System.Web.UI.WebControls.DropDownList IDDurationLimit;

        protected global::System.Web.UI.WebControls.TextBox txtDurationStart;

        protected global::System.Web.UI.WebControls.TextBox txtDurationEnd;

        protected global::System.Web.UI.WebControls.DropDownList CallAnswered;

        protected global::System.Web.UI.WebControls.DropDownList CallDirection;

        protected global::System.Web.UI.WebControls.TextBox txtFieldsText;

        protected global::System.Web.UI.WebControls.DropDownList ddlFields;

        protected global::System.Web.UI.WebControls.DropDownList DROPDOWNLISTRating;

        protected global::System.Web.UI.WebControls.CheckBoxList cblstBoxes;

        protected global::System.Web.UI.WebControls.HiddenField txtRowCount;
    }
}
