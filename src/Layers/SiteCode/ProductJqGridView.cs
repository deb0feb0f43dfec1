/*
 * Serializes a page of Product rows for a jqGrid-style grid. The constructor takes the total page
 * count and the current page, SetTotalRecCount supplies the record count, and ToJson writes all
 * three followed by one row per product. The output is a script object literal with unquoted keys
 * and single-quoted values, not strict JSON. Most cells go through the base class quoting, which
 * HTML-encodes and then script-encodes them.
 */
using System.Collections.Generic;
using System.Text;
using Demos.jQueryAJAX.Core;
using System.Text.RegularExpressions;

namespace PelviNix.Layers.SiteCode
{
    public class ProductJqGridView : JqGridView
    {      
        /// <summary>
        /// Written into "records". It stays 0 if SetTotalRecCount is never called before ToJson.
        /// </summary>
        private int _totalCount;

        /// <summary>
        /// Must be non-null before ToJson, which reads Count.
        /// </summary>
        public IList<Product> Products { get; set; }

        public void SetTotalRecCount(int rec)
        {
            _totalCount = rec;
        }

        private int _getTotalPages = 0;
        public int GetTotalPages
        {
            get
            {
                return _getTotalPages;
            }
            set
            {
                _getTotalPages = value;
            }
        }

        private int _getPage = 0;
        public int GetPage
        {
            get
            {
                return _getPage;
            }
            set
            {
                _getPage = value;
            }
        }

        #region Constructors

        /// <summary>
        /// total is the total number of pages, not of records; both values are also kept in the
        /// base class.
        /// </summary>
        public ProductJqGridView(int total, int page, IList<Product> products) : base(total, page)
        {
            Products = products;
            GetTotalPages = total;
            GetPage = page;
        }

        /// <summary>
        /// Removes lines that are empty or all whitespace, then trailing whitespace. For example,
        /// "a\n\nb\n" becomes "a\nb". A null argument makes Regex.Replace throw.
        /// </summary>
        public string RemoveBadChars(string strCandidate)
        {
            return Regex.Replace(strCandidate, @"^\s*$\n", string.Empty, RegexOptions.Multiline).TrimEnd();
        }

        #endregion Constructors

        #region Public methods

        // id:"1", cell:["1","a"]
        public override string ToJson()
        {
            // The shape is {total:'..', page:'..', records:'..', rows:[{id:'1', cell:[...]},
            // ...]}; the cell order must match the grid's column order.
            var jsonString = new StringBuilder("{");
            jsonString.Append("total: " + SurrondWithQuote(GetTotalPages) + ", ");
            jsonString.Append("page: " + SurrondWithQuote(GetPage) + ", ");
            jsonString.Append("records: " + SurrondWithQuote(_totalCount) + ", ");
            jsonString.Append("  rows : [ ");
            for (var i = 0; i < Products.Count; i++)
            {
                jsonString.Append("{");
                // Row ids are 1-based positions within this page, not keys from the data.
                jsonString.Append("id:" + SurrondWithQuote((i + 1)) + ", ");
                jsonString.Append("cell:[ ");

                // The first cell is always empty.
                jsonString.Append(SurrondWithQuote("") + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].idx) + ", ");

                jsonString.Append(SurrondWithQuote(Products[i].CallStatusFlagIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].LODFlagIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].BookMarkFlagIDX) + ", ");

                jsonString.Append(SurrondWithQuote(Products[i].CallIDIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].UserNameIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].GroupNameIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].ExtIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].ExtNameIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].CallTimeIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].CallDurationIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].DirectionIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].CallerIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].CalledIDX) + ", ");
                // CallRating is script-encoded but not HTML-encoded, so its text reaches the grid
                // as markup.
                jsonString.Append("'" + System.Web.HttpUtility.JavaScriptStringEncode(Products[i].CallRating) + "', ");
                // Tag, bookmark, comment and ANI fields drop their blank lines first.
                jsonString.Append(SurrondWithQuote(RemoveBadChars(Products[i].CallTagIDX)) + ", ");
                jsonString.Append(SurrondWithQuote(RemoveBadChars(Products[i].BookmarksIDX)) + ", ");
                jsonString.Append(SurrondWithQuote(RemoveBadChars(Products[i].CallCommentIDX)) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].ROD_CustNameIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].ROD_CustNumIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].ROD_CustInfo2IDX) + ", ");
                jsonString.Append(SurrondWithQuote(RemoveBadChars(Products[i].ANI_NAMEIDX)) + ", ");
                jsonString.Append(SurrondWithQuote(RemoveBadChars(Products[i].ANI_PHIDX)) + ", ");
                jsonString.Append(SurrondWithQuote(RemoveBadChars(Products[i].ANI_DETAILSIDX)) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].StartDayIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].StartTimeIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].RecorderIPIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].InHDDIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].CallIndexIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].BackupIDIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].AudioFileNameIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].VideoFileNameIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].RetainValueIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].PlayServerPortIDX) + ", ");
                jsonString.Append(SurrondWithQuote(Products[i].EvalStatusIDX));

                jsonString.Append(" ]");

                // Only the last row has no trailing comma. An empty list gives "rows : [  ]".
                if (i == Products.Count - 1)
                {
                    jsonString.Append(" }");
                }
                else
                {
                    jsonString.Append(" },");
                }
            }
            jsonString.Append(" ]");
            jsonString.Append(" }");
            return jsonString.ToString();
        }
        #endregion Public methods
    }
}
