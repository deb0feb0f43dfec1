/*
 * Builds the evaluation page's tree of groups and users for signed-in users who have search
 * rights. Page_Load checks the session user. On first load it fetches a flat table through
 * ClsDao.GetusersTree into _tbl, then nests its rows as TreeView nodes under a fixed Parent root.
 * The filter drop-down clears the tree and rebuilds it, passing its selected value as the type.
 * GetUsersTree must run before initTreeView, which only reads _tbl. The static helpers read the
 * session user type and keep a record count in session.
 */
using PelviNix.Layers.SiteCode;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelviNix.Util;


namespace PelviNix
{
    public partial class Evaluation : System.Web.UI.Page
    {
        #region Private Member

        /// <summary>
        /// Flat rows from GetUsersTree, read by every recursive initTreeView call.
        /// </summary>
        private DataTable _tbl;
        /// <summary>
        /// Scratch reference used only while building the column set.
        /// </summary>
        private DataColumn _col;

        #endregion Private Member

        #region Event Handling

        protected void Page_Load(object sender, EventArgs e)
        {
            // If the session holds no clsUsers, this redirects to Default.aspx and ends the
            // request, so xUser is a session user from here on.
            clsUsers xUser = getUserProperties();
            try
            {
                // The search flag must be exactly "1".
                if (xUser.search != "1")
                    Response.Redirect("InvalidAccess.aspx", true);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Response.Redirect with true raises ThreadAbortException. Rethrowing it keeps the
                // InvalidAccess redirect from being replaced by the Default.aspx one below.
                throw;
            }
            catch (Exception)
            {
                Response.Redirect("default.aspx", true);
            }

            UsersTree.Attributes.Add("onclick", "OnTreeClick(event)");
            // Page size from ClsConfig, kept in a hidden field on the page.
            txtRowCount.Value = ClsConfig.GetPagesCount();

            ttHiddenUIDX.Value = xUser.UserNum;
            if (Request.IsAuthenticated)
            {
                try
                {
                    if (!IsPostBack)
                    {
                        // Type 0 is used before any filter is chosen.
                        GetUsersTree(0);
                        // "1000::1" splits into "1000", "" and "1". Only "1000" is used, as the
                        // ParentGroupID of the top-level rows.
                        var parent = new TreeNode { Text = "Parent", Value = "1000::1" };
                        initTreeView(parent);
                        UsersTree.Nodes.Add(parent);
                        UsersTree.ExpandAll();

                        // Refreshes the update panel so the new tree is sent on a partial
                        // postback.
                        upd1.Update();
                    }
                }
                catch (Exception exception)
                {
                    ErrorHandler.WriteError(exception.Message);
                }
            }
        }

        protected void ddlFilterUserTree_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                UsersTree.Nodes.Clear();
                // A non-numeric selection makes Convert.ToInt16 throw; the error is logged and the
                // tree stays cleared.
                GetUsersTree(Convert.ToInt16(ddlFilterUserTree.SelectedValue));
                var parent = new TreeNode()
                {
                    Text = "Parent",
                    Value = "1000::1"
                };
                initTreeView(parent);
                UsersTree.Nodes.Add(parent);
                UsersTree.ExpandAll();
            }
            catch (Exception exception)
            {
                ErrorHandler.WriteError(exception.Message);
            }
        }

        #endregion Event Handling

        #region Methods

        /// <summary>
        /// Redirect with true ends the request, so the method only ever returns the clsUsers held
        /// in session.
        /// </summary>
        private static clsUsers getUserProperties()
        {
            clsUsers users = new clsUsers();
            if (HttpContext.Current.Session["Users"] != null)
            {
                users = HttpContext.Current.Session["Users"] as clsUsers;
                if (users == null) HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return users;
        }

        /// <summary>
        /// UserType is parsed as Int16. A missing or non-clsUsers session entry leads to the
        /// redirect; return 1 runs only if that redirect does not end the request.
        /// </summary>
        public static int getUsertype()
        {
            if (HttpContext.Current.Session["Users"] != null)
            {
                clsUsers users = HttpContext.Current.Session["Users"] as clsUsers;
                if (users != null) return Convert.ToInt16(users.UserType);
            }
            HttpContext.Current.Response.Redirect("Default.aspx", true);
            return 1; // Stop warning
        }

        private void GetUsersTree(short Type)
        {
            try
            {
                clsUsers xUser = getUserProperties();
                // The 5 and 1 are passed as they stand; only the last argument comes from the
                // filter.
                var ds = ClsDao.GetusersTree(Convert.ToInt64(xUser.UserNum), 5, 1, Type);
                _tbl = ds.Tables[0];
            }
            catch (Exception exception)
            {
                // On failure _tbl keeps its old value. On first load that is null, so initTreeView
                // logs the null reference and the root stays empty.
                ErrorHandler.WriteError(exception.Message);
            }
        }

        /// <summary>
        /// Builds a table of the rows whose ParentGroupID equals the first part of N.Value, adds
        /// one child node for each, and recurses into the children that are groups.
        /// </summary>
        private void initTreeView(TreeNode N)
        {
            try
            {
                DataTable tempTbl = new DataTable();
                _col = new DataColumn("GroupID");
                tempTbl.Columns.Add(_col);
                _col = new DataColumn("ParentGroupID");
                tempTbl.Columns.Add(_col);
                _col = new DataColumn("NodeCaption");
                tempTbl.Columns.Add(_col);
                _col = new DataColumn("IsGroup");
                tempTbl.Columns.Add(_col);
                _col = new DataColumn("Param1");
                tempTbl.Columns.Add(_col);
                _col = new DataColumn("Param2");
                tempTbl.Columns.Add(_col);
                tempTbl.AcceptChanges();

                string[] nodeValues = N.Value.Split(':');
                var mParentID = nodeValues[0];

                DataRow oRow;
                foreach (DataRow dRow in _tbl.Rows)
                {
                    // A row whose parent is itself is left out, so it is not added as its own
                    // child.
                    if (dRow["ParentGroupID"].ToString() == mParentID && dRow["ParentGroupID"].ToString() != dRow["GroupID"].ToString())
                    {
                        oRow = tempTbl.NewRow();
                        oRow["GroupID"] = dRow["GroupID"].ToString();
                        oRow["ParentGroupID"] = dRow["ParentGroupID"].ToString();
                        oRow["NodeCaption"] = dRow["NodeCaption"].ToString();
                        oRow["IsGroup"] = dRow["IsGroup"].ToString();
                        oRow["Param1"] = dRow["Param1"].ToString();
                        oRow["Param2"] = dRow["Param2"].ToString();
                        tempTbl.Rows.Add(oRow);
                        tempTbl.AcceptChanges();
                    }
                }

                TreeNode newNode;
                foreach (DataRow dr in tempTbl.Rows)
                {
                    newNode = new TreeNode();
                    newNode.Text = dr["NodeCaption"].ToString();
                    // For example, Param1 7, Param2 abc and IsGroup 1 give "7:abc:1", and the
                    // recursive call then looks for rows whose ParentGroupID is "7".
                    newNode.Value = dr["Param1"].ToString() + ":" + dr["Param2"].ToString() + ":" + dr["IsGroup"].ToString();
                    if (dr["IsGroup"].ToString() == "1")
                    {
                        initTreeView(newNode);
                    }
                    N.ChildNodes.Add(newNode);
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.WriteError(exception.Message);
            }
        }


        public static void SetTotalRowCount(int count)
        {
            // Stored per session, under a key unique to this page.
            HttpContext.Current.Session["Evaluation.TotalRecordsCount"] = count;
        }

        public static int GetTotalRowCount()
        {
            // Convert.ToInt32(null) is 0, so this returns 0 until SetTotalRowCount has run.
            return Convert.ToInt32(HttpContext.Current.Session["Evaluation.TotalRecordsCount"]);
        }
        #endregion Methods
    }
}
