// Stand-in for the ReportViewer WebForms control: it does not run report definitions. It renders the
// report's resource name, its parameters and the items of each data source as a plain HTML table.
namespace Microsoft.Reporting.WebForms
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The viewer control. Its LocalReport is kept in the session, so that a postback after a view
    /// (an export, say) still finds the report.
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
                var key = "ReportViewer:" + UniqueID;
                _localReport = (session == null ? null : session[key] as LocalReport) ?? new LocalReport();
                if (session != null) session[key] = _localReport;
                return _localReport;
            }
        }

        /// <summary>
        /// Drops the report, its data sources, parameters and handlers.
        /// </summary>
        public void Reset()
        {
            _localReport = null;
            if (Context != null && Context.Session != null) Context.Session.Remove("ReportViewer:" + UniqueID);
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
