/*
 * Builds the monitor page's tree of groups and users for signed-in users whose Monitor flag is
 * "1". Page_Load checks the session user and on first load fills _tbl through GetUsersTree, then
 * InitTreeView nests its rows under a fixed Parent root. The filter drop-down rebuilds the tree
 * with its selected value as the type. Any failure in Page_Load other than the access redirect
 * sends the user to Default.aspx.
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
    public partial class Monitor : System.Web.UI.Page
    {
        #region Private Member

        /// <summary>
        /// Flat rows from GetUsersTree, read by every recursive InitTreeView call.
        /// </summary>
        private DataTable _tbl;
        /// <summary>
        /// Scratch reference used only while building the column set.
        /// </summary>
        private DataColumn _col;

        #endregion Private Member

        #region Public Member

        public bool LoadData { set; get; }

        #endregion Public Member

        #region Event Handling

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {

                // With no clsUsers in session this redirects to Default.aspx and ends the request.
                clsUsers xUser = GetUserProperties();
                if (xUser.Monitor != "1")
                    Response.Redirect("InvalidAccess.aspx", true);

                // Clicks on the tree are passed to the client function OnTreeClick.
                UsersTree.Attributes.Add("onclick", "OnTreeClick(event)");
                if (Request.IsAuthenticated)
                {
                    if (!IsPostBack)
                    {
                        // Type 0 is used before any filter is chosen.
                        GetUsersTree(0);
                        // Only "1000", the first part of the value, is used: it is the
                        // ParentGroupID of the top-level rows.
                        var parent = new TreeNode { Text = "Parent", Value = "1000::1" };
                        InitTreeView(parent);
                        UsersTree.Nodes.Add(parent);
                        UsersTree.ExpandAll();
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Rethrown so that the InvalidAccess redirect, which raises ThreadAbortException,
                // is not replaced by the Default.aspx redirect below.
                throw;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
        }

        /// <summary>
        /// There is no try here, so a non-numeric value or a database error propagates out of the
        /// handler, after the tree has already been cleared.
        /// </summary>
        protected void ddlFilterUserTree_SelectedIndexChanged(object sender, EventArgs e)
        {
            UsersTree.Nodes.Clear();
            GetUsersTree(Convert.ToInt16(ddlFilterUserTree.SelectedValue));
            var parent = new TreeNode { Text = "Parent", Value = "1000::1" };

            InitTreeView(parent);
            UsersTree.Nodes.Add(parent);
            UsersTree.ExpandAll();
        }

        #endregion Event Handling

        #region Methods

        /// <summary>
        /// Redirect with true ends the request, so the method only returns the clsUsers held in
        /// session.
        /// </summary>
        private static clsUsers GetUserProperties()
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
        /// When the session holds something other than clsUsers, no redirect happens and 1 is
        /// returned.
        /// </summary>
        public static int GetUsertype()
        {
            if (HttpContext.Current.Session["Users"] != null)
            {
                clsUsers users = HttpContext.Current.Session["Users"] as clsUsers;
                if (users != null) return Convert.ToInt16(users.UserType);
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return 1; // Stop warning
        }

        private void GetUsersTree(short type)
        {
            clsUsers xUser = GetUserProperties();
            // The 3 and 1 are passed as they stand; Evaluation passes 5 in the same position.
            var ds = ClsDao.GetusersTree(Convert.ToInt64(xUser.UserNum), 3, 1, type);
            _tbl = ds.Tables[0];
        }

        /// <summary>
        /// Adds a child node for each row whose ParentGroupID equals the first part of n.Value, and
        /// recurses into the children whose IsGroup is "1".
        /// </summary>
        private void InitTreeView(TreeNode n)
        {
            try
            {
                var tempTbl = new DataTable();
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

                var nodeValues = n.Value.Split(':');
                var mParentId = nodeValues[0];

                DataRow oRow;

                foreach (DataRow dRow in _tbl.Rows)
                {
                    // The per-row catch logs one bad row and carries on with the rest.
                    try
                    {
                        if (dRow["ParentGroupID"].ToString() != mParentId)
                        {
                            continue;
                        }
                        // A row whose parent is itself is skipped, so it is not added as its own
                        // child.
                        if (dRow["ParentGroupID"].ToString() == dRow["GroupID"].ToString())
                        {
                            continue;
                        }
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
                    catch (Exception ex)
                    {
                        ErrorHandler.WriteError(ex.Message);
                    }
                }

                foreach (DataRow dr in tempTbl.Rows)
                {
                    var newNode = new TreeNode
                    {
                        Text = dr["NodeCaption"].ToString(),
                        Value = dr["Param1"] + ":" + dr["Param2"] + ":" + dr["IsGroup"]
                    };
                    if (dr["IsGroup"].ToString() == "1")
                    {
                        InitTreeView(newNode);
                    }
                    n.ChildNodes.Add(newNode);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex.Message);
            }
        }

        #endregion Methods
    }
}
