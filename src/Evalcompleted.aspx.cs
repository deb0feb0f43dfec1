/*
 * Restricts the page to session users whose search flag is "1" and shows a TreeView of groups and
 * users built from rows that ClsDao.GetusersTree returns. Page_Load checks the session user and
 * fills two hidden fields. On the first request it loads rows into _tbl and builds the tree under
 * a root node valued "1000::1". The filter dropdown rebuilds the tree from a freshly loaded table.
 * initTreeView reads only _tbl, so GetUsersTree must run before it. Static helpers keep a total
 * row count in session state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelviNix.Layers.BLL;
using PelviNix.Layers.SiteCode;
using System.Data;
using System.Web.Security;

namespace PelviNix
{
    public class Evalcompleted : System.Web.UI.Page
    {
        protected UpdatePanel upd1;
        protected DropDownList ddlFilterUserTree;
        protected DropDownList ddlFilterUserTree1;
        protected TreeView UsersTree;
        protected DropDownList ShortDateSelect;
        protected HiddenField txtRowCount;
        protected HiddenField ttHiddenUIDX;

        DataTable _tbl;
        DataColumn _col;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This call sits outside the try, so a redirect from a missing session user ends the
            // request here.
            clsUsers user = getUserProperties();
            try
            {
                // A null search value also differs from "1", so that user is sent to
                // InvalidAccess.aspx.
                if (user.search != "1")
                {
                    Response.Redirect("InvalidAccess.aspx", true);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception)
            {
                Response.Redirect("default.aspx",true);
            }
            
            UsersTree.Attributes.Add("onclick", "OnTreeClick(event)");

            // The hidden fields hand the page count and the user number to client-side script.
            txtRowCount.Value = ClsConfig.GetPagesCount();
            ttHiddenUIDX.Value = user.UserNum;

            if (Request.IsAuthenticated)
            {
                try
                {
                    if (!Page.IsPostBack)
                    {
                        // Type 0 loads the tree without a filter. The dropdown handler passes its
                        // own selected value instead.
                        this.GetUsersTree(0);
                        TreeNode parentNode = new TreeNode();
                        parentNode.Text = "Parent";
                        // initTreeView uses the text before the first ':' as the parent ID, so the
                        // root gathers rows whose ParentGroupID is "1000".
                        parentNode.Value = "1000::1";
                        this.initTreeView(parentNode);
                        this.UsersTree.Nodes.Add(parentNode);
                        this.UsersTree.ExpandAll();
                        this.upd1.Update();
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.WriteError(ex.Message);
                }
            }
        }

        // 유저 속성을 받아오는 메서드 
        // 현재 로그인 된 유저의 속성을 가져오며 시큐어 방식으로 구현합니다. 
        // 유동적으로 변경하실수 있습니다. 
        private static clsUsers getUserProperties()
        {
            clsUsers user = new clsUsers();

            if (HttpContext.Current.Session["Users"] != null)
            {
                user = HttpContext.Current.Session["Users"] as clsUsers;
                if (user == null)
                    HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return user;
        }

        /// <summary>
        /// Returns UserType through Convert.ToInt16 and widens it to int. With no usable session
        /// user it redirects instead.
        /// </summary>
        public static int getUsertype()
        {
            if (HttpContext.Current.Session["Users"] != null)
            {
                clsUsers user = HttpContext.Current.Session["Users"] as clsUsers;
                if (user != null)
                    return Convert.ToInt16(user.UserType);
            }

            HttpContext.Current.Response.Redirect("Default.aspx", true);

            // The compiler needs a value on this path even though the redirect ends the response.
            return 1;
        }

        private void GetUsersTree(short Type)
        {
            try
            {
                clsUsers user = getUserProperties();
                // On failure _tbl keeps its earlier value. On a first load that value is null,
                // initTreeView then throws, logs the error, and the root node is left with no
                // children.
                DataSet ds = ClsDao.GetusersTree(Convert.ToInt64(user.UserNum), 5, 1, Type);
                this._tbl = ds.Tables[0];
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex.Message);
            }
        }

        /// <summary>
        /// Adds to N a child for each _tbl row whose ParentGroupID equals the first ':' part of
        /// N.Value, and recurses into children whose IsGroup is "1".
        /// </summary>
        private void initTreeView(TreeNode N)
        {
            try
            {
                DataTable newTbl = new DataTable();
                this._col = new DataColumn("GroupID");
                newTbl.Columns.Add(this._col);
                this._col = new DataColumn("ParentGroupID");
                newTbl.Columns.Add(this._col);
                this._col = new DataColumn("NodeCaption");
                newTbl.Columns.Add(this._col);
                this._col = new DataColumn("IsGroup");
                newTbl.Columns.Add(this._col);
                this._col = new DataColumn("Param1");
                newTbl.Columns.Add(this._col);
                this._col = new DataColumn("Param2");
                newTbl.Columns.Add(this._col);
                newTbl.AcceptChanges();
                string[] nodeValues = N.Value.Split(':');
                string ParentGroupID = nodeValues[0];
                foreach (DataRow _dr in this._tbl.Rows)
                {
                    // Rows that list themselves as their own parent are skipped, because they
                    // would otherwise recurse into themselves without end.
                    if ((_dr["ParentGroupID"].ToString() == ParentGroupID) && (_dr["ParentGroupID"].ToString() != _dr["GroupID"].ToString()))
                    {
                        DataRow vRow = newTbl.NewRow();
                        vRow["GroupID"] = _dr["GroupID"].ToString();
                        vRow["ParentGroupID"] = _dr["ParentGroupID"].ToString();
                        vRow["NodeCaption"] = _dr["NodeCaption"].ToString();
                        vRow["IsGroup"] = _dr["IsGroup"].ToString();
                        vRow["Param1"] = _dr["Param1"].ToString();
                        vRow["Param2"] = _dr["Param2"].ToString();
                        newTbl.Rows.Add(vRow);
                        newTbl.AcceptChanges();
                    }
                }
                foreach (DataRow newTblRow in newTbl.Rows)
                {
                    TreeNode newTreeNode = new TreeNode();
                    newTreeNode.Text = newTblRow["NodeCaption"].ToString();
                    // Param1 becomes the first segment of the child's value, so it is the parent
                    // ID for the next level. For example, Param1 "25", Param2 "x" and IsGroup "1"
                    // give "25:x:1", and that node collects the rows whose ParentGroupID is "25".
                    newTreeNode.Value = newTblRow["Param1"].ToString() + ":" + newTblRow["Param2"].ToString() + ":" + newTblRow["IsGroup"].ToString();
                    if (newTblRow["IsGroup"].ToString() == "1")
                    {
                        this.initTreeView(newTreeNode);
                    }
                    // A group child is added only after its whole subtree has been built.
                    N.ChildNodes.Add(newTreeNode);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex.Message);
            }
        }

        protected void ddlFilterUserTree_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.UsersTree.Nodes.Clear();
                // A non-numeric selected value makes Convert.ToInt16 throw. The error is logged
                // and the tree stays cleared.
                this.GetUsersTree(Convert.ToInt16(ddlFilterUserTree.SelectedValue));
                TreeNode parentNode = new TreeNode();
                parentNode.Text = "Parent";
                parentNode.Value = "1000::1";
                this.initTreeView(parentNode);
                this.UsersTree.Nodes.Add(parentNode);
                this.UsersTree.ExpandAll();
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex.Message);
            }
        }

        public static void SetTotalRowCount(int count)
        {
            HttpContext.Current.Session["Evalcompleted.TotalRecordsCount"] = count;
        }

        public static int GetTotalRowCount()
        {
            // Convert.ToInt32 turns a missing session entry (null) into 0.
            return Convert.ToInt32(HttpContext.Current.Session["Evalcompleted.TotalRecordsCount"]);
        }
    }
}
