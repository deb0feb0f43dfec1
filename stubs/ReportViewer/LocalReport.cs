// Stand-in for the ReportViewer's LocalReport: a plain HTML renderer, not a report engine.
namespace Microsoft.Reporting.WebForms
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Web;

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    /// <summary>
    /// A report: the name of its definition, its data sources and parameters.
    /// </summary>
    public class LocalReport
    {
        private readonly List<ReportParameter> _parameters = new List<ReportParameter>();

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public string ReportEmbeddedResource { get; set; }

        public ReportDataSourceCollection DataSources { get; private set; }

        public event SubreportProcessingEventHandler SubreportProcessing;

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                _parameters.RemoveAll(p => p.Name == parameter.Name);
                _parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Does nothing here, whereas the library's LocalReport.Refresh processes the report again.
        /// </summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// Renders the report as HTML whatever the format asked for.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            // The format and deviceInfo arguments are ignored and HTML comes back with no
            // warnings, where the library's LocalReport.Render produces the format asked for, such
            // as PDF or Excel.
            mimeType = "text/html";
            encoding = "utf-8";
            fileNameExtension = "html";
            streams = new string[0];
            warnings = new Warning[0];
            return Encoding.UTF8.GetBytes(RenderHtml());
        }

        internal string RenderHtml()
        {
            var html = new StringBuilder();
            // The report definition named by ReportEmbeddedResource is never loaded and only its
            // name is shown, so the definition's layout, expressions and grouping have no effect
            // here.
            html.Append("<div class=\"report\"><h3>").Append(Encode(ReportEmbeddedResource)).Append("</h3><table class=\"reportParameters\">");
            foreach (var parameter in _parameters)
                html.Append("<tr><th>").Append(Encode(parameter.Name)).Append("</th><td>").Append(Encode(string.Join(", ", parameter.Values))).Append("</td></tr>");
            html.Append("</table>");
            for (int i = 0; i < DataSources.Count; i++)
                AppendTable(html, DataSources[i], i == 0 && DisplaysDetails ? SubreportProcessing : null);
            return html.Append("</div>").ToString();
        }

        /// <summary>
        /// The definitions show their detail rows only where the pDisplayDetails parameter is "Yes".
        /// </summary>
        private bool DisplaysDetails
        {
            get { return _parameters.Any(p => p.Name == "pDisplayDetails" && p.Values.Contains("Yes")); }
        }

        private void AppendTable(StringBuilder html, ReportDataSource source, SubreportProcessingEventHandler subreport)
        {
            var items = (source.Value as IEnumerable ?? new object[0]).Cast<object>().ToList();
            html.Append("<table class=\"reportData\" data-source=\"").Append(Encode(source.Name)).Append("\">");
            if (items.Count == 0)
            {
                html.Append("</table>");
                return;
            }
            var properties = items[0].GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            html.Append("<tr>");
            foreach (var property in properties)
                html.Append("<th>").Append(Encode(property.Name)).Append("</th>");
            html.Append("</tr>");
            foreach (var item in items)
            {
                html.Append("<tr>");
                foreach (var property in properties)
                    html.Append("<td>").Append(Encode(Format(property.GetValue(item, null)))).Append("</td>");
                html.Append("</tr>");
                if (subreport == null) continue;
                var args = new SubreportProcessingEventArgs(properties.Select(p => new ReportParameter("p" + p.Name, Format(p.GetValue(item, null)))));
                html.Append("<tr class=\"subreport\"><td colspan=\"").Append(properties.Length).Append("\">");
                subreport(this, args);
                foreach (var detail in args.DataSources)
                    AppendTable(html, detail, null);
                html.Append("</td></tr>");
            }
            html.Append("</table>");
        }

        /// <summary>
        /// An enum as its number, a date in the invariant culture, anything else as its text.
        /// </summary>
        private static string Format(object value)
        {
            if (value is Enum) return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; set; }

        public List<string> Values { get; private set; }
    }

    public class ReportParameterInfoCollection : ReadOnlyCollection<ReportParameter>
    {
        internal ReportParameterInfoCollection(IList<ReportParameter> parameters) : base(parameters)
        {
        }

        public ReportParameter this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }
    }

    public class SubreportProcessingEventArgs : EventArgs
    {
        internal SubreportProcessingEventArgs(IEnumerable<ReportParameter> parameters)
        {
            Parameters = new ReportParameterInfoCollection(parameters.ToList());
            DataSources = new ReportDataSourceCollection();
        }

        public ReportParameterInfoCollection Parameters { get; private set; }

        public ReportDataSourceCollection DataSources { get; private set; }
    }

    public class Warning
    {
    }
}
