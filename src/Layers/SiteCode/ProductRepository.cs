/*
 * Loads call-search results for a paged grid and tracks the search's match count in the web
 * session. GetProducts runs the search through ClsDao.FindCalls and stores the count under a fixed
 * session key. GetTotalRowCount reads that key back, so it has to run after GetProducts in the
 * same session to return a real count. FillProducts fetches one page through ClsDao and turns each
 * row into a Product, replacing the numeric rating with an image tag.
 */
using System;
using System.Collections.Generic;
using Demos.jQueryAJAX.Core;
using System.Data;
using System.Web;

namespace PelviNix.Layers.SiteCode
{
    /// <summary>
    /// Static helpers that load grid rows of recorded calls and keep the session's last total match
    /// count for paging.
    /// </summary>
    public class ProductRepository
    {
        /// <summary>
        /// Page 1 is fetched with FindCalls_GetData and any other page number with
        /// FindCalls_GetDataPaging. For example, page = 1 uses the first and page = 3 the second.
        /// sidx, sord, page and rows go through to either call unchanged.
        /// </summary>
        public static IList<Product> FillProducts(string bufferName, string sidx, string sord, int page, int rows)
        {
            IList<Product> products = new List<Product>();
            DataSet ds;
            if (page == 1)
                ds = ClsDao.FindCalls_GetData(bufferName, sidx, sord, page, rows);
            else
               ds = ClsDao.FindCalls_GetDataPaging(bufferName, sidx, sord, page, rows);
            
            // Only the first table of the DataSet is read; an empty table yields an empty list.
            // Each column is looked up by name, so a missing column throws ArgumentException,
            // while a DBNull cell becomes an empty string through ToString.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // ROD_CustInfo3IDX and ROD_CustInfo4IDX are not assigned here and stay null;
                // CallRating, DirectionIDX and EvalStatusIDX are set after the initializer.
                Product product = new Product()
                {
                    idx = dr["idx"].ToString(),
                    UserNameIDX = dr["UserNameIDX"].ToString(),
                    BookmarksIDX = dr["BookmarksIDX"].ToString(),
                    CallCommentIDX = dr["CallCommentIDX"].ToString(),
                    CallDurationIDX = dr["CallDurationIDX"].ToString(),
                    CallerIDX = dr["CallerIDX"].ToString(),
                    CalledIDX = dr["CalledIDX"].ToString(),
                    CallIDIDX = dr["CallIDIDX"].ToString(),
                    CallTagIDX = dr["CallTagIDX"].ToString(),
                    CallTimeIDX = dr["CallTimeIDX"].ToString(),
                    ExtIDX = dr["ExtIDX"].ToString(),
                    ExtNameIDX = dr["ExtNameIDX"].ToString(),
                    GroupNameIDX = dr["GroupNameIDX"].ToString(),
                    RetainValueIDX = dr["RetainValueIDX"].ToString(),
                    ROD_CustInfo2IDX = dr["ROD_CustInfo2IDX"].ToString(),
                    ROD_CustNameIDX = dr["ROD_CustNameIDX"].ToString(),
                    ROD_CustNumIDX = dr["ROD_CustNumIDX"].ToString(),
                    ANI_NAMEIDX =dr["ANI_NAMEIDX"].ToString(),
                    ANI_PHIDX =dr["ANI_PHIDX"].ToString(),
                    ANI_DETAILSIDX =dr["ANI_DETAILSIDX"].ToString(),
                    StartDayIDX = dr["StartDayIDX"].ToString(),
                    StartTimeIDX = dr["StartTimeIDX"].ToString(),
                    RecorderIPIDX = dr["RecorderIPIDX"].ToString(),
                    InHDDIDX = dr["InHDDIDX"].ToString(),
                    CallIndexIDX = dr["CallIndexIDX"].ToString(),
                    BackupIDIDX = dr["BackupIDIDX"].ToString(),
                    AudioFileNameIDX = dr["AudioFileNameIDX"].ToString(),
                    VideoFileNameIDX = dr["VideoFileNameIDX"].ToString(),
                    PlayServerPortIDX = dr["PlayServerPortIDX"].ToString(),
                    CallStatusFlagIDX = dr["CallStatusFlagIDX"].ToString(),
                    LODFlagIDX = dr["LODFlagIDX"].ToString(),
                    BookMarkFlagIDX = dr["BookMarkFlagIDX"].ToString()
                };
                // The rating text is parsed as a 16-bit integer: "3" gives 3 and selects
                // 3star.gif. A number outside 0 to 5, such as 7, matches no case and leaves
                // CallRating null. Text that is not a whole number, including an empty cell,
                // throws FormatException and aborts the whole page.
                switch(Convert.ToInt16(dr["CallRating"].ToString()))
                    {
                        case 0:
                            product.CallRating = "<img src=\"./Images/no.gif\" />";
                            break;
                        case 1:
                            product.CallRating = "<img src=\"./Images/1star.gif\" />";
                            break;
                        case 2:
                            product.CallRating = "<img src=\"./Images/2star.gif\" />";
                            break;
                        case 3:
                            product.CallRating = "<img src=\"./Images/3star.gif\" />";
                            break;
                        case 4:
                            product.CallRating = "<img src=\"./Images/4star.gif\" />";
                            break;
                        case 5:
                            product.CallRating = "<img src=\"./Images/5star.gif\" />";
                            break;
                    }
                    product.DirectionIDX = dr["DirectionIDX"].ToString();
                    product.EvalStatusIDX = dr["EvalStatusIDX"].ToString();
                
                products.Add(product);
            }
            return products;
        }

        /// <summary>
        /// Runs the search and returns only its match count, which is also stored in the session for
        /// GetTotalRowCount. No rows come back from this call.
        /// </summary>
        public static int GetProducts(string bufferName, string startDate, string endDate, string startTime, string endTime, string startDuration, string endDuration, int totalCount, string fieldsText, string field, string critical, string starMark, string bookmark, string lod, string ratingLevel, string CallDirection, string CallAnswered, string optionStr, string userNum, string sidx, string sord, int page, int rows)
        {
            // Only the filter arguments reach FindCalls; sidx, sord, page and rows are not passed
            // on.
            int count = ClsDao.FindCalls(bufferName, startDate, endDate, startTime, endTime, startDuration, endDuration, totalCount, fieldsText, field, critical, starMark, bookmark, lod, ratingLevel, CallDirection, CallAnswered, optionStr, userNum);

            // Each call overwrites the stored value, so GetTotalRowCount reflects the latest
            // search in this session. The key string must match the one read in GetTotalRowCount
            // exactly. HttpContext.Current and its Session must exist, which holds only inside a
            // request that has session state enabled.
            HttpContext.Current.Session["ProductRepository.TotalRecordsCount"] = count;

            return count;
        }

        /// <summary>
        /// Returns zero until GetProducts has completed at least once in this session.
        /// </summary>
        public static int GetTotalRowCount()
        {
            // The count is stored boxed as an int and converted back here; Convert.ToInt32 returns
            // 0 for a missing (null) entry.
            return Convert.ToInt32(HttpContext.Current.Session["ProductRepository.TotalRecordsCount"]);
        }
    }
}
