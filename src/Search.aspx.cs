/*
 * Prepares the search page. It checks that the session user has search rights, passes the
 * configured row count to the browser through a hidden field, and builds a TreeView of groups and
 * users. GetUsersTree loads a flat list for the current user into the field _tbl. initTreeView
 * then turns that list into nodes recursively, under a root node added in code. The tree is built
 * on the first request and rebuilt whenever the filter dropdown changes. GetUsersTree must run
 * before initTreeView, because initTreeView reads _tbl.
 */
namespace PelviNix
{
    #region NameSpaces
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using PelviNix.Layers.SiteCode;
    #endregion

    #region Class Search

    /// <summary>
    /// Summary description for Search.
    /// </summary>
    public partial class Search : System.Web.UI.Page
    {

        #region User Defined Variables

        /// <summary>
        /// Holds the flat rows from ClsDao.GetusersTree, shared by GetUsersTree and initTreeView
        /// within one request. It stays null until GetUsersTree succeeds.
        /// </summary>
        DataTable _tbl;
        /// <summary>
        /// A scratch column reused while initTreeView builds its table.
        /// </summary>
        DataColumn _col;

        #endregion

        #region User Specific Methods

        #endregion

        #region User Defined Methods

        /// <summary>
        /// To Get the User Details
        /// </summary>
        /// <returns>User Details</returns>
        private static clsUsers getUserProperties()
        {
            var clsUsers = new clsUsers();
            if (HttpContext.Current.Session["Users"] != null)
            {
                clsUsers = HttpContext.Current.Session["Users"] as clsUsers;
                if (clsUsers == null)
                {
                    HttpContext.Current.Response.Redirect("Default.aspx", true);
                }
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return clsUsers;
        }

        /// <summary>
        /// Converts the session user's type through Int16, so a value outside that range throws.
        /// Redirect with true ends the request, so the closing return only satisfies the compiler.
        /// </summary>
        public static int getUsertype()
        {
            if (HttpContext.Current.Session["Users"] != null)
            {
                clsUsers clsUsers = HttpContext.Current.Session["Users"] as clsUsers;
                if (clsUsers != null) return Convert.ToInt16(clsUsers.UserType);
            }

            HttpContext.Current.Response.Redirect("Default.aspx", true);
            return 1;
        }

        #endregion

        #region Predefined Events

        /// <summary>
        /// To Do all the page_Load Events 
        /// </summary>
        /// <param name="sender">Object type having source which raise page load Events</param>
        /// <param name="e">Arguments associated with the Events</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            var clsUsers = getUserProperties();
            try
            {
                // Redirect with true raises ThreadAbortException. That exception is rethrown here
                // so that it is not caught by the general handler below and sent to default.aspx
                // instead.
                if (clsUsers.search != "1") Response.Redirect("InvalidAccess.aspx", true);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch(Exception ex)
            {
                Response.Redirect("default.aspx", true);
            }
            UsersTree.Attributes.Add("onclick", "OnTreeClick(event)");

            // Set on every request, so a changed PageCount setting reaches the browser on the next
            // postback.
            txtRowCount.Value = ClsConfig.GetPagesCount();

            // A request that is not authenticated gets no tree, even when a session user exists.
            if (!Request.IsAuthenticated) return;
            try
            {
                if (IsPostBack) return;
                GetUsersTree(0);

                // The root value follows the Param1:Param2:IsGroup shape of child nodes. Its first
                // part, 1000, selects the rows whose ParentGroupID is 1000 as top-level nodes.
                var n1 = new TreeNode { Text = "Parent", Value = "1000::1" };

                initTreeView(n1);

                UsersTree.Nodes.Add(n1);
                UsersTree.ExpandAll();
                upd1.Update();
            }
            catch (Exception ex)
            {
                PelviNix.Layers.SiteCode.ErrorHandler.WriteError(ex.Message);
            }
        }

        #endregion

        #region Specific Methods to bind Tree View

        /// <summary>
        /// To bind Users or Groups to Tree View
        /// </summary>
        /// <param name="Type">User or Group type</param>
        private void GetUsersTree(short Type)
        {
            try
            {
                clsUsers clsUsers = getUserProperties();

                // Only the first table of the result is kept. If the call fails, _tbl stays null,
                // and initTreeView then logs the resulting exception.
                DataSet lDataSet = ClsDao.GetusersTree(Convert.ToInt64(clsUsers.UserNum), 4, 1, Type);
                _tbl = lDataSet.Tables[0];
            }
            catch (Exception ex)
            {
                PelviNix.Layers.SiteCode.ErrorHandler.WriteError(ex.Message);
            }
        }

        /// <summary>
        /// To Initialise the Tree View
        /// </summary>
        /// <param name="N">Tree Node</param>
        private void initTreeView(TreeNode N)
        {
            try
            {
                DataTable locTable = new DataTable();

                _col = new DataColumn("GroupID");
                locTable.Columns.Add(_col);

                _col = new DataColumn("ParentGroupID");
                locTable.Columns.Add(_col);

                _col = new DataColumn("NodeCaption");
                locTable.Columns.Add(_col);

                _col = new DataColumn("IsGroup");
                locTable.Columns.Add(_col);

                _col = new DataColumn("Param1");
                locTable.Columns.Add(_col);

                _col = new DataColumn("Param2");
                locTable.Columns.Add(_col);

                locTable.AcceptChanges();

                // Splitting "1000::1" on ':' gives "1000", "" and "1"; only the first part is
                // used, as the parent ID to match.
                string[] Val = N.Value.Split(':');
                string ParentID = Val[0];

                DataRow _row;
                foreach (DataRow rowMain in _tbl.Rows)
                {
                    // Rows whose parent is their own group are skipped, which keeps a
                    // self-parented row from recursing into itself.
                    if (rowMain["ParentGroupID"].ToString() == ParentID && (rowMain["ParentGroupID"].ToString() != rowMain["GroupID"].ToString()))
                    {

                        _row = locTable.NewRow();

                        _row["GroupID"] = rowMain["GroupID"].ToString();
                        _row["ParentGroupID"] = rowMain["ParentGroupID"].ToString();
                        _row["NodeCaption"] = rowMain["NodeCaption"].ToString();
                        _row["IsGroup"] = rowMain["IsGroup"].ToString();
                        _row["Param1"] = rowMain["Param1"].ToString();
                        _row["Param2"] = rowMain["Param2"].ToString();

                        locTable.Rows.Add(_row);
                        locTable.AcceptChanges();
                    }
                }

                TreeNode n1;

                foreach (DataRow rowMain in locTable.Rows)
                {
                    n1 = new TreeNode();
                    n1.Text = rowMain["NodeCaption"].ToString();
                    // For example, Param1 7, Param2 x and IsGroup 1 give the value "7:x:1". The
                    // recursive call then looks for rows with ParentGroupID 7, so a group's Param1
                    // must hold its GroupID for its members to appear.
                    n1.Value = rowMain["Param1"].ToString() + ":" + rowMain["Param2"].ToString() + ":" + rowMain["IsGroup"].ToString();
                    // Only groups recurse; users become leaf nodes.
                    if (rowMain["IsGroup"].ToString() == "1") initTreeView(n1);
                    N.ChildNodes.Add(n1);
                }
            }
            catch (Exception err)
            {
                // A failure at any depth is logged, and the nodes already added stay in place.
                PelviNix.Layers.SiteCode.ErrorHandler.WriteError(err.Message);
            }
        }
        #endregion


        #region Specific Events

        /// <summary>
        /// To do the index Selected Changed for Group Users
        /// </summary>
        /// <param name="sender">the event source</param>
        /// <param name="e">a System.EventArgs that contains the event data</param>
        protected void ddlFilterUserTree_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Rebuilt from scratch here, because Page_Load returns before building the tree on
                // a postback.
                UsersTree.Nodes.Clear();
                // A value that is not numeric makes Convert.ToInt16 throw; the exception is logged
                // and the tree stays empty.
                GetUsersTree(Convert.ToInt16(ddlFilterUserTree.SelectedValue));

                var n1 = new TreeNode();

                n1.Text = "Parent";
                n1.Value = "1000::1";

                initTreeView(n1);

                UsersTree.Nodes.Add(n1);
                UsersTree.ExpandAll();

            }
            catch (Exception ex)
            {
                PelviNix.Layers.SiteCode.ErrorHandler.WriteError(ex.Message);
            }
        }

        #endregion
    }
    #endregion
}
