using System;

namespace Demos.jQueryAJAX.Core
{
    /// <summary>
    /// Base class for grid responses. It holds the total and the page number, and each subclass
    /// writes the response body.
    /// </summary>
    public abstract class JqGridView
    {
        private readonly int _total;
        private readonly int _page;

        public abstract string ToJson();

        protected JqGridView(int total, int page)
        {
            _total = total;
            _page = page;
        }

        public int Total
        {
            get { return _total; }
        }

        public int Page
        {
            get { return _page; }
        }

        /// <summary>
        /// A grid cell as a quoted script string: its text is HTML-encoded, as the grid shows cells as HTML.
        /// </summary>
        protected string SurrondWithQuote(String data)
        {
            return "'" + System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(data)) + "'";
        }

        /// <summary>
        /// An integer needs no escaping, so it is quoted as it is.
        /// </summary>
        protected string SurrondWithQuote(Int32 data)
        {
            return "'" + data + "'";
        }
    }
}
