// Stand-in for the ReportViewer WebForms control: it does not run report definitions. It renders the
// report's resource name, its parameters and the items of each data source as a plain HTML table.
namespace Microsoft.Reporting.WebForms
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The viewer control. Its LocalReport is kept in the session, so that a postback of the same page
    /// after a view (an export, say) still finds the report; a fresh open of a page starts with none.
    /// </summary>
    public class ReportViewer : WebControl
    {
        private LocalReport _localReport;

        public LocalReport LocalReport
        {
            get
            {
                if (_localReport != null) return _localReport;
                var session = Context == null ? null : Context.Session;
                _localReport = (session == null || !Page.IsPostBack ? null : session[Key] as LocalReport) ?? new LocalReport();
                if (session != null) session[Key] = _localReport;
                return _localReport;
            }
        }

        /// <summary>
        /// Drops the report, its data sources, parameters and handlers.
        /// </summary>
        public void Reset()
        {
            _localReport = null;
            if (Context != null && Context.Session != null) Context.Session.Remove(Key);
        }

        /// <summary>
        /// The session key of this page's viewer.
        /// </summary>
        private string Key
        {
            get { return "ReportViewer:" + Page.AppRelativeVirtualPath + ":" + UniqueID; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(LocalReport.RenderHtml());
        }
    }
}
