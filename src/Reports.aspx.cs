using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelviNix.Layers.BLL;
using PelviNix.Layers.Controller;
using PelviNix.Layers.SiteCode;
using Microsoft.Reporting.WebForms;
using System.Security.Principal;
using System.IO;
using System.Globalization;
using System.Xml.Linq;
using PelviNix.Util;

namespace PelviNix
{
    public partial class Reports : System.Web.UI.Page
    {
        /// <summary>
        /// Maps each gvTableField data key, "1" through "21", to the "Yes"/"No" text passed as a
        /// report parameter in SetReportParametersExcelCr. Every entry starts at "No", and checked
        /// grid rows switch their own key to "Yes". Key "21" is then overwritten from the custom
        /// detail count, whatever the grid says. A row key outside this set would add a new entry
        /// that no parameter reads.
        /// </summary>
        private readonly Dictionary<string, string> _gridKeys = new Dictionary<string, string>()
        {
            {"1","No"},
            {"2","No"},
            {"3","No"},
            {"4","No"},
            {"5","No"},
            {"6","No"},
            {"7","No"},
            {"8","No"},
            {"9","No"},
            {"10","No"},
            {"11","No"},
            {"12","No"},
            {"13","No"},
            {"14","No"},
            {"15","No"},
            {"16","No"},
            {"17","No"},
            {"18","No"},
            {"19","No"},
            {"20","No"},
            {"21","No"},
        };

        #region "Variables Area"

        /// <summary>
        /// Rows of the user tree loaded by GetUsersTree and walked by InitTreeView. If the load
        /// throws, this keeps its earlier value, which is null on a fresh page, and the error from
        /// InitTreeView is only logged.
        /// </summary>
        DataTable _tbl;
        /// <summary>
        /// Scratch reference reused for each column InitTreeView adds; after the build it only
        /// points at the last column created.
        /// </summary>
        DataColumn _col;
        /// <summary>
        /// Filled by PopulateReportRequest or PopulateReportRequestCr and consumed by the search in
        /// the same request; it is created only when still null.
        /// </summary>
        private ReportRequest _reportRequest;
        /// <summary>
        /// Result of the last search. Its CallInfoDetails feed the subreports in
        /// LocalReport_SubreportProcessing, and its CustomCallInfoDetails feed the custom report
        /// and the pSerialNo flag.
        /// </summary>
        private ReportResponse _reportResponse;
        /// <summary>
        /// Rows bound to the main report data source; null or empty makes both load methods hide
        /// the viewer and show IDDivMsg.
        /// </summary>
        private List<CallInfo> _callResults;
        #endregion

        /// <summary>
        /// Key is (report type from hdnRptType, x-axis id from hdnRprtID, data id from hdnYAxisID);
        /// value is (embedded RDLC resource name, data set name inside that report). Type "0" has
        /// x-axis ids 1–5 with data ids 1–4, and types "1" and "2" only have x-axis 1, 3 and 4 with
        /// data ids 1–3. Any other combination misses, so the viewer is reset and shown with no
        /// report. Example: ("1","3","2") selects Column.MonthCallDurColChart.rdlc and binds the
        /// rows as dsMonthCallDurColChart.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string, string>, Tuple<string, string>> _reports =
        new Dictionary<Tuple<string, string, string>, Tuple<string, string>>
        {
            {new Tuple<string, string, string>("0", "1", "1"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORDayReportTotalCall.rdlc", "dsZENDADORDayReportTotalCall")},
            {new Tuple<string, string, string>("0", "1", "2"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORDayReportCallDuration.rdlc", "dsZENDADORDayReportCallDuration")},
            {new Tuple<string, string, string>("0", "1", "3"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORDayReportAvgCallDuration.rdlc", "dsZENDADORDayReportAvgCallDuration")},
            {new Tuple<string, string, string>("0", "1", "4"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORDayReport.rdlc", "dsZENDADORDayReport")},
            {new Tuple<string, string, string>("0", "2", "1"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReportWeekDayTotalCall.rdlc", "dsZENDADORMonthReportWeekDayTotalCall")},
            {new Tuple<string, string, string>("0", "2", "2"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReportWeekDayCallDuration.rdlc", "dsZENDADORMonthReportWeekDayCallDuration")},
            {new Tuple<string, string, string>("0", "2", "3"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReportWeekDayAvgCallDuration.rdlc", "dsZENDADORMonthReportWeekDayAvgCallDuration")},
            {new Tuple<string, string, string>("0", "2", "4"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReportWeekDay.rdlc", "dsZENDADORMonthReportWeekDay")},
            {new Tuple<string, string, string>("0", "3", "1"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReportTotalCall.rdlc", "dsZENDADORMonthReportTotalCall")},
            {new Tuple<string, string, string>("0", "3", "2"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReportCallDuration.rdlc", "dsZENDADORMonthReportCallDuration")},
            {new Tuple<string, string, string>("0", "3", "3"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReportAvgCallDuration.rdlc", "dsZENDADORMonthReportAvgCallDuration")},
            {new Tuple<string, string, string>("0", "3", "4"), new Tuple<string, string>("PelviNix.Reports.Excel.ZENDADORMonthReport.rdlc", "dsZENDADORMonthReport")},
            {new Tuple<string, string, string>("0", "4", "1"), new Tuple<string, string>("PelviNix.Reports.Excel.WeekDayTotalCallReport.rdlc", "dsWeekDayTotalCallReport")},
            {new Tuple<string, string, string>("0", "4", "2"), new Tuple<string, string>("PelviNix.Reports.Excel.WeekDayCallDurReport.rdlc", "dsWeekDayCallDurReport")},
            {new Tuple<string, string, string>("0", "4", "3"), new Tuple<string, string>("PelviNix.Reports.Excel.WeekDayAvgCallDurReport.rdlc", "dsWeekDayAvgCallDurReport")},
            {new Tuple<string, string, string>("0", "4", "4"), new Tuple<string, string>("PelviNix.Reports.Excel.WeekDayReport.rdlc", "dsWeekDayReport")},
            {new Tuple<string, string, string>("0", "5", "1"), new Tuple<string, string>("PelviNix.Reports.Excel.HourlyReportTotalCall.rdlc", "dsHourlyReportTotalCall")},
            {new Tuple<string, string, string>("0", "5", "2"), new Tuple<string, string>("PelviNix.Reports.Excel.HourlyReportCallDuration.rdlc", "dsHourlyReportCallDuration")},
            {new Tuple<string, string, string>("0", "5", "3"), new Tuple<string, string>("PelviNix.Reports.Excel.HourlyReportAvgCallDuration.rdlc", "dsHourlyReportAvgCallDuration")},
            {new Tuple<string, string, string>("0", "5", "4"), new Tuple<string, string>("PelviNix.Reports.Excel.HourlyReport.rdlc", "dsHourlyReport")},
            {new Tuple<string, string, string>("1", "1", "1"), new Tuple<string, string>("PelviNix.Reports.Column.DayTotalCallColChart.rdlc", "dsDayTotalCallColChart")},
            {new Tuple<string, string, string>("1", "1", "2"), new Tuple<string, string>("PelviNix.Reports.Column.DayCallDurColChart.rdlc", "dsDayCallDurColChart")},
            {new Tuple<string, string, string>("1", "1", "3"), new Tuple<string, string>("PelviNix.Reports.Column.DayAvgCallDurColChart.rdlc", "dsDayAvgCallDurColChart")},
            {new Tuple<string, string, string>("1", "3", "1"), new Tuple<string, string>("PelviNix.Reports.Column.MonthTotalCallDurColChart.rdlc", "dsMonthTotalCallDurColChart")},
            {new Tuple<string, string, string>("1", "3", "2"), new Tuple<string, string>("PelviNix.Reports.Column.MonthCallDurColChart.rdlc", "dsMonthCallDurColChart")},
            {new Tuple<string, string, string>("1", "3", "3"), new Tuple<string, string>("PelviNix.Reports.Column.MonthAvgCallDurColChart.rdlc", "dsMonthAvgCallDurColChart")},
            {new Tuple<string, string, string>("1", "4", "1"), new Tuple<string, string>("PelviNix.Reports.Column.WeekDayTotalCallColChart.rdlc", "dsWeekDayTotalCallColChart")},
            {new Tuple<string, string, string>("1", "4", "2"), new Tuple<string, string>("PelviNix.Reports.Column.WeekDayCallDurColChart.rdlc", "dsWeekDayCallDurColChart")},
            {new Tuple<string, string, string>("1", "4", "3"), new Tuple<string, string>("PelviNix.Reports.Column.WeekDayAvgCallDurColChart.rdlc", "dsWeekDayAvgCallDurColChart")},
            {new Tuple<string, string, string>("2", "1", "1"), new Tuple<string, string>("PelviNix.Reports.Pie.DayTotalCallPieChart.rdlc", "dsDayTotalCallPieChart")},
            {new Tuple<string, string, string>("2", "1", "2"), new Tuple<string, string>("PelviNix.Reports.Pie.DayCallDurPieChart.rdlc", "dsDayCallDurPieChart")},
            {new Tuple<string, string, string>("2", "1", "3"), new Tuple<string, string>("PelviNix.Reports.Pie.ZENDADORDayAvgCallDurPieChart.rdlc", "dsZENDADORDayAvgCallDurPieChart")},
            {new Tuple<string, string, string>("2", "3", "1"), new Tuple<string, string>("PelviNix.Reports.Pie.MonthTotalCallPieChart.rdlc", "dsMonthTotalCallPieChart")},
            {new Tuple<string, string, string>("2", "3", "2"), new Tuple<string, string>("PelviNix.Reports.Pie.MonthCallDurPieChart.rdlc", "dsMonthCallDurPieChart")},
            {new Tuple<string, string, string>("2", "3", "3"), new Tuple<string, string>("PelviNix.Reports.Pie.MonthAvgCallDurPieChart.rdlc", "dsMonthAvgCallDurPieChart")},
            {new Tuple<string, string, string>("2", "4", "1"), new Tuple<string, string>("PelviNix.Reports.Pie.WeekDayTotalCallPieChart.rdlc", "dsWeekDayTotalCallPieChart")},
            {new Tuple<string, string, string>("2", "4", "2"), new Tuple<string, string>("PelviNix.Reports.Pie.WeekDayCallDurPieChart.rdlc", "dsWeekDayCallDurPieChart")},
            {new Tuple<string, string, string>("2", "4", "3"), new Tuple<string, string>("PelviNix.Reports.Pie.WeekDayAvgCallDurPieChart.rdlc", "dsWeekDayAvgCallDurPieChart")},

        };

        /// <summary>
        /// Same key and value shape as _reports, but lookups always pass "0" as the first part,
        /// with the x-axis from ddlXAxisCR and the data id from ddlReportDataCR. All four layouts
        /// of one x-axis share a data set name; for example every ("0","1",*) entry binds
        /// dsCustomZENDADORDayReport, so one result list feeds four different layouts.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string, string>, Tuple<string, string>> CustomReports =
        new Dictionary<Tuple<string, string, string>, Tuple<string, string>>
        {
            {new Tuple<string, string, string>("0", "1", "1"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORDayReportTotalCall.rdlc", "dsCustomZENDADORDayReport")},
            {new Tuple<string, string, string>("0", "1", "2"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORDayReportCallDuration.rdlc", "dsCustomZENDADORDayReport")},
            {new Tuple<string, string, string>("0", "1", "3"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORDayReportAvgCallDuration.rdlc", "dsCustomZENDADORDayReport")},
            {new Tuple<string, string, string>("0", "1", "4"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORDayReport.rdlc", "dsCustomZENDADORDayReport")},
            {new Tuple<string, string, string>("0", "2", "1"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReportWeekDayTotalCall.rdlc", "dsCustomZENDADORMonthReportWeekDay")},
            {new Tuple<string, string, string>("0", "2", "2"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReportWeekDayCallDuration.rdlc", "dsCustomZENDADORMonthReportWeekDay")},
            {new Tuple<string, string, string>("0", "2", "3"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReportWeekDayAvgCallDuration.rdlc", "dsCustomZENDADORMonthReportWeekDay")},
            {new Tuple<string, string, string>("0", "2", "4"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReportWeekDay.rdlc", "dsCustomZENDADORMonthReportWeekDay")},
            {new Tuple<string, string, string>("0", "3", "1"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReportTotalCall.rdlc", "dsCustomZENDADORMonthReport")},
            {new Tuple<string, string, string>("0", "3", "2"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReportCallDuration.rdlc", "dsCustomZENDADORMonthReport")},
            {new Tuple<string, string, string>("0", "3", "3"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReportAvgCallDuration.rdlc", "dsCustomZENDADORMonthReport")},
            {new Tuple<string, string, string>("0", "3", "4"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomZENDADORMonthReport.rdlc", "dsCustomZENDADORMonthReport")},
            {new Tuple<string, string, string>("0", "4", "1"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomWeekDayReportTotalCall.rdlc", "dsCustomWeekDayReport")},
            {new Tuple<string, string, string>("0", "4", "2"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomWeekDayReportCallDuration.rdlc", "dsCustomWeekDayReport")},
            {new Tuple<string, string, string>("0", "4", "3"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomWeekDayReportAvgCallDuration.rdlc", "dsCustomWeekDayReport")},
            {new Tuple<string, string, string>("0", "4", "4"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomWeekDayReport.rdlc", "dsCustomWeekDayReport")},
            {new Tuple<string, string, string>("0", "5", "1"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomHourlyReportTotalCall.rdlc", "dsCustomHourlyReport")},
            {new Tuple<string, string, string>("0", "5", "2"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomHourlyReportCallDuration.rdlc", "dsCustomHourlyReport")},
            {new Tuple<string, string, string>("0", "5", "3"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomHourlyReportAvgCallDuration.rdlc", "dsCustomHourlyReport")},
            {new Tuple<string, string, string>("0", "5", "4"), new Tuple<string, string>("PelviNix.Reports.Custom.CustomHourlyReport.rdlc", "dsCustomHourlyReport")},

        };

        /// <summary>
        /// Physical path of Templates.xml in the application root. Every template method loads the
        /// whole file through this path, and save and delete write the whole file back to it.
        /// </summary>
        public string GetTemplateFilePath {
            get { return Server.MapPath("~/Templates.xml"); }
        }

        /// <summary>
        /// The signed-in user's number, under which the user's own templates are kept.
        /// </summary>
        public string UserId {
            // GetUserProperties may end the request with a redirect. A null UserNum becomes an
            // empty string so the Id comparisons in the template queries never compare against
            // null.
            get {
                return GetUserProperties().UserNum ?? string.Empty;
            }
        }

        public bool SearchCustomReport {
            get {
                // True only when search text is entered and a column other than the item with
                // value "0" is picked; value "0" counts as no column chosen.
                if (!string.IsNullOrEmpty(txtSearchTableField.Text) && ddlTableField.SelectedItem.Value != "0") {
                    return true;
                }
                return false;
            }
        }

        public bool GetCustomReportDetails
        {
            get
            {
                // True when at least one grid row has its "chkSel" checkbox ticked. Rows without
                // that control are skipped, and an empty grid gives false.
                return gvTableField.Rows.Cast<GridViewRow>().Select(row => (CheckBox) row.FindControl("chkSel")).Any(cb => cb != null && cb.Checked);
            }
        }

        /// <summary>
        /// Returns the session user's type as a number; Convert.ToInt16 throws FormatException on a
        /// non-numeric UserType. With no usable session user, Response.Redirect with true ends the
        /// response by throwing ThreadAbortException, so the final return only satisfies the
        /// compiler.
        /// </summary>
        public static int GetUsertype()
        {
            if (HttpContext.Current.Session["Users"] != null)
            {
                var m_Users = HttpContext.Current.Session["Users"] as clsUsers;

                if (m_Users != null)
                {
                    return Convert.ToInt16(m_Users.UserType);
                }
            }
            HttpContext.Current.Response.Redirect("Default.aspx", true);
            return 1;
        }

        #region "Connection String"

        /// <summary>
        /// Copies server, database, user and password settings from ClsConfig into
        /// ConnectionStringHelper. These are static members, so the values are shared by every
        /// request in the application. Page_Load calls this first on every request, before any
        /// database access.
        /// </summary>
        public void GetConnectionStringVariables(string filePath)
        {
            ConnectionStringHelper.DataSource = ClsConfig.GetServerName();
            ConnectionStringHelper.InitialCatalog = ClsConfig.GetDbName();
            ConnectionStringHelper.UserID = ClsConfig.GetDbUser();
            ConnectionStringHelper.Password = ClsConfig.GetDbPassword();
        }

        #endregion

        /// <summary>
        /// Returns the clsUsers object stored in session under "Users". It redirects to
        /// Default.aspx when the entry is missing or is not a clsUsers, so callers get a user only
        /// when the request goes on.
        /// </summary>
        private static clsUsers GetUserProperties()
        {
            var muser = new clsUsers();
            if (HttpContext.Current.Session["Users"] != null)
            {
                muser = HttpContext.Current.Session["Users"] as clsUsers;
                if (muser == null)
                {
                    HttpContext.Current.Response.Redirect("Default.aspx", true);
                }
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return muser;
        }

        #region "Events"

        /// <summary>
        /// Rebuilds the user tree with the filter type chosen in ddlFilterUserTree, using the same
        /// steps Page_Load uses on first load with filter 0. A failure at any step is logged, and
        /// the tree may be left cleared or partly built.
        /// </summary>
        protected void ddlFilterUserTree_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The tree must be emptied first, or the new root would be added beside the old
                // one.
                UsersTree.Nodes.Clear();
                GetUsersTree(Convert.ToInt16(ddlFilterUserTree.SelectedValue));
                // InitTreeView splits on ':', so this root value "1000::1" makes "1000" the group
                // id whose children are looked up.
                var parentNode = new TreeNode { Text = "Parent", Value = "1000::1" };
                InitTreeView(parentNode);
                this.UsersTree.Nodes.Add(parentNode);
                UsersTree.ExpandAll();
            }
            catch (Exception ex)
            {

                ErrorHandler.WriteError(ex.Message);
            }
        }

        /// <summary>
        /// Loads tree rows for the signed-in user's number with the given filter type and keeps the
        /// first table in _tbl. Convert.ToInt64 throws on a non-numeric UserNum; that error is
        /// logged and _tbl is left unchanged.
        /// </summary>
        private void GetUsersTree(short type)
        {
            DataSet ds;
            try
            {
                clsUsers muser = GetUserProperties();
                ds = ClsDao.GetusersTree(Convert.ToInt64(muser.UserNum), 8, 1, type);
                _tbl = ds.Tables[0];
            }
            catch (Exception exc)
            {
                ErrorHandler.WriteError(exc.Message);
            }
        }

        /// <summary>
        /// Attaches the children of treeNode recursively, depth first. Children are rows whose
        /// ParentGroupID equals the first ':'-separated part of treeNode.Value. Each child's Value
        /// is "Param1:Param2:IsGroup", so Param1 is the group id used when that child is expanded.
        /// Example: row GroupID 5, ParentGroupID 1000, Param1 5, Param2 x, IsGroup 1 under the root
        /// gives node "5:x:1", and the recursion then looks for rows with ParentGroupID "5".
        /// </summary>
        private void InitTreeView(TreeNode treeNode)
        {
            try
            {
                // Working table of matching child rows only, with every column held as text.
                var custom = new DataTable();
                _col = new DataColumn("GroupID");
                custom.Columns.Add(_col);

                _col = new DataColumn("ParentGroupID");
                custom.Columns.Add(_col);

                _col = new DataColumn("NodeCaption");
                custom.Columns.Add(_col);

                _col = new DataColumn("IsGroup");
                custom.Columns.Add(_col);

                _col = new DataColumn("Param1");
                custom.Columns.Add(_col);

                _col = new DataColumn("Param2");
                custom.Columns.Add(_col);

                custom.AcceptChanges();

                char[] character = ":".ToCharArray();
                // "1000::1" splits into "1000", "" and "1"; only the first part is used.
                string[] strvalue = treeNode.Value.Split(character);

                string groupId = strvalue[0];

                foreach (DataRow dr in _tbl.Rows)
                {
                    // Rows that name themselves as parent are skipped; otherwise such a row would
                    // match its own group again on every recursion and never stop.
                    if (dr["ParentGroupID"].ToString() == groupId && (dr["ParentGroupID"].ToString() != dr["GroupID"].ToString()))
                    {
                        DataRow drows;
                        drows = custom.NewRow();
                        drows["GroupID"] = dr["GroupID"].ToString();

                        drows["ParentGroupID"] = dr["ParentGroupID"].ToString();

                        drows["NodeCaption"] = dr["NodeCaption"].ToString();
                        drows["IsGroup"] = dr["IsGroup"].ToString();
                        drows["Param1"] = dr["Param1"].ToString();
                        drows["Param2"] = dr["Param2"].ToString();

                        custom.Rows.Add(drows);
                        custom.AcceptChanges();
                    }
                }

                // A group row ("1") gets its own subtree built before it is attached, so every
                // node is complete when added.
                foreach (DataRow r in custom.Rows)
                {
                    var objTreeNode = new TreeNode {Text = r["NodeCaption"].ToString(), Value = r["Param1"] + ":" + r["Param2"] + ":" + r["IsGroup"] };
                    if (r["IsGroup"].ToString() == "1")
                    {
                        InitTreeView(objTreeNode);
                    }
                    treeNode.ChildNodes.Add(objTreeNode);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex.Message);
            }
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, so the connection settings are in place
            // before any event handler reaches the database.
            GetConnectionStringVariables(Server.MapPath("~/config.inc"));

            UsersTree.Attributes.Add("onclick", "OnTreeClick(event)");
            // Tree, dropdowns, templates and grid are filled only on first load; on postbacks the
            // controls keep their items through view state, and filling them again would duplicate
            // list items.
            if (!IsPostBack)
            {
                GetUsersTree(0);
                var parentNode = new TreeNode {Text = "Parent", Value = "1000::1"};
                InitTreeView(parentNode);
                this.UsersTree.Nodes.Add(parentNode);
                UsersTree.ExpandAll();

                PopulateXAxis();
                PopulateDataItems();
                LoadTemplateDdl();

                // The save-search area stays hidden until LoadSelectedReport or
                // LoadSelectedReportCr finds results.
                IDdivSaveSearch.Visible = false;

                loadSearchTableFields();
                LoadTableFieldsGrid();

                PopulateXAxisCr();
                PopulateDataItemsCr();
                
            }
        }

        /// <summary>
        /// Runs the standard report. A session user of type "0" with an empty hdnOptionExt gets no
        /// search and no change to the page. Any exception here, including one from the search or
        /// the viewer, sends the browser to Default.aspx.
        /// </summary>
        protected void btnView_Click(object sender, EventArgs e)
        {
            try
            {
                var m_Users = GetUserProperties();
                if (m_Users.UserType == "0" && (hdnOptionExt.Value)==string.Empty)
                {
                    return;
                }
                PopulateReportRequest();
                LoadSelectedReport();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
        }

        /// <summary>
        /// Copies the standard search form into _reportRequest. hdnRptType must hold a ReportType
        /// name or number. IDXAxis values are numeric strings and IDYAxis values are enum names, as
        /// written by PopulateXAxis and PopulateDataItems, and Enum.Parse accepts both forms. Dates
        /// are parsed with the current culture and sent as yyyyMMdd text. Any parse failure is
        /// logged and redirects to Default.aspx.
        /// </summary>
        private void PopulateReportRequest()
        {
            try
            {
                if (_reportRequest == null)
                {
                    _reportRequest = new ReportRequest { QueryParameter = new QueryParameter() };
                }

                _reportRequest.ReportType = (ReportType)Enum.Parse(typeof(ReportType), hdnRptType.Value);

                _reportRequest.XAxisData = (XAxisData)Enum.Parse(typeof(XAxisData), IDXAxis.SelectedValue);
                _reportRequest.GroupData = (GroupData)Enum.Parse(typeof(GroupData), IDYAxis.SelectedValue);
                _reportRequest.QueryParameter.FromDate = Convert.ToDateTime(IDDateStart.Text).ToString("yyyyMMdd");
                _reportRequest.QueryParameter.ToDate = Convert.ToDateTime(IDDateEnd.Text).ToString("yyyyMMdd");
                _reportRequest.QueryParameter.TimeStart = IDTimeStart.Text;
                _reportRequest.QueryParameter.TimeEnd = IDTimeEnd.Text;
                _reportRequest.QueryParameter.DurationStart = IDDurationStart.Text;
                _reportRequest.QueryParameter.DurationEnd = IDDurationEnd.Text;
                _reportRequest.QueryParameter.IsAniAli = IDOnlychkANIALI.Checked;
                _reportRequest.QueryParameter.TalkTime = IDDurationLimit.SelectedItem.Text;
                _reportRequest.QueryParameter.OptionGroupString = hdnGroupOption.Value;
                _reportRequest.QueryParameter.OptionGroupExtString = hdnGroupOptionExt.Value;
                _reportRequest.QueryParameter.OptionExtString = hdnOptionExt.Value;

                _reportRequest.QueryParameter.RatingLevel = DROPDOWNLISTRating.SelectedValue;
                _reportRequest.QueryParameter.CallDirection = CallDirection.SelectedValue;
                _reportRequest.QueryParameter.CallAnswered = CallAnswered.SelectedValue;

                // Items 0 and 2 of cblstBoxes combine into one status flag: both ticked gives "3",
                // only item 0 gives "1", only item 2 gives "2", and neither gives "0". The list
                // must hold at least four items in this order.
                if (cblstBoxes.Items[0].Selected && cblstBoxes.Items[2].Selected)
                {
                    _reportRequest.QueryParameter.CallStatusFlag = "3";
                }
                else if (cblstBoxes.Items[0].Selected)
                {
                    _reportRequest.QueryParameter.CallStatusFlag = "1";
                }
                else if (cblstBoxes.Items[2].Selected)
                {
                    _reportRequest.QueryParameter.CallStatusFlag = "2";
                }
                else
                {
                    _reportRequest.QueryParameter.CallStatusFlag = "0";
                }

                // Items 1 and 3 map to their own flags, independent of the status flag above.
                _reportRequest.QueryParameter.BookMarkFlag = cblstBoxes.Items[1].Selected ? "1" : "0";
                _reportRequest.QueryParameter.LODFlag = cblstBoxes.Items[3].Selected ? "1" : "0";

                _reportRequest.GetDetailReportData = IDChkViewCallDetail.Checked;
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex.Message);
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
        }

        
        /// <summary>
        /// Runs the standard search and stores both the response and its call rows. An error whose
        /// message is exactly "Invalid Database Operation..." shows IDDivMsg, hides the viewer and
        /// returns with _callResults still null. Any other error redirects to Default.aspx.
        /// </summary>
        public void GetExcelSearchResults()
        {
            try
            {
                _reportResponse = ReportManager.PerformSearch(_reportRequest);
                _callResults = _reportResponse.CallInfos;
            }
            catch (Exception e)
            {
                if (e.Message == "Invalid Database Operation...")
                {
                    IDDivMsg.Visible = true;
                    IDGridReportViewer.Visible = false;
                    return;
                }
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
        }

        /// <summary>
        /// Loads the standard report into the viewer. Reset drops the previous report definition so
        /// a new embedded resource and parameter set can be applied. When results exist but the key
        /// is missing from _reports, the viewer is shown with nothing loaded.
        /// </summary>
        private void LoadSelectedReport()
        {
            GetExcelSearchResults();
            IDGridReportViewer.Reset();
            if (_callResults != null && _callResults.Count != 0)
            {
                IDGridReportViewer.Visible = true;
                IDdivSaveSearch.Visible = true;
                IDDivMsg.Visible = false;
                if (_reports.ContainsKey(new Tuple<string, string, string>(hdnRptType.Value, hdnRprtID.Value, hdnYAxisID.Value)))
                {
                    Tuple<string, string> customReport = _reports[CollectionHelper.GetTuple(hdnRptType.Value, hdnRprtID.Value, hdnYAxisID.Value)];
                    IDGridReportViewer.LocalReport.ReportEmbeddedResource = customReport.Item1;
                    IDGridReportViewer.LocalReport.DataSources.Clear();
                    // The data source name must match the data set name declared in the chosen
                    // RDLC, which is why it comes from the same map entry as the resource.
                    IDGridReportViewer.LocalReport.DataSources.Add(new ReportDataSource(customReport.Item2, _callResults));

                    // Type "0" reports take only the two date parameters; chart types also take
                    // pDisplayDetails, so each layout must declare exactly the parameters its
                    // branch sets.
                    if (hdnRptType.Value == "0")
                    {
                        SetReportParametersExcel();
                    }
                    else
                    {
                        SetReportParametersGraph();
                    }

                    IDGridReportViewer.DataBind();
                    // The subreport handler is attached only when call details are requested, and
                    // before Refresh so it is in place when the viewer processes subreports.
                    if (IDChkViewCallDetail.Checked)
                    {
                        IDGridReportViewer.LocalReport.SubreportProcessing += LocalReport_SubreportProcessing;
                    }
                    IDGridReportViewer.LocalReport.Refresh();

                }
            }
            else
            {
                IDGridReportViewer.Visible = false;
                IDdivSaveSearch.Visible = false;
                IDDivMsg.Visible = true;
                hdSetEmailRprtPath.Value = "";
            }
        }

        /// <summary>
        /// Supplies "dsCallDetail" rows to each subreport instance by filtering
        /// _reportResponse.CallInfoDetails on pKey and a date match chosen by hdnRprtID. "1"
        /// matches the same calendar day, "3" the same month and year, and "4" the same weekday.
        /// Any other id adds no data source for the subreport. Example for "4": pDayOfWeek "3" is
        /// converted to 3, then to "3", and Enum.Parse gives DayOfWeek.Wednesday, since DayOfWeek
        /// counts from Sunday as 0.
        /// </summary>
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {
            var reportDataSources = e.DataSources;
            switch (hdnRprtID.Value)
            {
                case "1":
                    var callInfoDetail =
                        _reportResponse.CallInfoDetails.FindAll(cd => cd.Key == e.Parameters["pKey"].Values[0] && cd.CallDate.Date == Convert.ToDateTime(e.Parameters["pCallDate"].Values[0]));
                    reportDataSources.Add(new ReportDataSource("dsCallDetail", callInfoDetail));
                    break;
                case "3":
                    var callInfoDetail2 =
                        _reportResponse.CallInfoDetails.FindAll(
                            cd =>
                            cd.Key == e.Parameters["pKey"].Values[0] &&
                            cd.CallDate.Date.Month == Convert.ToDateTime(e.Parameters["pCallDate"].Values[0]).Month &&
                            cd.CallDate.Date.Year == Convert.ToDateTime(e.Parameters["pCallDate"].Values[0]).Year);
                    reportDataSources.Add(new ReportDataSource("dsCallDetail", callInfoDetail2));
                    break;
                case "4":
                    var callInfoDetail3 =
                        _reportResponse.CallInfoDetails.FindAll(cd => cd.Key == e.Parameters["pKey"].Values[0] && cd.DayOfWeek == (DayOfWeek)Enum.Parse(typeof(DayOfWeek), Convert.ToInt32(e.Parameters["pDayOfWeek"].Values[0]).ToString(CultureInfo.InvariantCulture)));
                    reportDataSources.Add(new ReportDataSource("dsCallDetail", callInfoDetail3));
                    break;
            }
        }
       
        /// <summary>
        /// Sets pFromDate and pToDate from the form dates in DateTimeHelper.DateOutputFormat.
        /// SetParameters rejects a name the report does not declare, so every type "0" report must
        /// define both.
        /// </summary>
        public void SetReportParametersExcel()
        {
            var fromdate = new ReportParameter("pFromDate", Convert.ToDateTime(IDDateStart.Text).ToString(DateTimeHelper.DateOutputFormat));
            var todate = new ReportParameter("pToDate", Convert.ToDateTime(IDDateEnd.Text).ToString(DateTimeHelper.DateOutputFormat));
            var reportParameters = new ReportParameter[] { fromdate, todate };
            IDGridReportViewer.LocalReport.SetParameters(reportParameters);
        }

        public void SetReportParametersGraph()
        {
            var fromdate = new ReportParameter("pFromDate", Convert.ToDateTime(IDDateStart.Text).ToString(DateTimeHelper.DateOutputFormat));
            var todate = new ReportParameter("pToDate", Convert.ToDateTime(IDDateEnd.Text).ToString(DateTimeHelper.DateOutputFormat));
            // "Yes" or "No" text that the chart layouts read to show or hide detail rows.
            var pDisplayDetails = new ReportParameter("pDisplayDetails", IDChkViewCallDetail.Checked ? "Yes" : "No");
            var reportParameters = new ReportParameter[] { fromdate, todate, pDisplayDetails };
            IDGridReportViewer.LocalReport.SetParameters(reportParameters);
        }
        /// <summary>
        /// Sets the custom report's 23 parameters: two dates plus one "Yes"/"No" flag per _gridKeys
        /// entry. It needs _reportResponse from the custom search. Example: with grid rows keyed
        /// "2" and "5" ticked and a non-empty CustomCallInfoDetails, pUserName, pFileName and
        /// pSerialNo are "Yes" and the other 18 flags stay "No".
        /// </summary>
        public void SetReportParametersExcelCr()
        {
            var fromdate = new ReportParameter("pFromDate", Convert.ToDateTime(txtDateStartCR.Text).ToString(DateTimeHelper.DateOutputFormat));
            var todate = new ReportParameter("pToDate", Convert.ToDateTime(txtDateEndCR.Text).ToString(DateTimeHelper.DateOutputFormat));

            foreach (GridViewRow row in gvTableField.Rows) {
                var checkBox = (CheckBox)row.FindControl("chkSel");
                if (checkBox !=null && checkBox.Checked)
                {
                    _gridKeys[gvTableField.DataKeys[row.RowIndex].Value.ToString()] = "Yes";
                }
            }
            // Set after the grid loop, so a ticked row keyed "21" cannot decide this flag.
            _gridKeys["21"] = _reportResponse.CustomCallInfoDetails.Count>0?"Yes":"No";
            var pGroupName = new ReportParameter("pGroupName", _gridKeys["1"]);
            var pUserName = new ReportParameter("pUserName", _gridKeys["2"]);
             var pDuration = new ReportParameter("pDuration", _gridKeys["3"]);
            var pExtensionID= new ReportParameter("pExtensionID", _gridKeys["4"]);
             var pFileName = new ReportParameter("pFileName", _gridKeys["5"]);
             var pStartTime= new ReportParameter("pStartTime", _gridKeys["6"]);
             var pCallTime = new ReportParameter("pCallTime", _gridKeys["7"]);
             var pCallComment= new ReportParameter("pCallComment", _gridKeys["8"]);
             var pExtensionName = new ReportParameter("pExtensionName", _gridKeys["9"]);
             var pCallerCalleeNumber= new ReportParameter("pCallerCalleeNumber", _gridKeys["10"]);
             var pTag = new ReportParameter("pTag", _gridKeys["11"]);
             var pRODCustName= new ReportParameter("pRODCustName", _gridKeys["12"]);
             var pRODCustNum = new ReportParameter("pRODCustNum", _gridKeys["13"]);
             var pRODCustInfo2= new ReportParameter("pRODCustInfo2", _gridKeys["14"]);
             var pRODCustInfo3 = new ReportParameter("pRODCustInfo3", _gridKeys["15"]);
             var pRODCustInfo4 = new ReportParameter("pRODCustInfo4", _gridKeys["16"]);
             var pANIName= new ReportParameter("pANIName", _gridKeys["17"]);
             var pANIPhone = new ReportParameter("pANIPhone", _gridKeys["18"]);
             var pANIDetails= new ReportParameter("pANIDetails", _gridKeys["19"]);
             var pBookmarks = new ReportParameter("pBookmarks", _gridKeys["20"]);
             var pSerialNo = new ReportParameter("pSerialNo", _gridKeys["21"]);
             var reportParameters = new[] { fromdate, todate, pGroupName, pUserName, pDuration, pExtensionID, pFileName, pStartTime, pCallTime, pCallComment, pExtensionName, pCallerCalleeNumber, pTag, pRODCustName, pRODCustNum, pRODCustInfo2, pRODCustInfo3, pRODCustInfo4, pANIName, pANIPhone, pANIDetails, pBookmarks, pSerialNo };
            IDGridReportViewer.LocalReport.SetParameters(reportParameters);
        }
        
        public void PopulateXAxis()
        {
            // Item text is the enum description and the value is the numeric enum value as
            // invariant text. These numbers are the x-axis part of the _reports keys, and
            // LoadTemplateData copies them into hdnRprtID.
            ReportSearch.GetXAxisData().ForEach(xa => IDXAxis.Items.Add(new ListItem(ReportSearch.GetEnumDescription(xa), Convert.ToInt16(xa).ToString(CultureInfo.InvariantCulture))));
        }

        public void PopulateDataItems()
        {
            // Unlike the x-axis list, values here are enum names; Enum.Parse in
            // PopulateReportRequest accepts them as they are.
            ReportSearch.GetGroupData().ForEach(xa => IDYAxis.Items.Add(new ListItem(ReportSearch.GetEnumDescription(xa), xa.ToString())));
        }

        public void PopulateYAxis()
        {


        }
        public void PopulateXAxisCr()
        {
            // Fills the custom x-axis list the same way as PopulateXAxis; its numeric values form
            // the middle part of the CustomReports keys.
            ReportSearch.GetXAxisData().ForEach(xa => ddlXAxisCR.Items.Add(new ListItem(ReportSearch.GetEnumDescription(xa), Convert.ToInt16(xa).ToString(CultureInfo.InvariantCulture))));
        }

        public void PopulateDataItemsCr()
        {
            // Fills the custom data item list the same way as PopulateDataItems;
            // PopulateReportRequestCr parses these names back into GroupData.
            ReportSearch.GetGroupData().ForEach(xa => ddlDataItemCR.Items.Add(new ListItem(ReportSearch.GetEnumDescription(xa), xa.ToString())));
        }
        protected void btnEmail_Click(object sender, EventArgs e)
        {
            CreateReportEmail();
        }

        /// <summary>
        /// Renders whatever report the viewer holds in the format named by the email option's text.
        /// It writes the bytes to the temp folder as the x-axis item text, a dot, then the option's
        /// value; FileMode.Create overwrites a file of the same name. The path goes into
        /// hdSetEmailRprtPath, which is set to empty when the viewer has no data source.
        /// </summary>
        public void CreateReportEmail()
        {
            string rptName = IDXAxis.SelectedItem.Text;
            string reportPath = string.Empty;
            if (IDGridReportViewer.LocalReport.DataSources.Count != 0)
            {
                string mimeType, encoding, filenameExtension;
                string[] streamids;
                Warning[] warnings;
                var bytes = IDGridReportViewer.LocalReport.Render(ddlEmailOptions.SelectedItem.Text, null, out mimeType, out encoding, out filenameExtension, out streamids, out warnings);

                reportPath = Path.Combine(Path.GetTempPath(), rptName + "." + ddlEmailOptions.SelectedItem.Value);
                using (var fs = new FileStream(reportPath, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }


            }
            hdSetEmailRprtPath.Value = reportPath;

        }

        protected void btnSaveTemplate_Click(object sender, EventArgs e)
        {
            SaveUserTemplateXDoc();
            // The dropdown is rebuilt after saving so a new template appears in the list at once.
            LoadTemplateDdl();
        }

        /// <summary>
        /// Lists the names of the current user's templates, matched by the Id attribute of each
        /// Template's parent. Every such parent must carry an Id and every Template a Name, or
        /// .Value on a null attribute throws. "NONE" with an empty value is inserted after binding
        /// so it is always the first item.
        /// </summary>
        public void LoadTemplateDdl()
        {
            XDocument userTemplate = XDocument.Load(GetTemplateFilePath);
           var template = from xElement in userTemplate.Descendants("Template")
                           where xElement.Parent != null && xElement.Parent.Attribute("Id").Value.Equals(UserId)
                           select new {TemplateName=xElement.Attribute("Name").Value};
            
            IDLastSavedSearch.DataTextField = "TemplateName";
            IDLastSavedSearch.DataSource = template;
            IDLastSavedSearch.DataBind();
            IDLastSavedSearch.Items.Insert(0, new ListItem("NONE", ""));
        }

        public void SaveTemplateXElement()
        {
        }

        /// <summary>
        /// Saves the current form as a named template for the user. A name already used by this
        /// user shows a timed message through a startup script, clears the name box and saves
        /// nothing; SingleOrDefault throws if the file already holds two templates with that name.
        /// Selections are stored by display text and read back in LoadTemplateData with FindByText,
        /// so renaming list items leaves older templates unmatched. Booleans are written as
        /// "true"/"false", which Convert.ToBoolean reads back.
        /// </summary>
        private void SaveUserTemplateXDoc()
        {
            XDocument xdocSave = XDocument.Load(GetTemplateFilePath);
            XElement xResult = (from t in xdocSave.Descendants("Template")
                                where (t.Parent != null && (t.Parent.Attribute("Id").Value.Equals(UserId) && t.Attribute("Name").Value.Equals(txtTemplateName.Text)))
                                select t).SingleOrDefault();

            if (xResult != null)
            {
                var message = "document.getElementById('" + divPopupStatus.ClientID + "').innerHTML='Template Name already Exists!' " +
                ";setTimeout(function(){document.getElementById('" + divPopupStatus.ClientID + "').style.display='none';},5000);";
                Page.ClientScript.RegisterStartupScript(GetType(), "alertkey", message, true);
                txtTemplateName.Text = "";
                return;
            }

            XElement xElement = (from u in xdocSave.Descendants("User")
                                 where u.Attribute("Id").Value.Equals(UserId)
                                 select u).SingleOrDefault();
            // A first template for a user needs a new User element under the root, which must be
            // named Users for this branch to add anything.
            if (xElement == null)
            {
                xElement = xdocSave.Element("Users");
                if (xElement != null)
                {
                    xElement.Add(new XElement("User",
                                                                      new XAttribute("Id", UserId),
                                                                      new XElement("Template",
                                                                                                        new XAttribute("Name", txtTemplateName.Text),
                                                                                                        new XElement("ReportType", IDDReportType.SelectedItem.Text),
                                                                                                        new XElement("IsCallDetails", IDChkViewCallDetail.Checked),
                                                                                                        new XElement("XAxis", IDXAxis.SelectedItem.Text),
                                                                                                        new XElement("DataItem", IDYAxis.SelectedItem.Text),
                                                                                                        new XElement("ReportData", IDReportBasedOn.SelectedItem.Text),
                                                                                                        new XElement("IsANIALI", IDOnlychkANIALI.Checked),
                                                                                                        new XElement("DateStart", IDDateStart.Text),
                                                                                                        new XElement("DateEnd", IDDateEnd.Text),
                                                                                                        new XElement("ExecutiveSummaryId", IDDwnReportWithinLimit.SelectedItem.Value),
                                                                                                        new XElement("ExecutiveSummary", IDDwnReportWithinLimit.SelectedItem.Text),
                                                                                                        new XElement("TimeStart", IDTimeStart.Text),
                                                                                                        new XElement("TimeEnd", IDTimeEnd.Text),
                                                                                                        new XElement("DurationStart", IDDurationStart.Text),
                                                                                                        new XElement("DurationEnd", IDDurationEnd.Text),
                                                                                                        new XElement("TalkTime", IDDurationLimit.SelectedItem.Text)
                                                                )));

                }
            }
            else
            {
                // The earlier query matched this same User element, so this lookup finds it too.
                XElement xUsers = (from u in xdocSave.Descendants("User")
                                   where u.Attribute("Id").Value.Equals(UserId)
                                   select u).FirstOrDefault();
                if (xUsers != null)
                    xUsers.Add(new XElement("Template",
                                                        new XAttribute("Name", txtTemplateName.Text),
                                                        new XElement("ReportType", IDDReportType.SelectedItem.Text),
                                                        new XElement("IsCallDetails", IDChkViewCallDetail.Checked),
                                                        new XElement("XAxis", IDXAxis.SelectedItem.Text),
                                                        new XElement("DataItem", IDYAxis.SelectedItem.Text),
                                                        new XElement("ReportData", IDReportBasedOn.SelectedItem.Text),
                                                        new XElement("IsANIALI", IDOnlychkANIALI.Checked),
                                                        new XElement("DateStart", IDDateStart.Text),
                                                        new XElement("DateEnd", IDDateEnd.Text),
                                                        new XElement("ExecutiveSummaryId", IDDwnReportWithinLimit.SelectedItem.Value),
                                                        new XElement("ExecutiveSummary", IDDwnReportWithinLimit.SelectedItem.Text),
                                                        new XElement("TimeStart", IDTimeStart.Text),
                                                        new XElement("TimeEnd", IDTimeEnd.Text),
                                                        new XElement("DurationStart", IDDurationStart.Text),
                                                        new XElement("DurationEnd", IDDurationEnd.Text),
                                                        new XElement("TalkTime", IDDurationLimit.SelectedItem.Text)));
            }
            // The whole document is written back, and the status message reuses the "alertkey"
            // script key, so only one message is registered per request.
            xdocSave.Save(GetTemplateFilePath);
            var message1 = "document.getElementById('" + divPopupStatus.ClientID + "').innerHTML='Template Save successfully!' " +
                ";setTimeout(function(){document.getElementById('" + divPopupStatus.ClientID + "').style.display='none';},5000);";
            Page.ClientScript.RegisterStartupScript(GetType(), "alertkey", message1, true);
            txtTemplateName.Text = "";
        }

        /// <summary>
        /// Fills the standard form from a named template of the current user. Every child element
        /// except IsANIALI and IsCallDetails must be present, or the template is skipped and the
        /// controls keep their values; those two default to false when missing. Text that matches
        /// no list item makes IndexOf return -1, which clears that list's selection.
        /// </summary>
        public void LoadTemplateData(string templateName)
        {
            XDocument userTemplate = XDocument.Load(GetTemplateFilePath);
            var template = (from xElement in userTemplate.Descendants("Template")
                            let isAniAli = xElement.Element("IsANIALI")
                            let isCallDetails = xElement.Element("IsCallDetails")
                            where xElement.Parent != null && (xElement.Parent.Attribute("Id").Value.Equals(UserId) && xElement.Attribute("Name").Value.Equals(templateName))
                            let reportType = xElement.Element("ReportType")
                            where reportType != null
                            let xAxis = xElement.Element("XAxis")
                            where xAxis != null
                            let dataItem = xElement.Element("DataItem")
                            where dataItem != null
                            let reportData = xElement.Element("ReportData")
                            where reportData != null
                            let dateStart = xElement.Element("DateStart")
                            where dateStart != null
                            let dateEnd = xElement.Element("DateEnd")
                            where dateEnd != null
                            let executiveSummaryId = xElement.Element("ExecutiveSummaryId")
                            where executiveSummaryId != null
                            let executiveSummary = xElement.Element("ExecutiveSummary")
                            where executiveSummary != null
                            let timeStart = xElement.Element("TimeStart")
                            where timeStart != null
                            let timeEnd = xElement.Element("TimeEnd")
                            where timeEnd != null
                            let durationStart = xElement.Element("DurationStart")
                            where durationStart != null
                            let durationEnd = xElement.Element("DurationEnd")
                            where durationEnd != null
                            let talkTime = xElement.Element("TalkTime")
                            where talkTime != null
                            select new
                                       {
                                           TemplateName = xElement.Attribute("Name").Value,
                                           ReportTypeSelected = reportType.Value,
                                           IsCallDetails = isCallDetails != null && Convert.ToBoolean(isCallDetails.Value),
                                           XAxis = xAxis.Value,
                                           DataItem = dataItem.Value,
                                           ReportData = reportData.Value,
                                           IsANIALI = isAniAli != null && Convert.ToBoolean(isAniAli.Value),
                                           DateStart = dateStart.Value,
                                           DateEnd = dateEnd.Value,
                                           ExecutiveSummaryId = executiveSummaryId.Value,
                                           ExecutiveSummary = executiveSummary.Value,
                                           TimeStart = timeStart.Value,
                                           TimeEnd = timeEnd.Value,
                                           DurationStart = durationStart.Value,
                                           DurationEnd = durationEnd.Value,
                                           TalkTime = talkTime.Value
                                       }).FirstOrDefault();

            if (template != null)
            {
                {
                    IDDReportType.SelectedIndex = IDDReportType.Items.IndexOf(IDDReportType.Items.FindByText(template.ReportTypeSelected));
                    IDChkViewCallDetail.Checked = template.IsCallDetails;
                    IDXAxis.SelectedIndex = IDXAxis.Items.IndexOf(IDXAxis.Items.FindByText(template.XAxis));
                    IDYAxis.SelectedIndex = IDYAxis.Items.IndexOf(IDYAxis.Items.FindByText(template.DataItem));
                    IDReportBasedOn.SelectedIndex =
                        IDReportBasedOn.Items.IndexOf(IDReportBasedOn.Items.FindByText(template.ReportData));
                    IDOnlychkANIALI.Checked = template.IsANIALI;
                    IDDateStart.Text = template.DateStart;
                    IDDateEnd.Text = template.DateEnd;
                    IDTimeStart.Text = template.TimeStart;
                    IDTimeEnd.Text = template.TimeEnd;
                    IDDurationStart.Text = template.DurationStart;
                    IDDurationEnd.Text = template.DurationEnd;
                    IDDurationLimit.SelectedIndex = IDDurationLimit.Items.IndexOf(IDDurationLimit.Items.FindByText(template.TalkTime));
                    // The report type's position in IDDReportType becomes the first _reports key
                    // part. Example: a report type found at index 1 gives "1", the column-chart
                    // entries; text that is not found gives "-1", which matches no entry.
                    hdnRptType.Value = (IDDReportType.Items.IndexOf(IDDReportType.Items.FindByText(template.ReportTypeSelected))).ToString(CultureInfo.InvariantCulture);
                }
            }
            // Runs even when no template matched, so the hidden ids always follow the current
            // selections before PopulateReportRequest and LoadSelectedReport read them.
            hdnRprtID.Value = IDXAxis.SelectedItem.Value;
            hdnYAxisID.Value = IDReportBasedOn.SelectedItem.Value;
        }

        protected void IDLastSavedSearch_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The "NONE" item loads nothing; any other choice loads the template, builds the
            // request and shows the report in one postback.
            if (((DropDownList)sender).SelectedItem.Text != "NONE")
            {
                LoadTemplateData(((DropDownList)sender).SelectedItem.Text);
                PopulateReportRequest();
                LoadSelectedReport();
            }
        }

        /// <summary>
        /// Removes one named template of the current user and rewrites the file. SingleOrDefault
        /// throws if two templates share the name, and no match leaves the file untouched. The User
        /// element stays even after its last template is removed, so later saves take the append
        /// branch.
        /// </summary>
        private void DeleteUserTemplate(string temmplateName)
        {
            XElement xdocSave = XElement.Load(GetTemplateFilePath);
            XElement xResult = (from t in xdocSave.Descendants("Template")
                                where (t.Parent != null && (t.Parent.Attribute("Id").Value.Equals(UserId) && t.Attribute("Name").Value.Equals(temmplateName)))
                                select t).SingleOrDefault();

            if (xResult != null)
            {
                xResult.Remove();
                xdocSave.Save(GetTemplateFilePath);
                LoadTemplateDdl();
            }
        }

        protected void btnDeleteTemplateLink_Click(object sender, ImageClickEventArgs e)
        {
            // Uses the selected item's text, which is the template name bound by LoadTemplateDdl.
            DeleteUserTemplate(IDLastSavedSearch.SelectedItem.Text);
        }
        private void loadSearchTableFields() {
        }
        private void LoadTableFieldsGrid() {
            // Only bound on first load. Each row's data key must be one of the "1" to "21" keys of
            // _gridKeys for its checkbox to set a report flag.
            gvTableField.DataSource = ReportManager.GetTableFieldsStatic();
            gvTableField.DataBind();
        }
        protected void gvTableField_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }
       
        /// <summary>
        /// Runs the custom report. This path has no catch, so errors other than the known database
        /// message reach the ASP.NET error handling.
        /// </summary>
        protected void btnViewCustomReport_Click(object sender, EventArgs e)
        {
            PopulateReportRequestCr();
            LoadSelectedReportCr();
        }
        protected void GetSelectedRecords() {
            
        }
        /// <summary>
        /// Builds _reportRequest for the custom search with ReportType fixed to Excel. The column
        /// index comes from int.Parse on ddlTableField, so that list's values must be whole
        /// numbers. The column filter applies only when SearchCustomReport holds, and detail rows
        /// only when a grid checkbox is ticked.
        /// </summary>
        private void PopulateReportRequestCr()
        {
            if (_reportRequest == null)
            {
                _reportRequest = new ReportRequest { QueryParameter = new QueryParameter() };
            }

            _reportRequest.ReportType = ReportType.Excel;

            _reportRequest.XAxisData = (XAxisData)Enum.Parse(typeof(XAxisData), ddlXAxisCR.SelectedValue);
            _reportRequest.GroupData = (GroupData)Enum.Parse(typeof(GroupData), ddlDataItemCR.SelectedValue);
            _reportRequest.QueryParameter.FromDate = Convert.ToDateTime(txtDateStartCR.Text).ToString("yyyyMMdd");
            _reportRequest.QueryParameter.ToDate = Convert.ToDateTime(txtDateEndCR.Text).ToString("yyyyMMdd");
            _reportRequest.QueryParameter.TimeStart = txtTimeStartCR.Text;
            _reportRequest.QueryParameter.TimeEnd = txtTimeEndCR.Text;
            _reportRequest.QueryParameter.DurationStart = txtDurationStartCR.Text;
            _reportRequest.QueryParameter.DurationEnd = txtDurationEndCR.Text;
            _reportRequest.QueryParameter.OptionGroupString = hdnGroupOption.Value;
            _reportRequest.QueryParameter.OptionGroupExtString = hdnGroupOptionExt.Value;
            _reportRequest.QueryParameter.OptionExtString = hdnOptionExt.Value;

            _reportRequest.IsCustomReport = SearchCustomReport;
            _reportRequest.IsCustomReportDetails = GetCustomReportDetails;
            _reportRequest.CustomReportColumnIndex = int.Parse(ddlTableField.SelectedItem.Value);
            _reportRequest.CustomReportSearchCriteria = txtSearchTableField.Text;
        }


        /// <summary>
        /// Same as GetExcelSearchResults but calls PerformSearchCR. Errors other than "Invalid
        /// Database Operation..." are rethrown with their stack instead of redirecting.
        /// </summary>
        public void GetExcelSearchResultsCr()
        {
            try
            {
                _reportResponse = ReportManager.PerformSearchCR(_reportRequest);
                _callResults = _reportResponse.CallInfos;
            }
            catch (Exception e)
            {
                if (e.Message == "Invalid Database Operation...")
                {
                    IDDivMsg.Visible = true;
                    IDGridReportViewer.Visible = false;
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Loads the custom report. The key's first part is always "0" and its data part comes from
        /// ddlReportDataCR, not ddlDataItemCR, which PopulateReportRequestCr reads. The main rows
        /// and the custom detail rows are bound as two data sources before parameters are set,
        /// because SetReportParametersExcelCr reads the same detail list.
        /// </summary>
        private void LoadSelectedReportCr()
        {
            GetExcelSearchResultsCr();
            IDGridReportViewer.Reset();
            if (_callResults != null && _callResults.Count != 0)
            {
                IDGridReportViewer.Visible = true;
                IDdivSaveSearch.Visible = true;
                IDDivMsg.Visible = false;
                if (CustomReports.ContainsKey(new Tuple<string, string, string>("0", ddlXAxisCR.SelectedItem.Value, ddlReportDataCR.SelectedItem.Value)))
                {
                    Tuple<string, string> customReport = CustomReports[CollectionHelper.GetTuple("0", ddlXAxisCR.SelectedItem.Value, ddlReportDataCR.SelectedItem.Value)];
                    IDGridReportViewer.LocalReport.ReportEmbeddedResource = customReport.Item1;
                    IDGridReportViewer.LocalReport.DataSources.Clear();
                    IDGridReportViewer.LocalReport.DataSources.Add(new ReportDataSource(customReport.Item2, _callResults));
                    // This data set name is fixed, so every layout in CustomReports must declare a
                    // data set called dsCustomReportCallDetails.
                    IDGridReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCustomReportCallDetails", _reportResponse.CustomCallInfoDetails));
                    SetReportParametersExcelCr();
                    IDGridReportViewer.LocalReport.Refresh();

                }
            }
            else
            {
                IDGridReportViewer.Visible = false;
                IDdivSaveSearch.Visible = false;
                IDDivMsg.Visible = true;
                hdSetEmailRprtPath.Value = "";
            }
        }
    }
}
