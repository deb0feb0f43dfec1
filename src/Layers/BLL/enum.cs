/*
 * Enumerations choose how a report groups calls, what a chart's axes show and which output is
 * produced. Each is stored as a short, and the first three carry Description texts for display.
 */
namespace PelviNix.Layers.BLL
{
	using System;
	using System.ComponentModel;

	#region Report By Enum

	/// <summary>
	/// Report grouping
	/// </summary>
	public enum GroupData : short
	{
		[Description("Report By Channel")] ByChannelName = 1,
		[Description("Report By Agent")]
		ByAgent = 2,
		[Description("Report By Channel")]
		ByChannel = 3,
		[Description("Report By Group")]
		ByGroup = 4,
		[Description("Report By Total")]
		ByTotal = 5,
	}

	#endregion

	#region Graph Details
	/// <summary>
	/// X Axis Values
	/// </summary>
	public enum XAxisData : short
	{
		[Description("Day")]	Day = 1,
		[Description("Month Week Day")]
		MonthWeekDay = 2,
		[Description("Month")]
		Month = 3,
		[Description("Week Day")]
		WeekDay = 4,
		[Description("Hour")]
		Hour = 5,

	}

	/// <summary>
	/// Y Axis Values
	/// </summary>
	public enum YAxisData : short
	{
		[Description("Number of Calls")]
		NumberOfCalls = 1,
		[Description("Call Duration")]
		CallDuration = 2,
	}
	/// <summary>
	/// Report Types
	/// </summary>
	public enum ReportType : short
	{
		/// <summary>
		/// ReportType alone starts at 0, so default(ReportType) is Excel, while the default of the
		/// other enums matches no member.
		/// </summary>
		Excel = 0,
		BarChart = 1,
		PieChart = 2
	}

	#endregion
}
