/*
 * Holds stored procedure names and the SQL text fragments that report queries are assembled from.
 * The QueryConstants fragments refer to a table aliased CI, and the filters start with AND, so
 * they must follow an existing WHERE condition.
 */
namespace PelviNix.Layers.Common
{
	/// <summary>
	/// Stored procedure names
	/// </summary>
	public static class DbConstants
	{
		public const string SearchResultExcelGetall = "sp_GetReport";
		public const string SearchResultHourGetall = "sp_GetHourlyReport";
		public const string CollectDataFromLinkedDatabases = "sp_GetCallsFromAllDatabases";
		public const string SearchResultCalldetailsGetall = "sp_GetDetailReport";
		public const string SearchResultCustomcalldetailsGetall = "sp_CustomReports";
		public const string SearchResultGetEvalReports = "sp_GetEvalReport";
		public const string TableFieldsheadGetall = "GetSearchFieldsHead";

	}

	/// <summary>
	/// query constants
	/// </summary>
	public static class QueryConstants
	{
		#region Name and Group By Clauses

		/// <summary>
		/// These positions read CI.StartTime as text beginning with four year digits, two month
		/// digits and two day digits.
		/// </summary>
		public const string SelectYear = "SUBSTRING(CI.StartTime, 1, 4)";
		public const string SelectMonth = "SUBSTRING(CI.StartTime, 5, 2)";
		public const string SelectDay = "SUBSTRING(CI.StartTime, 7, 2)";
		/// <summary>
		/// GroupYear and GroupMonth end with a comma and GroupDay does not, so joining all three in
		/// order gives a valid GROUP BY list.
		/// </summary>
		public const string GroupYear = "SUBSTRING(CI.StartTime, 1, 4),";
		public const string GroupMonth = "SUBSTRING(CI.StartTime, 5, 2),";
		public const string GroupDay = "SUBSTRING(CI.StartTime, 7, 2)";

		#endregion

		#region Search String for Call Duration
		/// <summary>
		/// Takes the text from position 9 on, after the date, and ends with an open quote, so the
		/// caller must append the bounds and the closing quote; DurationBetween works the same way.
		/// </summary>
		public const string TimeStart = "AND SUBSTRING(CI.StartTime, 9, 14) BETWEEN '";
		public const string DurationDefault = "AND CI.Duration > 0";
		/// <summary>
		/// Duration is in milliseconds, so 60000 is one minute. BETWEEN includes both ends, and each
		/// bucket ends one millisecond before the next begins.
		/// </summary>
		public const string DurationLess4Sec = "AND CI.Duration BETWEEN 0 AND 3999";
		public const string DurationBetween4And14Sec = "AND CI.Duration BETWEEN 4000 AND 14999";
		public const string DurationBetween15And59Sec = "AND CI.Duration BETWEEN 15000 AND 59999";
		public const string DurationBetween1And2Min = "AND CI.Duration BETWEEN 60000 AND 119999";
		public const string DurationBetween2And5Min = "AND CI.Duration BETWEEN 120000 AND 299999";
		public const string DurationBetween5And10Min = "AND CI.Duration BETWEEN 300000 AND 599999";
		public const string DurationBetween10And30Min = "AND CI.Duration BETWEEN 600000 AND 1799999";
		/// <summary>
		/// 86399000 ms is 86399 seconds, one second short of 24 hours.
		/// </summary>
		public const string DurationLongerThen30Min = "AND CI.Duration BETWEEN 1800000 AND 86399000";
		public const string DurationBetween = "AND CI.Duration BETWEEN '";
		#endregion

		#region Search String for ANI
		public const string WhereClauseAniali = " AND (CI.ANI_PH IS NOT NULL OR ANI_NAME IS NOT NULL OR ANI_DETAILS IS NOT NULL) ";
		#endregion
	}
}
