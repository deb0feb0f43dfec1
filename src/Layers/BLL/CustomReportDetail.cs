/*
 * Holds one row of the custom call report as twenty string fields, each exposed through a plain
 * property. All values are given to the only constructor, and any of them can be replaced later
 * through its setter. Nothing is parsed, checked or converted on the way, so durations, times and
 * numbers stay in the text form the caller supplied. ReportResponse carries lists of these rows.
 */
namespace PelviNix.Layers.BLL
{
	#region Using Directives
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
	#endregion

	public class CustomReportDetail
	{
		#region Private Members
			private string _GroupName;
			private string _UserName;
			/// <summary>
			/// Duration is text, so ordering or summing needs a conversion by the caller; as
			/// strings "120" sorts before "90".
			/// </summary>
			private string _Duration;
			private string _ExtensionID;
			private string _FileName;
			/// <summary>
			/// StartTime and CallTime are also plain strings, and no date or time format is
			/// enforced here.
			/// </summary>
			private string _StartTime;
			private string _CallTime;
			private string _CallComment;
			private string _ExtensionName;
			private string _CallerCalleeNumber;
			private string _Tag;
			private string _RODCustName;
			private string _RODCustNum;
			private string _RODCustInfo2;
			private string _RODCustInfo3;
			private string _RODCustInfo4;
			private string _ANIName;
			private string _ANIPhone;
			private string _ANIDetails;
			private string _Bookmarks;

		#endregion

		#region Property Settings

		/// <summary>
		/// Each setter stores the value as given, so null and empty strings pass through unchanged.
		/// </summary>
		public string GroupName
		{
			get { return _GroupName; }
			set { _GroupName = value; }
		}

		public string UserName
		{
			get { return _UserName; }
			set { _UserName = value; }
		}

		public string Duration
		{
			get { return _Duration; }
			set { _Duration = value; }
		}

		public string ExtensionID
		{
			get { return _ExtensionID; }
			set { _ExtensionID = value; }
		}

		public string FileName
		{
			get { return _FileName; }
			set { _FileName = value; }
		}

		public string StartTime
		{
			get { return _StartTime; }
			set { _StartTime = value; }
		}

		public string CallTime
		{
			get { return _CallTime; }
			set { _CallTime = value; }
		}

		public string CallComment
		{
			get { return _CallComment; }
			set { _CallComment = value; }
		}

		public string ExtensionName
		{
			get { return _ExtensionName; }
			set { _ExtensionName = value; }
		}

		public string CallerCalleeNumber
		{
			get { return _CallerCalleeNumber; }
			set { _CallerCalleeNumber = value; }
		}

		public string Tag
		{
			get { return _Tag; }
			set { _Tag = value; }
		}

		public string RODCustName
		{
			get { return _RODCustName; }
			set { _RODCustName = value; }
		}

		public string RODCustNum
		{
			get { return _RODCustNum; }
			set { _RODCustNum = value; }
		}

		public string RODCustInfo2
		{
			get { return _RODCustInfo2; }
			set { _RODCustInfo2 = value; }
		}

		public string RODCustInfo3
		{
			get { return _RODCustInfo3; }
			set { _RODCustInfo3 = value; }
		}

		public string RODCustInfo4
		{
			get { return _RODCustInfo4; }
			set { _RODCustInfo4 = value; }
		}

		public string ANIName
		{
			get { return _ANIName; }
			set { _ANIName = value; }
		}

		public string ANIPhone
		{
			get { return _ANIPhone; }
			set { _ANIPhone = value; }
		}

		public string ANIDetails
		{
			get { return _ANIDetails; }
			set { _ANIDetails = value; }
		}

		public string Bookmarks
		{
			get { return _Bookmarks; }
			set { _Bookmarks = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Construct using arguments
		/// </summary>
		public CustomReportDetail(string groupName, string userName, string duration, string extensionID, string fileName,
                                  string startTime, string callTime, string callComment, string extensionName,
                                  string callerCalleeNumber, string tag, string rODCustName, string rODCustNum,
                                  string rODCustInfo2, string rODCustInfo3, string rODCustInfo4, string aNIName,
                                  string aNIPhone, string aNIDetails, string bookmarks)
		{
			// Every parameter is a string, so two arguments swapped at a call site still compile
			// and land in the wrong fields. Each assignment here maps one parameter to the field
			// of the same name.
			_GroupName = groupName;
			_UserName = userName;
			_Duration = duration;
			_ExtensionID = extensionID;
			_FileName = fileName;
			_StartTime = startTime;
			_CallTime = callTime;
			_CallComment = callComment;
			_ExtensionName = extensionName;
			_CallerCalleeNumber = callerCalleeNumber;
			// Arguments from tag through bookmarks follow the same mapping; nothing is trimmed or
			// replaced with a default.
			_Tag = tag;
			_RODCustName = rODCustName;
			_RODCustNum = rODCustNum;
			_RODCustInfo2 = rODCustInfo2;
			_RODCustInfo3 = rODCustInfo3;
			_RODCustInfo4 = rODCustInfo4;
			_ANIName = aNIName;
			_ANIPhone = aNIPhone;
			_ANIDetails = aNIDetails;
			_Bookmarks = bookmarks;
		}

		#endregion
		
	}
	
}
