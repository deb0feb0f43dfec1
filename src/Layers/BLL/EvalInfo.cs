namespace PelviNix.Layers.BLL
{
	#region Using Derictives
	using System;
	using System.Data.SqlClient;
	#endregion

	/// <summary>
	/// One question row of an evaluation report.
	/// </summary>
	public class EvalInfo
	{
		#region Declaration

		public String UserNameIdx { get; set; }
		public String GroupNameIdx { get; set; }
		public String ExtIdx { get; set; }
		public String ExtNameIdx { get; set; }
		public String EvaluatornameIdx { get; set; }
		public long EvaluationIdx { get; set; }
		public string EEndDayIdx { get; set; }
		public bool IsSharedIdx { get; set; }
		public Double QScoreIdx { get; set; }
		public Double QoScoreIdx { get; set; }
		public long QidIdx { get; set; }
		public String QuestionIdx { get; set; }
		/// <summary>
		/// Both statics are kept per thread, so each request builds its own list. Reset EvalId and
		/// TotalScore to 0 before building a new list, or totals from an earlier list carry over.
		/// </summary>
		[ThreadStatic]
		public static double TotalScore = 0;
		[ThreadStatic]
		public static long EvalId = 0;

		#endregion

		#region Constructor

		public EvalInfo()
		{
		}

		public EvalInfo(string UserName, string GroupName, string Ext, string ExtName, string Evaluatorname, long Evaluation, DateTime EEndDay, bool IsShared, Double QScore, Double QoScore, long Qid, String Question)
		{
			this.UserNameIdx = UserName;
			this.GroupNameIdx = GroupName;
			this.ExtIdx = Ext;
			this.ExtNameIdx = ExtName;
			this.EvaluatornameIdx = Evaluatorname;
			this.EvaluationIdx = Evaluation;
			// The first row built after a reset fixes EvalId. Only rows of that same evaluation
			// add their QScore, so rows (7, 2.5), (7, 3), (9, 4) give a TotalScore of 5.5.
			if (EvalId == 0)
			{
				EvalId = EvaluationIdx;
			}
			if (EvalId == EvaluationIdx)
			{
				TotalScore += QScore;
			}
			// The time of day is dropped.
			EEndDayIdx = EEndDay.Date.ToString("MM/dd/yyyy");
			this.IsSharedIdx = IsShared;
			this.QScoreIdx = QScore;
			this.QoScoreIdx = QoScore;
			this.QidIdx = Qid;
			this.QuestionIdx = Question;
		}

		#endregion
	}
}
