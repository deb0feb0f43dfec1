/*
 * Builds a SQL Server connection string from four static properties. One assignment to them
 * changes the value for every request in the application domain, so they must be set before
 * GetConnectionString is called.
 */
namespace PelviNix.Util
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;

	public static class ConnectionStringHelper
	{
		public static string DataSource { get; set; }
		public static string InitialCatalog { get; set; }
		public static string UserID { get; set; }
		public static string Password { get; set; }

		public static string GetConnectionString()
		{
			return String.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3};Persist Security Info=True;", DataSource, InitialCatalog, UserID, Password);
		}
	}
}
