namespace PelviNix
{
    public partial class PageFunctions
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
