namespace PelviNix
{
	public partial class Campaign
	{
		protected global::System.Web.UI.WebControls.TextBox txtCompaign;
		protected global::System.Web.UI.WebControls.TextBox txtDateStart;
		protected global::System.Web.UI.WebControls.TextBox txtDateEnd;
		protected global::System.Web.UI.WebControls.Label Label4;
		protected global::System.Web.UI.WebControls.CheckBox chkActiveAfterDate;
		protected global::System.Web.UI.WebControls.CheckBox chkShared;
		protected global::System.Web.UI.WebControls.Label Label9;
		protected global::System.Web.UI.WebControls.TextBox qeustionId;
	}
}
