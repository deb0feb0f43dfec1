/*
 * Guards the page the same way as Campaign: a session user is required, and a search flag other
 * than "1" sends the request to InvalidAccess.aspx. On the first authenticated load the configured
 * page count goes into a hidden field. The two static methods keep a per-session total row count
 * for grid paging.
 */
namespace PelviNix
{
	using System;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using PelviNix.Layers.SiteCode;

	public partial class CampaignList : Page
	{
		#region Private Methods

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
				// Passes the redirect's ThreadAbortException on so the catch below does not swap
				// the target for default.aspx.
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
						// A hidden field posts its value back, so setting it once keeps it across
						// postbacks.
						txtRowCount.Value = ClsConfig.GetPagesCount();
					}
				}
				catch (Exception ex)
				{
					ErrorHandler.WriteError(ex.Message);
				}
			}
		}

		private static clsUsers getUserProperties()
		{
			var usr = new clsUsers();
			if((HttpContext.Current.Session["Users"] != null))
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

		#region Public Methods

		/// <summary>
		/// Sets Total Row Count for Report Grid Paging, kept in the user's session
		/// </summary>
		/// <param name="count">
		/// The count.
		/// </param>
		public static void SetTotalRowCount(int count)
		{
			HttpContext.Current.Session["CampaignList.TotalRecordsCount"] = count;
		}

		/// <summary>
		/// Gets Total Row Count
		/// </summary>
		/// <returns>
		/// Total Rows
		/// </returns>
		public static int GetTotalRowCount()
		{
			// Convert.ToInt32 turns a missing session entry into 0, so this reads 0 until
			// SetTotalRowCount has run in the session.
			return Convert.ToInt32(HttpContext.Current.Session["CampaignList.TotalRecordsCount"]);
		}

		#endregion
	}
}
