/*
 * Bundles the three lists a report request returns; each stays null until a caller assigns it.
 */
namespace PelviNix.Layers.BLL
{
	#region Using Directives
	using System.Collections.Generic;
	#endregion

	public class ReportResponse
	{
		#region Property Settings

		public List<CallInfo> CallInfos { get; set; }
		public List<CallInfoDetail> CallInfoDetails { get; set; }
		public List<CustomReportDetail> CustomCallInfoDetails { get; set; }

		#endregion
	}
}
