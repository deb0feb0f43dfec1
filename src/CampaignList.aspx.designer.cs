namespace PelviNix
{
	public partial class CampaignList
	{
		protected global::System.Web.UI.WebControls.HiddenField txtRowCount;
	}
}
