namespace PelviNix
{
    public partial class EvalReports
    {
        protected global::System.Web.UI.WebControls.HiddenField selectedForm;
        protected global::System.Web.UI.WebControls.HiddenField EvaluationType;
        protected global::System.Web.UI.WebControls.HiddenField txtQAForm;
        protected global::System.Web.UI.WebControls.HiddenField OptionString;
        protected global::System.Web.UI.UpdatePanel upd1;
        protected global::System.Web.UI.WebControls.TreeView UsersTree;
        protected global::System.Web.UI.WebControls.DropDownList ReportType;
        protected global::System.Web.UI.WebControls.DropDownList ReportBy;
        protected global::System.Web.UI.WebControls.DropDownList ShortDateSelect;
        protected global::System.Web.UI.WebControls.TextBox txtDateStart;
        protected global::System.Web.UI.WebControls.TextBox txtDateEnd;
        protected global::System.Web.UI.WebControls.TextBox MinScore;
        protected global::System.Web.UI.WebControls.TextBox MaxScore;
        protected global::System.Web.UI.WebControls.Button btnView;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl IDDivMsg;
        protected global::System.Web.UI.WebControls.Label lblInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExcel;
        protected global::Microsoft.Reporting.WebForms.ReportViewer IDGridReportViewer;
    }
}
