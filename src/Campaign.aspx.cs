/*
 * Serves a page that first checks the session user and sends anyone whose search flag is not "1"
 * to InvalidAccess.aspx. On the first authenticated load, GetUsersTree fetches a flat table of
 * tree rows into _tbl. initTreeView then turns those rows into a TreeNode hierarchy under a root
 * whose value is "1000::1". GetUsersTree must run first, because initTreeView reads only _tbl.
 */
namespace PelviNix
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web.UI.WebControls;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using PelviNix.Layers.SiteCode;

	public partial class Campaign : System.Web.UI.Page
	{
		#region Protected Methods
		/// <summary>
		/// Flat row set filled by GetUsersTree and read by every recursive initTreeView call; it
		/// stays null if the load fails.
		/// </summary>
		private DataTable _tbl;
		private DataColumn _col;

		protected void Page_Load(object sender, EventArgs e)
		{
			var usr = getUserProperties();
			try
			{
				if (usr.search != "1")
				{
					Response.Redirect("InvalidAccess.aspx", true);
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Redirect with endResponse true ends the request by throwing
				// ThreadAbortException; rethrowing it keeps the catch below from turning the
				// InvalidAccess redirect into a default.aspx one.
				throw;
			}
			catch (Exception)
			{
				Response.Redirect("default.aspx", true);
			}
			if (Request.IsAuthenticated)
			{
				try
				{
					if (!IsPostBack)
					{
						GetUsersTree(0);
						var node = new TreeNode {Text = "Parent", Value = "1000::1"};
						initTreeView(node);
					}
				}
				catch (Exception ex)
				{
					ErrorHandler.WriteError(ex.Message);
				}
			}

		}
		#endregion
		#region private methods

		/// <summary>
		/// Returns the clsUsers kept under session key "Users". A missing entry, or one of another
		/// type, redirects to Default.aspx and ends the request, so callers continue only with a
		/// stored user.
		/// </summary>
		private static clsUsers getUserProperties()
		{
			var usr = new clsUsers();
			if ((HttpContext.Current.Session["Users"] != null))
			{
				usr = HttpContext.Current.Session["Users"] as clsUsers;
				if (usr == null)
				{
					HttpContext.Current.Response.Redirect("Default.aspx", true);
				}
			}
			else
			{
				HttpContext.Current.Response.Redirect("Default.aspx", true);
			}
			return usr;
		}

		/// <summary>
		/// get user type
		/// </summary>
		/// <returns></returns>
		public static int getUsertype()
		{
			if ((HttpContext.Current.Session["Users"] != null))
			{
				var usr = HttpContext.Current.Session["Users"] as clsUsers;
				if (usr != null)
				{
					return Convert.ToInt16(usr.UserType);
				}
			}
			HttpContext.Current.Response.Redirect("Default.aspx", true);
			return 1;
		}
		#endregion
		#region TreeView Implementation
		private void GetUsersTree(Int16 Type)
		{
			try
			{
				var usr = getUserProperties();
				// Only the first table of the returned set is kept; on failure the error is logged
				// and _tbl keeps its earlier value.
				var ds = ClsDao.GetusersTree(Convert.ToInt64(usr.UserNum), 4, 1, Type);
				_tbl = ds.Tables[0];
			}
			catch (Exception ex)
			{
				ErrorHandler.WriteError(ex.Message);
			}
		}

		private void initTreeView(TreeNode N)
		{
			try
			{
				DataTable table = new DataTable();
				_col = new DataColumn("GroupID");
				table.Columns.Add(_col);

				_col = new DataColumn("ParentGroupID");
				table.Columns.Add(_col);

				_col = new DataColumn("NodeCaption");
				table.Columns.Add(_col);

				_col = new DataColumn("IsGroup");
				table.Columns.Add(_col);

				_col = new DataColumn("Param1");
				table.Columns.Add(_col);

				_col = new DataColumn("Param2");
				table.Columns.Add(_col);

				table.AcceptChanges();

				// "1000::1" splits into "1000", "" and "1", so the root's children are the rows
				// whose ParentGroupID is "1000".
				string[] groupAttributes = N.Value.Split(':');

				string parentGroupId = groupAttributes[0];

				DataRow newrow;
				foreach (DataRow dr in _tbl.Rows)
				{
					// Rows that name themselves as their own parent are skipped; otherwise such a
					// group would be added under itself and recurse without end.
					if ((dr["ParentGroupID"].ToString() == parentGroupId) && (dr["ParentGroupID"].ToString() != dr["GroupID"].ToString()))
					{
						newrow = table.NewRow();
						newrow["GroupID"] = dr["GroupID"].ToString();
						newrow["ParentGroupID"] = dr["ParentGroupID"].ToString();
						newrow["NodeCaption"] = dr["NodeCaption"].ToString();
						newrow["IsGroup"] = dr["IsGroup"].ToString();
						newrow["Param1"] = dr["Param1"].ToString();
						newrow["Param2"] = dr["Param2"].ToString();
						table.Rows.Add(newrow);

						table.AcceptChanges();
					}
				}
				TreeNode childNode;
				foreach (DataRow tr in table.Rows)
				{
					childNode = new TreeNode();
					childNode.Text = tr["NodeCaption"].ToString();
					// A child's value starts with Param1, so its own children are the rows whose
					// ParentGroupID equals Param1. A row with Param1 "7" and IsGroup "1" gets the
					// value "7:<Param2>:1" and then pulls in the rows with parent "7".
					childNode.Value = tr["Param1"] + ":" + tr["Param2"] + ":" + tr["IsGroup"];
					if (tr["IsGroup"].ToString() == "1")
					{
						initTreeView(childNode);
					}
					N.ChildNodes.Add(childNode);
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.WriteError(ex.Message);
			}
		}
		#endregion

        protected void ddlFilterUserTree_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
       
	}
}
