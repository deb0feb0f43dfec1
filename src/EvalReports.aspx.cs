/*
 * Drives an evaluation report page for the session user. On each load it checks the user's search
 * permission and copies the configured database settings onto ConnectionStringHelper. On the first
 * authenticated request it builds a users tree in two ordered steps: GetUsersTree loads rows into
 * _tbl, then initTreeView recursively turns rows under a parent id into nodes. The View button
 * reads the filter controls and queries evaluation data, then chooses an embedded RDLC by report
 * type and grouping, binds the data and sets the display parameters. A missing or wrong session
 * user sends the browser to Default.aspx.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelviNix.Util;

namespace PelviNix
{
    public partial class EvalReports : System.Web.UI.Page
    {
        /// <summary>
        /// Because the field is static, one value is shared by every request in the process; it is
        /// written and read only through SetTotalRowCount and GetTotalRowCount.
        /// </summary>
        private static int _totalRecordsCount;
        /// <summary>
        /// Filled by GetUsersTree and read by initTreeView; it stays null if that load failed.
        /// </summary>
        private System.Data.DataTable _tbl;
        /// <summary>
        /// Scratch reference reused for each column that initTreeView adds.
        /// </summary>
        private System.Data.DataColumn _col;
        protected void Page_Load(object sender, EventArgs e)
        {
            // This call sits outside the try, so a session redirect ends the request before the
            // permission check runs.
            Layers.SiteCode.clsUsers oUserProperties = GetUserProperties();
            try
            {
                // Only "1" grants access; any other value, including null, goes to
                // InvalidAccess.aspx.
                if (oUserProperties.search != "1") // check Search Permissions
                {
                    Response.Redirect("InvalidAccess.aspx", true);

                }
                // The static connection settings are set on every load, before any tree or report
                // query runs.
                ConnectionStringHelper.DataSource = Layers.SiteCode.ClsConfig.GetServerName();
                ConnectionStringHelper.InitialCatalog = Layers.SiteCode.ClsConfig.GetDbName();
                ConnectionStringHelper.UserID = Layers.SiteCode.ClsConfig.GetDbUser();
                ConnectionStringHelper.Password = Layers.SiteCode.ClsConfig.GetDbPassword();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Redirect with true ends the request by throwing ThreadAbortException. Rethrowing
                // here stops the general catch below from turning the InvalidAccess redirect into
                // a default.aspx one.
                throw;
            }
            catch (Exception)
            {
                // Any failure while reading the configuration sends the user to default.aspx.
                Response.Redirect("default.aspx", true);
            }
            // The client click handler is attached on every request, postbacks included.
            UsersTree.Attributes.Add("onclick", "OnTreeClick(event)");
            if (Request.IsAuthenticated)
            {
                try
                {
                    // The tree is built only on the first request; on postbacks the TreeView
                    // restores its nodes from view state.
                    if (!IsPostBack)
                    {
                        // This has to run before initTreeView because it fills _tbl; 0 is passed
                        // as Type.
                        GetUsersTree(0);
                        // The root value "1000::1" splits into "1000", "" and "1", so its children
                        // are rows whose ParentGroupID is "1000".
                        var nd = new TreeNode
                        {
                            Text = "Parent",
                            Value = "1000::1"
                        };
                        initTreeView(nd);
                        UsersTree.Nodes.Add(nd);
                        UsersTree.ExpandAll();
                        upd1.Update();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged by message only, and the page still renders with whatever
                    // tree was built.
                    Layers.SiteCode.ErrorHandler.WriteError(ex.Message);
                }
            }
        }
        private static Layers.SiteCode.clsUsers GetUserProperties()
        {
            var properties = new Layers.SiteCode.clsUsers();
            if (HttpContext.Current.Session["Users"] != null)
            {
                properties = HttpContext.Current.Session["Users"] as Layers.SiteCode.clsUsers;
                if (properties == null)
                {
                    HttpContext.Current.Response.Redirect("Default.aspx", true);
                }
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return properties;
        }
        /// <summary>
        /// Converts UserType with Convert.ToInt16, so "2" gives 2 and a non-numeric value throws
        /// FormatException. Without a valid session user it redirects with endResponse true, which
        /// means the trailing 1 is not reached in normal flow.
        /// </summary>
        public static int getUsertype()
        {
            if (HttpContext.Current.Session["Users"] != null)
            {
                var users = HttpContext.Current.Session["Users"] as Layers.SiteCode.clsUsers;
                if (users != null)
                    return Convert.ToInt16(users.UserType);
            }
            HttpContext.Current.Response.Redirect("Default.aspx", true);
            return 1;
        }
        /// <summary>
        /// Loads the session user's tree rows into _tbl. On failure it only logs, which leaves _tbl
        /// unchanged.
        /// </summary>
        private void GetUsersTree(short Type)
        {
            // get Rows from DataBase
            try
            {
                Layers.SiteCode.clsUsers oUserProperties = GetUserProperties();

                // Convert.ToInt64 throws on a non-numeric UserNum, and that error is logged below.
                var dtTemp = Layers.SiteCode.ClsDao.GetusersTree(Convert.ToInt64(oUserProperties.UserNum),
                                                                 5/*MaxLevel*/,
                                                                 1, Type);
                // Only the first table of the returned DataSet is used.
                _tbl = dtTemp.Tables[0];
            }
            catch (Exception ex)
            {
                Layers.SiteCode.ErrorHandler.WriteError(ex.Message);
            }
        }
        /// <summary>
        /// Adds to N every row in _tbl whose ParentGroupID equals the part of N.Value before the
        /// first colon, recursing into rows flagged as groups.
        /// </summary>
        private void initTreeView(TreeNode N)
        {
            try
            {
                // The matching rows are copied into this six-column table, with every value stored
                // as text.
                var getTree = new System.Data.DataTable();
                _col = new System.Data.DataColumn("GroupID");
                getTree.Columns.Add(_col);

                _col = new System.Data.DataColumn("ParentGroupID");
                getTree.Columns.Add(_col);

                _col = new System.Data.DataColumn("NodeCaption");
                getTree.Columns.Add(_col);

                _col = new System.Data.DataColumn("IsGroup");
                getTree.Columns.Add(_col);

                _col = new System.Data.DataColumn("Param1");
                getTree.Columns.Add(_col);

                _col = new System.Data.DataColumn("Param2");
                getTree.Columns.Add(_col);
                getTree.AcceptChanges();

                string[] Values = N.Value.Split(':');
                string ParentGroupID = Values[0];
                System.Data.DataRow dr;

                foreach (System.Data.DataRow drW in _tbl.Rows)
                {
                    // The second test stops a row that names itself as its own parent from being
                    // listed as its own child.
                    if (drW["ParentGroupID"].ToString() == ParentGroupID &&
                        drW["ParentGroupID"].ToString() != drW["GroupID"].ToString())
                    {
                        dr = getTree.NewRow();
                        dr["GroupID"] = drW["GroupID"].ToString();
                        dr["ParentGroupID"] = drW["ParentGroupID"].ToString();
                        dr["NodeCaption"] = drW["NodeCaption"].ToString();
                        dr["IsGroup"] = drW["IsGroup"].ToString();
                        dr["Param1"] = drW["Param1"].ToString();
                        dr["Param2"] = drW["Param2"].ToString();
                        getTree.Rows.Add(dr);
                        getTree.AcceptChanges();
                    }
                }
                foreach (System.Data.DataRow drT in getTree.Rows)
                {
                    var node = new TreeNode
                    {
                        Text = drT["NodeCaption"].ToString(),
                        Value = drT["Param1"].ToString() + ":" + drT["Param2"].ToString() + ":" + drT["IsGroup"].ToString()
                    };
                    // Only rows with IsGroup "1" are expanded; all other rows stay leaves.
                    if (drT["IsGroup"].ToString() == "1")
                    {
                        initTreeView(node);
                    }
                    N.ChildNodes.Add(node);
                }
            }
            catch (Exception ex)
            {
                // A failure such as a null _tbl or a missing column is logged, and nodes added
                // before the error remain in the tree.
                Layers.SiteCode.ErrorHandler.WriteError(ex.Message);
            }
        }

        public static void SetTotalRowCount(int count)
        {
            _totalRecordsCount = count;
        }

        public static int GetTotalRowCount()
        {
            return _totalRecordsCount;
        }

        /// <summary>
        /// Any error from building the report, including bad date or number input, is logged and
        /// the user is redirected to Default.aspx.
        /// </summary>
        protected void btnView_Click(object sender, EventArgs e)
        {
                try
                {
                    LoadRequiredReport();
                }
                catch (Exception ex)
                {
                    Layers.SiteCode.ErrorHandler.WriteError(ex.Message);
                    HttpContext.Current.Response.Redirect("Default.aspx", true);

                }
        }

        /// <summary>
        /// Reads the filters, fetches the report rows, and then either binds an RDLC or shows the
        /// no-data message.
        /// </summary>
        public void LoadRequiredReport()
        {
            var reportTypeValue = ReportType.SelectedValue;
            var reportByValue = ReportBy.SelectedValue;
            // A non-empty date is parsed with Convert.ToDateTime in the current culture and
            // rewritten as eight digits in year-month-day order, while an empty box stays "".
            // Unparsable text throws FormatException.
            string stDateStart = (txtDateStart.Text == "") ? "" : Convert.ToDateTime(txtDateStart.Text).ToString("yyyyMMdd");

            string stDateEnd = (txtDateEnd.Text == "") ? "" : Convert.ToDateTime(txtDateEnd.Text).ToString("yyyyMMdd");
            var qaFormId = selectedForm.Value;
            // Blank score bounds become "0". Convert.ToInt32 below throws FormatException on
            // non-numeric text, and an empty selectedForm value does the same.
            var minscore = (MinScore.Text == "") ? "0" : MinScore.Text;
            var maxscore = (MaxScore.Text == "") ? "0" : MaxScore.Text;
            var EvaluationTypeValue = EvaluationType.Value;
            var optionString = OptionString.Value;

            // A non-empty value gets one leading space, so "abc" becomes " abc"; an empty value
            // stays empty.
            if (optionString != "")
                optionString = " " + optionString;

            Layers.SiteCode.clsUsers oUserProperties = GetUserProperties();
            string strServerUserNum = "0";
            // User type "0" limits the query to the user's own UserNum, while every other type
            // passes "0".
            if (oUserProperties.UserType == "0")
            {
                //user report
                strServerUserNum = oUserProperties.UserNum;
            }

            // Both static values are zeroed before the query. TotalScore is read again afterwards
            // for the score parameter, so a query that leaves it untouched shows 0.
            Layers.BLL.EvalInfo.TotalScore = 0;
            Layers.BLL.EvalInfo.EvalId = 0;
            var repModel = new Layers.DAL.CallInfoDAL().GetEvalReport(stDateStart, stDateEnd, Convert.ToInt32(qaFormId), EvaluationTypeValue,
                                                                      Convert.ToInt32(minscore),
                                                                      Convert.ToInt32(maxscore),
                                                                      strServerUserNum, optionString);

            // Reset drops the previous report definition before a new one is chosen.
            IDGridReportViewer.Reset();
            // A null or empty result hides the viewer and shows IDDivMsg instead.
            if (repModel != null && repModel.Count != 0)
            {
                IDGridReportViewer.Visible = true;
                IDDivMsg.Visible = false;
                // The outer value picks the family: 1 is tables under Reports.Eval, 2 is column
                // charts and 3 is stacked charts. The inner value picks the Agent, Group or Scorer
                // variant. Any unmatched value sets no definition or data source.
                switch (reportTypeValue)
                {
                    case ("1"):
                        {
                            switch (reportByValue)
                            {
                                case ("1"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.Eval.ZENDADOREvalReportByAgent.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        // The data source name must match the dataset name inside
                                        // the chosen RDLC; all three table variants share this
                                        // one.
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalReportByAgent", repModel));
                                        break;
                                    }
                                case ("2"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.Eval.ZENDADOREvalReportByGroup.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalReportByAgent", repModel));
                                        break;
                                    }
                                case ("3"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.Eval.ZENDADOREvalReportByScorer.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalReportByAgent", repModel));
                                        break;
                                    }
                            }
                            break;
                        }
                    case ("2"):
                        {
                            switch (reportByValue)
                            {
                                case ("1"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.EvalColumn.EvalAgentColChart.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        // All three chart families of types 2 and 3 share this
                                        // dataset name.
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalColChartByAgent", repModel));
                                        break;
                                    }
                                case ("2"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.EvalColumn.EvalGroupColChart.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalColChartByAgent", repModel));
                                        break;
                                    }
                                case ("3"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.EvalColumn.EvalScorerColChart.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalColChartByAgent", repModel));
                                        break;
                                    }
                            }
                            break;
                        }
                    case ("3"):
                        {
                            switch (reportByValue)
                            {
                                case ("1"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.EvalPie.EvalAgentStackedChart.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalColChartByAgent", repModel));
                                        break;
                                    }
                                case ("2"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.EvalPie.EvalGroupStackedChart.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalColChartByAgent", repModel));
                                        break;
                                    }
                                case ("3"):
                                    {
                                        IDGridReportViewer.LocalReport.ReportEmbeddedResource = "PelviNix.Reports.EvalPie.EvalScorerStackedChart.rdlc";
                                        IDGridReportViewer.LocalReport.DataSources.Clear();
                                        IDGridReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource("dsZENDADOREvalColChartByAgent", repModel));
                                        break;
                                    }
                            }
                            break;
                        }
                }

                // Parameters are set only after a definition is chosen, because SetParameters
                // applies to the loaded report.
                SetReportParameters(Layers.BLL.EvalInfo.TotalScore);
                IDGridReportViewer.LocalReport.Refresh();

            }
            else
            {
                IDGridReportViewer.Visible = false;
                IDDivMsg.Visible = true;
            }

        }

        public void SetReportParameters(double totalScore)
        {
            // The displayed dates use DateTimeHelper.DateOutputFormat rather than the eight-digit
            // form sent to the query.
            var pFromDate = new Microsoft.Reporting.WebForms.ReportParameter("pFromDate", (txtDateStart.Text == "") ? "" : Convert.ToDateTime(txtDateStart.Text).ToString(DateTimeHelper.DateOutputFormat));

            var pToDate = new Microsoft.Reporting.WebForms.ReportParameter("pToDate", (txtDateEnd.Text == "") ? "" : Convert.ToDateTime(txtDateEnd.Text).ToString(DateTimeHelper.DateOutputFormat));
            // The value comes from the txtQAForm hidden field and is bound to the report parameter
            // "pFormName".
            var pUserName = new Microsoft.Reporting.WebForms.ReportParameter("pFormName", txtQAForm.Value);

            // For example, a totalScore of 87.5 gives "[Score: 87.5]", with the number formatted
            // in the current culture.
            var paramTotalScore = new Microsoft.Reporting.WebForms.ReportParameter("paramTotalScore", ("[Score: " + totalScore + "]"));
            var reportParameters = new Microsoft.Reporting.WebForms.ReportParameter[] { pFromDate, pToDate, pUserName, paramTotalScore };
            // Each of the four names has to be declared in the chosen RDLC, or the viewer throws.
            IDGridReportViewer.LocalReport.SetParameters(reportParameters);
        }
    }
}
