namespace PelviNix
{
    public partial class Logs
    {
        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::System.Web.UI.WebControls.GridView grvLogFiles;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dvLog;
    }
}
