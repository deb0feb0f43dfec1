using System;

namespace Demos.jQueryAJAX.Core
{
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

        protected string SurrondWithQuote(String data)
        {
            return "'" + data + "'";
        }

        protected string SurrondWithQuote(Int32 data)
        {
            return "'" + data + "'";
        }
    }
}
